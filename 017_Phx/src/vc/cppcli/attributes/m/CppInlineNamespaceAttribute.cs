using System;

//ReSharper disable once CheckNamespace - used for generating C++/CLI Interface
namespace vc.cppcli.attributes.m
{
#pragma warning disable CS9113 // Parameter is unread.
    /// <summary>
    /// The argument is never stored, so only its presence in assembly metadata matters;
    /// AllowMultiple lets one assembly list several namespace names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute(string _) : Attribute
#pragma warning restore CS9113 // Parameter is unread.
    {
    }
}
