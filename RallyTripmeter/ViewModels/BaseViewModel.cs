using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace RallyTripmeter.ViewModels
{
    /// <summary>
    /// Property change notification and the start-up hook shared by all view models.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual Task InitAsync()
        {
            return Task.CompletedTask;
        }

        protected void Raise(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises the change. An unchanged value is not raised unless
        /// <paramref name="forceRaise"/> is true, so views that format the value from other
        /// settings show it again.
        /// </summary>
        protected void RaiseAndUpdate<T>(ref T field, T value, [CallerMemberName] string propertyName = null,
            bool forceRaise = false)
        {
            if (!forceRaise && EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            Raise(propertyName);
        }
    }
}
