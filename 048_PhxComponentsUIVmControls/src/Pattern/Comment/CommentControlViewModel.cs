/*
 * Backs a tool window that lists the comments of the active document view and lets the user
 * select, navigate, delete and reset the offsets of those comments. The active view is read from
 * the view manager on construction and activation, or it is pushed in through DocumentChanged.
 * InitOrUpdateActiveCommentsCollection then maps the view's type to its state view model, and that
 * model's comment collection becomes the active one. The collection setter moves the change
 * subscription, so the pin, text and image lists are re-announced whenever comments change.
 * Selecting a comment centers the drawing view on its cell. Commands route edits through the state
 * view model and group bulk operations in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.ActiveDocumentWindowTitleControl;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;

namespace Phx.Components.UI.VmControls.Pattern.Comment
{
    /// <summary>
    /// VM for the CommentControl
    /// </summary>
    [HelpTopic(HelpTopicId.Pattern_Control_Message)]
    public class CommentControlViewModel : ToolWindowContentViewModelBase, IHotkeyCommentControlViewModel
    {
        #region Private Member ...

        /// <summary>
        /// This is the state view model's own collection, not a copy. It is null when no supported
        /// view is active, and its setter keeps exactly one change handler attached.
        /// </summary>
        private ReadOnlyObservableCollection<ICommentItemBaseViewModel>? activeCommentsCollection;
        /// <summary>
        /// This is the selected comment. Setting it through the property may scroll the drawing
        /// view to the comment.
        /// </summary>
        private ICommentItemBaseViewModel? activeCommentDataViewModel;

        /// <summary>
        /// The three expander states start open and raise notifications only on real changes.
        /// </summary>
        private bool isPinsExpanderExpanded = true;
        private bool isTextCommentsExpanderExpanded = true;
        private bool isImagesExpanderExpanded = true;

        #endregion

        #region Constructor, Init ...

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="patternProjectDataViewModel"></param>
        public CommentControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;

            // Reads the view manager's active view. If that view carries no state data, ActiveView
            // stays unset and the comment list starts empty.
            GetActiveView();

            // The hotkey is looked up for the same action that HandleHotKey handles, so the
            // shortcut and the ribbon command stay paired.
            this.DeleteCommentCommand = new(this.OnDeleteCommentCommandExecute)
            {
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CommentControlViewModel_DeleteComment, typeof(IHotkeyCommentControlViewModel)),
                LabelTranslationKey = "CommentControl_Label_DeleteComment",
                ImageSourceSmallKey = "Delete16"
            };

            this.ResetOffsetCommand = new(this.OnResetOffsetCommandExecute)
            {
                LabelTranslationKey = "CommentControl_Label_ResetOffset"
            };

            // The bulk and navigation commands are enabled only while the active collection has at
            // least one comment, because navigation calls First and Last, which throw on an empty
            // collection.
            this.ResetOffsetsCommand = new(this.OnResetOffsetsCommandExecute, this.OnResetOffsetsCommandCanExecute)
            {
                LabelTranslationKey = "CommentControl_Label_ResetOffsets"
            };

            this.DeleteAllCommentsCommand = new(this.OnDeleteAllCommentsCommandExecute, this.OnDeleteAllCommentsCommandCanExecute)
            {
                LabelTranslationKey = "CommentControl_Label_DeleteAllComments",
                ImageSourceSmallKey = "Delete16"
            };

            this.NavigateToNextCommentCommand = new(this.OnNavigateToNextCommentCommandExecute, this.OnNavigationCommandCanExecute)
            {
                ImageSourceSmallKey = "NavigateForward16",
                LabelTranslationKey = "CommentControl_Label_NextComment"
            };
            this.NavigateToPreviousCommentCommand = new(this.OnNavigateToPreviousCommentCommandExecute, this.OnNavigationCommandCanExecute)
            {
                ImageSourceSmallKey = "NavigateBackward16",
                LabelTranslationKey = "CommentControl_Label_PreviousComment"
            };

            // This must run after GetActiveView so the state view model matches the view. The
            // title control is then pointed at that same view.
            this.InitOrUpdateActiveCommentsCollection();
            this.ActiveDocumentWindowTitleControlViewModel = new ActiveDocumentWindowTitleControlViewModel
            {
                CurrentDocumentViewModelBase = this.ActiveView
            };
        }

        #endregion

        #region Properties ...

        /// <summary>
        /// PatternProjectDataViewModel
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// title for active content
        /// </summary>
        public ActiveDocumentWindowTitleControlViewModel ActiveDocumentWindowTitleControlViewModel { get; }

        /// <summary>
        /// The collection of comments
        /// </summary>
        [CanBeNull]
        public ReadOnlyObservableCollection<ICommentItemBaseViewModel>? ActiveCommentsCollection
        {
            get => this.activeCommentsCollection;
            set
            {
                // The comparison is by reference. The handler is detached from the old collection
                // before the swap so a replaced collection no longer raises notifications into
                // this instance.
                if (this.ActiveCommentsCollection != value)
                {
                    if (this.ActiveCommentsCollection != null)
                    {
                        ((INotifyCollectionChanged)this.ActiveCommentsCollection).CollectionChanged -= this.ActiveCommentsCollectionOnCollectionChanged;
                    }

                    this.activeCommentsCollection = value;

                    if (this.ActiveCommentsCollection != null)
                    {
                        ((INotifyCollectionChanged)this.ActiveCommentsCollection).CollectionChanged += this.ActiveCommentsCollectionOnCollectionChanged;
                    }

                    // The three filtered lists are computed on each read, so they must be
                    // re-announced whenever the source collection is replaced.
                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => this.PinCommentsCollection);
                    this.OnPropertyChanged(() => this.ImageCommentsCollection);
                    this.OnPropertyChanged(() => this.TextCommentsCollection);
                }
            }
        }

        /// <summary>
        /// The actual state view model
        /// </summary>
        public IStateBaseViewModel? StateBaseViewModel { get; set; }

        /// <summary>
        /// The list is recomputed by type filtering on each read and is not cached, which is why
        /// collection changes raise explicit notifications. An item that implements several comment
        /// interfaces appears in each matching list.
        /// </summary>
        public IEnumerable<ICommentItemBaseViewModel>? PinCommentsCollection
        {
            get { return this.ActiveCommentsCollection?.OfType<ICommentItemPinViewModel>(); }
        }

        public IEnumerable<ICommentItemBaseViewModel>? TextCommentsCollection
        {
            get { return this.ActiveCommentsCollection?.OfType<ICommentItemTextViewModel>(); }
        }

        public ICommentItemBaseViewModel? ActiveCommentDataViewModel
        {
            get => this.activeCommentDataViewModel;
            set
            {
                if (this.ActiveCommentDataViewModel != value)
                {
                    this.activeCommentDataViewModel = value;

                    // Centering happens only for drawing views that have state data, and only when
                    // the new selection is not null. Clearing the selection leaves the view where
                    // it is.
                    if (this.ActiveView is IDocumentWindowDrawingViewViewModelBase { StateData: not null } documentWindowDrawingViewViewModelBase
                        && value != null)
                    {
                        // Comments store row and column ids, not indices, so both ids are resolved
                        // against the current state data. If either id is not found, the view does
                        // not move. For example, a column id that resolves to index 12 and a row
                        // id that resolves to 40 center the view on (12, 40).
                        int? commentColumn = documentWindowDrawingViewViewModelBase.StateData.GetColumnByUid(value.ColumnId)?.ColumnIndex;

                        int? commentRow = documentWindowDrawingViewViewModelBase.StateData.GetRowByUid(value.RowId)?.RowIndex;

                        if (commentColumn.HasValue && commentRow.HasValue)
                        {
                            documentWindowDrawingViewViewModelBase.CenterView(new Position<int>(commentColumn.Value, commentRow.Value));
                        }
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }


        public IEnumerable<ICommentItemImageViewModel>? ImageCommentsCollection
        {
            get { return this.ActiveCommentsCollection?.OfType<ICommentItemImageViewModel>(); }
        }

        /// <summary>
        /// Set by GetActiveView or DocumentChanged. It is null only when DocumentChanged receives a
        /// view without state data.
        /// </summary>
        public IDocumentWindowStateDataViewModelBase? ActiveView { get; set; }

        public bool IsPinsExpanderExpanded
        {
            get => this.isPinsExpanderExpanded;
            set
            {
                if (this.IsPinsExpanderExpanded != value)
                {
                    this.isPinsExpanderExpanded = value;

                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsTextCommentsExpanderExpanded
        {
            get => this.isTextCommentsExpanderExpanded;
            set
            {
                if (this.IsTextCommentsExpanderExpanded != value)
                {
                    this.isTextCommentsExpanderExpanded = value;

                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsImagesExpanderExpanded
        {
            get => this.isImagesExpanderExpanded;
            set
            {
                if (this.IsImagesExpanderExpanded != value)
                {
                    this.isImagesExpanderExpanded = value;

                    this.OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #region Actions / Commands ...

        /// <summary>
        /// DeleteCommentCommand
        /// </summary>
        public ActionRibbonCommand<ICommentItemBaseViewModel> DeleteCommentCommand { get; }

        /// <summary>
        /// ResetOffsetCommand
        /// </summary>
        public ActionRibbonCommand<ICommentItemBaseViewModel> ResetOffsetCommand { get; }

        /// <summary>
        /// NavigateToNextCommentCommand
        /// </summary>
        public ActionRibbonCommand NavigateToNextCommentCommand { get; }

        /// <summary>
        /// NavigateToPreviousCommentCommand
        /// </summary>
        public ActionRibbonCommand NavigateToPreviousCommentCommand { get; }

        /// <summary>
        /// ResetOffsetsCommand
        /// </summary>
        public ActionRibbonCommand ResetOffsetsCommand { get; }

        /// <summary>
        /// DeleteAllCommentsCommand
        /// </summary>
        public ActionRibbonCommand DeleteAllCommentsCommand { get; }

        #endregion

        #region Methods ...

        /// <summary>
        /// Detaches from the borrowed collection, so the state view model's collection no longer
        /// holds a handler that points back to this instance.
        /// </summary>
        public override void Cleanup()
        {
            if (this.ActiveCommentsCollection != null)
            {
                ((INotifyCollectionChanged)this.ActiveCommentsCollection).CollectionChanged -= this.ActiveCommentsCollectionOnCollectionChanged;
            }

            base.Cleanup();
        }

        public override void OnActivated()
        {
            // The previous view is kept so activation can skip the rebuild when the same view is
            // still active.
            IDocumentWindowStateDataViewModelBase? viewModel = this.ActiveView;

            this.GetActiveView();

            // GetActiveView keeps the old view when the new active view has no state data. So only
            // a switch to a different state-data view rebuilds the list.
            if (viewModel != this.ActiveView)
            {
                this.ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase = this.ActiveView;
                this.InitOrUpdateActiveCommentsCollection();

                // These notifications are raised even when the collection setter stays silent, for
                // example when the new state view model returns the same collection instance.
                this.OnPropertyChanged(() => this.PinCommentsCollection);
                this.OnPropertyChanged(() => this.ImageCommentsCollection);
                this.OnPropertyChanged(() => this.TextCommentsCollection);
            }

            base.OnActivated();
        }

        /// <summary>
        /// ActiveCommentsCollectionOnCollectionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveCommentsCollectionOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, move or reset in the active collection re-announces all three
            // filtered lists, because each list filters the collection again when it is read.
            this.OnPropertyChanged(() => this.PinCommentsCollection);
            this.OnPropertyChanged(() => this.ImageCommentsCollection);
            this.OnPropertyChanged(() => this.TextCommentsCollection);
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Maps the key event to an action for this view model. Delete and edit act only on the
            // selected comment and return false when nothing suitable is selected, so the key is
            // not consumed.
            var hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

            switch (hotkeyAction)
            {
                case HotkeyActions.CommentControlViewModel_DeleteComment:
                if (this.ActiveCommentDataViewModel != null)
                {
                    // The hotkey deletes through the comment item itself, while
                    // DeleteCommentCommand deletes through the state view model.
                    this.ActiveCommentDataViewModel.Delete();
                    return true;
                }
                return false;
                case HotkeyActions.CommentControlViewModel_EditComment:
                // Only text comments can be edited this way, so pins and images fall through to
                // false.
                if (this.ActiveCommentDataViewModel is ICommentItemTextViewModel commentItemTextViewModel)
                {
                    commentItemTextViewModel.EditCommentTextCommand.Execute();
                    return true;
                }
                return false;
                default:
                return base.HandleHotKey(e);
            }
        }

        public override void OnLanguageChanged()
        {
            // Translation is re-announced so bound labels read their texts again in the new
            // language.
            this.OnPropertyChanged(() => this.Translation);

            base.OnLanguageChanged();
        }

        private void OnDeleteCommentCommandExecute(ICommentItemBaseViewModel commentDataViewModel)
        {
            // The comments shown come from StateBaseViewModel.CommentsCollection. Both are
            // assigned together in InitOrUpdateActiveCommentsCollection, which is why the
            // null-forgiving operator is used here.
            this.StateBaseViewModel!.DeleteComment(commentDataViewModel);
        }

        private void OnResetOffsetCommandExecute(ICommentItemBaseViewModel commentDataViewModel)
        {
            this.StateBaseViewModel!.ResetOffset(commentDataViewModel);
        }

        /// <summary>
        /// The three can-execute checks are identical: at least one comment enables reset-all,
        /// delete-all and navigation.
        /// </summary>
        private bool OnResetOffsetsCommandCanExecute(object obj)
        {
            return this.ActiveCommentsCollection != null
                && this.ActiveCommentsCollection.Any();
        }

        private bool OnDeleteAllCommentsCommandCanExecute(object obj)
        {
            return this.ActiveCommentsCollection != null
                && this.ActiveCommentsCollection.Any();
        }

        private bool OnNavigationCommandCanExecute(object obj)
        {
            return this.ActiveCommentsCollection != null
                && this.ActiveCommentsCollection.Any();
        }

        private void OnResetOffsetsCommandExecute()
        {
            if (this.ActiveCommentsCollection != null)
            {
                // One transaction unit spans the whole loop, so all offset resets are recorded
                // together under the reset-offsets id.
                using var transactionUnit = new TransactionUnit(TransactionId.Comment_ResetOffsets);
                foreach (ICommentItemBaseViewModel commentBaseViewModel in this.ActiveCommentsCollection)
                {
                    this.StateBaseViewModel!.ResetOffset(commentBaseViewModel);
                }
            }
        }

        private void OnDeleteAllCommentsCommandExecute()
        {
            if (this.ActiveCommentsCollection != null)
            {
                using var transactionUnit = new TransactionUnit(TransactionId.Comment_DeleteAll);
                // Reverse buffers the items before the first delete, so the loop does not
                // enumerate the live collection while deletions change it. The comments are
                // removed from last to first inside one transaction.
                foreach (var commentBaseViewModel in this.ActiveCommentsCollection.Reverse())
                {
                    this.StateBaseViewModel!.DeleteComment(commentBaseViewModel);
                }
            }
        }

        private void OnNavigateToNextCommentCommandExecute()
        {
            if (this.ActiveCommentsCollection == null)
            {
                return;
            }

            // With no selection, the first comment is selected (which centers the view) and then
            // advanced, so the first press lands on the second comment. With only one comment, the
            // selection wraps back to that same comment.
            if (this.ActiveCommentDataViewModel == null)
            {
                this.ActiveCommentDataViewModel = this.ActiveCommentsCollection.First();
            }

            // IndexOf gives -1 when the selection is no longer in the collection, and index + 1
            // then selects the first comment. For example, with 3 comments, index 2 wraps to index
            // 0 and index 0 moves to index 1.
            int index = this.ActiveCommentsCollection.IndexOf(this.ActiveCommentDataViewModel);

            this.ActiveCommentDataViewModel = index == this.ActiveCommentsCollection.Count - 1
                ? this.ActiveCommentsCollection.First()
                : this.ActiveCommentsCollection[index + 1];
        }

        private void OnNavigateToPreviousCommentCommandExecute()
        {
            if (this.ActiveCommentsCollection == null)
            {
                return;
            }

            // This mirrors next: with no selection, the last comment is selected, and stepping
            // back then lands on the comment before it.
            if (this.ActiveCommentDataViewModel == null)
            {
                this.ActiveCommentDataViewModel = this.ActiveCommentsCollection.Last();
            }

            int index = this.ActiveCommentsCollection.IndexOf(this.ActiveCommentDataViewModel);

            // Wraps around: with index 0 active, previous goes to the last comment. An active
            // comment missing from the collection gives -1 and also picks the last comment.
            this.ActiveCommentDataViewModel = index <= 0
                ? this.ActiveCommentsCollection.Last()
                : this.ActiveCommentsCollection[index - 1];
        }

        private void InitOrUpdateActiveCommentsCollection()
        {
            // Only the collection is cleared here. The type checks below still run, and a null
            // view reaches the else branch, so the final assignment sets null again.
            if (this.ActiveView == null)
            {
                this.ActiveCommentsCollection = null;
            }

            // Each supported view type exposes its state view model through a different path. If a
            // view implements more than one of these interfaces, the first match in this order
            // wins.
            if (this.ActiveView is IDocumentWindowDesignViewViewModel designViewViewModel)
            {
                this.StateBaseViewModel = designViewViewModel.SinglePatternDataViewModel.DesignStateViewModel;
            }
            else if (this.ActiveView is IDocumentWindowDesignKwViewViewModel designKwViewViewModel)
            {
                this.StateBaseViewModel = designKwViewViewModel.SinglePatternDataViewModel.DesignStateViewModel;
            }
            else if (this.ActiveView is IDocumentWindowExpandedViewViewModel expandedViewViewModel)
            {
                this.StateBaseViewModel = expandedViewViewModel.SinglePatternDataViewModel.ExpandedStateViewModel;
            }
            else if (this.ActiveView is IDocumentWindowTechnicViewViewModel technicViewViewModel)
            {
                this.StateBaseViewModel = technicViewViewModel.SinglePatternDataViewModel.TechnicStateViewModel;
            }
            else if (this.ActiveView is IDocumentWindowCaViewViewModel caViewViewModel)
            {
                this.StateBaseViewModel = caViewViewModel.ColorArrangementLocalInEditModeViewModel.StateViewModel;
            }
            else if (this.ActiveView is IDocumentWindowMaViewViewModel maViewViewModel)
            {
                this.StateBaseViewModel = maViewViewModel.ModuleArrangementLocalInEditModeViewModel.StateViewModel;
            }
            else if (this.ActiveView is IDocumentWindowPatternElementViewViewModelBase patternElementViewModelBase)
            {
                this.StateBaseViewModel = patternElementViewModelBase.PatternElementLocalInEditModeViewModel.StateViewModel;
            }
            else if (this.ActiveView is IDocumentWindowModuleViewViewModel moduleViewModel)
            {
                this.StateBaseViewModel = moduleViewModel.ModuleLocalInEditModeViewModel.StateViewModel;
            }
            else
            {
                this.StateBaseViewModel = null;
            }

            // The assignment goes through the property setter, which moves the change subscription
            // and announces the filtered lists.
            this.ActiveCommentsCollection = this.StateBaseViewModel?.CommentsCollection;
        }

        /// <summary>
        /// DocumentChanged
        /// </summary>
        /// <param name="newDocumentWindowBaseViewModel"></param>
        public void DocumentChanged(IDocumentWindowViewModelBase? newDocumentWindowBaseViewModel)
        {
            // A view without state data clears the active view and the title, so the list empties
            // instead of showing comments from a document that is no longer in front.
            if (newDocumentWindowBaseViewModel is IDocumentWindowStateDataViewModelBase documentWindowStateDataViewModelBase)
            {
                this.ActiveView = documentWindowStateDataViewModelBase;

                this.ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase = this.ActiveView;
            }
            else
            {
                this.ActiveView = null;
                this.ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase = null;
            }
            this.InitOrUpdateActiveCommentsCollection();

            // These notifications are raised explicitly because the setter stays silent when the
            // new state view model returns the same collection instance.
            this.OnPropertyChanged(() => this.PinCommentsCollection);
            this.OnPropertyChanged(() => this.ImageCommentsCollection);
            this.OnPropertyChanged(() => this.TextCommentsCollection);
        }

        #endregion

        /// <summary>
        /// set active view 
        /// </summary>
        private void GetActiveView()
        {
            // The application service is resolved from the dependency injection factory on each
            // call. An active view without state data leaves ActiveView unchanged rather than
            // clearing it.
            if (DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() is IDocumentWindowStateDataViewModelBase view)
            {
                this.ActiveView = view;
            }
        }
    }
}
