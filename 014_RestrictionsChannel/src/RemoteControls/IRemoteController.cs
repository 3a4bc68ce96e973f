/*
 * Contract for fetching channel credentials; Init with a server URL and token must come before
 * GetChannel.
 */
using System.Threading.Tasks;

namespace RestrictionsChannel.RemoteControls
{
	public interface IRemoteController
	{
		void Init(string serverUrl, string token);

		Task<ChannelInfo> GetChannel(string clientID, string macAddress);
	}
}
