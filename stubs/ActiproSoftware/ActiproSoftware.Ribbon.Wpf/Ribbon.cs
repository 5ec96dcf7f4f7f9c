// Stand-in for ActiproSoftware.Windows.Controls.Ribbon: the ribbon (a control holding its tabs) and
// the ribbon window (a WPF window).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Controls")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Input")]

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    public class Ribbon : ItemsControl
    {
        public static readonly DependencyProperty IsMinimizedProperty =
            DependencyProperty.Register(nameof(IsMinimized), typeof(bool), typeof(Ribbon), new PropertyMetadata(false));

        public bool IsMinimized
        {
            get => (bool)GetValue(IsMinimizedProperty);
            set => SetValue(IsMinimizedProperty, value);
        }
    }

    /// <summary>
    /// Adds nothing to WPF's Window here, whereas Actipro's ribbon window merges the ribbon into
    /// its title bar.
    /// </summary>
    public class RibbonWindow : Window
    {
    }
}
