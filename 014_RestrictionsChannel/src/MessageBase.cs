/*
 * Base for channel messages; each subclass sets its own MessageType tag.
 */
namespace RestrictionsChannel
{
	public class MessageBase
	{
		private string _messageType;

		public string MessageType
		{
			get { return _messageType; }
			protected set { _messageType = value; }
		}
	}
}
