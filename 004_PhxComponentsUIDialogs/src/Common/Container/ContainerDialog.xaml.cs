using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.Container
{
    /// <summary>
    /// The generic container window (declared nowhere; written from its contract):
    /// it hosts the element handed to <see cref="Init"/> with <see cref="ContentMargin"/> around it;
    /// sizing and minimum size are the window's own.
    /// </summary>
    public partial class ContainerDialog : DialogBase, IContainerDialog
    {
        public ContainerDialog()
        {
            InitializeComponent();
        }

        public Thickness ContentMargin
        {
            get => Host.Margin;
            set => Host.Margin = value;
        }

        public void Init(UIElement uiElement)
        {
            Host.Content = uiElement;
        }
    }
}
