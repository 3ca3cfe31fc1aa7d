/*
 * Observable collection for models; the list constructor copies the list's items as the starting
 * contents.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bravevia.Utility
{
    public class ModelCollection<T> : ObservableCollection<T>
    {
        public ModelCollection() { }
        public ModelCollection(List<T> list)
            : base(list)
        {

        }
    }
}
