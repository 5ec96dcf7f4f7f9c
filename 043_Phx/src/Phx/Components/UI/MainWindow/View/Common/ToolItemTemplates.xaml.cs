using System.Windows;

namespace Phx.Components.UI.MainWindow.View.Common
{
    /// <summary>
    /// The main window views' resources (their XAML is missing): the <see cref="ToolItemTemplateSelector"/>
    /// with a template per tool window that shows the tool window's content view model in its view.
    /// </summary>
    public partial class ToolItemTemplates : ResourceDictionary
    {
        public ToolItemTemplates()
        {
            InitializeComponent();
        }
    }
}
