/*
 * Wraps a native device-control instance that is created in the constructor and released on
 * Dispose or by the finalizer. Each public method passes that handle to the matching native
 * export, converting enum arguments to int. Requests to set every device's light go through a
 * queue. One asynchronous loop at a time, guarded by a semaphore, applies them in order and pauses
 * after each as asked. A request matching the previous one in both status and wait time is dropped
 * before it is queued.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    /// Simba device controller interface class
    /// </summary>
    public class CSimbaDeviceControl : IDisposable
    {
        /// <summary>
        /// Simba device control class dll instance
        /// </summary>
        private IntPtr m_pSimbaDeviceControl = IntPtr.Zero;
        /// <summary>
        /// Create a SimbaDeviceControl instance
        /// </summary>
        /// <returns></returns>
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateInstance();

        /// <summary>
        /// Release a SimbaDeviceControl instance
        /// </summary>
        /// <param name="pInstance"></param>
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DisposeInstance(IntPtr pInstance);

        /// <summary>
        /// Get Simba device count
        /// </summary>
        /// <param name="pInstance"></param>
        /// <returns></returns>
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetDeviceCount(IntPtr pInstance);

        /// <summary>
        /// Get Simba device display name
        /// </summary>
        /// <param name="pInstance"></param>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern string GetDeviceDisplayName(IntPtr pInstance, int nIndex);


        /// <summary>
        /// Use for set a simba device LED display status
        /// </summary>
        /// <param name="pInstance"></param>
        /// <param name="strDisplayName"></param>
        /// <param name="nLEDStatus"></param>
        /// <returns></returns>
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetDeviceLEDStatus(IntPtr pInstance, string strDisplayName, int nLEDStatus);

        /// <summary>
        /// Use for set all simba device LED display status
        /// </summary>
        /// <param name="pInstance"></param>
        /// <param name="eLEDStatus"></param>
        /// <returns></returns>
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetAllDeviceLEDStatus(IntPtr pInstance, int eLEDStatus);

        /// <summary>
        /// Use for set the audio input mixer balance
        /// </summary>
        /// <param name="pInstance"></param>
        /// <param name="strDisplayName"></param>
        /// <param name="eAudioSource"></param>
        /// <param name="nBalance"></param>
        /// <returns></returns>
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetDeviceAudioMixer(IntPtr pInstance, string strDisplayName,
            int eAudioSource, int nBalance);

        /// <summary>
        /// Use for set all simba device the audio input mixer balance
        /// </summary>
        /// <param name="pInstance"></param>
        /// <param name="nAudioSource"></param>
        /// <param name="nBalance"></param>
        /// <returns></returns>
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetAllDeviceAudioMixer(IntPtr pInstance, int nAudioSource, int nBalance);

        /// <summary>
        /// Every wrapper method below passes the handle obtained here, so it must be created before
        /// any of them is called.
        /// </summary>
        public CSimbaDeviceControl()
        {
            m_pSimbaDeviceControl = CreateInstance();
        }

        /// <summary>
        /// Releases the native instance only when Dispose was never called, because Dispose clears
        /// the handle and suppresses finalization.
        /// </summary>
        ~CSimbaDeviceControl()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The explicit call and the finalizer both release the native instance at most once. The
        /// handle check makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (m_pSimbaDeviceControl != IntPtr.Zero)
            {
                DisposeInstance(m_pSimbaDeviceControl);
                // Clearing the handle prevents a second release. Wrapper calls made after this
                // pass IntPtr.Zero to the native library.
                m_pSimbaDeviceControl = IntPtr.Zero;
            }

            // Finalization is suppressed only on the explicit path, since the finalizer is already
            // running when bDisposing is false.
            if (bDisposing)
                GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Get Simba device count
        /// </summary>
        /// <returns></returns>
        public int GetDeviceCount()
        {
            return GetDeviceCount(m_pSimbaDeviceControl);
        }

        /// <summary>
        /// Get a SimbaDeviceControl device display name by index
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public string GetDeviceDisplayName(int nIndex)
        {
            return GetDeviceDisplayName(m_pSimbaDeviceControl, nIndex);
        }

        /// <summary>
        /// Set a SimbaDeviceControl device LED display status
        /// </summary>
        /// <param name="strDisplayName"></param>
        /// <param name="eLEDStatus"></param>
        /// <returns></returns>
        public bool SetDeviceLEDStatus(string strDisplayName, LED_STATUS eLEDStatus)
        {
            // The enum is passed to the native call as its underlying int value.
            return SetDeviceLEDStatus(m_pSimbaDeviceControl, strDisplayName, (int)eLEDStatus);
        }

        /// <summary>
        /// The last status queued, none before the first call, and its wait time.
        /// </summary>
        LED_STATUS? lastLEDStatus;
        int lastWaitTim = 0;

        /// <summary>
        /// Set all SimbaDeviceControl device LED display status
        /// </summary>
        /// <param name="eLEDStatus"></param>
        public void SetAllDeviceLEDStatus(LED_STATUS eLEDStatus, int waitTime = 0)
        {
            // Only a repeat of both values is dropped. For example, (A, 0) followed by (A, 0)
            // queues once, but (A, 0) followed by (A, 500) queues twice.
            if (eLEDStatus == lastLEDStatus && waitTime == lastWaitTim)
                return;

            lastLEDStatus = eLEDStatus;
            lastWaitTim = waitTime;
            // Each accepted request is queued and then starts its own drain loop. That loop either
            // processes the queue or waits for the loop already running.
            ledQueue.Enqueue(new Tuple<LED_STATUS, int>(eLEDStatus, waitTime));
            LoopSetLED();
        }

        /// <summary>
        /// A count of one lets only one LoopSetLED drain the queue at a time, so lights change in
        /// request order.
        /// </summary>
        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        Queue<Tuple<LED_STATUS, int>> ledQueue = new Queue<Tuple<LED_STATUS, int>>();
        /// <summary>
        /// This is fire-and-forget: the caller gets control back at the first await, and exceptions
        /// are caught here instead of reaching the caller.
        /// </summary>
        private async void LoopSetLED()
        {
            bool isOk = false;
            try
            {
                // Gives up after 5000 ms if another loop still holds the semaphore, for example
                // during long pauses. An entry it leaves queued is drained by whichever loop next
                // processes the queue.
                isOk = await semaphoreSlim.WaitAsync(5 * 1000);
                if (!isOk)
                    return;
                // The running loop rechecks the count after every pause, so it also applies
                // entries queued while it was waiting.
                while (ledQueue.Count > 0)
                {
                    var temp = ledQueue.Dequeue();
                    // The wait time delays the next queued status, not this one. Queuing (A, 500)
                    // then (B, 0) sets A, waits 500 ms, then sets B.
                    SetAllDeviceLEDStatus(m_pSimbaDeviceControl, (int)temp.Item1);
                    Debug.WriteLine($"SetAllDeviceLEDStatus :{temp.Item1.ToString()} time:{DateTime.Now}");
                    if (temp.Item2 != 0)
                        await Task.Delay(temp.Item2);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"LoopSetLED Ex:{ex}");
            }
            finally
            {
                // Releases only a semaphore this loop actually acquired, so a loop that timed out
                // never frees one held by another loop.
                if (isOk && semaphoreSlim.CurrentCount == 0) semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// This method can influence the all recording devices,
        /// Set the audio input mixer balance
        /// </summary>
        /// <param name="strDisplayName"></param>
        /// <param name="eAudioSource"></param>
        /// <param name="nBalance"></param>
        /// <returns></returns>
        public bool SetDeviceAudioMixer(string strDisplayName, EXTERNAL_AUDIO_SOURCE eAudioSource, int nBalance)
        {
            // The enum is cast to int, and nBalance is passed through unchanged.
            return SetDeviceAudioMixer(m_pSimbaDeviceControl, strDisplayName, (int)eAudioSource, nBalance);
        }

        /// <summary>
        /// This method can influence the all recording devices,
        /// Set the audio input mixer balance
        /// </summary>
        /// <param name="eAudioSource"></param>
        /// <param name="nBalance"></param>
        /// <returns></returns>
        public bool SetAllDeviceAudioMixer(EXTERNAL_AUDIO_SOURCE eAudioSource, int nBalance)
        {
            // Same conversion as the single-device version, applied without a display name.
            return SetAllDeviceAudioMixer(m_pSimbaDeviceControl, (int)eAudioSource, nBalance);
        }
    }

}
