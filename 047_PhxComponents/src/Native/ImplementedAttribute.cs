/*
 * Field attribute with a read-only flag, set once in the constructor, that marks whether the
 * annotated field counts as implemented.
 */
using System;

namespace Phx.Components.Native
{
    [global::System.Serializable]
    [AttributeUsage(AttributeTargets.Field)]
    sealed class ImplementedAttribute : Attribute
    {
        readonly bool isImplemented;

        public ImplementedAttribute(bool isImplemented)
        {
            this.isImplemented = isImplemented;
        }

        public bool IsImplemented
        {
            get { return isImplemented; }
        }
    }
}
