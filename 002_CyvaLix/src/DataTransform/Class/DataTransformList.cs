/*
 * Generic transform list that creates each entry itself and exposes only add, count and indexed
 * read.
 */
using CyvaLix.DataTransform.Interfaces;
using System.Collections.Generic;

namespace CyvaLix.DataTransform.Class
{
    internal class DataTransformList<T> : IDataTransformList where T : IDataTransform, new()
    {
        private readonly List<T> items = new List<T>();

        /// <summary>
        /// Each entry starts from T's parameterless constructor, and the caller fills in the
        /// returned item.
        /// </summary>
        public IDataTransform Add()
        {
            var item = new T();
            items.Add(item);
            return item;
        }

        public int Count()
        {
            return items.Count;
        }

        public IDataTransform Item(int index)
        {
            return items[index];
        }
    }
}
