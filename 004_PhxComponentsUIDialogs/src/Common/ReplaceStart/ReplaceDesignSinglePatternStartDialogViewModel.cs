/*
 * Lets the user edit a copy of the current single pattern's start and, on OK, swaps the edited
 * start into the pattern's design. The constructor clones the start data and lets the
 * minimize-knitting-element service set a large start element on the clone. It then hands the
 * clone to a start-config control view model in replace mode. OK is enabled only while that
 * control reports no validation error. OnOk shows a wait cursor around ReplaceStart, which removes
 * the old elements, inserts the edited start through InsertStart and reinserts the picking-up
 * element inside one transaction.
 */
using System.Linq;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common.ReplaceStart;
using Phx.Components.UI.VmControls.Common.StartConfig;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
// ReSharper disable CommentTypo

namespace Phx.Components.UI.Dialogs.Common.ReplaceStart
{
    [HelpTopic(HelpTopicId.PHXCKD_ReplaceStart)]
    public partial class ReplaceDesignSinglePatternStartDialogViewModel : DialogViewModelBase
    {
        #region ctor

        public ReplaceDesignSinglePatternStartDialogViewModel(ISinglePatternDataViewModel currentSinglePatternDataViewModel)
        {
            this.CurrentSinglePatternDataViewModel = currentSinglePatternDataViewModel;
            this.PatternCollectionViewModel = currentSinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel;

            // The start is cloned so that edits in the dialog touch only the copy, and the
            // pattern's own start data is left alone until the replace runs.
            var startData = ((IPhxCloneable<IStartData>)currentSinglePatternDataViewModel.StartDataViewModel.StartData).PhxClone();
            var minimizeKnittingElement = DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>();
            // This runs before the control view model is built, so the control receives start data
            // with the element already set.
            minimizeKnittingElement.FindAndSetLargeStartKnittingElement(this.PatternCollectionViewModel.PatternProjectDataViewModel, startData);

            // DesignHeightInRows falls back to 10 when the clone has 0 rows, while a nonzero
            // height such as 24 passes through unchanged. The doubling flags and the knitting
            // technology come from the current pattern's view models, not from the clone.
            this.StartConfigRefControlViewModel = new StartConfigRefControlViewModel(this.PatternCollectionViewModel.PatternProjectDataViewModel, startData)
                {
                    IsReplaceStartMode = true,
                    UseDoubling = currentSinglePatternDataViewModel.StartDataViewModel.UseDoubling,
                    UseInverseDoubling = currentSinglePatternDataViewModel.StartDataViewModel.UseInverseDoubling,
                    StartTitleTranslationKey = "UserControls_StartConfigControl_ReplaceMode_ModuleDefinition",
                    IsRecalculateDoublingPositionsVisible = true,
                    KnittingTechnology = currentSinglePatternDataViewModel.KnittingTechnology,
                    DesignHeightInRows = startData.DesignHeightInRows == 0 ? (ushort)10 : startData.DesignHeightInRows
                };
        }

        #endregion ctor

        #region properties

        /// <summary>
        /// Set only in the constructor; this is the pattern whose start and design state the
        /// replace works on.
        /// </summary>
        public ISinglePatternDataViewModel CurrentSinglePatternDataViewModel
        {
            // ReSharper disable UnusedAutoPropertyAccessor.Global
            get;
            // ReSharper restore UnusedAutoPropertyAccessor.Global
        }

        /// <summary>
        ///     gets or sets the patternCollectionViewModel
        /// </summary>
        public IPatternCollectionViewModel PatternCollectionViewModel
        {
            get;
            set;
        }

        /// <summary>
        ///     gets or sets the singlePatternCollectionView which contains all singlePatterns of the current Collection
        /// </summary>
        public ListCollectionView SinglePatternCollectionView
        {
            get;
            set;
        }

        /// <summary>
        ///     gets the StartConfigControlViewModel
        /// </summary>
        public StartConfigRefControlViewModel StartConfigRefControlViewModel
            {get;}

        #endregion properties

        #region methods

