// Stand-in for ActiproSoftware.Windows.Controls.Ribbon.Input: ribbon commands (routed UI commands
// with a label and images), the registry of UI providers for other commands, and the checkable
// command parameter a command uses to tell its button whether it is checked.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Ribbon.Input
{
    public interface IRibbonCommandUIProvider
    {
        string Label { get; }
        ImageSource ImageSourceLarge { get; }
        ImageSource ImageSourceSmall { get; }
        string KeyTipAccessText { get; }
        object ScreenTipHeader { get; }
        object ScreenTipDescription { get; }
        object ScreenTipFooter { get; }
        ImageSource ScreenTipImageSource { get; }
    }

    public class RibbonCommandUIProvider : IRibbonCommandUIProvider
    {
        public RibbonCommandUIProvider(string label)
        {
            Label = label;
        }

        public RibbonCommandUIProvider(string label, ImageSource imageSourceLarge, ImageSource imageSourceSmall) : this(label)
        {
            ImageSourceLarge = imageSourceLarge;
            ImageSourceSmall = imageSourceSmall;
        }

        public string Label { get; set; }
        public ImageSource ImageSourceLarge { get; set; }
        public ImageSource ImageSourceSmall { get; set; }
        public string KeyTipAccessText { get; set; }
        public object ScreenTipHeader { get; set; }
        public object ScreenTipDescription { get; set; }
        public object ScreenTipFooter { get; set; }
        public ImageSource ScreenTipImageSource { get; set; }
    }

    /// <summary>Keeps the UI provider (label, images) registered for a command that is no ribbon command.</summary>
    public static class RibbonCommandUIManager
    {
        private static readonly Dictionary<ICommand, IRibbonCommandUIProvider> providers = new Dictionary<ICommand, IRibbonCommandUIProvider>();

        public static void Register(ICommand command, IRibbonCommandUIProvider provider) => providers[command] = provider;

        public static void Unregister(ICommand command) => providers.Remove(command);

        public static IRibbonCommandUIProvider GetUIProvider(ICommand command)
        {
            if (command is IRibbonCommandUIProvider own) return own;
            return command != null && providers.TryGetValue(command, out var provider) ? provider : null;
        }
    }

    public class RibbonCommand : RoutedUICommand, IRibbonCommandUIProvider
    {
        public RibbonCommand(string name, Type ownerType)
            : this(name, ownerType, name)
        {
        }

        public RibbonCommand(string name, Type ownerType, string label)
            : base(label, name, ownerType)
        {
            Label = label;
        }

        public RibbonCommand(string name, Type ownerType, string label, ImageSource imageSourceLarge, ImageSource imageSourceSmall)
            : this(name, ownerType, label)
        {
            ImageSourceLarge = imageSourceLarge;
            ImageSourceSmall = imageSourceSmall;
        }

        public string Label { get; set; }
        public ImageSource ImageSourceLarge { get; set; }
        public ImageSource ImageSourceSmall { get; set; }
        public string KeyTipAccessText { get; set; }
        public object ScreenTipHeader { get; set; }
        public object ScreenTipDescription { get; set; }
        public object ScreenTipFooter { get; set; }
        public ImageSource ScreenTipImageSource { get; set; }
    }

    /// <summary>The parameter a checkable button passes: the command sets IsChecked and marks it handled.</summary>
    public interface ICheckableCommandParameter
    {
        bool? IsChecked { get; set; }
        bool Handled { get; set; }
        object Tag { get; set; }
    }

    public class CheckableCommandParameter : ICheckableCommandParameter
    {
        public CheckableCommandParameter()
        {
        }

        public CheckableCommandParameter(object tag)
        {
            Tag = tag;
        }

        public bool? IsChecked { get; set; }
        public bool Handled { get; set; }
        public object Tag { get; set; }
    }
}
