/*
 * Adapts the chat callback interface to .NET events so consumers subscribe instead of implementing
 * the interface. Each callback method wraps its arguments in an event-args object and raises the
 * matching event. Three events cover communication messages, connection changes and raw message
 * data. When an event has no subscribers, the callback does nothing. Both args classes set their
 * properties only in the constructor.
 */
using System;
using XSplitServicesFrameworkLib;
namespace Ixtelin.Component.FPSServiceEx.Models.Native
{
    public class XSplitChatCallbackObj : IXSplitServicesChatCallback
    {
        public event EventHandler<CommEventArgs> CommEvent;

        public event EventHandler<ConnEventArgs> ConnEvent;

        public event EventHandler<string> RawConnEvent;

        /// <summary>
        /// Callback for a specific communication event.
        /// </summary>
        /// <param name="Event">Event name</param>
        /// <param name="Data">Event data</param>
        /// <param name="Sender">The sender of the message</param>
        /// <param name="Target">The recipient of the message</param>
        public void OnCommEvent(string Event, string Data, string Sender, string Target)
        {
            // Here and in the other callbacks, the delegate is copied to a local before the check.
            // This stops a subscriber that is removed on another thread between the null check and
            // the call from causing a null reference.
            var handler = CommEvent;
            if (handler != null)
                handler(this, new CommEventArgs(Event, Data, Sender, Target));
        }

        public void OnConnEvent(string Event, string Code, string Description)
        {
            var handler = ConnEvent;
            if (handler != null)
                handler(this, new ConnEventArgs(Event, Code, Description));
        }

        /// <summary>
        /// Raw data goes to RawConnEvent as a bare string rather than an args object.
        /// </summary>
        public void OnRawCommEvent(string Data)
        {
            var handler = RawConnEvent;
            if (handler != null)
                handler(this, Data);
        }




    }

    public class CommEventArgs : EventArgs
    {
        public string Event { get; private set; }
        public string Data { get; private set; }
        public string Sender { get; private set; }
        public string Target { get; private set; }

        public string Time { get; private set; }

        /// <summary>
        /// Time is optional, and OnCommEvent does not pass it, so the args that OnCommEvent creates
        /// carry a null Time.
        /// </summary>
        public CommEventArgs(string Event, string Data, string Sender, string Target, string time = null)
        {
            this.Event = Event;
            this.Data = Data;
            this.Sender = Sender;
            this.Target = Target;
            this.Time = time;
        }


    }

    public class ConnEventArgs : EventArgs
    {
        public string Event { get; private set; }
        public string Code { get; private set; }
        public string Description { get; private set; }

        public ConnEventArgs(string Event, string Code, string Description)
        {
            this.Event = Event;
            this.Code = Code;
            this.Description = Description;
        }
    }
}
