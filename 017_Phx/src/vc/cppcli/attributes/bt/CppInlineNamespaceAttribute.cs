using System;

//ReSharper disable once CheckNamespace - used for generating C++/CLI Interface
namespace vc.cppcli.attributes.bt
{
#pragma warning disable CS9113 // Parameter is unread.
    /// <summary>
    /// Only the assembly may carry this marker, and repeats are allowed so each namespace name gets
    /// its own instance; the argument is never stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute(string _) : Attribute
#pragma warning restore CS9113 // Parameter is unread.
    {
    }
}
