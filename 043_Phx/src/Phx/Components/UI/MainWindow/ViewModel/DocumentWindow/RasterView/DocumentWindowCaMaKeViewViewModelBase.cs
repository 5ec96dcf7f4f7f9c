/*
 * Abstract base for raster document views of a knitting-action item that adds three ribbon
 * commands: apply changes, a one-shot knitting element check, and a toggle that locks the check
 * on. Subclasses supply the check, the apply action and the rule that sets CanExecuteApplyCommand.
 * The view model listens to the state data's Changed event and to each comment's Changed event,
 * following comments as they are added or removed, so every such change re-evaluates the apply
 * command. While the lock is active, each state change also reruns the check. Cleanup detaches the
 * same handlers.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;
using System.Windows;
using System.Windows.Threading;
using Phx.Components.Business;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.StitchNotation;
using Phx.Components.Infrastructure;
using JetBrains.Annotations;
using System.Windows.Input;
using Phx.Extensions;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    /// <summary>
    /// T must be both a knitting action view model and document content information, and it is
    /// handed unchanged to the base class.
    /// </summary>
    public abstract class DocumentWindowCaMaKeViewViewModelBase<T> : DocumentWindowKnittingActionItemViewViewModelBase<T>
        where T : class, IKnittingActionViewModelBase, IDocumentContentInformation
    {
        private bool isKnittingElementCheckLockActive;

        protected DocumentWindowCaMaKeViewViewModelBase(
            MainWindowViewModelBase mainWindowViewModel,
            DocumentWindowType documentWindowType,
            IStateDataBase stateDataBase,
            T knittingActionViewModelBase)
            : base(mainWindowViewModel, documentWindowType, stateDataBase, knittingActionViewModelBase)
        {
            ApplyChangesCommand = new ActionRibbonCommand(OnApplyKeChangesCommandExecute, OnApplyKeChangesCommandCanExecute, true)
            {
                ImageSourceSmallKey              = "DataGridCheckBox16",
                LabelTranslationKey              = "KnittingElementEditor_Lable_ApplyChanges",
                ScreenTipHeaderTranslationKey    = "KnittingElementEditor_Lable_ApplyChangesTooltipHeader",
                ScreenTipDescriptionTranslationKey = "KnittingElementEditor_Lable_ApplyChangesTooltip",
            };

            KnittingElementCheckCommand = new ActionRibbonCommand(OnKnittingElementCheckAutoCommand_Executed, OnKnittingElementCheckAutoCommand_CanExecute, true)
            {
                ImageSourceSmallKey              = "KnittingElementCheck16",
                LabelTranslationKey              = "KeCheck_Command_Label",
                ScreenTipHeaderTranslationKey    = "KeCheck_Command_Label",
                ScreenTipDescriptionTranslationKey = "KeCheck_Command_Tooltip",
            };

            KnittingElementCheckLockCommand = new ActionRibbonCommand(OnKnittingElementCheckLockCommand_Executed, OnKnittingElementCheckLockCommand_CanExecute, true)
            {
                LabelTranslationKey              = "KeCheck_Lock_Command_Label",
                ScreenTipHeaderTranslationKey    = "KeCheck_Lock_Command_Label",
                ScreenTipDescriptionTranslationKey = "KeCheck_Lock_Command_Tooltip",
            };

            // With null state data no events are hooked, but UpdateCanExecuteApplyCommand below
            // still runs with null, so overrides must accept a null argument.
            if (stateDataBase != null)
            {
                stateDataBase.Changed                     += OnStateDataChanged;

                stateDataBase.CommentsCollectionChanged   += OnCommentsCollectionChanged;
                // Comments present at construction are hooked here; comments added later are
                // hooked in OnCommentsCollectionChanged.
                stateDataBase.Comments.ForEach(d => d.Changed += OnCommentChanged);
            }

            // This abstract call runs inside the base constructor, before the derived constructor
            // body, so overrides must not rely on fields that the derived constructor sets.
            UpdateCanExecuteApplyCommand(stateDataBase);
        }

        #region Properties
        public ActionRibbonCommand ApplyChangesCommand { get; }

        /// <summary>
        /// Plain property without change notification; the apply command reads it through
        /// OnApplyKeChangesCommandCanExecute.
        /// </summary>
        public bool CanExecuteApplyCommand { get; set; }

        public bool IsKnittingElementCheckLockActive
        {
            get => isKnittingElementCheckLockActive;
            set
            {
                // Setting the same value does nothing: no check and no notification.
                if (isKnittingElementCheckLockActive == value)
                    return;

                isKnittingElementCheckLockActive = value;

                // Switching the lock on runs the check at once, before notification; switching it
                // off only clears the flag.
                if (IsKnittingElementCheckLockActive)
                    CheckKnittingElement();

                OnAutoPropertyChanged();
            }
        }

        public ActionRibbonCommand KnittingElementCheckCommand  { get; }

        public ActionRibbonCommand KnittingElementCheckLockCommand { get; }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Detaches the handlers hooked in the constructor, including those on each comment still
        /// in the collection; comments removed earlier were already unhooked on removal.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            var stateDataBase = StateData;
            if(stateDataBase != null)
            {
                stateDataBase.Changed                   -= OnStateDataChanged;

                stateDataBase.CommentsCollectionChanged -= OnCommentsCollectionChanged;
                stateDataBase.Comments.ForEach( d => d.Changed -= OnCommentChanged);
            }
        }

        protected abstract void CheckKnittingElement();

        /// <summary>
        /// Clicking the text block toggles the lock exactly as the lock command does, including the
        /// immediate check when it turns on.
        /// </summary>
        [UsedImplicitly]
        public void OnMouseLeftButtonDownTextBlockAutomaticHandler(object sender, MouseButtonEventArgs e) =>
            IsKnittingElementCheckLockActive = !IsKnittingElementCheckLockActive;

        #endregion Methods

        #region AnalysisModeSelectionButton

        /// <summary>
        /// Runs the check regardless of the lock state.
        /// </summary>
        protected void OnKnittingElementCheckManualCommandExecute()
        {
            CheckKnittingElement();
        }

        #endregion AnalysisModeSelectionButton

        #region ApplyChanges

        protected abstract void OnApplyKeChangesCommandExecute();

        private bool OnApplyKeChangesCommandCanExecute(object obj) => CanExecuteApplyCommand;

        private void OnCommentChanged(object sender, EventArgs<CommentDataProperties> e) => UpdateCanExecuteApplyCommand(StateData);

        /// <summary>
        /// Added and Removed keep the per-comment subscriptions in step with the collection; any
        /// other change type only re-evaluates the apply command.
        /// </summary>
        private void OnCommentsCollectionChanged(object sender, EventArgs<CommentsChangeType, ICommentData> e)
        {
            switch (e.FirstArgument)
            {
                case CommentsChangeType.Added:
                    e.SecondArgument.Changed += OnCommentChanged;
                    break;
                case CommentsChangeType.Removed:
                    e.SecondArgument.Changed -= OnCommentChanged;
                    break;
            }

            UpdateCanExecuteApplyCommand(StateData);
        }

        protected abstract void UpdateCanExecuteApplyCommand(IStateDataBase stateDataBase);

        #endregion ApplyChanges

        #region KnittingElementCheck


        /// <summary>
        /// The check command is always enabled; on a checkable ribbon parameter it shows the lock
        /// state as its checked state, although executing it runs the check once without changing
        /// the lock.
        /// </summary>
        private bool OnKnittingElementCheckAutoCommand_CanExecute(object obj)
        {
            if (obj is ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter commandParameter)
            {
                commandParameter.IsChecked = IsKnittingElementCheckLockActive;
                commandParameter.Handled = true;
            }

            return true;
        }

        private void OnKnittingElementCheckAutoCommand_Executed()
        {
            CheckKnittingElement();
        }

        /// <summary>
        /// Same checked-state mirroring as the check command, so both ribbon buttons appear checked
        /// while the lock is active.
        /// </summary>
        private bool OnKnittingElementCheckLockCommand_CanExecute(object obj)
        {
            if (obj is ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter commandParameter)
            {
                commandParameter.IsChecked = IsKnittingElementCheckLockActive;
                commandParameter.Handled = true;
            }

            return true;
        }

        private void OnKnittingElementCheckLockCommand_Executed()
        {
            IsKnittingElementCheckLockActive = !IsKnittingElementCheckLockActive;
        }

        /// <summary>
        /// The apply command is re-evaluated first, then the check reruns only while locked.
        /// </summary>
        private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            UpdateCanExecuteApplyCommand(StateData);

            if (IsKnittingElementCheckLockActive)
                CheckKnittingElement();
        }

        #endregion KnittingElementCheck
    }
}
