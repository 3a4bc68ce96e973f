/*
 * Holds the credentials the control server returns for one publish/subscribe channel: channel
 * name, auth key, publish and subscribe keys, and provider name. ProMonitor uses the keys to build
 * its Pubnub client and the channel name to subscribe and publish.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RestrictionsChannel.RemoteControls
{
    public class ChannelInfo
    {
        private string _channelName;
        private string _authKey;
        private string _pubKey;
        private string _subKey;
        private string _pubSubProvider;

        public string ChannelName
        {
            get { return _channelName; }
            set { _channelName = value; }
        }

        public string AuthKey
        {
            get { return _authKey; }
            set { _authKey = value; }
        }

        public string PubKey
        {
            get { return _pubKey; }
            set { _pubKey = value; }
        }

        public string SubKey
        {
            get { return _subKey; }
            set { _subKey = value; }
        }

        public string PubSubProvider
        {
            get { return _pubSubProvider; }
            set { _pubSubProvider = value; }
        }

        /// <summary>
        /// Maps the server's snake_case fields one to one; a missing field leaves its property null
        /// rather than throwing.
        /// </summary>
        public static ChannelInfo FromJson(JObject jObj)
        {
            return new ChannelInfo {
                _channelName = (string)jObj["channel"],
                _authKey = (string)jObj["auth_key"],
                PubKey = (string)jObj["publish_key"],
                _subKey = (string)jObj["subscribe_key"],
                _pubSubProvider = (string)jObj["pubsub_provider"],
            };
        }
    }
}
