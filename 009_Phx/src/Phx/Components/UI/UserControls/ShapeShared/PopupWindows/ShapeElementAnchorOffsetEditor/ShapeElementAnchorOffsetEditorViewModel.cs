/*
 * Backs the anchor offset editor with two integer offsets in stitches for a shape element's
 * anchor. Reads go straight to the anchor view model. Writes open a transaction and hand the new
 * value to the fabric piece business of the current shaping service, passing true for horizontal
 * and false for vertical; this happens only when that service is a line shape. The constructor
 * subscribes to the anchor's ItemChanged so offsets changed elsewhere refresh the view, and Close
 * removes that handler before asking the controller to close the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ComboBox;
using Phx.Components.UI.VmControls.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeElementAnchorOffsetEditor
{
    //*********************************************************************************************

    #region Class ShapeElementAnchorOffsetEditorViewModel

    public class ShapeElementAnchorOffsetEditorViewModel : PopupViewModelBase
    {
        //*****************************************************************************************

        #region Variables

        private ICommand? closeCommand;

        #endregion Variables

        //*****************************************************************************************

        #region Constructor

        public ShapeElementAnchorOffsetEditorViewModel(IShapeElementDataViewModel shapeElementDataViewModel,
                                                       IShapeElementAnchorViewModel shapeElementAnchorViewModel,
                                                       bool isHorizontal,
                                                       bool isVertical)
        {
            ShapeElementAnchorViewModel = shapeElementAnchorViewModel;
            ShapeElementDataViewModel = shapeElementDataViewModel;
            IsHorizontal = isHorizontal;
            IsVertical = isVertical;

            // Stays attached until Close; the handler raises notifications for the two offsets.
            ShapeElementAnchorViewModel.ItemChanged += ShapeElementAnchorViewModelOnItemChanged;
        }

        #endregion Constructor

        //*****************************************************************************************

        #region Properties

        public ICommand CloseCommand => closeCommand ??= new ActionCommand(Close, _ => Close_CanExecute());

        public int HorizontalOffsetInStitches
        {
            get => ShapeElementAnchorViewModel.HorizontalOffsetInStitches;
            set
            {
                // An unchanged value returns here, so no transaction is opened and no notification
                // is raised.
                if (HorizontalOffsetInStitches == value)
                {
                    return;
                }

                // If ShapingBase is not an IShapingLineShape, the cast gives null and nothing is
                // written, yet the notification below still fires and the binding rereads the
                // unchanged anchor value. Example: with current value 3 and 5 entered,
                // SetAnchorOffsetOfShapeElement(element, true, 5) runs, and the getter then
                // returns whatever the anchor holds afterwards.
                using (new TransactionUnit(TransactionId.SetShapeMarkOffsetInStitches))
                {
                    (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingLineShape)?.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(ShapeElementDataViewModel, true, value);
                }

                // Raised after the using block, so only once the transaction unit has been
                // disposed.
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Both flags come from the arguments of Show and are fixed for the life of the editor.
        /// </summary>
        public bool IsHorizontal { get; }

        public bool IsVertical { get; }

        public IShapeElementAnchorViewModel ShapeElementAnchorViewModel { get; }

        public IShapeElementDataViewModel ShapeElementDataViewModel { get; }

        /// <summary>
        /// Mirrors the horizontal offset; the false argument below selects the vertical direction,
        /// and the same transaction id is used.
        /// </summary>
        public int VerticalOffsetInStitches
        {
            get => ShapeElementAnchorViewModel.VerticalOffsetInStitches;
            set
            {
                if (VerticalOffsetInStitches == value)
                {
                    return;
                }

                using (new TransactionUnit(TransactionId.SetShapeMarkOffsetInStitches))
                {
                    (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingLineShape)?.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(ShapeElementDataViewModel, false, value);
                }

                OnAutoPropertyChanged();
            }
        }

        #endregion Properties

        //*****************************************************************************************

        #region Methods

        private void Close()
        {
            // The handler is removed first so anchor changes no longer reach a view model whose
            // window is being closed.
            ShapeElementAnchorViewModel.ItemChanged -= ShapeElementAnchorViewModelOnItemChanged;
            ShapeElementAnchorOffsetEditorController.Close();
        }

        /// <summary>
        /// Closing is always allowed.
        /// </summary>
        private bool Close_CanExecute()
        {
            return true;
        }

        /// <summary>
        /// Only the two offset properties produce notifications, and the listed cases are accepted
        /// without action. Any other value throws ArgumentOutOfRangeException, so a new member of
        /// ShapeElementAnchorRefProperties must be added to one of these groups.
        /// </summary>
        private void ShapeElementAnchorViewModelOnItemChanged(object? sender, EventArgs<ShapeElementAnchorRefProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case ShapeElementAnchorRefProperties.HorizontalOffsetInStitches:
                    // The lambda form names the property for the change event.
                    OnPropertyChanged(() => HorizontalOffsetInStitches);
                    break;
                case ShapeElementAnchorRefProperties.VerticalOffsetInStitches:
                    OnPropertyChanged(() => VerticalOffsetInStitches);
                    break;
                // These anchor changes do not affect the displayed offsets and are ignored on
                // purpose.
                // other version: case ShapeElementAnchorRefProperties.TakeElementAnchorOver:
                // other version: case ShapeElementAnchorRefProperties.TopGradingPoint:
                // other version: case ShapeElementAnchorRefProperties.LeftGradingPoint:
                // other version: case ShapeElementAnchorRefProperties.AnchorElementId:
                // other version: case ShapeElementAnchorRefProperties.HasRelativeElement:
                // other version: case ShapeElementAnchorRefProperties.Origin:
                case ShapeElementAnchorRefProperties.PositionElement:
                case ShapeElementAnchorRefProperties.PositionElementAbsolutStitches:
                case ShapeElementAnchorRefProperties.HorizontalGradingPointKeyOfBaseElement:
                case ShapeElementAnchorRefProperties.HorizontalGradingPointKey:
                case ShapeElementAnchorRefProperties.VerticalGradingPointKeyOfBaseElement:
                case ShapeElementAnchorRefProperties.VerticalGradingPointKey:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion Methods
    }

    #endregion Class ShapeElementAnchorOffsetEditorViewModel
}
