using System;

namespace Phx.Components.UI.Common.Metadata
{
    /// <summary>
    /// Marks a view-model method that the view calls as a command (XAML usage), so that it is not
    /// taken for unused code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public sealed class ViewModelCommandMethodAttribute : Attribute
    {
    }
}
