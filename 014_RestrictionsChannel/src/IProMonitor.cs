/*
 * Defines the contract for claiming the premium feature: call one Init overload, then UsePro or
 * UnusePro, and listen to ProOccupiedEvent for another machine's claim.
 */
using System;
using System.Threading.Tasks;

namespace RestrictionsChannel
{
    /// <summary>
    /// Records the last requested operation; ProMonitor uses it to label subscription failures as
    /// subscribe or unsubscribe failures.
    /// </summary>
    public enum ProMonitorStatuses
    {
        UsePro,
        UnusePro,
    }

    public interface IProMonitor
    {
        /// <summary>
        /// Init with mac addrss
        /// </summary>
        /// <param name="remoteControllerUrl">remote controller address</param>
        void Init(
            string remoteControllerUrl, 
            string uuid, 
            string token, 
            string clientID,
            string macAddress);

        /// <summary>
        /// Init without mac addrss
        /// </summary>
        /// <param name="remoteControllerUrl">remote controller address</param>
        void Init(
           string remoteControllerUrl,
           string uuid, 
           string token, 
           string clientID);

        Task UsePro();

        Task UnusePro();

        event EventHandler ProOccupiedEvent;
    }
}
