/*
 * Wraps one XSplit game caster COM object so that recording, streaming, snapshots, webcam preview,
 * audio devices and capture-card inputs can be driven from async code. All reads and writes go
 * through GetGameCasterProperty, GetGameCasterObject and SetGamecasterProperty. These run each COM
 * call on the thread pool behind a one-slot semaphore, so only one call reaches the object at a
 * time. InitializeAsync must run first: until it does, the accessors return null or false and most
 * other methods do nothing. Stream and overlay callbacks from the caster update the IsRecording,
 * IsStreaming and IsStreamingStarting flags, forward status to the in-game layer and re-raise
 * StreamEvent and RecordingStart. Snapshots open an overlay channel to the game window and block
 * on a ManualResetEvent until a fresh frame arrives.
 */
using Ixtelin.Component.FPSServiceEx.Native;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.Models.Native;
using Ixtelin.Component.FPSServiceEx.Native.NativeWrapper;
using NativeWrapper = Ixtelin.Component.FPSServiceEx.Native.NativeWrapper;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.FPS;
using System;
using Microsoft.Win32.SafeHandles;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using XSplitGameCasterLib;
using XSplitServicesFrameworkLib;
using DirectShowLib;
using VHMediaCOMLib;
using Size = Ixtelin.Component.FPSServiceEx.Models.Size;

