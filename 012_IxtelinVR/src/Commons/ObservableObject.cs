/*
 * Gives derived data classes a PropertyChanged event and a protected helper that raises it with
 * the changed property's name, so listeners can refresh.
 */
using System.ComponentModel;

namespace Ixtelin.VR.Commons
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            lock (this)
            {
                // The local copy stays non-null between the check and the call, even if the last
                // handler unsubscribes meanwhile.
                PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
                if (propertyChanged != null)
                {
                    // Handlers run synchronously on the caller's thread while the lock on this
                    // object is held.
                    propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }            
        }
    }
}
