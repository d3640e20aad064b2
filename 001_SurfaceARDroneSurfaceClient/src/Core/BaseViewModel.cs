/*
 * Base for view models that raise PropertyChanged so WPF bindings refresh; subclasses call the
 * string overload, which wraps the name in event args for the overridable overload.
 */
using System.ComponentModel;

namespace SurfaceARDrone.SurfaceClient.Core
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        protected internal void OnPropertyChanged(string p_sPropertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(p_sPropertyName));
        }
    }
}