using Ixtelin.Evnelia.Model.System;
namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    /// The COM objects and status flags are per instance, so code that reaches the class through
    /// Instance and code that builds its own instance with the public constructor do not share
    /// state.
    /// </summary>
    public class XSplitGameCasterEx
    {
        /// <summary>
        /// Created lazily by Instance, and read again inside the lock so that two racing threads
        /// still end up with one object.
        /// </summary>
        private static XSplitGameCasterEx instance;
        private static readonly object instanceLock = new object();
        /// <summary>
        /// Unlocked before the caster object is created in InitXsplitGameCaster, and held for the
        /// lifetime of the wrapper.
        /// </summary>
        private IVHFilterUnlock mediaLibUnlock;
        /// <summary>
        /// Null before InitXsplitGameCaster and again after Cleanup. Every accessor takes a local
        /// copy of this field and returns null or false while it is null, which is what makes calls
        /// made before initialisation harmless no-ops.
        /// </summary>
        private XSplitGameCaster _gamecasterObj = null;
        /// <summary>
        /// A new object is built for each CaptureImage call, and its frame callback is detached
        /// once a frame is taken or the wait times out.
        /// </summary>
        private XSplitGameSourceWebOverlayCustomObj xbocc = null;
        /// <summary>
        /// Created only when InitializeAsync runs without simplify. CaptureImage and
        /// DisconnectSnapshotAsync call it directly, so snapshots need the full initialisation.
        /// </summary>
        private XSplitGameSourceWebOverlay xboc = null;

        /// <summary>
        /// Also exists only in the full initialisation. StartRecordingAsync and StartStreaming
        /// dereference it without a null check, while the stop methods check for null first.
        /// </summary>
        private XSplitGameCasterCallbackObj callbackObj = null;
        /// <summary>
        /// Used only by CheckGameHandle to refresh the list of hooked games before each lookup; it
        /// is null in simplified mode.
        /// </summary>
        private XSplitGameSourceEnum xsplitGameSourceEnum = null;
        /// <summary>
        /// Created and configured only in the full initialisation path.
        /// </summary>
        private XSplitServicesMgr streamServiceMgr = null;

        /// <summary>
        /// IsStreaming becomes true in StartStreaming right after the enable write, and becomes
        /// false in StopStreamingAsync or when StartStreaming throws.
        /// </summary>
        public bool IsStreaming { get; private set; }
        /// <summary>
        /// IsRecording is set only by the recstarted callback, not by StartRecordingAsync, and is
        /// cleared in StopRecordingAsync's finally block whatever the write result was.
        /// </summary>
        public bool IsRecording { get; private set; }
        /// <summary>
        /// Guards against overlapping start and stop calls. StartRecordingAsync and
        /// StopRecordingAsync each reset their own flag in finally, so a failure cannot leave it
        /// stuck.
        /// </summary>
        public bool IsStartingRecording { get; private set; }
        public bool IsStopingRecording { get; private set; }

        /// <summary>
        /// Double-checked lock: the outer check skips the lock once the instance exists, and the
        /// inner check stops a second thread that waited on the lock from building another object.
        /// </summary>
        public static XSplitGameCasterEx Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                            instance = new XSplitGameCasterEx();
                    }
                }
                return instance;
            }
        }


        /// <summary>
        /// Last value sent to streaming\delay. When it is positive, StopStreamingAsync writes
        /// streaming\enable=0 a second time.
        /// </summary>
        private int _delay = 0;


        /// <summary>
        /// SpeakerStatus is changed only after a property write returns true. MicStatus.IsOpen is
        /// set by SetMicrophoneEnableAsync without checking the write result.
        /// </summary>
        public VolumeStatus SpeakerStatus { get; private set; }
        public VolumeStatus MicStatus { get; private set; }

        /// <summary>
        /// Set by the strmstarting callback and cleared by the recfailed, unsupported_video_codec,
        /// recstrmstopped and strmfailed callbacks. CheckWhetherStreamSuccess and those callbacks
        /// read it to decide whether a stream was under way.
        /// </summary>
        public bool IsStreamingStarting { get; private set; }
        /// <summary>
        /// ConsoleViewPortHandle and ConsoleViewOutputWnd are compared as strings with the hwnd
        /// attribute of game list entries in GetXsplitGame. ConsoleViewPid selects that console
        /// path, and it also relaxes the frame-size check in CaptureImage.
        /// </summary>
        public string ConsoleViewPortHandle { get; internal set; }
        public string ConsoleViewOutputWnd { get; internal set; }
        public int ConsoleViewPid { get; internal set; }
        /// <summary>
        /// Raised from the filerecording callback with the file path that the caster reports, and
        /// only when that path is not empty.
        /// </summary>
        public event EventHandler<string> RecordingStart;
        private void RaiseRecordingStart(string filePath)
        {
            // Copying the delegate into a local first means a handler that unsubscribes between
            // the null check and the call cannot cause a null dereference.
            var handle = RecordingStart;
            if (handle != null)
                handle(this, filePath);
        }
        /// <summary>
        /// Raised once for every stream callback, after any in-game notification. The arguments may
        /// be the replacement ones built in callbackObj_StreamEvent rather than those the caster
        /// sent.
        /// </summary>
        public event EventHandler<StreamEventArgs> StreamEvent;

        private void RaiseStreamEvent(StreamEventArgs e)
        {
            var handle = StreamEvent;
            if (handle != null)
                handle(this, e);
        }

        /// <summary>
        /// Only the check-and-set in CaptureImage runs under capturingLocker; clearing the flag
        /// happens outside the lock once the capture finishes.
        /// </summary>
        private bool isCapturing = false;
        private readonly object capturingLocker = new object();
        /// <summary>
        /// Last value written to game\custom-id. It is compared only for a debug message and is
        /// cleared when recording or streaming stops.
        /// </summary>
        private string _customId = null;
        /// <summary>
        /// Written as the resolution value to switch recording or streaming to automatic
        /// resolution.
        /// </summary>
        const string constAutomatic = "automatic";
        const string uniqueId = "{3744D37F-8E3D-4371-99AE-A6C743D6DDDB}";
        /// <summary>
        /// Filled only by the oncameraaspect overlay event. OpenWebcamAsync polls these fields
        /// until one of them is non-zero.
        /// </summary>
        int cameraWidth = 0;
        int cameraHeight = 0;
        /// <summary>
        /// Tick count taken just after ChannelConnect. The frame callback ignores frames while it
        /// is 0 or while their timestamp is older than it, so a frame buffered before the request
        /// is never saved.
        /// </summary>
        uint lastSnapshotRequestTick;
        /// <summary>
        /// Server end of the stderr redirect pipe. It is kept until Cleanup disposes it, which ends
        /// the reader thread's loop.
        /// </summary>
        private AnonymousPipeServerStream xsplitLogStream = null;
        private StreamWriter logWriter = null;
        /// <summary>
        /// A new Guid is made for each StartStreaming call, so a 30-second watchdog from an earlier
        /// attempt sees a different id and exits. lastStreamCode is cleared at the same time and
        /// refilled by rtmpcmd callbacks.
        /// </summary>
        private Guid lastStreamId;
        private string lastStreamCode = null;
        private String _waterMarkImagePath = null;
        /// <summary>
        /// Mirrors the last game\nogame-enable value written by ShowHideBRB. The start methods
        /// write 0 themselves when this is false.
        /// </summary>
        private bool isBRBShowed = false;
        /// <summary>
        /// Target pid of the running CheckGameHandle loop. StopCheckGameList sets -1 and
        /// GeneralCustomId overwrites it, and either change ends that loop. CaptureImage also
        /// compares it with ConsoleViewPid.
        /// </summary>
        private int currentPid;
        /// <summary>
        /// Makes a second StopStreamingAsync return false while a first one is still awaiting its
        /// writes.
        /// </summary>
        private bool isStreamStoping = false;
        /// <summary>
        /// Created on the first capture and then reused; each capture resets it before waiting.
        /// </summary>
        private ManualResetEvent mreSnapshot;
        /// <summary>
        /// One slot, so every caster call made through the accessors, and the release in Cleanup,
        /// runs one at a time.
        /// </summary>
        private SemaphoreSlim gameCasterSemaphoreSlim = null;
        public XSplitGameCasterEx()
        {
            SpeakerStatus = new VolumeStatus();
            MicStatus = new VolumeStatus();
            gameCasterSemaphoreSlim = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Log setup comes first so that PrintLog has a writer when the stderr redirect starts. The
        /// caster objects are created next, and the hotkey, tracking and capture switches are
        /// turned off before Init runs. Only the full path sets up the callback, overlay and
        /// enumerator objects; it also enables the custom hook and disables the camera before Init,
        /// and applies the preview settings after it.
        /// </summary>
        public async Task InitializeAsync(bool simplify = false, string logName = "Caster.log")
        {

            await InitializeXsplitLogAsync(logName);
            await InitXsplitGameCaster(simplify);
            await SetGamecasterProperty("hotkey\\overlay-enable", "0");
            await SetGamecasterProperty("hotkey\\others-enable", "0");
            await SetGamecasterProperty("custom\\tracking-enable", "0");
            await SetGamecasterProperty("custom\\capture-enable", "0");

            // Simplified mode switches off custom\gamecaster-enable and has no callback, overlay
            // or enumerator objects, so recording, streaming, snapshots and CheckGameHandle need
            // the full path.
            if (simplify)
            {
                await SetGamecasterProperty("game\\unique-id", uniqueId);
                await SetGamecasterProperty("custom\\gamecaster-enable", "0");
                // Init runs on the thread pool without taking the semaphore, so it is not
                // serialised with other property calls that start at the same moment.
                await Task.Run(() => { _gamecasterObj.Init(); });
            }
            else
            {
                await SetGamecasterProperty("game\\unique-id", uniqueId);
                await SetGamecasterProperty("custom\\watermark-enable", "0");
                // Native static call made between the unique-id write and Init.
                XSplitGameSource32Wrapper.XSplitGameSource_EnableCustomHook(true);
                await SetGamecasterProperty("camera\\enable", "0");
                await Task.Run(() => { _gamecasterObj.Init(); });
                await SetGamecasterProperty("custom\\html-enable", "0");
                await SetGamecasterProperty("camera\\preview-fps", "30");
                await SetGamecasterProperty("camera\\preview-vcamid", "razercam");
                streamServiceMgr = new XSplitServicesMgr();
                // The service manager takes its configuration from FPSService, so
                // FPSService.Instance must be usable before the full initialisation runs.
                streamServiceMgr.Configuration = FPSService.Instance.XConfiguration;
                Debug.WriteLine("Initialize XsplitGameCasterEx");
            }

        }

        /// <summary>
        /// Each run starts a fresh log by deleting any existing file of the same name. If opening
        /// the writer fails, logWriter stays null and PrintLog silently drops messages, but the
        /// stderr redirect is still attempted.
        /// </summary>
        private Task InitializeXsplitLogAsync(string logName)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (File.Exists(logName))
                        File.Delete(logName);
                    logWriter = new StreamWriter(logName);
                    logWriter.AutoFlush = true;
                }
                catch (Exception err)
                {
                    Debug.WriteLine("Casterlog Error " + err);
                }
                xsplitLogStream = InitializeXsplitLog();
            });
        }

        /// <summary>
        /// The semaphore is held while the objects are created. Accessors that start meanwhile
        /// still see _gamecasterObj as null and return at once without waiting. Any failure is
        /// logged and rethrown, and the semaphore is released in finally.
        /// </summary>
        private async Task InitXsplitGameCaster(bool simplify)
        {
            await gameCasterSemaphoreSlim.WaitAsync();
            try
            {
                await Task.Run(() =>
                {
                    mediaLibUnlock = new VHCOMMediaLibUnlock();
                    mediaLibUnlock.special_unlock("ixtelin", "YOUR-MEDIALIB-UNLOCK-KEY");
                    _gamecasterObj = new XSplitGameCaster();
                    if (!simplify)
                    {
                        xsplitGameSourceEnum = new XSplitGameSourceEnum();
                        xboc = new XSplitGameSourceWebOverlay();
                        callbackObj = new XSplitGameCasterCallbackObj();
                        // The handlers are attached before the callback object is handed to the
                        // caster, so no event is missed between registration and subscription.
                        callbackObj.StreamBandwidthUsage += callbackObj_StreamBandwidthUsageCallback;
                        callbackObj.StreamEvent += callbackObj_StreamEvent;
                        callbackObj.OverlayEvent += callbackObj_OverlayEvent;
                        _gamecasterObj.set_Object("callback", callbackObj);
                    }
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("InitXsplitGameCaster EX:{0}", ex));
                throw ex;
            }
            finally
            {
                gameCasterSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Points the process-wide stderr handle at the write end of an outbound anonymous pipe, so
        /// anything written to stderr in the process is captured. A background thread reads the
        /// inheritable client end and copies each line into the log. Returns null and disposes the
        /// pipe if the redirect or the thread start fails; otherwise it returns the server stream,
        /// which must stay alive for output to keep flowing.
        /// </summary>
        private AnonymousPipeServerStream InitializeXsplitLog()
        {
            AnonymousPipeServerStream _serverPipeStream = new AnonymousPipeServerStream(
                PipeDirection.Out, HandleInheritability.Inheritable);
            try
            {
                var serverSafePipeHandle = _serverPipeStream.SafePipeHandle;

                if (!NativeWrapper.Kernel32.SetStdHandle(NativeWrapper.Kernel32.StandardDevice.Error,
                    serverSafePipeHandle.DangerousGetHandle()))
                {
                    PrintLog("stderr redirect failed");
                    _serverPipeStream.Dispose();
                    return null;
                }

                PrintLog("stderr redirect OK");
                // The thread is a background thread so that a read still blocked at process exit
                // does not keep the process alive.
                var thread = new Thread(clientSafePipeHandle => RunRedirectPipeToTraceOutputLoop((SafePipeHandle)clientSafePipeHandle))
                {
                    IsBackground = true,
                    Name = "StdErrToTraceRedirectLoop"
                };
                PrintLog("stderr reader thread starting");
                thread.Start(_serverPipeStream.ClientSafePipeHandle);
                return _serverPipeStream;
            }
            catch (Exception _)
            {
                _serverPipeStream.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Runs on the redirect thread and copies each stderr line into the log with a "stderr: "
        /// prefix. It returns when ReadLine yields null, which happens once Cleanup disposes the
        /// server end.
        /// </summary>
        private void RunRedirectPipeToTraceOutputLoop(SafePipeHandle clientSafePipeHandle)
        {
            PrintLog("stderr reader thread started");
            try
            {
                // dispose of the client handle when we are done, to help prevent infinite blocking
                using (clientSafePipeHandle)
                using (var reader = new StreamReader(new AnonymousPipeClientStream(PipeDirection.In, clientSafePipeHandle)))
                {
                    PrintLog("stderr read loop started");
                    string line;

                    // read loop ends when the reader is disposed or we reach the end of the stream (i.e. the writer is disposed)
                    while (!clientSafePipeHandle.IsClosed &&
                        !clientSafePipeHandle.IsInvalid && (line = reader.ReadLine()) != null)
                    {
                        PrintLog("stderr: " + line);
                    }

                    PrintLog("stderr read loop ended");
                }
            }
            finally
            {
                PrintLog("stderr reader thread ending");
            }
        }

        /// <summary>
        /// Works on a local copy of logWriter so that Cleanup setting the field to null mid-call
        /// cannot cause a null dereference. Each line is the text followed by two spaces and the
        /// local time. A failed write goes only to debug output.
        /// </summary>
        private void PrintLog(string log)
        {
            if (string.IsNullOrEmpty(log))
                return;
            var tempWriter = logWriter;
            if (tempWriter == null)
                return;

            try
            {
                tempWriter.WriteLine(string.Format("{0}  {1}", log, DateTime.Now));
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("xPrintLog {0} {1}", log, ex));
            }
        }

        /// <summary>
        /// Async void handler for overlay events, so its exceptions are not returned to the caster.
        /// For oncameraaspect it first forwards the event in game and then parses the code as
        /// "width,height" with English number formatting, truncating to int. For example
        /// "1280.0,720.0" gives 1280 and 720. A code with fewer than two parts leaves the stored
        /// size unchanged.
        /// </summary>
        private async void callbackObj_OverlayEvent(object sender, OverlayEventArgs e)
        {
            switch (e.Event)
            {
                case "oncameraaspect":
                    await FPSManagerWrapper.NotifyInGameAsync("OverlayEvent", e);
                    string[] temp = e.Code.Split(',');
                    if (temp == null || temp.Length < 2)
                        break;
                    var enCultureInfo = CultureInfo.GetCultureInfo("en");
                    cameraWidth = (int)double.Parse(temp[0], enCultureInfo.NumberFormat);
                    cameraHeight = (int)double.Parse(temp[1], enCultureInfo.NumberFormat);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Teardown order matters: the game check loop is stopped and both webcam previews are
        /// closed while the caster still exists, because those steps need property writes. The COM
        /// objects are then released under the semaphore, and finally the stderr pipe and the log
        /// writer are closed. Errors are logged through FPSService and release the semaphore if its
        /// slot is taken.
        /// </summary>
        public async Task Cleanup()
        {
            try
            {
                Debug.WriteLine("Caster Cleanup0");
                StopCheckGameList();
                await CloseWebcam();
                await CloseWebcamInGame();
                Debug.WriteLine("Caster Cleanup0.1");
                await gameCasterSemaphoreSlim.WaitAsync();
                // Releasing inside the semaphore means no property call queued through the
                // accessors is running on the object while it is released.
                await Task.Run(() =>
                {
                    if (xboc != null)
                    {
                        Marshal.ReleaseComObject(xboc);
                        xboc = null;
                    }
                    Debug.WriteLine("Caster Cleanup0.2");

                    if (_gamecasterObj != null)
                    {
                        Marshal.ReleaseComObject(_gamecasterObj);
                        _gamecasterObj = null;
                    }
                    Debug.WriteLine("Caster Cleanup0.3");
                });
                gameCasterSemaphoreSlim.Release();
                Debug.WriteLine("Caster Cleanup0.4");
                // Disposing the server pipe end gives the reader thread end-of-stream, so its loop
                // ends.
                await Task.Run(() =>
                {
                    if (xsplitLogStream != null)
                    {
                        GC.KeepAlive(xsplitLogStream);
                        xsplitLogStream.Dispose();
                        xsplitLogStream = null;
                    }
                    if (logWriter != null)
                    {
                        logWriter.Flush();
                        logWriter.Dispose();
                        logWriter = null;
                    }
                });
                Debug.WriteLine("Caster Cleanup1");
            }
            catch (Exception ex)
            {
                if (gameCasterSemaphoreSlim.CurrentCount == 0)
                    gameCasterSemaphoreSlim.Release();

                FPSService.Instance.PrintLog("XsplitGameCasterEx Clieanup Ex" + ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Refreshes the game list for pid, picks the entry to use, then tidies its window name. An
        /// empty or missing list gives null, and a negative pid gives null without querying.
        /// </summary>
        public async Task<XsplitGame> GetXsplitGame(int pid)
        {
            if (pid < 0)
                return null;

            // only different if there are multiple wnds within one game process
            var tempGame = await Instance.GetXsplitGames(pid);
            if (tempGame != null && tempGame.Count > 0)
            {
                // because multiple games may have the same pid, we need to select the one with the "latest"
                // frame, and we assume that is the one the user is seeing right now.
                var orderByList = tempGame.OrderByDescending(m => m.lastframets).ToList();
                // Sorting by lastframets first means the chosen entry is the most recently
                // rendered one that has a window name, falling back to the most recent entry of
                // all. For example, with frame times 500 (no name) and 400 ("Main"), the entry at
                // 400 wins.
                var result = orderByList.FirstOrDefault(m => !string.IsNullOrEmpty(m.wndname));
                if (result == null)
                    result = orderByList[0];

                if (string.IsNullOrEmpty(result.wndname))
                {
                    // Process.GetProcessById throws if that process has exited, and nothing here
                    // catches it, so the exception reaches the caller.
                    var gameProcess = Process.GetProcessById(int.Parse(result.pid));
                    if (gameProcess != null)
                    {
                        result.wndname = gameProcess.ProcessName;
                    }
                }

                // The order matters: LolSpecialHandle reads and updates lastGameName, so it has to
                // see the name before SpecialGameHandle changes it.
                result.wndname = LolSpecialHandle(result.wndname); // special handling for LOL games
                result.wndname = SpecialGameHandle(result.wndname); // special handling for other games
                // special handling for the console, because it can only be using pid as handle (it does not generate
                // a game window)
                if (pid == ConsoleViewPid)
                {
                    // For the console process the capture handle is taken from the entry whose
                    // hwnd equals ConsoleViewPortHandle, otherwise from the one matching
                    // ConsoleViewOutputWnd. The window name is always replaced by a fixed title.
                    var targetGame = orderByList.FirstOrDefault(m => m.hwnd == ConsoleViewPortHandle);
                    if (targetGame != null)
                        result.handle = targetGame.handle;
                    else
                    {
                        targetGame = orderByList.FirstOrDefault(m => m.hwnd == ConsoleViewOutputWnd);
                        if (targetGame != null)
                            result.handle = targetGame.handle;
                    }

                    result.wndname = "Ixtelin Cortex Gamecaster";

                }

                return result;
            }

            return null;
        }
        // Below are special handling of game names.
        private string SpecialGameHandle(string wndname)
        {
            // A title whose lower-cased form starts with the fixed six-character prefix is cut to
            // its first six characters and keeps its own casing; any other title, or null, is
            // returned unchanged.
            if (wndname == null)
                return null;
            else if (wndname.ToLower().StartsWith("arma 3"))
            {
                return wndname.Substring(0, 6);
            }
            else
                return wndname;
        }

        private string LolSpecialHandle(string gameName)
        {
            // The three pairs map a launcher window title to a display name. The list is rebuilt
            // on every call.
            var lolGamePairList = new List<Tuple<string, string>>();
            lolGamePairList.Add(new Tuple<string, string>("PVP.net Client", "League of Legends"));
            lolGamePairList.Add(new Tuple<string, string>("Garena-LOL", "Garena-League of Legends"));
            lolGamePairList.Add(new Tuple<string, string>("PVP.net 客户端", "英雄联盟"));
            // When the fixed in-game client title arrives and the previous result was one of the
            // display names, that display name is kept. A launcher title followed by the client
            // title therefore reports the same name twice. Other titles are mapped through the
            // first column or passed through, and lastGameName is updated on every call.
            if (gameName == "League of Legends (TM) Client" && lastGameName != null)
            {
                var lolGamePair = lolGamePairList.FirstOrDefault(m => m.Item2 == lastGameName);
                if (lolGamePair != null)
                    gameName = lastGameName;
            }
            else
            {
                var lolGamePair = lolGamePairList.FirstOrDefault(m => m.Item1 == gameName);
                if (lolGamePair != null)
                    gameName = lolGamePair.Item2;
            }
            lastGameName = gameName;
            return gameName;
        }

        /// <summary>
        /// Reads game\list as XML and returns the children of the root element whose pid attribute
        /// parses to the requested pid. An empty property or a root without children gives null,
        /// while a list with no match gives an empty list. GetXsplitGame relies on this difference.
        /// </summary>
        public async Task<List<XsplitGame>> GetXsplitGames(int pid)
        {
            var result = new List<XsplitGame>();
            string xml = await GetGameCasterProperty("game\\list", true);
            if (string.IsNullOrEmpty(xml))
                return null;

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);
            Debug.WriteLine(string.Format("gamelist:---------------{0}", xml));
            XmlElement rootNode = (XmlElement)xmlDocument.FirstChild;
            XmlElement tempNode = (XmlElement)rootNode.FirstChild;
            if (tempNode == null)
                return null;
            XmlElement xmlNode = tempNode;
            do
            {
                // The next sibling is saved before the current node is processed. The loop then
                // moves on through that saved value and ends once it is null.
                xmlNode = (XmlElement)tempNode.NextSibling;
                int pidFromXml;
                bool isInt = int.TryParse(tempNode.GetAttribute("pid"), out pidFromXml);
                if (isInt && pidFromXml == pid)
                {
                    var tempItem = new XsplitGame();
                    tempItem.flags = tempNode.GetAttribute("flags");
                    // A missing or unparsable number becomes 0 through ConvertToDouble, so an
                    // entry without lastframets sorts last in GetXsplitGame.
                    tempItem.fpsCapture = ConvertToDouble(tempNode.GetAttribute("fpsCapture"));
                    tempItem.fpsRender = ConvertToDouble(tempNode.GetAttribute("fpsRender"));
                    tempItem.GapiType = tempNode.GetAttribute("GapiType");
                    tempItem.handle = tempNode.GetAttribute("handle");
                    tempItem.height = tempNode.GetAttribute("height");
                    tempItem.hwnd = tempNode.GetAttribute("hwnd");
                    tempItem.lastframets = ConvertToDouble(tempNode.GetAttribute("lastframets"));
                    tempItem.pid = tempNode.GetAttribute("pid");
                    tempItem.width = tempNode.GetAttribute("width");
                    tempItem.wndname = tempNode.GetAttribute("wndname");
                    result.Add(tempItem);
                }
            } while ((tempNode = xmlNode) != null);
            return result;
        }
        /// <summary>
        /// Unlike the size parsers elsewhere, this uses the current culture, and any parse failure,
        /// including null, yields 0.
        /// </summary>
        private double ConvertToDouble(string str)
        {
            double temp;
            bool isDouble = double.TryParse(str, out temp);
            if (isDouble)
                return temp;
            return 0;
        }
        /// <summary>
        /// Writes a single in-game overlay item for the watermark image. The path is XML-escaped
        /// for the attribute, and pos lists start x, start y, end x and end y as fractions of the
        /// frame. The default 0.64,0.79,1,1 covers the area from 64% across and 79% down to the
        /// bottom-right corner. The path is also stored in _waterMarkImagePath.
        /// </summary>
        public async Task SetWatermarkAsync(String waterMarkImagePath, WatermarkPosition waterPosition = null)
        {
            _waterMarkImagePath = waterMarkImagePath;
            string format = "<ingame>\r\n   <item file=\"{0}\" config=\"\" pos=\"{1}\" visible=\"1\" keep-aspect=\"1\" />\r\n</ingame>";
            var position = "0.64,0.79,1,1";
            if (waterPosition != null)
                position = string.Format("{0},{1},{2},{3}", waterPosition.StartX, waterPosition.StartY, waterPosition.EndX, waterPosition.EndY);
            string xml = string.Format(format, System.Security.SecurityElement.Escape(waterMarkImagePath), position);
            await SetGamecasterProperty("game\\ingame", xml);
        }
        /// <summary>
        /// The break image is stretched over the whole frame (0,0,1,1) while keeping its aspect
        /// ratio. This only sets the image; ShowHideBRB switches it on and off.
        /// </summary>
        public async Task SetBRBAsync(string imagePath)
        {
            string format = "<nogame>\r\n   <item file=\"{0}\" config=\"\" pos=\"0,0,1,1\" visible=\"1\" keep-aspect=\"1\"  />\r\n</nogame>";
            string xml = string.Format(format, System.Security.SecurityElement.Escape(imagePath));
            await SetGamecasterProperty("game\\nogame", xml);
        }
        /// <summary>
        /// A call that requests the state already shown does nothing. Hiding while recording or
        /// streaming waits one second before the write. isBRBShowed is updated only after the write
        /// succeeds.
        /// </summary>
        public async Task ShowHideBRB(bool isShow)
        {
            if (isBRBShowed == isShow)
                return;

            if (!isShow && (IsRecording || IsStreaming))
            {
                await Task.Delay(1000);
            }

            await SetGamecasterProperty("game\\nogame-enable", isShow ? "1" : "0");

            isBRBShowed = isShow;
            Debug.WriteLine("ShowHideBRB");

        }
        /// <summary>
        /// Async void, so callers cannot await it. A pid that does not parse or a failed write is
        /// only logged. Setting currentPid here also ends any CheckGameHandle loop waiting on a
        /// different pid. For pid "1234" and handle "5678", the value written is pid="1234"
        /// handle="5678".
        /// </summary>
        public async void GeneralCustomId(XsplitGame xsplitGame)
        {
            try
            {
                currentPid = int.Parse(xsplitGame.pid);
                string customId = string.Format("pid=\"{0}\" handle=\"{1}\"", xsplitGame.pid, xsplitGame.handle);
                if (_customId != customId)
                    Debug.WriteLine("CustomId Changed:" + customId);
                await SetGamecasterProperty("game\\custom-id", customId);
                _customId = customId;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("GeneralCustomId Ex:{0}", ex));
            }

        }

        public async Task SetRecordingAutomodeConfig(List<string> encoderList)
        {
            // x264 is offered only for a Pro activation, and, when an encoder list is given, only
            // if some name in it starts with "x264". openh264 is offered whenever the list is null
            // or contains an "openh264" name. A Pro user with list ["openh264_1"] gets x264="0"
            // openh264="1".
            var activInfo = FPSService.Instance.GetActivationInfoSync();

            bool enableX264 = activInfo != null && activInfo.IsPro;
            bool enableOpenh264 = true;
            if (encoderList != null)
            {
                enableX264 = enableX264 && encoderList.FirstOrDefault(m => m.StartsWith("x264")) != null;
                enableOpenh264 = enableOpenh264 && encoderList.FirstOrDefault(m => m.StartsWith("openh264")) != null;
            }

            string xml = string.Format("<configuration>" +
                                       "<pingtest enable=\"1\" maxcount=\"4\" maxerrors=\"10\" maxduration=\"2500\" threshold720=\"100\" repeat=\"1\" />" +
                                       "<bwtest enable=\"0\" duration=\"5000\" params=\"\" />" +
                                       "<cputest duration=\"5000\" />" +
                                       "<codec x264=\"{0}\" quicksync=\"1\" nvenc=\"1\" vce=\"1\" openh264=\"{1}\" />" +
                                       "</configuration>", enableX264 ? "1" : "0",
                                       enableOpenh264 ? "1" : "0");

            await SetGamecasterProperty("recording\\automode-config", xml);
        }
        /// <summary>
        /// Splits the comma-separated encoder property into names. An empty result, a missing
        /// caster or any error gives null rather than an empty list.
        /// </summary>
        public async Task<List<string>> GetEncoderListAsync()
        {
            try
            {
                Debug.WriteLine("GetEncoderList:--1");
                var temp = await GetGameCasterProperty("encoder-name-list-avail", true);
                Debug.WriteLine("GetEncoderList:--2" + temp);
                if (string.IsNullOrEmpty(temp))
                    return null;
                var result = temp.Split(',');
                if (result == null)
                    return null;

                return result.ToList();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("GetEncoderList Error:" + ex);
                return null;
            }
        }

        public async Task SetRecordingFPSAsync(int fps)
        {
            // Clamped to 5–60 before writing, so 0 becomes 5 and 120 becomes 60.
            if (fps < 5)
                fps = 5;

            if (fps > 60)
                fps = 60;

            await SetGamecasterProperty("recording\\fps", fps.ToString());
        }
        /// <summary>
        /// Parses the property in the current culture. If parsing fails, or the caster is not
        /// initialised, the result is 0.
        /// </summary>
        public async Task<int> GetRecordingFPS()
        {
            var temp = await GetGameCasterProperty("recording\\fps", true);
            double result;
            var isInt = double.TryParse(temp, out result);
            return (int)result;
        }
        public async Task SetRecordingResolutionAsync(Evnelia.Model.FPS.Resolution resolution)
        {
            // The enum name is lower-cased with "resolution" removed, so Resolution1440P would
            // give "1440p". Three members are then replaced with explicit values: two width,height
            // pairs and "original".
            var videoResolution = resolution.ToString().ToLower().Replace("resolution", "");
            if (resolution == Evnelia.Model.FPS.Resolution.Resolution1440P)
            {
                videoResolution = "2560,1440";
            }
            else if (resolution == Evnelia.Model.FPS.Resolution.Resolution2160P)
            {
                videoResolution = "3840,2160";
            }
            else if (resolution == Evnelia.Model.FPS.Resolution.Resolution3072)
            {
                videoResolution = "original";
            }

            await SetGamecasterProperty("recording\\resolution", videoResolution);
        }
        public async Task SetRecordingAutoModeAsync()
        {

            await SetGamecasterProperty("recording\\resolution", constAutomatic);
        }
        public async Task SetRecordingQualityAsync(Quality quality)
        {
            // Lower-casing would give "ultrahigh" and "veryhigh", so those two members are written
            // in the mixed-case spelling instead; every other member is its lower-cased name.
            var temp = quality.ToString().ToLower();
            if (quality == Quality.UltraHigh)
                temp = "ultraHigh";
            if (quality == Quality.VeryHigh)
                temp = "veryHigh";
            await SetGamecasterProperty("recording\\encoder-settings", temp);
        }

        internal async Task SetRecordingEncoder(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            Debug.WriteLine("SetRecordingEncoder: " + name);
            await SetGamecasterProperty("recording\\encoder-name", name);
        }
        /// <summary>
        /// Returns true, not false, when a recording is already starting or running or a stream is
        /// live, so callers treat that as success. IsRecording is not set here; it waits for the
        /// recstarted callback. A null game, a name that becomes empty after sanitising, or any
        /// exception gives false.
        /// </summary>
        internal async Task<bool> StartRecordingAsync(XsplitGame xsplitGame, string videoSaveDirectory)
        {
            if (xsplitGame == null)
                return false;

            if ((IsStartingRecording || IsRecording || IsStreaming))
            {
                Debug.WriteLine(string.Format("StartRecord Failed IsRecording:{0},{1},{2}", IsStartingRecording, IsRecording, IsStreaming));
                return true;
            }
            IsStartingRecording = true;
            try
            {
                string gameName = xsplitGame.wndname;
                gameName = FPSService.Instance.RemoveInvalidChars(gameName);
                if (string.IsNullOrEmpty(gameName))
                    return false;

                // The sanitised window name becomes a sub-folder with a trailing backslash, for
                // example C:\Videos plus "Game" gives C:\Videos\Game\.
                string recordDirectory = Path.Combine(videoSaveDirectory, gameName) + "\\";


                //**Extremely important.** Make sure _recordingOutputFilelocation is the ACTUAL directory you want to
                // put videos, because ***I've been informed that XSplit will delete ALL contents in this directory,
                // before recording starts***. So please consider this very seriously before setting this directory.
                //Important - END

                if (!Directory.Exists(recordDirectory))
                    Directory.CreateDirectory(recordDirectory);

                // With the break screen not in use, the no-game overlay is switched off so it does
                // not appear in the recording.
                if (!isBRBShowed)
                {
                    await SetGamecasterProperty("game\\nogame-enable", "0");
                }

                await SetGamecasterProperty("recording\\path", recordDirectory);

                // Removing before adding keeps exactly one subscription; removing a handler that
                // is not attached does nothing. This also re-attaches the handler after a stop
                // called with removeCallBack.
                callbackObj.StreamEvent -= callbackObj_StreamEvent;
                callbackObj.StreamEvent += callbackObj_StreamEvent;
                await SetGamecasterProperty("recording\\enable", "1");

                Debug.WriteLine("StartRecord Complete");
                return true;
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("StartRecordAsync Error:" + ex.Message);
                return false;
            }
            finally
            {
                IsStartingRecording = false;
            }
        }

        /// <summary>
        /// Polls every 100 ms, refreshing the enumerator before each lookup, until a game entry for
        /// pid appears or currentPid changes. A pid of 0 or below skips the loop and returns null,
        /// and a non-numeric pid throws from int.Parse.
        /// </summary>
        internal async Task<XsplitGame> CheckGameHandle(string pid)
        {
            XsplitGame result = null;
            var tempPid = int.Parse(pid);
            currentPid = tempPid;
            while (tempPid > 0 && currentPid == tempPid)
            {
                xsplitGameSourceEnum.UniqueID = uniqueId;
                // EnumUpdate's small footprint makes it necessary to call it multiple times to get the latest info
                xsplitGameSourceEnum.EnumUpdate((uint)tempPid);
                Debug.WriteLine(string.Format("CheckGame  pid:{0}", tempPid));
                result = await GetXsplitGame(tempPid);
                if (result != null)
                {
                    break;
                }
                await Task.Delay(100);
            }
            Debug.WriteLine(string.Format("CheckGame End  pid:{0}", tempPid));
            return result;
        }
        internal void StopCheckGameList()
        {
            // -1 never equals a real pid, so the next check ends the CheckGameHandle loop.
            currentPid = -1;
        }
        internal async Task StopRecordingAsync(bool removeCallBack = false)
        {
            // The handler is detached before the state checks, so a caller asking for removal gets
            // it even when nothing is recording.
            if (removeCallBack && callbackObj != null)
                callbackObj.StreamEvent -= callbackObj_StreamEvent;

            if (IsStopingRecording || !IsRecording)
                return;

            // Write errors are only logged. The finally block clears IsRecording anyway, so the
            // flag reads as stopped even if the caster did not stop.
            IsStopingRecording = true;
            try
            {
                await SetGamecasterProperty("recording\\enable", "0");
                _customId = null;
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("StopRecordingAsync Error:" + ex.Message);
            }
            finally
            {
                IsStopingRecording = false;
                IsRecording = false;
            }
        }

        internal async Task SetStreamingEncoder(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;

            await SetGamecasterProperty("streaming\\encoder-name", name);
        }
        public async Task SetStreamingResolutionAsync(Evnelia.Model.FPS.Resolution resolution)
        {
            // Unlike recording, no enum member gets a special value here; every member becomes its
            // lower-cased name without "resolution".
            var streamingResolution = resolution.ToString().ToLower().Replace("resolution", "");

            await SetGamecasterProperty("streaming\\resolution", streamingResolution);
        }
        public async Task SetStreamingAutoModeAsync()
        {
            await SetGamecasterProperty("streaming\\resolution", constAutomatic);
        }
        internal async Task SetStreamingQualityAsync(Quality quality)
        {


            var temp = quality.ToString().ToLower();
            if (quality == Quality.UltraHigh)
                temp = "ultraHigh";
            if (quality == Quality.VeryHigh)
                temp = "veryHigh";
            await SetGamecasterProperty("streaming\\encoder-settings", temp);

        }
        public async Task SetStreamingFPS(int fps)
        {
            // Same 5–60 clamp as the recording frame rate.
            if (fps < 5)
                fps = 5;

            if (fps > 60)
                fps = 60;

            await SetGamecasterProperty("streaming\\fps", fps.ToString());
        }
        public async Task SetStreamingCopyToLocalAsync(bool copy)
        {
            // Turns local recording of the stream on or off.
            await SetGamecasterProperty("streaming\\recording-enable", copy ? "1" : "0");
            Debug.WriteLine("SetStreamingCopyToLocalAsync:" + copy);
        }


        /// <summary>
        /// Unlike StartRecordingAsync, a busy state returns false. The streaming automode config
        /// and the recording path are written before the enable, because the enable write starts
        /// the stream. A new stream id is made just before it so the watchdog can tell attempts
        /// apart. Any exception clears IsStreaming and returns false.
        /// </summary>
        internal async Task<bool> StartStreaming(XsplitGame xsplitGame, string videoSaveDirectory, Resolution? resolution = null)
        {
            try
            {
                if (IsStreaming || IsRecording || IsStartingRecording)
                {
                    Debug.WriteLine("StartStreaming False IsStreaming || IsRecording || IsStartingRecording");
                    return false;
                }

                if (xsplitGame == null || string.IsNullOrEmpty(xsplitGame.wndname))
                {
                    Debug.WriteLine("StartStreaming False GameName Null");
                    return false;
                }

                string gameName = FPSService.Instance.RemoveInvalidChars(xsplitGame.wndname);
                string recordDirectory = Path.Combine(videoSaveDirectory, gameName) + "\\";
                if (!Directory.Exists(recordDirectory))
                    Directory.CreateDirectory(recordDirectory);

                if (!isBRBShowed)
                {
                    await SetGamecasterProperty("game\\nogame-enable", "0");
                }

                await OverrideStreamingResolutionAsync(resolution);
                await SetGamecasterProperty("recording\\path", recordDirectory);

                Debug.WriteLine("StartedStreaming1");

                callbackObj.StreamEvent -= callbackObj_StreamEvent;
                callbackObj.StreamEvent += callbackObj_StreamEvent;
                lastStreamId = Guid.NewGuid();
                lastStreamCode = null;
                await SetGamecasterProperty("streaming\\enable", "1");

                Debug.WriteLine("StartedStreaming2");
                IsStreaming = true;
                // Not awaited: the watchdog runs on its own and checks back after 30 seconds.
                CheckWhetherStreamSuccess(lastStreamId);

                return true;
            }
            catch (Exception ex)
            {
                IsStreaming = false;
                FPSService.Instance.PrintLog("StartStreamingAsync Error" + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Async void timer. After 30 s it acts only if streamID is still the latest attempt, the
        /// stream reached strmstarting, and no RTMP code has come in. In that case it stops the
        /// stream and tells the in-game layer rtmpError. For example, a start followed by
        /// strmstarting and no rtmpcmd callback within 30 s is stopped.
        /// </summary>
        private async void CheckWhetherStreamSuccess(Guid streamID)
        {
            await Task.Delay(30000);
            if (streamID != lastStreamId)
                return;
            if (IsStreaming && IsStreamingStarting)
            {
                if (string.IsNullOrEmpty(lastStreamCode))
                {
                    await StopStreamingAsync(false);
                    StreamEventArgs e = new StreamEventArgs("rtmpError", "rtmpError", "rtmpError");
                    await FPSManagerWrapper.NotifyInGameAsync("StreamingStatusChanged", e);
                }
            }
        }

        /// <summary>
        /// Returns false when a stop is already running or nothing is streaming. Exceptions from
        /// the writes propagate; the finally block clears isStreamStoping, but IsStreaming then
        /// stays true and _customId is not cleared.
        /// </summary>
        internal async Task<bool> StopStreamingAsync(bool removeCallBack = false)
        {
            if (removeCallBack && callbackObj != null)
                callbackObj.StreamEvent -= callbackObj_StreamEvent;

            if (isStreamStoping)
            {
                Debug.WriteLine("StopStreamingAsync false 0");
                return false;
            }

            if (!IsStreaming)
            {
                Debug.WriteLine("StopStreamingAsync false 1");
                return false;
            }
            isStreamStoping = true;
            try
            {
                await SetGamecasterProperty("streaming\\enable", "0");

                Debug.WriteLine("StopStreamingAsync");
                if (_delay > 0)
                {
                    await SetGamecasterProperty("streaming\\enable", "0");
                    Debug.WriteLine("StopStreamingAsync1");
                }
                IsStreaming = false;
            }
            finally
            {
                isStreamStoping = false;
            }
            _customId = null;
            return true;
        }

        /// <summary>
        /// _delay is stored before the write, so StopStreamingAsync's second disable still follows
        /// the requested delay even when this write throws and is only logged.
        /// </summary>
        internal async Task SetStreamingDelayAsync(int milliSeconds)
        {
            try
            {
                _delay = milliSeconds;
                await SetGamecasterProperty("streaming\\delay", milliSeconds.ToString());
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("SetStreamingDelayAsync Ex:" + ex);
            }

        }

        /// <summary>
        /// The property reads before the capture only feed debug output, and each one waits its
        /// turn on the semaphore. The blocking CaptureImage then runs on the thread pool, because
        /// it can wait up to ten seconds for a frame.
        /// </summary>
        public async Task<CaptureResult> CaptureImageAsync(string savePath, XsplitGame xsplitGame, ImageType imageType, Action call = null)
        {
            var temp = await GetGameCasterProperty("renderstat", true);
            Debug.WriteLine("renderstat：" + temp);
            temp = await GetGameCasterProperty("recording\\enable", true);
            Debug.WriteLine("recording\\enable：" + temp);
            temp = await GetGameCasterProperty("hotkey\\overlay-enable", true);
            Debug.WriteLine("hotkey\\overlay-enable：" + temp);
            temp = await GetGameCasterProperty("hotkey\\others-enable", true);
            Debug.WriteLine("hotkey\\others-enable：" + temp);
            temp = await GetGameCasterProperty("custom\\tracking-enable", true);
            Debug.WriteLine("custom\\tracking-enable：" + temp);
            temp = await GetGameCasterProperty("custom\\capture-enable", true);
            Debug.WriteLine("custom\\capture-enable：" + temp);

            temp = await GetGameCasterProperty("game\\list", true);
            Debug.WriteLine("game\\list：" + temp);
                        temp = await GetGameCasterProperty("recording\\fps", true);
            Debug.WriteLine("recording\\fps：" + temp);
            Debug.WriteLine("Configuration：" + (_gamecasterObj == null ? "" : _gamecasterObj.Configuration));
            var result = await Task.Run<CaptureResult>(() =>
            {

                return CaptureImage(savePath, xsplitGame, imageType, call);
            });
            return result;
        }
        /// <summary>
        /// Blocks the calling thread. Only one capture runs at a time; an overlapping call returns
        /// Capturing at once. It opens an overlay channel to the game's pid and window handle,
        /// waits up to ten seconds for a fresh frame that is large enough, saves it, and then
        /// disconnects and runs call. The result is Sucess when a frame was saved, Error on timeout
        /// and Exception on a null game or a thrown error.
        /// </summary>
        public CaptureResult CaptureImage(string savePath, XsplitGame xsplitGame, ImageType imageType, Action call = null)
        {
            if (xsplitGame == null)
            {

                Debug.WriteLine("CaptureImage Error handle==null");
                return CaptureResult.Exception;
            }
            lock (capturingLocker)
            {
                if (isCapturing)
                {
                    Debug.WriteLine("CaptureImage isCapturing");
                    return CaptureResult.Capturing;
                }
                isCapturing = true;
            }

            try
            {
                if (mreSnapshot == null)
                    mreSnapshot = new System.Threading.ManualResetEvent(false);
                string directory = Path.GetDirectoryName(savePath);
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                EventHandler<IXSplitGameSourceWebOverlayFrame> cbHandle = null;

                xbocc = new XSplitGameSourceWebOverlayCustomObj();
                // The handler keeps a reference to itself in cbHandle so it can detach after the
                // first accepted frame; that way only one image is written even if more frames
                // arrive.
                xbocc.FrameCB += cbHandle = (object sender, IXSplitGameSourceWebOverlayFrame frame) =>
                    {
                        try
                        {


                            uint width = 0;
                            uint height = 0;
                            uint targetWidth = 0;
                            uint targetHeight = 0;
                            Debug.WriteLine("GetSize1");
                            frame.GetSize(out width, out height);
                            Debug.WriteLine("GetSize2");
                            // If the game's width or height text does not parse, every frame is
                            // ignored and the capture ends as Error after the ten-second wait.
                            var ok = uint.TryParse(xsplitGame.width, out targetWidth);
                            if (!ok)
                                return;
                            ok = uint.TryParse(xsplitGame.height, out targetHeight);
                            if (!ok)
                                return;
                            Debug.WriteLine("GetSize3");
                            var bufferTime = frame.GetTimestamp();
                            // Frames from any process other than the console view must be at least
                            // the game's reported size; for example a 960x540 frame is skipped
                            // when the game reports 1920x1080. Any frame is also skipped if no
                            // request is active or it predates the request.
                            if ((currentPid != ConsoleViewPid && (width < targetWidth || height < targetHeight)) || (lastSnapshotRequestTick == 0 || bufferTime < lastSnapshotRequestTick))
                            {
                                return;
                            }
                            xbocc.FrameCB -= cbHandle;
                            DoCaptureImage(frame, savePath, imageType);
                            mreSnapshot.Set();
                        }
                        catch (Exception ex)
                        {
                            FPSService.Instance.PrintLog("CaptureImage FrameCB Exception" + ex.Message);
                        }
                    };
                Debug.WriteLine(string.Format("ChannelConnect pid:{0} | handle:{1} | {2}", xsplitGame.pid, xsplitGame.handle, DateTime.Now));
                // The pid and handle strings are parsed as uint and ulong here, so a value that is
                // not numeric throws into the outer catch and gives Exception.
                xboc.ChannelConnect("",
                    uint.Parse(xsplitGame.pid), ulong.Parse(xsplitGame.handle),
                    2, 0, 0, xbocc, uniqueId);
                // The request tick is taken after connecting, and the event is reset just before
                // the wait, so only frames produced after the connect can signal it.
                lastSnapshotRequestTick = NativeWrapper.Kernel32.GetTickCount();
                mreSnapshot.Reset();
                var captured = mreSnapshot.WaitOne(10000);
                xbocc.FrameCB -= cbHandle;
                // The disconnect is started but not awaited, so the method returns without waiting
                // for the channel to close.
                DisconnectSnapshotAsync();
                lastSnapshotRequestTick = 0;
                if (call != null)
                    call();
                isCapturing = false;
                return captured ? CaptureResult.Sucess : CaptureResult.Error;
            }
            catch (Exception ex)
            {
                isCapturing = false;
                FPSService.Instance.PrintLog("CaptureImage Exception" + ex.Message);
                return CaptureResult.Exception;
            }
        }
        /// <summary>
        /// Async void, so errors from the frame read and the bitmap build reach no caller. The
        /// current camera frame is read as 32-bit premultiplied BGRA, so the stride is 4 bytes
        /// times the width; a 640-pixel-wide frame has 2560-byte rows. Rotating 180° and then
        /// mirroring horizontally amounts to a vertical flip, which puts the first stored row at
        /// the bottom.
        /// </summary>
        public async void CaptureVideoImage(string savePath, ImageType imageType)
        {
            string directory = Path.GetDirectoryName(savePath);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            IXSplitGameCasterCamera frame;
            try
            {
                var temp = await GetGameCasterObject("currentframe");
                frame = temp as IXSplitGameCasterCamera;
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("get_Object currentframe ex:" + ex);
                return;
            }
            if (frame != null)
            {
                int data = 0;
                int dataLength = 0;
                int height = 0;
                int width = 0;
                frame.get_PictureSize(out width, out height);
                frame.get_PictureData(out data, out dataLength);

                PixelFormat pixelFormat = PixelFormats.Pbgra32;
                int bytesPerPixel = (pixelFormat.BitsPerPixel + 7) / 8;
                int stride = bytesPerPixel * width;
                BitmapSource imageSource = BitmapSource.Create(width, height,
                    96, 96, pixelFormat, null, (IntPtr)data, dataLength, stride);
                imageSource = new TransformedBitmap(imageSource, new RotateTransform(180));
                imageSource = new TransformedBitmap(imageSource, new ScaleTransform(-1, 1));
                Marshal.ReleaseComObject(frame);
                SavePicture(imageSource, savePath, imageType);
            }

        }

        #region Audio

        internal async Task SetSpeakerEnableAsync(bool enable)
        {
            // SetGamecasterProperty returns false only when the caster does not exist yet, so the
            // stored status changes only once a write has been sent.
            var isOk = await SetGamecasterProperty("speaker\\enable", enable ? "1" : "0");
            if (!isOk)
                return;
            SpeakerStatus.IsOpen = enable;
        }
        internal async Task SetMicrophoneVolumeAsync(int volume)
        {
            // Clamped to 0–100, so -5 is sent as 0 and 150 as 100, and the stored volume matches
            // what was sent.
            if (volume < 0)
                volume = 0;
            if (volume > 100)
                volume = 100;
            var isOk = await SetGamecasterProperty("microphone\\volume", volume.ToString());
            if (!isOk)
                return;
            MicStatus.Volume = volume;
        }
        internal async Task SetSpeakerVolumeAsync(int volume)
        {
            if (volume < 0)
                volume = 0;
            if (volume > 100)
                volume = 100;
            var isOk = await SetGamecasterProperty("speaker\\volume", volume.ToString());
            if (!isOk)
                return;
            SpeakerStatus.Volume = volume;
        }
        internal async Task SetSpeakerAsync(Speaker speaker)
        {
            if (speaker == null)
                return;

            await SetGamecasterProperty("speaker\\device", speaker.Id);

        }

        /// <summary>
        /// Returns active speakers with a "None" entry always added at index 0. An entry is marked
        /// selected when its id equals the configured device, or, if the configuration is
        /// "default", when it has all three Default* attributes; only their presence counts, not
        /// their values. If nothing matched, "None" is marked. A missing list or any error gives
        /// null.
        /// </summary>
        public async Task<List<Speaker>> GetSpeakerListAsync()
        {
            var result = new List<Speaker>();
            bool hasSelected = false;
            try
            {
                string xml = await GetGameCasterProperty("speaker\\list", true);
                if (string.IsNullOrEmpty(xml))
                    return null;

                string selectedSpeaker = await GetGameCasterProperty("speaker\\device", true);

                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);

                XmlNodeList items = document.FirstChild.ChildNodes;
                if (items != null)
                {
                    foreach (XmlNode item in items)
                    {
                        Speaker temp = new Speaker();
                        temp.Name = GetAttributeValue(item, "name");
                        temp.Adapter = GetAttributeValue(item, "adapter");
                        temp.Adapterdev = GetAttributeValue(item, "adapterdev");
                        temp.Id = GetAttributeValue(item, "id");
                        temp.DataFlow = GetAttributeValue(item, "DataFlow");
                        temp.State = GetAttributeValue(item, "State");
                        temp.DSoundGuid = GetAttributeValue(item, "DSoundGuid");
                        temp.WaveId = GetAttributeValue(item, "WaveId");

                        temp.DefaultConsole = GetAttributeValue(item, "DefaultConsole");
                        temp.DefaultMultimedia = GetAttributeValue(item, "DefaultMultimedia");
                        temp.DefaultCommunication = GetAttributeValue(item, "DefaultCommunication");
                        //只要启用的！
                        if (string.IsNullOrEmpty(temp.State) || temp.State.ToLower() != "active")
                        {
                            continue;
                        }

                        if (temp.DefaultConsole != null && temp.DefaultMultimedia != null
                            && temp.DefaultCommunication != null && selectedSpeaker == "default")
                        {
                            hasSelected = true;
                            temp.IsSelected = true;
                        }

                        if (temp.Id == selectedSpeaker)
                        {
                            hasSelected = true;
                            temp.IsSelected = true;
                        }

                        result.Add(temp);
                    }
                }

                result.Insert(0, new Speaker { Id = "none", Name = "None" });
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("GetSpeakerListAsync Error" + ex.Message);
                return null;
            }
            // Count is at least 1 here because "None" was always inserted, so a list with no match
            // always ends with "None" selected.
            if (!hasSelected && result.Count > 0)
                result[0].IsSelected = true;
            return result;
        }

        internal async Task SetMicrophoneAsync(Microphone microphone)
        {
            if (microphone == null)
                return;

            await SetGamecasterProperty("microphone\\device", microphone.Id);

        }
        /// <summary>
        /// Same rules as GetSpeakerListAsync applied to the microphone properties. The raw XML is
        /// kept outside the try block so that a parse failure can log it.
        /// </summary>
        internal async Task<List<Microphone>> GetMicrophoneListAsync()
        {
            string xml = null;
            bool hasSelected = false;
            var result = new List<Microphone>();
            try
            {
                xml = await GetGameCasterProperty("microphone\\list", true);
                if (string.IsNullOrEmpty(xml))
                    return null;
                string selectedMicrophone = await GetGameCasterProperty("microphone\\device", true);

                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);

                XmlNodeList items = document.FirstChild.ChildNodes;
                if (items != null)
                {
                    foreach (XmlNode item in items)
                    {
                        Microphone temp = new Microphone();
                        temp.Name = GetAttributeValue(item, "name");
                        temp.Adapter = GetAttributeValue(item, "adapter");
                        temp.Adapterdev = GetAttributeValue(item, "adapterdev");
                        temp.Id = GetAttributeValue(item, "id");
                        temp.DataFlow = GetAttributeValue(item, "DataFlow");
                        temp.State = GetAttributeValue(item, "State");
                        temp.DSoundGuid = GetAttributeValue(item, "DSoundGuid");
                        temp.WaveId = GetAttributeValue(item, "WaveId");

                        temp.DefaultConsole = GetAttributeValue(item, "DefaultConsole");
                        temp.DefaultMultimedia = GetAttributeValue(item, "DefaultMultimedia");
                        temp.DefaultCommunication = GetAttributeValue(item, "DefaultCommunication");
                        //只要启用的！
                        if (string.IsNullOrEmpty(temp.State) || temp.State.ToLower() != "active")
                        {
                            continue;
                        }

                        if (temp.DefaultConsole != null && temp.DefaultMultimedia != null
                            && temp.DefaultCommunication != null && selectedMicrophone == "default")
                        {
                            temp.IsSelected = true;
                            hasSelected = true;
                        }

                        if (temp.Id == selectedMicrophone)
                        {
                            temp.IsSelected = true;
                            hasSelected = true;
                        }
                        result.Add(temp);
                    }
                }
                result.Insert(0, new Microphone { Id = "none", Name = "None" });
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog(string.Format("GetMicrophoneListAsync Error:{0},xml:{1}", ex.Message, xml));
                return null;
            }
            if (!hasSelected && result.Count > 0)
                result[0].IsSelected = true;
            return result;
        }
        /// <summary>
        /// Unlike the speaker setters, the write result is not checked, so MicStatus.IsOpen changes
        /// even when no caster exists.
        /// </summary>
        internal async Task SetMicrophoneEnableAsync(bool enable)
        {
            await SetGamecasterProperty("microphone\\enable", enable ? "1" : "0");
            MicStatus.IsOpen = enable;
        }
        #endregion


        #region webcam
        public bool IsOpenWebcamOutGame { get; private set; }
        public bool IsOpenWebcamInGame { get; private set; }
        /// <summary>
        /// When the out-of-game preview is already open, it returns the last reported camera size.
        /// Otherwise it attaches the preview to the given window and polls every 100 ms until the
        /// overlay event reports a size or CloseWebcam clears the flag. A caster that is not
        /// initialised gives null, and closing during the wait gives 0x0.
        /// </summary>
        public async Task<Size> OpenWebcamAsync(string windowhandler)
        {
            if (IsOpenWebcamOutGame)
                return new Size(cameraWidth, cameraHeight);

            var isOk = await SetGamecasterProperty("camera\\preview-fps", "30");
            if (!isOk)
                return null;

            await SetGamecasterProperty("camera\\preview-wnd", windowhandler);
            IsOpenWebcamOutGame = true;
            while ((cameraWidth == 0 && cameraHeight == 0) && IsOpenWebcamOutGame)
            {
                await Task.Delay(100);
            }
            Debug.WriteLine("OpenWebcam1");
            return new Size(cameraWidth, cameraHeight);
        }
        /// <summary>
        /// Writing "0" detaches the preview window. Errors are swallowed, and the flag then stays
        /// true.
        /// </summary>
        internal async Task CloseWebcam()
        {
            try
            {
                if (IsOpenWebcamOutGame)
                {
                    await SetGamecasterProperty("camera\\preview-wnd", "0");
                    IsOpenWebcamOutGame = false;
                    Debug.WriteLine("CloseWebcam1");
                }
            }
            catch (Exception ex)
            {
            }

        }

        internal async Task OpenWebcamAsyncEx()
        {
            try
            {
                if (!IsOpenWebcamInGame)
                {
                    await SetGamecasterProperty("camera\\preview", "1");
                    Debug.WriteLine("OpenWebcam2");
                    IsOpenWebcamInGame = true;
                }
            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Unlike CloseWebcam, a failed write still clears the flag, so a later open will try
        /// again.
        /// </summary>
        internal async Task CloseWebcamInGame()
        {
            try
            {
                if (IsOpenWebcamInGame)
                {
                    await SetGamecasterProperty("camera\\preview", "0");
                    Debug.WriteLine("CloseWebcam2");
                    IsOpenWebcamInGame = false;
                }
            }
            catch (Exception ex)
            {
                IsOpenWebcamInGame = false;
            }

        }


        public async Task<List<Webcam>> GetWebcamsAsync()
        {
            var temp = await GetCameraListAsync();
            if (temp == null)
                return null;

            // Devices whose key contains the fixed hardware ID, compared case-insensitively, are
            // left out here and returned by GetVideoCards instead.
            return temp.Where(m => !m.Key.ToUpperInvariant().Contains("VID_1532&PID_0D00")).ToList();
        }
        public async Task<List<Webcam>> GetVideoCards()
        {

            var temp = await GetCameraListAsync();
            if (temp == null)
                return null;

            // A capture card must match the hardware ID and also have a display name containing
            // the fixed lower-case word. The input connector types are read once through
            // DirectShow, and that single list object is assigned to every matching card.
            var result = temp.Where(m => m.Key.ToUpperInvariant().Contains("VID_1532&PID_0D00")).ToList();
            result = result.Where(m => m.Value != null && m.Value.ToLower().Contains("ixtelin")).ToList();

            if (result.Count > 0)
            {
                var inputTypes = await Task.Run<List<PhysicalConnectorType>>(() =>
                {
                    return Instance.ListVideoCardInputTypes();
                });
                List<string> tempTypes = null;
                if (inputTypes != null)
                    tempTypes = inputTypes.Select(m => m.ToString()).ToList();
                result.ForEach(m => m.InputTypes = tempTypes);
            }
            return result;
        }

        /// <summary>
        /// Builds Webcam entries from the key and value attributes of camera\list. Entries matching
        /// any of the four fixed key or name prefixes are dropped, and others whose key or name has
        /// the fixed vendor or depth token are flagged with IsRealSense. A missing key or value
        /// attribute throws, which turns the whole result into null.
        /// </summary>
        internal async Task<List<Webcam>> GetCameraListAsync()
        {
            var result = new List<Webcam>();
            try
            {
                string xml = await GetGameCasterProperty("camera\\list", true);
                if (string.IsNullOrEmpty(xml))
                    return null;

                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);

                XmlNodeList items = document.FirstChild.ChildNodes;
                if (items != null)
                {
                    foreach (XmlNode item in items)
                    {
                        var temp = new Webcam();
                        temp.Key = item.Attributes["key"].Value;
                        temp.Value = item.Attributes["value"].Value;
                        if (temp.Key.StartsWith(@"@DEVICE:PNP:\\?\USB#VID_8086&PID_0A66&MI_02#", StringComparison.InvariantCultureIgnoreCase) ||
                            temp.Key.StartsWith(@"@DEVICE:PNP:\\?\USB#VID_8086&PID_0AA5&MI_02#", StringComparison.InvariantCultureIgnoreCase) ||
                            temp.Value.StartsWith("Intel(R) RealSense(TM) 3D Camera Virtual Driver", StringComparison.InvariantCultureIgnoreCase) ||
                            temp.Value.StartsWith("Intel(R) RealSense(TM) Camera SR300 Virtual Driver", StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }
                        else
                        {
                            if ((temp.Key != null && temp.Key.ToLower().Contains("ven_8086")) || (temp.Value != null && temp.Value.ToString().ToLower().Contains("realsense")))
                            {
                                temp.IsRealSense = true;
                            }
                            result.Add(temp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("GetWebcamsAsync Error" + ex.Message);
                return null;
            }

            return result;
        }
        internal async Task<bool> GetWebcamRealSenseAvailable()
        {
            string result = await Instance.GetGameCasterProperty("camera\\checkrealsenseavailable", true);
            // Only the exact text "1" counts as available.
            return result.Equals("1");
        }
        public async Task SetWebcamAsync(string device)
        {
            await SetGamecasterProperty("camera\\device", device);
            Debug.WriteLine("SetWebcam:" + device);
        }
        /// <summary>
        /// Both methods write the same chromakey-enable property, so mode 1 and mode 2 replace each
        /// other, and turning either off writes 0 and clears both.
        /// </summary>
        internal async Task SetWebcamChromakeyEnableAsync(bool enable)
        {
            await SetGamecasterProperty("camera\\chromakey-enable", enable ? "1" : "0");
            Debug.WriteLine("SetWebcamChromakeyEnable");
        }
        internal async Task SetWebcamRealsensemodeAsync(bool enable)
        {
            try
            {
                await SetGamecasterProperty("camera\\chromakey-enable", enable ? "2" : "0");
                Debug.WriteLine("SetWebcamChromakeyEnable");
            }
            catch
            {
                Debug.WriteLine("SetWebcamChromakeyEnable failed");
            }

        }


        internal async Task SetWebcamChromaThresholdAsync(int chromaThreshold)
        {
            // Clamped to the byte range 0–255, so 300 is sent as 255.
            if (chromaThreshold < 0)
                chromaThreshold = 0;
            if (chromaThreshold > 255)
                chromaThreshold = 255;

            await SetGamecasterProperty("camera\\chromakey-threshold", chromaThreshold.ToString());
            Debug.WriteLine("SetWebcamChromaThreshold");
        }

        internal async Task SetWebcamChromakeyPrimaryColorAsync(PrimaryColor color)
        {
            // The enum is written as its numeric value, not its name.
            await SetGamecasterProperty("camera\\chromakey-primary-color", ((int)color).ToString());
            Debug.WriteLine("SetWebcamChromakeyPrimaryColor");
        }
        #endregion

        #region videoCard

        //Get input types list
        public List<DirectShowLib.PhysicalConnectorType> ListVideoCardInputTypes()
        {
            // Lists the connector type of each crossbar input pin that lies strictly between 0 and
            // Audio_Tuner. In DirectShow the audio connector types start at Audio_Tuner, so this
            // keeps only video inputs. Returns null when no matching capture device is present.
            var pPhysicalConnectorTypes = new List<DirectShowLib.PhysicalConnectorType>();

            int inputPinCount;
            int outputPinCount;
            DirectShowLib.IAMCrossbar crossbar = InitDS(out inputPinCount,out outputPinCount);
            if (crossbar == null)
                return null;
            int pOutIndexRelated = -1;
            for (int i = 0; i < inputPinCount; i++)
            {
                DirectShowLib.PhysicalConnectorType pType = DirectShowLib.PhysicalConnectorType.Audio_Tuner;
                crossbar.get_CrossbarPinInfo(true, i, out pOutIndexRelated, out pType);
                if (pType > 0 && pType < DirectShowLib.PhysicalConnectorType.Audio_Tuner)
                    pPhysicalConnectorTypes.Add(pType);
            }

            return pPhysicalConnectorTypes;
        }

        /// <summary>
        /// Builds a filter graph with the first video input device whose path contains the fixed
        /// hardware ID, then asks a capture graph builder for a crossbar upstream of it.
        /// get_PinCounts reports output pins first, so the out parameters are passed in that order.
        /// Returns null, with both counts 0, when no such device exists.
        /// </summary>
        public IAMCrossbar InitDS(out int inputPinCount, out int outputPinCount)
        {
            inputPinCount = outputPinCount = 0;
            IGraphBuilder graphBuilder = new FilterGraph() as IGraphBuilder;

            //creates device object for first capture device
            DsDevice captureDevice = null;

            foreach (DsDevice dd in DsDevice.GetDevicesOfCat(DirectShowLib.FilterCategory.VideoInputDevice))
            {
                if (dd.DevicePath.ToUpperInvariant().Contains("VID_1532&PID_0D00"))
                {
                    captureDevice = dd;
                    break;
                }
            }
            if (captureDevice == null)
                return null;
            Guid iBaseFilter = typeof(IBaseFilter).GUID;
            object deviceFilter;

            captureDevice.Mon.BindToObject(null, null, ref iBaseFilter, out deviceFilter);

            var baseFilter = deviceFilter as IBaseFilter;

            graphBuilder.AddFilter(baseFilter, "Source");

            //creates capture graph builder 
            ICaptureGraphBuilder2 captureGraphBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
            captureGraphBuilder.SetFiltergraph(graphBuilder);

            object crossbarObject;
            captureGraphBuilder.FindInterface(FindDirection.UpstreamOnly, null,
                baseFilter, typeof(IAMCrossbar).GUID, out crossbarObject);

            IAMCrossbar crossbar = crossbarObject as IAMCrossbar;

            crossbar.get_PinCounts(out outputPinCount, out inputPinCount);
            return crossbar;

        }


        /// <summary>
        /// Chooses the first video-type output pin and the input pin whose connector type name
        /// equals inputType. If no name matches, the last video-type input pin is used. The chosen
        /// pair is routed when CanRoute returns 0. A second route is then tried with the
        /// related-pin indices left by the last get_CrossbarPinInfo call of each loop. Calls with
        /// an empty name or no capture device return without routing.
        /// </summary>
        public void SelectVideoCardInputType(string inputType)
        {
            Debug.WriteLine(string.Format("SelectVideoCardInputType:{0}", inputType));
            if (string.IsNullOrEmpty(inputType))
                return;

            int inputPinCount;
            int outputPinCount;
            DirectShowLib.IAMCrossbar crossbar = InitDS(out inputPinCount, out outputPinCount);
            if (crossbar == null)
            {
                Debug.WriteLine(string.Format("SelectVideoCardInputType:{0} returned,crossbar==null", inputType));
                return;
            }
            int pOutIndexRelated = -1;
            int pInIndexRelated = -1;
            int pInIndex = -1;
            int pOutIndex = -1;
            int videoInputPIndex = -1;

            for (int i = 0; i < outputPinCount; i++)
            {
                DirectShowLib.PhysicalConnectorType pType = DirectShowLib.PhysicalConnectorType.Audio_Tuner;
                crossbar.get_CrossbarPinInfo(false, i, out pInIndexRelated, out pType);
                if (pType > 0 && pType < DirectShowLib.PhysicalConnectorType.Audio_Tuner)
                { 
                    videoInputPIndex = i;
                    break; 
                }
            }
            int routedIndexIN;
            // The value read here is not used later; the routing below does not depend on it.
            crossbar.get_IsRoutedTo(videoInputPIndex, out routedIndexIN);
            for (int i = 0; i < inputPinCount; i++)
            {
                DirectShowLib.PhysicalConnectorType pType = DirectShowLib.PhysicalConnectorType.Audio_Tuner;
                crossbar.get_CrossbarPinInfo(true, i, out pOutIndexRelated, out pType);
                if (pType > 0 && pType < DirectShowLib.PhysicalConnectorType.Audio_Tuner)
                {
                    pInIndex = i;
                    if (pType.ToString() == inputType)
                    { 
                        break; 
                    }
                }
            }

            Debug.WriteLine(string.Format("pOutIndex:{0},pInIndex:{1},pOutIndexRelated:{2},pInIndexRelated:{3}",videoInputPIndex,pInIndex,pInIndexRelated,pOutIndexRelated));
            Debug.WriteLine(string.Format("crossbar.Route0  pOutIndex:{0},pInIndex:{1}", videoInputPIndex, pInIndex));
            if (crossbar.CanRoute(videoInputPIndex, pInIndex) == 0)
            {
                int res = crossbar.Route(videoInputPIndex, pInIndex);
                Debug.WriteLine(string.Format("crossbar.Route1 result:{0}", res));
            }
            int out_InputPinIndex=-1;
            int isRouted = crossbar.get_IsRoutedTo(videoInputPIndex, out out_InputPinIndex);
            Debug.WriteLine(string.Format("crossbar.Route2 isRouted:{0},pOutIndex:{1},out_InputPinIndex:{2}", isRouted, videoInputPIndex, out_InputPinIndex));

            Debug.WriteLine(string.Format("crossbar.Route3 pOutIndexRelated:{0},pInIndexRelated:{1}", pOutIndexRelated, pInIndexRelated));
            if (crossbar.CanRoute(pOutIndexRelated, pInIndexRelated) == 0)
            {
                int res1 = crossbar.Route(pOutIndexRelated, pInIndexRelated);
                Debug.WriteLine(string.Format("crossbar.Route4 result:{0}", res1));
            }

            isRouted = crossbar.get_IsRoutedTo(pOutIndexRelated, out out_InputPinIndex);
            Debug.WriteLine(string.Format("crossbar.Route5 isRouted:{0},pOutIndexRelated:{1},out_InputPinIndex:{2}", isRouted, pOutIndexRelated, out_InputPinIndex));

        }



        #endregion




        /// <summary>
        /// Async void handler for all caster stream events. Each case may stop recording or
        /// streaming, replace the arguments, and decide whether the in-game layer is told.
        /// StreamEvent is raised at the end for every event, whether or not in-game notification
        /// happened.
        /// </summary>
        private async void callbackObj_StreamEvent(object sender, StreamEventArgs e)
        {
            bool needNotifyInGame = false;
            switch (e.EventType)
            {
                case StreamingEventType.rtmpcmd:
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(e.Code);

                    // An rtmpcmd code is an XML invoke message, and the value attribute of its
                    // child named code is stored in lastStreamCode. Any non-empty value stops the
                    // 30-second watchdog from treating the stream as failed.
                    var codeNode = xmlDocument.SelectNodes("/invoke/value[@type='3']/value[@name='code']");
                    if (codeNode != null && codeNode.Count > 0)
                    {
                        lastStreamCode = GetAttributeValue(codeNode[0], "value");
                        //for example , the name been used. BadName.
                        if (lastStreamCode == "NetStream.Publish.BadName")
                        {
                            await StopStreamingAsync(false);
                            e = new StreamEventArgs("rtmpError", "rtmpError", "rtmpError");
                            needNotifyInGame = true;
                        }
                    }

                    break;
                // IsRecording becomes true only here, when the caster confirms recording started,
                // not when StartRecordingAsync returns.
                case StreamingEventType.recstarted:
                    needNotifyInGame = true;
                    IsRecording = true;
                    break;
                case StreamingEventType.filerecording:
                    {

                        if (string.IsNullOrEmpty(e.Code))
                        {
                            break;
                        }
                        string recordPath = e.Code;
                        RaiseRecordingStart(recordPath);
                    }
                    break;
                case StreamingEventType.diskwritefailure_rec:
                case StreamingEventType.diskwritefailure_strm:
                    {
                        // Both the recording and the streaming disk-write failure stop a running
                        // recording, and the in-game layer is told in either case.
                        if (IsRecording)
                        {
                            await StopRecordingAsync(true);
                        }
                        needNotifyInGame = true;
                        break;
                    }
                case StreamingEventType.unsupported_video_codec:
                case StreamingEventType.recfailed:
                    {
                        // The arguments are replaced with recstrmstopped even when neither flag is
                        // set, so StreamEvent subscribers always see a stop for these failures.
                        e = new StreamEventArgs("recstrmstopped", "recstrmstopped", "");
                        if (IsStreamingStarting)
                        {
                            IsStreamingStarting = false;
                            await StopStreamingAsync(true);
                            needNotifyInGame = true;
                        }
                        if (IsRecording)
                        {
                            await StopRecordingAsync(true);
                            needNotifyInGame = true;
                        }
                        break;
                    }
                case StreamingEventType.recstrmstopped:
                    {
                        if (IsStreamingStarting)
                        {
                            IsStreamingStarting = false;
                            await StopStreamingAsync(true);
                            needNotifyInGame = true;
                        }
                        if (IsRecording)
                        {
                            await StopRecordingAsync(true);
                            needNotifyInGame = true;
                        }
                        break;
                    }
                case StreamingEventType.strmstarting:
                    IsStreamingStarting = true;
                    needNotifyInGame = true;
                    break;
                case StreamingEventType.strmstarted:
                    needNotifyInGame = true;
                    break;
                case StreamingEventType.strmfailed:
                    {
                        // IsStreamingStarting is cleared before the stop so that the
                        // CheckWhetherStreamSuccess timer will not act on this attempt.
                        IsStreamingStarting = false;
                        await StopStreamingAsync(true);
                        needNotifyInGame = true;
                        break;
                    }
                case StreamingEventType.init_exception:
                    // The init exception is passed on with one fixed text as event type, name and
                    // code.
                    e = new StreamEventArgs("rtmp:init exception:strm:0", "rtmp:init exception:strm:0", "rtmp:init exception:strm:0");
                    needNotifyInGame = true;

                    break;
                case StreamingEventType.strmconnected:
                    needNotifyInGame = true;

                    break;
                case StreamingEventType.strmpublished:
                    needNotifyInGame = true;

                    break;
                case StreamingEventType.strmrestarting:
                    needNotifyInGame = true;
                    break;
            }

            if (needNotifyInGame)
            {
                await FPSManagerWrapper.NotifyInGameAsync("StreamingStatusChanged", e);
            }
            RaiseStreamEvent(e);
        }
        /// <summary>
        /// Bandwidth reports are written only to debug output.
        /// </summary>
        private void callbackObj_StreamBandwidthUsageCallback(object sender, string e)
        {
            Debug.WriteLine(string.Format("callbackObj_StreamBandwidthUsageCallback:{0}", e));

        }

        /// <summary>
        /// A missing attribute gives null instead of throwing; the device list code relies on this
        /// for its Default* presence checks.
        /// </summary>
        private string GetAttributeValue(XmlNode item, string propertyName)
        {
            XmlAttribute temp = item.Attributes[propertyName];
            if (temp == null)
                return null;
            return temp.Value;
        }

        /// <summary>
        /// Wraps the frame's raw 24-bit RGB buffer in a GDI+ bitmap and flips it vertically
        /// (Rotate180FlipX), so the first stored row ends up at the bottom. It then converts the
        /// bitmap to a WPF BitmapSource through an HBITMAP and saves it. The size comes from the
        /// frame unless both target sizes are given; the only caller here passes neither.
        /// </summary>
        private void DoCaptureImage(IXSplitGameSourceWebOverlayFrame frame, string savePath, ImageType imageType,
            uint? targetWidth = null, uint? targetHeight = null)
        {
            BitmapSource imageSource = null;
            uint width = 0;
            uint height = 0;
            if (targetWidth == null && targetHeight == null)
                frame.GetSize(out width, out height);
            else
            {
                width = targetWidth.Value;
                height = targetHeight.Value;
            }
            Debug.WriteLine(string.Format("frame.GetSize width:{0} | height:{1} | {2}", width, height, DateTime.Now));
            var data = frame.GetData();
            // Each 24-bit row is padded to a multiple of four bytes. For a width of 1366, 1366*3 =
            // 4098, and 4098 + 3 masked with ~3 gives 4100.
            int stride = (int)((((width * 3U) + 3U) & ~3U));
            using (var bitmap = new System.Drawing.Bitmap((int)width, (int)height, stride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, data))
            {
                bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
                var hbitmap = bitmap.GetHbitmap();
                try
                {
                    imageSource = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("DoCaptureImage" + ex);
                }
                finally
                {
                    // The HBITMAP from GetHbitmap is a GDI object, and DeleteObject frees it even
                    // when the conversion fails.
                    GDI32.DeleteObject(hbitmap);
                }
            }
            SavePicture(imageSource, savePath, imageType);
        }



        private BitmapSource GetResizedImage(ImageSource source, int width, int height, int margin)
        {
            // Draws the source into a rectangle inset by margin on every side of a width-by-height
            // bitmap at 96 DPI. For 200x100 with margin 10, the image fills 180x80 at (10,10).
            var rect = new Rect(margin, margin, width - margin * 2, height - margin * 2);
            var group = new DrawingGroup();
            RenderOptions.SetBitmapScalingMode(group, BitmapScalingMode.HighQuality);
            group.Children.Add(new ImageDrawing(source, rect));

            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
                context.DrawDrawing(group);

            var resizedImage = new RenderTargetBitmap(
                width, height,         // Resized dimensions
                96, 96,                // Default DPI values
                PixelFormats.Default); // Default pixel format
            resizedImage.Render(visual);
            return resizedImage;
        }
        /// <summary>
        /// The encoder is chosen from imageType, and the file at savePath is created or
        /// overwritten. Errors while writing go only to debug output, so callers cannot tell
        /// whether the file was saved.
        /// </summary>
        private void SavePicture(BitmapSource imageSource, string savePath, ImageType imageType)
        {
            BitmapEncoder encoder = null;
            switch (imageType)
            {
                case ImageType.Bmp:
                    var bmpEncoder = new BmpBitmapEncoder();
                    encoder = bmpEncoder;
                    break;
                case ImageType.Jpeg:
                    var jpgEncoder = new JpegBitmapEncoder();
                    encoder = jpgEncoder;
                    break;
                case ImageType.Png:
                    var pngEncoder = new PngBitmapEncoder();
                    encoder = pngEncoder;
                    break;
            }
            var frame = BitmapFrame.Create(imageSource);
            encoder.Frames.Add(frame);
            try
            {
                using (FileStream fs = new FileStream(savePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    encoder.Save(fs);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("GameCaster SavePicture Ex:{0}", ex));
            }
        }


        /// <summary>
        /// Calling ChannelConnect with null and zero arguments closes the snapshot channel that
        /// CaptureImage opened. Failures are only logged, and the task is not awaited by
        /// CaptureImage.
        /// </summary>
        private Task DisconnectSnapshotAsync()
        {
            return Task.Run(() =>
            {
                try
                {
                    xboc.ChannelConnect(null, 0, 0, 2, 0, 0, null, null);
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("DisconnectSnapshot Exception" + ex.Message);
                }
            });
        }

        /// <summary>
        /// Reads gopdrop from the first RTMP stream node and frmcoded from the first channel stat
        /// node of the statistics XML. A missing node, missing attribute, bad number or absent
        /// caster gives null.
        /// </summary>
        internal async Task<StreamingStatistics> GetStreamingStatistics()
        {
            StreamingStatistics result = new StreamingStatistics();
            try
            {
                string xml = await GetGameCasterProperty("statistics", true);

                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);
                result.Frmdropped = int.Parse(document.SelectNodes("/stat/channel/rtmpstat/stream")[0].Attributes["gopdrop"].Value);
                result.Frmcoded = int.Parse(document.SelectNodes("/stat/channel/stat")[0].Attributes["frmcoded"].Value);

                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        internal async Task OverrideStreamingResolutionAsync(Resolution? resolution)
        {
            try
            {
                var activInfo = FPSService.Instance.GetActivationInfoSync();

                // A null resolution makes ToString return an empty string, and that value is used
                // only when resolution has a value.
                var videoResolution = resolution.ToString().ToLower().Replace("resolution", "");

                var encoderList = await GetEncoderListAsync();
                bool enableX264 = activInfo != null && activInfo.IsPro;
                bool enableOpenh264 = true;
                if (encoderList != null)
                {
                    enableX264 = enableX264 && encoderList.FirstOrDefault(m => m.StartsWith("x264")) != null;
                    enableOpenh264 = enableOpenh264 && encoderList.FirstOrDefault(m => m.StartsWith("openh264")) != null;
                }

                string xml = string.Format("<configuration>" +
                                     "<pingtest enable=\"1\" maxcount=\"4\" maxerrors=\"10\" maxduration=\"2500\" threshold720=\"100\" repeat=\"1\" />" +
                                     "<bwtest enable=\"0\" duration=\"5000\" params=\"\" />" +
                                     "<cputest duration=\"5000\" />" +
                                     "<codec x264=\"{0}\" quicksync=\"1\" nvenc=\"1\" vce=\"1\" openh264=\"{1}\" />" +
                                     "</configuration>", enableX264 ? "1" : "0", enableOpenh264 ? "1" : "0");
                // With a resolution given, the same configuration also carries a params element
                // that pins the streaming resolution; otherwise automode picks it. The codec flags
                // follow the same Pro and encoder-list rules as SetRecordingAutomodeConfig.
                if (resolution != null)
                    xml = string.Format("<configuration><pingtest enable=\"1\" maxcount=\"4\" maxerrors=\"10\" maxduration=\"2500\" threshold720=\"100\" repeat=\"1\" /><bwtest enable=\"0\" duration=\"5000\" params=\"\" /><cputest duration=\"5000\" />" +
                        "<params resolution=\"{0}\" />" +
                        "<codec x264=\"{1}\" quicksync=\"1\" nvenc=\"1\" vce=\"1\" openh264=\"{2}\" /></configuration>", videoResolution, enableX264 ? "1" : "0", enableOpenh264 ? "1" : "0");

                await SetGamecasterProperty("streaming\\automode-config", xml);
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("OverrideStreamingResolutionAsync:" + ex);
            }
        }

        /// <summary>
        /// The last name returned by LolSpecialHandle, used to keep a launcher's display name when
        /// the in-game client title appears.
        /// </summary>
        private string lastGameName;
        /// <summary>
        /// Works on a local copy of the caster so that Cleanup clearing the field mid-call cannot
        /// cause a null dereference. It waits for the semaphore, reads the indexer on the thread
        /// pool, and rethrows any COM error after logging it. printLog controls only the first and
        /// last debug lines; the line after the wait is always written.
        /// </summary>
        public async Task<string> GetGameCasterProperty(string parameter, bool printLog = true)
        {
            var gamecasterObj = _gamecasterObj;
            if (gamecasterObj == null)
                return null;
            string result = null;
            if (printLog)
                Debug.WriteLine(string.Format("GetGameCasterProperty0---[Parameter:{0}]---[Time:{1}]", parameter, DateTime.Now));
            await gameCasterSemaphoreSlim.WaitAsync();
            Debug.WriteLine(string.Format("GetGameCasterProperty0.5---[Parameter:{0}]---[Time:{1}]", parameter, DateTime.Now));
            try
            {
                await Task.Run(() =>
                {
                    result = gamecasterObj[parameter];
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("GetGameCasterProperty Ex ：{0}", ex));
                throw ex;
            }
            finally
            {
                gameCasterSemaphoreSlim.Release();
            }


            if (printLog)
                Debug.WriteLine(string.Format("GetGameCasterProperty1---[Parameter:{0}]---[Result:{1}]---[Time:{2}]", parameter, result, DateTime.Now));
            return result;
        }

        /// <summary>
        /// Follows the same copy, wait, thread-pool and rethrow pattern as GetGameCasterProperty,
        /// but returns the named COM object from get_Object.
        /// </summary>
        public async Task<object> GetGameCasterObject(string objName)
        {
            var temp = _gamecasterObj;
            if (temp == null)
                return null;
            object result = null;
            Debug.WriteLine(string.Format("GetGameCasterObject0---[ObjName:{0}]---[Time:{1}]", objName, DateTime.Now));
            await gameCasterSemaphoreSlim.WaitAsync();
            Debug.WriteLine(string.Format("GetGameCasterObject0.5---[ObjName:{0}]---[Time:{1}]", objName, DateTime.Now));
            try
            {
                await Task.Run(() =>
                {
                    result = temp.get_Object(objName);
                });
            }
            catch (Exception ex)
            {

                Debug.WriteLine(string.Format("GetGameCasterObject Ex ：{0}", ex));
                throw ex;
            }
            finally
            {
                gameCasterSemaphoreSlim.Release();
            }


            Debug.WriteLine(string.Format("GetGameCasterObject1---[ObjName:{0}]---[Result:{1}]---[Time:{2}]", objName, result, DateTime.Now));
            return result;
        }

        /// <summary>
        /// Returns false only when the caster does not exist. A failed write throws instead, so
        /// callers that check the bool never see false for a rejected value.
        /// </summary>
        public async Task<bool> SetGamecasterProperty(string parameterName, string value)
        {
            var temp = _gamecasterObj;
            if (temp == null)
                return false;
            Debug.WriteLine(string.Format("SetGamecasterProperty0---[Parameter:{0}]---[Value:{1}]---[Time:{2}]", parameterName, value, DateTime.Now));
            await gameCasterSemaphoreSlim.WaitAsync();
            Debug.WriteLine(string.Format("SetGamecasterProperty0.5---[Parameter:{0}]---[Value:{1}]---[Time:{2}]", parameterName, value, DateTime.Now));
            try
            {
                await Task.Run(() =>
                {
                    temp[parameterName] = value;
                });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("SetGamecasterProperty Ex ：{0}", ex));
                throw ex;
            }
            finally
            {
                gameCasterSemaphoreSlim.Release();
            }


            Debug.WriteLine(string.Format("SetGamecasterProperty1---[Parameter:{0}]---[Value:{1}]---[Time:{2}]", parameterName, value, DateTime.Now));
            return true;
        }

        internal Task SendAudioToStreamOnlyAsync(bool isEnable)
        {
            return Task.Run(() =>
            {
            });
        }
        public async Task<Size> GetCaptureDeviceResolution()
        {
            try
            {
                // The console capture size comes as "width,height" and is parsed with English
                // number formatting and truncated, so "1920.0,1080.0" gives 1920x1080. A null
                // property or a bad number is caught and gives null.
                string temp = await Instance.GetGameCasterProperty("console\\device-resolution", true);
                var tempArray = temp.Split(',');
                if (tempArray == null || tempArray.Length < 2)
                    return null;

                var enCultureInfo = CultureInfo.GetCultureInfo("en");

                var tempWidth = (int)double.Parse(tempArray[0], enCultureInfo.NumberFormat);
                var tempHeight = (int)double.Parse(tempArray[1], enCultureInfo.NumberFormat);
                return new Size(tempWidth, tempHeight);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("GetCaptureDeviceResolution Error:" + ex);
                return null;
            }
        }



        internal async Task SendAudioToStreamOnlyMainAsync(bool isEnable)
        {
            // The stream-only volume is set to 100 only when enabling; disabling leaves the volume
            // unchanged.
            await SetGamecasterProperty("stream-only\\enable", isEnable ? "1" : "0");
            if (isEnable)
            {
                await SetGamecasterProperty("stream-only\\volume", "100");
            }
        }

        public async Task SendAudioToStreamOnlyConsoleAsync(bool isEnable)
        {
            await SetGamecasterProperty("console\\stream-only-enable", isEnable ? "1" : "0");
        }

        public async Task SetAudioToStreamOnlySpeakerAsync(Speaker speaker)
        {
            if (speaker == null)
                return;

            // Chooses the output device for the stream-only audio path; a null speaker is ignored.
            await SetGamecasterProperty("stream-only\\device", speaker.Id);
        }
    }



}
