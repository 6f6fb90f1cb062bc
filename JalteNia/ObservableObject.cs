/*
 * Base class that lets derived objects notify listeners of a property change by passing the
 * property's name to RaisePropertyChangedEvent.
 */
using System.ComponentModel;

namespace JalteNia
{
    public abstract class ObservableObject: INotifyPropertyChanged
    {
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            // The event is copied to a local so that the null check and the call use the same
            // handler.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
