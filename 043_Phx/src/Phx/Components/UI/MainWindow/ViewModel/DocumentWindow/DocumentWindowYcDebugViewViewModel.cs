/*
 * Wraps a debug view model in a floatable document window. The constructor builds the inner view
 * model from the open parameter, and Cleanup is passed on to it. The content activation hooks do
 * nothing, so the inner view model lives as long as the window.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.IconAndImages.Resources.ApplicationIcons;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.YcDebugView.ViewModels;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow
{
    public class DocumentWindowYcDebugViewViewModel : DocumentWindowViewModelBase
    {
        public DocumentWindowYcDebugViewViewModel(MainWindowViewModelBase mainWindowViewModel, OpenYcDebugViewParameter openYcViewParameter)
            : base(mainWindowViewModel, DocumentWindowType.YcDebugView)
        {
            Icon16 = nameof(ApplicationIcons16.Dummy16);
            CanFloat = true;
            OpenViewParameter = openYcViewParameter;
            YcViewViewModel = new YcDebugViewViewModel(openYcViewParameter);
        }

        public YcDebugViewViewModel YcViewViewModel { get; }

        /// <summary>
        /// Hides the base property with the typed parameter. The getter casts the base value that
        /// the constructor set from its argument.
        /// </summary>
        public new OpenYcDebugViewParameter OpenViewParameter
        {
            get => (OpenYcDebugViewParameter)base.OpenViewParameter;
            protected set => base.OpenViewParameter = value;
        }

        public override void Cleanup()
        {
            YcViewViewModel.Cleanup();
        }

        /// <summary>
        /// Empty: there is no content to build or release on activation changes.
        /// </summary>
        internal override void SetActiveAndCreateContent() { }

        internal override void SetInactiveAndCleanContent() { }
    }
}
