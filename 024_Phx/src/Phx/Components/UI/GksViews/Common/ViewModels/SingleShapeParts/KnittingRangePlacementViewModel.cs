/*
 * Wraps one knitting range placement as a selectable part of a single shape view. The constructor
 * stores the placement data and subscribes to change events on its knitting range, on each item in
 * the range's sub-table and on their color arrangement knitting action view models. It then builds
 * six fill brushes. The handlers do not redraw anything themselves; they OR the
 * KnittingRangePlacement flag into the shape's UpdateKindAfterTransaction, so the owning shape
 * view model can act on it after the transaction. Position and height are reported in stitches or
 * centimetres, following the view's unit, and Cleanup removes every subscription made here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.ControlData.KnittingAction.ColorArrangement;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public class KnittingRangePlacementViewModel : SingleShapePartViewModel
    {
        #region Constructors
        public KnittingRangePlacementViewModel(GksSingleShapeViewModel gksSingleShapeViewModel,
                                               IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel,
                                               IGksGradingPoint assignedGradingPoint)
            : base(gksSingleShapeViewModel)
        {
            // The data and the grading point are stored before AttachEvents and Init run, because
            // both read KnittingRangePlacementDataViewModel, and Init hands `this` to the brush
            // helper.
            KnittingRangePlacementDataViewModel = knittingRangePlacementDataViewModel;
            AssignedGradingPoint = assignedGradingPoint;

            AttachEvents();
            // Init runs after the subscriptions, so the brushes are built from the state at
            // construction time and are not rebuilt by any handler in this class.
            Init(gksSingleShapeViewModel, knittingRangePlacementDataViewModel);
        }
        #endregion Constructors

        #region Properties
        public double YPositionInCmOrStitches
        {
            get
            {
                // The unit is checked on every get rather than cached, so switching the view
                // between stitches and centimetres changes the value returned without rebuilding
                // this object.
                if(GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
                {
                    return KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YPositionInStitches;
                }
                else
                {
                    return KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YPositionInCm;
                }
            }
        }

        internal IGksGradingPoint AssignedGradingPoint { get; }
        internal Brush ContourCaColorBrush { get; set; }
        internal Brush ContourDefaultColorBrush { get; private set; }
        internal Brush ContourYarnColorBrush { get; set; }
        internal Brush ControlBarCaColorBrush { get; set; }
        internal Brush ControlBarDefaultColorBrush { get; set; }
        internal Brush ControlBarYarnColorBrush { get; set; }

        /// <summary>
        /// The height is the sum of the Y steppings in the view's current unit. For example, stitch
        /// steppings 4, 6 and 2 give 12.
        /// </summary>
        internal double HeightInCmOrStitches
        {
            get
            {
                if(GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
                {
                    // The fallback of 1 applies only when the steppings collection is null. An
                    // empty collection sums to 0 and yields a height of 0.
                    return KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YSteppingsInStitches?.Sum() ?? 1;
                }
                else
                {
                    // Null centimetre steppings give a default height of 0.1, and an empty list
                    // gives 0.
                    return KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YSteppingsInCm?.Sum() ?? 0.1;
                }
            }
        }

        /// <summary>
        /// Returns the data's IsInside flag unchanged. A change of that flag is the one placement
        /// property that raises an update in KnittingRangePlacementDataViewModelOnItemChanged.
        /// </summary>
        internal bool IsBelow => KnittingRangePlacementDataViewModel.IsInside;
        internal IKnittingRangePlacementDataViewModel KnittingRangePlacementDataViewModel { get; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Undoes AttachEvents step by step: the same handlers come off the same knitting range,
        /// the placement data, the action view model and each sub-table item. Without this, those
        /// longer-lived view models would keep references to this part through their event lists.
        /// </summary>
        public override void Cleanup()
        {
            KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ItemChanged -= KnittingRangeViewModelOnItemChanged;
            KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ControlDataCollectionChanged -= KnittingRangeViewModelOnControlDataCollectionChanged;
            KnittingRangePlacementDataViewModel.ItemChanged -= KnittingRangePlacementDataViewModelOnItemChanged;
            // The action view model is detached only when it is an IModuleViewModelBase, which
            // matches the condition under which AttachEvents subscribed to it.
            if(KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ColorArrangementKnittingActionIdentifierViewModel.KnittingActionViewModel is IModuleViewModelBase current)
            {
                current.PropertyChanged -= KnittingElementBaseItemViewModelOnPropertyChanged;
            }

            // The sub-table collection is read again here, so the detach reaches exactly the items
            // it held at attach time only if the collection has not changed in between.
            foreach(ITableItemKnittingRangeViewModel itemKnittingRangeViewModel in KnittingRangePlacementDataViewModel.KnittingRangeViewModel.SubTableItemKnittingRangeCollection)
            {
                itemKnittingRangeViewModel.ItemChanged -= KnittingRangeViewModelOnItemChanged;
                itemKnittingRangeViewModel.ControlDataCollectionChanged -= KnittingRangeViewModelOnControlDataCollectionChanged;
                if(itemKnittingRangeViewModel.ColorArrangementKnittingActionIdentifierViewModel.KnittingActionViewModel is IModuleViewModelBase next)
                {
                    next.PropertyChanged -= KnittingElementBaseItemViewModelOnPropertyChanged;
                }
            }
            
            // The base cleanup runs last, after every handler defined in this class has been
            // removed.
            base.Cleanup();
        }


        /// <summary>
        /// An iterator, so a new edit command and a new delete command are created each time the
        /// sequence is enumerated, in the order edit, then delete.
        /// </summary>
        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_GKS()
        {
            var editCommand = new ActionRibbonCommand(EditCommand_Executed);
            ActionRibbonCommandInitializer.InitAsEditCommand(editCommand);
            yield return editCommand;

            var deleteCommand = new ActionRibbonCommand(DeleteCommand_Executed);
            ActionRibbonCommandInitializer.InitAsEraserCommand(deleteCommand);
            yield return deleteCommand;
        }

        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands_NLS()
        {
            // NLS views get the same two commands as GKS views.
            return CreateActionCommands_GKS();
        }

        private void AttachEvents()
        {
            // The range itself and each of its sub-table items share one ItemChanged handler and
            // one ControlDataCollectionChanged handler, so a change on either one is handled in
            // the same way.
            KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ItemChanged += KnittingRangeViewModelOnItemChanged;
            KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ControlDataCollectionChanged += KnittingRangeViewModelOnControlDataCollectionChanged;
            KnittingRangePlacementDataViewModel.ItemChanged += KnittingRangePlacementDataViewModelOnItemChanged;
            // PropertyChanged is subscribed only when the color arrangement action view model
            // implements IModuleViewModelBase. Other types, or null, add no subscription.
            if(KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ColorArrangementKnittingActionIdentifierViewModel.KnittingActionViewModel is IModuleViewModelBase current)
            {
                current.PropertyChanged += KnittingElementBaseItemViewModelOnPropertyChanged;
            }

            // Each sub-table item, and that item's own action view model when it qualifies, gets
            // the same three handlers as the range itself.
            foreach(ITableItemKnittingRangeViewModel itemKnittingRangeViewModel in KnittingRangePlacementDataViewModel.KnittingRangeViewModel.SubTableItemKnittingRangeCollection)
            {
                itemKnittingRangeViewModel.ItemChanged += KnittingRangeViewModelOnItemChanged;
                itemKnittingRangeViewModel.ControlDataCollectionChanged += KnittingRangeViewModelOnControlDataCollectionChanged;
                if(itemKnittingRangeViewModel.ColorArrangementKnittingActionIdentifierViewModel.KnittingActionViewModel is IModuleViewModelBase next)
                {
                    next.PropertyChanged += KnittingElementBaseItemViewModelOnPropertyChanged;
                }
            }
        }

        private void DeleteCommand_Executed()
        {
            // Deleting goes through the shared helper, which works on the parts currently selected
            // in the single shape view model.
            ViewModelCommandHelper.DeleteSelectedSingleShapePartsCommandHandler(GksSingleShapeViewModel);
        }

        private void EditCommand_Executed()
        {
            // Opens the placement editor on the data view model. Any edits made there come back
            // through the subscribed events.
            KnittingRangePlacementEditorController.Show(KnittingRangePlacementDataViewModel);
        }

        /// <summary>
        /// Builds three brushes for the contour (last argument false) and three for the control bar
        /// (last argument true). For each of the two, one brush uses item colors, one yarn colors
        /// and one CA colors.
        /// </summary>
        private void Init(GksSingleShapeViewModel gksSingleShapeViewModel, IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel)
        {
            // ContourDefaultColorBrush can be set only here. The other five brushes have internal
            // setters and can be replaced from outside.
            ContourDefaultColorBrush = BrushCreationHelper.CreateKnittingRangeYarnOrItemFillBrush(gksSingleShapeViewModel,
                                                                                                  this,
                                                                                                  KnittingRangeShowMode.TableItemColorsVisible,
                                                                                                  false);
            ContourYarnColorBrush = BrushCreationHelper.CreateKnittingRangeYarnOrItemFillBrush(gksSingleShapeViewModel,
                                                                                               this,
                                                                                               KnittingRangeShowMode.YarnColorsVisible,
                                                                                               false);
            ContourCaColorBrush = BrushCreationHelper.CreateKnittingRangeYarnOrItemFillBrush(gksSingleShapeViewModel,
                                                                                             this,
                                                                                             KnittingRangeShowMode.CaColorsVisible,
                                                                                             false);
            ControlBarDefaultColorBrush = BrushCreationHelper.CreateKnittingRangeYarnOrItemFillBrush(gksSingleShapeViewModel,
                                                                                                     this,
                                                                                                     KnittingRangeShowMode.TableItemColorsVisible,
                                                                                                     true);
            ControlBarYarnColorBrush = BrushCreationHelper.CreateKnittingRangeYarnOrItemFillBrush(gksSingleShapeViewModel,
                                                                                                  this,
                                                                                                  KnittingRangeShowMode.YarnColorsVisible,
                                                                                                  true);
            ControlBarCaColorBrush = BrushCreationHelper.CreateKnittingRangeYarnOrItemFillBrush(gksSingleShapeViewModel,
                                                                                                this,
                                                                                                KnittingRangeShowMode.CaColorsVisible,
                                                                                                true);
        }

        /// <summary>
        /// Any property change on a qualifying action view model sets the flag, whatever the
        /// property name.
        /// </summary>
        private void KnittingElementBaseItemViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The OR keeps the update flags already set by other parts and adds
            // KnittingRangePlacement.
            GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.KnittingRangePlacement;
        }

        /// <summary>
        /// Only an IsInside change requests a refresh. Any other placement property falls through
        /// the switch and changes nothing.
        /// </summary>
        private void KnittingRangePlacementDataViewModelOnItemChanged(object sender, System.EventArgs<KnittingRangePlacementDataProperties> eventArgs)
        {
            switch(eventArgs.Argument)
            {
                // case KnittingRangePlacementDataProperties.Position: (other version: KnittingRangePlacementDataProperties holds no Position)
                // case KnittingRangePlacementDataProperties.YPositionInCm: (other version: KnittingRangePlacementDataProperties holds no YPositionInCm)
                // case KnittingRangePlacementDataProperties.XPositionInStitches: (other version: KnittingRangePlacementDataProperties holds no XPositionInStitches)
                // case KnittingRangePlacementDataProperties.YPositionInStitches: (other version: KnittingRangePlacementDataProperties holds no YPositionInStitches)
                // case KnittingRangePlacementDataProperties.XSteppingsInCm: (other version: KnittingRangePlacementDataProperties holds no XSteppingsInCm)
                // case KnittingRangePlacementDataProperties.YSteppingsInCm: (other version: KnittingRangePlacementDataProperties holds no YSteppingsInCm)
                // case KnittingRangePlacementDataProperties.XSteppingsInStitches: (other version: KnittingRangePlacementDataProperties holds no XSteppingsInStitches)
                // case KnittingRangePlacementDataProperties.YSteppingsInStitches: (other version: KnittingRangePlacementDataProperties holds no YSteppingsInStitches)
                case KnittingRangePlacementDataProperties.IsInside:
                // case KnittingRangePlacementDataProperties.InitializeRgbClrCache: (other version: KnittingRangePlacementDataProperties holds no InitializeRgbClrCache)
                    GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.KnittingRangePlacement;
                    break;
            }
        }

        private void KnittingRangeViewModelOnControlDataCollectionChanged(object sender, System.EventArgs<ControlDataChangeType, IControlDataBase> e)
        {
            if(false /* other version: e.SecondArgument.Kind == ControlDataKind.ColorArrangementKnittingAction (ControlDataKind holds no ColorArrangementKnittingAction) */)
            {
                GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.KnittingRangePlacement;
            }
        }

        private void KnittingRangeViewModelOnItemChanged(object sender, System.EventArgs<TableItemRefKnittingRangeProperties> eventArgs)
        {
            switch(eventArgs.Argument)
            {
                // case TableItemRefKnittingRangeProperties.YarnColor: (other version: TableItemRefKnittingRangeProperties holds no ColorArrangementAction, ColorArrangementFirstActionAtCourse, ColorArrangementFirstActionAtWale, ColorArrangementIdentifier, KnittingRangeName, YarnColor)
                // case TableItemRefKnittingRangeProperties.ColorArrangementAction:
                // case TableItemRefKnittingRangeProperties.ColorArrangementFirstActionAtCourse:
                // case TableItemRefKnittingRangeProperties.ColorArrangementFirstActionAtWale:
                // case TableItemRefKnittingRangeProperties.KnittingRangeName:
                // case TableItemRefKnittingRangeProperties.ColorArrangementIdentifier:
                    // GksSingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.KnittingRangePlacement;
                    // break;
            }
        }
        #endregion Methods
    }
}
