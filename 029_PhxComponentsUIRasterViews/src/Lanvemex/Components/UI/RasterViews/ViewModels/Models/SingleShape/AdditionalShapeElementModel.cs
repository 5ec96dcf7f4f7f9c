/*
 * Wraps one additional shape element's data view model as a selectable part of a single shape view
 * and supplies its ribbon commands. The constructor subscribes to the element's change events and
 * derives FixedDirectionType from its lock state. Cleanup must be called when the model is
 * discarded so those subscriptions are removed. Each command that changes data (duplicate,
 * mirrored duplicate, mirror, remove) runs inside a TransactionUnit tagged with a matching
 * TransactionId and calls into the shaping base's FabricPieceBusiness. The duplicate and mirror
 * commands act only when the shaping base is a line shape.
 */
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape.ShapeElementSettings.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.LanvemexDataBase;
using Phx.Components.UI.BasicControls.ActionCommands;
using System;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape
{
    /// <summary>
    /// Each instance is bound to one shape element data view model plus the main shape line points
    /// used when control dimensions are created for it.
    /// </summary>
    public class AdditionalShapeElementModel : SingleShapePartModel
    {
        /// <summary>
        /// The events are attached before IdentifyFixedDirectionType runs, and both steps use
        /// ShapeElementDataViewModel, so the property must be assigned first.
        /// </summary>
        public AdditionalShapeElementModel(
            SingleShapeViewModel singleShapeViewModel,
            IEnumerable<MainShapeLinePointModel> mainShapeLinePointModels,
            IShapeElementDataViewModel shapeElementDataViewModel) : base(singleShapeViewModel)
        {
            MainShapeLinePointModels = mainShapeLinePointModels;
            ShapeElementDataViewModel = shapeElementDataViewModel;
            AttachEvents();

            // FixedDirectionType is computed here from IsLocked. The lock command flips IsLocked,
            // but nothing in this class computes this value again afterward.
            IdentifyFixedDirectionType();
        }

        public IEnumerable<MainShapeLinePointModel> MainShapeLinePointModels { get; }
        public IShapeElementDataViewModel ShapeElementDataViewModel { get; }
        internal FixedDirectionType FixedDirectionType { get; set; }

        /// <summary>
        /// The service is looked up in the dependency injection factory on every access rather than
        /// stored, so each command or CanExecute call gets the current instance.
        /// </summary>
        internal IToolWindowManagerService ToolWindowManagerService =>
            DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService;

        /// <summary>
        /// Removes exactly the two handlers that AttachEvents added. Once it runs, the data view
        /// model's events no longer hold a reference to this model.
        /// </summary>
        public void Cleanup()
        {
            ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ItemChanged -=
                FillOptionsViewModelOnItemChanged;

            ShapeElementDataViewModel.ItemChanged -=
                ShapeElementDataViewModelOnItemChanged;
        }

        /// <summary>
        /// This is an iterator, so the commands are built only when the sequence is enumerated. The
        /// null entries split the list into four groups: the two duplicate commands; mirror, lock
        /// and remove; the control dimension commands; and the properties command.
        /// </summary>
        protected override IEnumerable<ActionRibbonCommand> CreateActionCommands()
        {
            var duplicateAdditionalShapeElement = new ActionRibbonCommand(DuplicateShapeElement_Executed);
            ActionRibbonCommandInitializer.InitAsDuplicateShapeElementCommand(duplicateAdditionalShapeElement);
            yield return duplicateAdditionalShapeElement;

            var duplicateMirroredAdditionalShapeElement =
                new ActionRibbonCommand(DuplicateMirroredModeShapeElement_Executed);
            ActionRibbonCommandInitializer.InitAsDuplicateMirroredModeShapeElementCommand(
                duplicateMirroredAdditionalShapeElement);
            yield return duplicateMirroredAdditionalShapeElement;

            // A null entry ends the duplicate group.
            yield return null;

            var mirrorAdditionalShapeElementHorizontal =
                new ActionRibbonCommand(MirrorShapeElementHorizontal_Executed);
            ActionRibbonCommandInitializer.InitAsMirrorShapeElementHorizontalCommand(
                mirrorAdditionalShapeElementHorizontal);
            yield return mirrorAdditionalShapeElementHorizontal;

            var mirrorAdditionalShapeElementVertical = new ActionRibbonCommand(MirrorShapeElementVertical_Executed);
            ActionRibbonCommandInitializer.InitAsMirrorShapeElementVerticalCommand(
                mirrorAdditionalShapeElementVertical);
            yield return mirrorAdditionalShapeElementVertical;

            // Lock toggles IsLocked directly. ShapeElementIsLocked_CanExecute keeps the ribbon's
            // checked state in step with that value.
            var shapeElementIsLocked = new ActionRibbonCommand(() =>
                {
                    ShapeElementDataViewModel.IsLocked = !ShapeElementDataViewModel.IsLocked;
                },
                ShapeElementIsLocked_CanExecute);
            ActionRibbonCommandInitializer.InitAsIsLockedShapeElementCommand(shapeElementIsLocked);
            yield return shapeElementIsLocked;

            var removeAdditionalShapeElement = new ActionRibbonCommand(RemoveShapeElement_Executed);
            ActionRibbonCommandInitializer.InitAsRemoveShapeElementCommand(removeAdditionalShapeElement);
            yield return removeAdditionalShapeElement;

            yield return null;

            var createVerticalControlDimensionsOfAdditionalShapeElement = new ActionRibbonCommand(
                CreateVerticalControlDimensionsOfShapeElement_Executed);
            ActionRibbonCommandInitializer.InitAsCreateVerticalControlDimensionsOfShapeElementCommand(
                createVerticalControlDimensionsOfAdditionalShapeElement);
            yield return createVerticalControlDimensionsOfAdditionalShapeElement;

            var createHorizontalControlDimensionsOfAdditionalShapeElement = new ActionRibbonCommand(
                CreateHorizontalControlDimensionsOfShapeElement_Executed);
            ActionRibbonCommandInitializer.InitAsCreateHorizontalControlDimensionsOfShapeElementCommand(
                createHorizontalControlDimensionsOfAdditionalShapeElement);
            yield return createHorizontalControlDimensionsOfAdditionalShapeElement;
            // Delete-all is bound straight to a handler on SingleShapeViewModel rather than to a
            // method of this model.
            var deleteControlDimensionsOfAdditionalShapeElement =
                new ActionRibbonCommand(SingleShapeViewModel.DeleteAllControlDimensionsOfThisShapeElement_Executed);
            ActionRibbonCommandInitializer.InitAsDeleteAllControlDimensionsOfThisShapeElementCommand(
                deleteControlDimensionsOfAdditionalShapeElement);
            yield return deleteControlDimensionsOfAdditionalShapeElement;

            yield return null;

            var shapeElementPropertiesCommand =
                new ActionRibbonCommand(ShapeElementProperties_Executed, ShapeElementProperties_CanExecute);
            ActionRibbonCommandInitializer.InitAsShapeElementPropertiesCommand(shapeElementPropertiesCommand);
            yield return shapeElementPropertiesCommand;
        }

        /// <summary>
        /// The subscriptions are made only when a data view model was supplied.
        /// </summary>
        private void AttachEvents()
        {
            if (ShapeElementDataViewModel != null)
            {
                ShapeElementDataViewModel.ShapeElementFillOptionsViewModel.ItemChanged +=
                    FillOptionsViewModelOnItemChanged;
                ShapeElementDataViewModel.ItemChanged += ShapeElementDataViewModelOnItemChanged;
            }
        }

        /// <summary>
        /// Hands the single shape view model a list copy of the main line points together with the
        /// grading point of the element's origin mark point, which is the reference for the new
        /// dimensions.
        /// </summary>
        private void CreateHorizontalControlDimensionsOfShapeElement_Executed()
        {
            SingleShapeViewModel.CreateHorizontalControlDimensionsOfShapeElement(
                MainShapeLinePointModels.ToList(),
                ShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
        }

        private void CreateVerticalControlDimensionsOfShapeElement_Executed()
        {
            SingleShapeViewModel.CreateVerticalControlDimensionsOfShapeElement(MainShapeLinePointModels.ToList(),
                ShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel);
        }

        /// <summary>
        /// The using block disposes the transaction unit even on the early return when the shaping
        /// base is not a line shape.
        /// </summary>
        private void DuplicateMirroredModeShapeElement_Executed()
        {
            using (new TransactionUnit(TransactionId.ShapeElement_Duplicate, true))
            {
                if (!(SingleShapeViewModel.ShapingBase is IShapingLineShape lineShape)) return;
                lineShape.FabricPieceBusiness.DuplicateShapeElementMirrored(ShapeElementDataViewModel);
            }
        }

        private void DuplicateShapeElement_Executed()
        {
            using (new TransactionUnit(TransactionId.ShapeElement_Duplicate, true))
            {
                if (!(SingleShapeViewModel.ShapingBase is IShapingLineShape lineShape)) return;
                // Passes Position<int>.Empty as the position argument and targets the fabric piece
                // that owns this element's single shape data.
                lineShape.FabricPieceBusiness.DuplicateShapeElement(ShapeElementDataViewModel, Position<int>.Empty,
                    ShapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel);
            }
        }

        private void FillOptionsViewModelOnItemChanged(object sender,
            EventArgs<ShapeElementFillOptionsRefProperties> e)
        {
            if (false /* e.Argument == ShapeElementFillOptionsRefProperties.FillDirection (other version) */)
                SingleShapeViewModel.CreateAdditionalShapeElementModels();
        }

        /// <summary>
        /// A locked element is fixed in both directions. An unlocked one is fixed in neither, and
        /// no other value is chosen here.
        /// </summary>
        private void IdentifyFixedDirectionType()
        {
            if (ShapeElementDataViewModel.IsLocked)
                FixedDirectionType = FixedDirectionType.Both;
            else FixedDirectionType = FixedDirectionType.None;
        }

        /// <summary>
        /// Mirroring uses the line-shape specific business call, so for any other shaping base this
        /// does nothing apart from opening and disposing the transaction unit.
        /// </summary>
        private void MirrorShapeElementHorizontal_Executed()
        {
            using (new TransactionUnit(TransactionId.ShapeElement_MirrorHorizontal, true))
            {
                if (!(SingleShapeViewModel.ShapingBase is IShapingLineShape lineShape)) return;
                lineShape.FabricPieceBusiness.MirrorShapeElementHorizontalForLineShape(ShapeElementDataViewModel);
            }
        }

        private void MirrorShapeElementVertical_Executed()
        {
            using (new TransactionUnit(TransactionId.ShapeElement_MirrorVertical, true))
            {
                if (!(SingleShapeViewModel.ShapingBase is IShapingLineShape lineShape)) return;
                lineShape.FabricPieceBusiness.MirrorShapeElementVerticalForLineShape(ShapeElementDataViewModel);
            }
        }

        /// <summary>
        /// Unlike duplicate and mirror, removal has no line-shape check. It calls
        /// FabricPieceBusiness on whatever ShapingBase is.
        /// </summary>
        private void RemoveShapeElement_Executed()
        {
            using (new TransactionUnit(TransactionId.ShapeElement_Remove, true))
            {
                SingleShapeViewModel.ShapingBase.FabricPieceBusiness.RemoveShapeElement(ShapeElementDataViewModel);
            }
        }

        private void ShapeElementDataViewModelOnItemChanged(object sender, EventArgs<ShapeElementProperties> e)
        {
            switch (e.Argument)
            {
                // other version: case ShapeElementProperties.ShapeElementAffiliation:
                    // // The flag is ORed into the pending update kinds, so the shape elements
                    // // refresh after the current transaction ends and any flags already set are
                    // // kept.
                    // SingleShapeViewModel.UpdateKindAfterTransaction |= UpdateKindAfterTransaction.ShapeElements;
                    // break;
                // other version: case ShapeElementProperties.MainShapeElement:
                    // // The fixed direction is worked out again here, from IsLocked, when the
                    // // MainShapeElement property changes.
                    // IdentifyFixedDirectionType();
                    // break;
            }
        }

        /// <summary>
        /// Always returns true, so the lock command stays enabled. When the ribbon passes a
        /// checkable parameter, the method also sets its checked state from IsLocked and marks it
        /// handled.
        /// </summary>
        private bool ShapeElementIsLocked_CanExecute(object obj)
        {
            // For any other parameter, including null, the method returns true without touching
            // it.
            if (!(obj is ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter param))
                return true;

            param.IsChecked = false;
            param.IsChecked = ShapeElementDataViewModel.IsLocked;
            param.Handled = true;

            return true;
        }

        /// <summary>
        /// The checked state reflects whether the shape element property tool window is open. The
        /// property pattern yields false when that window's view model is null.
        /// </summary>
        private bool ShapeElementProperties_CanExecute(object obj)
        {
            if (!(obj is ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter param))
                return true;

            param.IsChecked = false;

            var shapeElementPropertyViewPart = ToolWindowManagerService.ToolWindowShapeElementPropertyViewModel;
            param.IsChecked = shapeElementPropertyViewPart is { IsOpen: true };
            param.Handled = true;

            return true;
        }
        /// <summary>
        /// Opens the property tool window resolved through ToolWindowManagerService, whose open
        /// state the CanExecute method above reports.
        /// </summary>
        private void ShapeElementProperties_Executed()
        {
            ToolWindowManagerService.ToolWindowShapeElementPropertyViewModel.Show();
        }
    }
}
