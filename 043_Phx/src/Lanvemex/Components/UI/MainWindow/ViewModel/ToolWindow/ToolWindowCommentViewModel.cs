using System;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Pattern.Comment;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window Comment.
    /// </summary>
    public class ToolWindowCommentViewModel : ToolWindowViewModelBase<CommentControlViewModel>, IToolWindowCommentViewModel, IDocumentChangedInterest
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowCommentViewModel(MainWindowViewModelBase mainWindowViewModel, Func<CommentControlViewModel> viewModel) 
            : base(mainWindowViewModel, ToolWindowType.Comment, viewModel)
        {
        }

        /// <inheritdoc />
        public void DocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel)
        {
            // Before the content view model exists there is nothing to update, and touching
            // ToolWindowContentViewModel here would create it just to push a document change.
            if (!IsViewModelInitialized)
            {
                return;
            }

            UpdateOverviewContent(newDocumentWindowBaseViewModel);
        }

        /// <summary>
        /// Updates the overview content when root document changed.
        /// </summary>
        /// <param name="newDocumentWindowBaseViewModel">The new document window base view model.</param>
        public void UpdateOverviewContent(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel)
        {
            // A closed window skips the update; only an open window forwards the new document to
            // its content.
            if (IsOpen)
            {
                ToolWindowContentViewModel.DocumentChanged(newDocumentWindowBaseViewModel);
            }
        }
    }
}
