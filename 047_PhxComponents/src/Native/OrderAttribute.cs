/*
 * Field attribute with a read-only integer sort index, fixed in the constructor, for code that
 * orders annotated fields.
 */
using System;

namespace Phx.Components.Native
{
    [global::System.Serializable]
    [AttributeUsage(AttributeTargets.Field)]
    sealed class OrderAttribute : Attribute
    {
        readonly int sortIndex;

        public OrderAttribute(int sortIndex)
        {
            this.sortIndex = sortIndex;
        }

        public int SortIndex
        {
            get { return sortIndex; }
        }
    }
}
