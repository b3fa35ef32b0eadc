/*
 * Base class that raises PropertyChanged for derived view models.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;


namespace Mascot_TX
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Check property changed
        /// </summary>
        /// <param name="PropertyName"></param>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name. A null name raises nothing, while
        /// an empty one still raises the event.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName]string PropertyName = null)
        {
            if (PropertyName != null)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }
}
