/*
 * Claims the premium feature for this machine over a publish/subscribe channel. Init stores the
 * server URL, token, client ID and hardware address. UsePro then lazily fetches channel
 * credentials through the remote controller, builds the Pubnub client, subscribes, and publishes a
 * broadcast carrying this machine's address. Incoming broadcasts reach SubscribeCallback, which
 * raises ProOccupiedEvent when the address differs. Failures in UsePro and UnusePro are never
 * thrown to the caller; they are reported through PrintLogEvent.
 */
using System;
using System.Management;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using PubNubMessaging.Core;

using RestrictionsChannel.Commons;
using RestrictionsChannel.RemoteControls;

namespace RestrictionsChannel
{
	public class ProMonitorLogEventArgs : EventArgs
	{
		private string _message;

		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}
	}

	public class ProMonitor : IProMonitor
	{
		private Pubnub _pubnub;
		private string _clientID;
		private string _macAddress;
		private string _uuid;
		private IRemoteController _remoteController;
		private ChannelInfo _channelInfo;
		/// <summary>
		/// Last requested operation, which SubscribeFailedCallback reads to say which operation
		/// failed.
		/// </summary>
		private ProMonitorStatuses _status;

		public event EventHandler ProOccupiedEvent;

		private void NotifyOfProOccupiedEvent()
		{
			// Copying the delegate to a local keeps a handler removed between the null check and
			// the call from causing a null dereference.
			var handler = ProOccupiedEvent;
			if (handler != null) { handler (this, EventArgs.Empty); }
		}

		public event EventHandler<ProMonitorLogEventArgs> PrintLogEvent;

		private void NotifyOfPrintLogEvent(string msg)
		{
			var handler = PrintLogEvent;
			if (handler != null)
			{
				handler(this, new ProMonitorLogEventArgs { Message = msg });
			}

			DebugHelper.Print(msg);
		}

		public ProMonitor()
		{
			_status = ProMonitorStatuses.UnusePro;
		}

		public void Init(string remoteControllerUrl, string uuid, string token, string clientID)
		{
			// Queries WMI adapter configurations and takes the MAC address of the first IP-enabled
			// adapter, throwing if none is found.
			var managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");

			var macAddress = string.Empty;

			foreach (var obj in managementClass.GetInstances())
			{
				if ((bool)obj["IPEnabled"])
				{
					macAddress = obj["MacAddress"].ToString();

					break;
				}
			}

			if (string.IsNullOrEmpty(macAddress))
			{
				throw new Exception("Get mac address failed.");
			}

			Init(remoteControllerUrl, uuid, token, clientID, macAddress);
		}

		public void Init(string remoteControllerUrl, string uuid, string token, string clientID, string macAddress)
		{
			// Must run before UsePro or UnusePro; without it the first of those logs "Not
			// initialized." and does nothing.
			_remoteController = new RemoteController();
			_remoteController.Init(remoteControllerUrl, token);

			_clientID = clientID;
			_macAddress = macAddress;
			_uuid = uuid;
		}

		public async Task UsePro()
		{
			// Status is set before any await, so a failure callback during this call is reported
			// as a subscribe failure.
			_status = ProMonitorStatuses.UsePro;

			try
			{
				await EnsureInitPubnub();

				// Unsubscribing first drops any subscription left by an earlier UsePro call before
				// subscribing again.
				_pubnub.Unsubscribe<string>(
					_channelInfo.ChannelName,
					SubscribeCallback,
					SubscribeConnectCallback,
					SubscribeDisconnectCallback,
					SubscribeFailedCallback
				);

				_pubnub.Subscribe<string>(
					_channelInfo.ChannelName,
					SubscribeCallback,
					SubscribeConnectCallback,
					SubscribeFailedCallback
				);

				// If this machine's own broadcast comes back on the subscription, its matching
				// address keeps it from raising ProOccupiedEvent.
				var msg = new MessageBroadcast { MacAddress = _macAddress };
				var jsonString = msg.ToJson().ToString(Newtonsoft.Json.Formatting.Indented);

				var result = _pubnub.Publish<string>(
					_channelInfo.ChannelName,
					jsonString,
					PublishCallback,
					PublishFailedCallback
				);

				// A false return is turned into an exception, which the catch below logs rather
				// than rethrows.
				if (!result)
				{
					throw new Exception("Publish failed.");
				}
			}
			catch (Exception ex)
			{
				NotifyOfPrintLogEvent(string.Format("UseProBase failed.\r\n{0}", ex));
			}
		}

		public async Task UnusePro()
		{
			_status = ProMonitorStatuses.UnusePro;

			try
			{
				await EnsureInitPubnub();
				_pubnub.Unsubscribe<string>(
					_channelInfo.ChannelName,
					SubscribeCallback,
					SubscribeConnectCallback,
					SubscribeDisconnectCallback,
					SubscribeFailedCallback
				);
			}
			catch (Exception ex)
			{
				NotifyOfPrintLogEvent(string.Format("UnuseProBase failed.\r\n{0}", ex));
			}
		}

		private async Task EnsureInitPubnub()
		{
			// The ChannelInfo and Pubnub client are both cached, so the server is contacted only
			// until a fetch succeeds.
			if(_pubnub != null) { return; }

			if(_channelInfo == null)
			{
				if(_remoteController == null) { throw new InvalidOperationException("Not initialized."); }

				try
				{
					_channelInfo = await _remoteController.GetChannel(_clientID, _macAddress);
				}
				catch (Exception ex)
				{
					throw new Exception("Get ChannelInfo from remote controller failed.", ex);
				}
			}

			_pubnub = new Pubnub(_channelInfo.PubKey, _channelInfo.SubKey);
			_pubnub.AuthenticationKey = _channelInfo.AuthKey;
		}

		private void SubscribeCallback(string msg)
		{
			DebugHelper.Print(msg);

			MessageBroadcast message = null;
			try
			{
				// The callback string is a JSON array whose first element is the published JSON
				// text, which is parsed a second time into an object.
				var jObj = JObject.Parse((string)JArray.Parse(msg)[0]);
				if(MessageBroadcast.CheckMessageType(jObj))
				{
					message = MessageBroadcast.FromJson(jObj);
				}
                else
                {
                    return;
                }
			}
			catch (Exception ex)
			{
				NotifyOfPrintLogEvent(string.Format("Parse json string failed.\r\nmsg:\r\n{0}\r\n{1}", msg, ex));
                return;
			}

			if (message != null)
			{
				// Only an address that differs, by exact case-sensitive comparison, signals that
				// another machine holds the feature.
				if (message.MacAddress != _macAddress)
				{
					NotifyOfProOccupiedEvent();
				}
			}
		}

		private void SubscribeConnectCallback(string msg)
		{
            DebugHelper.Print(msg);
		}

		private void SubscribeDisconnectCallback(string msg)
		{
            DebugHelper.Print(msg);
		}

		private void SubscribeFailedCallback(PubnubClientError error)
		{
			// One failure callback serves both subscribe and unsubscribe, so _status tells them
			// apart.
			switch (_status)
			{
				case ProMonitorStatuses.UsePro:
					NotifyOfPrintLogEvent(string.Format("Subscribe failed.\r\n{0}", error));
					break;
				case ProMonitorStatuses.UnusePro:
					NotifyOfPrintLogEvent(string.Format("Unsubscribe failed.\r\n{0}", error));
					break;
				default:
					NotifyOfPrintLogEvent(string.Format("Unkown subscribe operation failed.\r\n{0}", error));
					break;
			}
		}

		private void PublishCallback(string msg)
		{
		    DebugHelper.Print(msg);
		}

		private void PublishFailedCallback(PubnubClientError error)
		{
			NotifyOfPrintLogEvent(string.Format("Publish failed.\r\n{0}", error));
		}
	}
}
