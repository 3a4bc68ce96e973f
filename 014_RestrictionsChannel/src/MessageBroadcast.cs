/*
 * Represents the broadcast a machine publishes to announce its address, converting to and from
 * JSON of the form {"msg_type": "cortex_broadcast", "mac_address": ...}.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RestrictionsChannel
{
	public class MessageBroadcast : MessageBase
	{
		public const string MessageTypeName = "cortex_broadcast";

		private string _macAddress;

		public MessageBroadcast()
		{
			MessageType = MessageTypeName;
		}

		public string MacAddress
		{
			get { return _macAddress; }
			set { _macAddress = value; }
		}

		public static bool CheckMessageType(JObject jObj)
		{
			// A missing msg_type casts to null and fails the comparison, so such a message is not
			// treated as a broadcast.
			return (string)jObj["msg_type"] == MessageTypeName;
		}

		public static MessageBroadcast FromJson(JObject jObj)
		{
			if (!CheckMessageType(jObj))
			{
				throw new Exception(string.Format("msg_type must be {0}.", MessageTypeName));
			}

			// A missing mac_address leaves MacAddress null.
			return new MessageBroadcast {
				_macAddress = (string)jObj["mac_address"],
			};
		}

		public JObject ToJson()
		{
			var jObj = new JObject();
			jObj.Add("msg_type", MessageTypeName);
			jObj.Add("mac_address", _macAddress);

			return jObj;
		}
	}
}
