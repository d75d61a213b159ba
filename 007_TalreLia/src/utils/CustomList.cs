/*
 * List<T> with an IsEmpty check and a RemoveAt that returns the removed item.
 */
using System.Collections.Generic;

namespace TalreLia.utils
{
    public class CustomList<T> : List<T>
    {
        public bool IsEmpty => Count == 0;

        public new T RemoveAt(int index)
        {
            var item = this[index];
            base.RemoveAt(index);

            return item;
        }
    }
}