        /// <summary>
        ///     Releases all resources of the view model
        /// </summary>
        public override void Cleanup()
        {
            // The control view model was created by this dialog, so it is cleaned up here as well;
            // the cast to ViewModelBase reaches its Cleanup.
            base.Cleanup();
            ((ViewModelBase)this.StartConfigRefControlViewModel).Cleanup();
        }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            // OK stays disabled while the start config control reports any validation error.
            return !this.StartConfigRefControlViewModel.HasValidationError;
        }

        protected override bool OnOk()
        {
            // The previous override cursor is kept and put back afterwards, instead of being
            // cleared to none.
            var oldCursor = System.Windows.Input.Mouse.OverrideCursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            this.ReplaceStart();

            System.Windows.Input.Mouse.OverrideCursor = oldCursor;
            // ReplaceStart reports no result, so OK returns true even when a failed removal made
            // it return early.
            return true;
        }

        /// <summary>
        /// Replaces the current pattern's start by the edited one as one undo step, in the order the
        /// design state listener replaces a start: the picking-up element (it lies before the start)
        /// and the old start element are taken out of the design, the edited start goes in (the
        /// replace business also takes its data over into the pattern's start) and the picking-up
        /// element goes back in. A removal that fails leaves the design as it is.
        /// </summary>
        private void ReplaceStart()
        {
            var singlePattern = this.CurrentSinglePatternDataViewModel;
            var replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();
            // Both keys are read before anything changes. The old start key comes from the
            // pattern's own start data, not from the edited clone.
            var pickingUpKeyOrId = singlePattern.PickingUpElementKeyOrId;
            var oldStartKeyOrId = singlePattern.StartDataViewModel.StartData.StartElementKeyOrId;
            using (new TransactionUnit(TransactionId.StateData_ReplaceStart))
            {
                // Removal is tried only for a real key; an id, or a key whose value is 0, is
                // skipped and the replace goes on. Returning here leaves the using block, so
                // nothing is inserted.
                if (pickingUpKeyOrId.IsKey && pickingUpKeyOrId.Key.Key != 0
                    && !replaceStart.RemovePickingUp(singlePattern.DesignState, pickingUpKeyOrId))
                {
                    return;
                }

                if (oldStartKeyOrId.IsKey && oldStartKeyOrId.Key.Key != 0
                    && !replaceStart.RemoveStart(singlePattern.DesignState, oldStartKeyOrId))
                {
                    return;
                }

                this.InsertStart(singlePattern, replaceStart);
                // Reinsertion needs only a non-empty key-or-id, so an id or a zero key that was
                // skipped above still reaches InsertPickingUp.
                if (!pickingUpKeyOrId.IsEmpty)
                {
                    replaceStart.InsertPickingUp(singlePattern.DesignState, pickingUpKeyOrId);
                }
            }
        }

        private void InsertStart(ISinglePatternDataViewModel singlePatternDataViewModel, IReplaceStart replaceStart)
        {
            // If the edited start has no start element, nothing is inserted and the row range mark
            // selections are left as they are.
            if (this.StartConfigRefControlViewModel.StartData.StartElementKeyOrId.IsEmpty)
            {
                return;
            }

            // Each mark group with items gets the first default design key whose main number
            // equals the group's main index. For example, group 2 gets the first default key with
            // main number 2. With no match, FirstOrDefault gives the key type's default value.
            foreach (var rowRangeMarkGroupViewModel in this.StartConfigRefControlViewModel.StartRowRangeMarks.Where(_vm => _vm.HasItems))
            {
                ushort groupNr = rowRangeMarkGroupViewModel.GroupItem.MainIndex;
                var newKey = this.StartConfigRefControlViewModel.DefaultRowRangeMarkKeysForDesign.FirstOrDefault(key =>
                                key.GetRowRangeMarkMainNumber() == groupNr);
                rowRangeMarkGroupViewModel.SelectedRowRangeMark = newKey;
            }
            // The dialog's edited clone is passed here, not the pattern's original start data.
            replaceStart.InsertStart(singlePatternDataViewModel.DesignState, this.StartConfigRefControlViewModel.StartData);
        }
        #endregion methods
    }
}
