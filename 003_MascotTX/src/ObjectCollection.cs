/*
 * A change-notifying collection of untyped objects with a parameterless constructor.
 */
using System.Collections.ObjectModel;

namespace Mascot_TX
{
    public class ObjectCollection : ObservableCollection<object>
    {
        public ObjectCollection() : base() { }
    }
}
