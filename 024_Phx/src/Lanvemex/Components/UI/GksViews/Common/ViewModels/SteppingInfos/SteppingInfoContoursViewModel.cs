/*
 * Shows the stepping information of a shape's contour as a movable list with one item per contour
 * shape line, and stores the list's position in the shape's stepping text positions as the
 * geometry position. RefreshAll rebuilds the items from the stepping business, cleaning up the old
 * ones first so their event subscriptions are released. The title switches between a stitches
 * header and a courses header according to the grading's hand knitting flag, and is raised again
 * when that flag or the language changes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos
{
    public sealed class SteppingInfoContoursViewModel : SteppingInfoItemsPositionBaseViewModel
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Passes the default data position that is used while no position is stored, then maps the
        /// stored position to the UI at once.
        /// </summary>
        public SteppingInfoContoursViewModel(GksSingleShapeViewModel gksSingleShapeViewModel)
            : base(gksSingleShapeViewModel, false /* other version: gksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel.ShapeKind is SingleShapeKind.RibStitchPosition or SingleShapeKind.TransferStitchPosition (SingleShapeKind holds no RibStitchPosition, TransferStitchPosition) */
                ? new Point(-10d, 20d)
                : new Point(-10d, 50d))
        {
            TransformDataToUiPositionRequest();
            // This subscription keeps Title in step with the hand knitting flag and is removed in
            // Cleanup.
            this.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged += GradingPropertiesDataViewModelOnItemChanged;
        }

        #endregion

        #region PROPERTIES

        public ObservableCollection<SteppingInfoContourItemViewModel> Items { get; } = new();
        public string Title => !this.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod ? this.Translation["GradingView_SteppingInformationHeader_SteppingsInStitches"].ToString() : this.Translation["GradingView_SteppingInformationHeader_SteppingsInCourses"].ToString();

        #endregion

        public void RefreshAll()
        {
            // Old items are cleaned up before the clear, since each one still listens to its shape
            // line and to the global selection.
            Items.ForEach(m => m.Cleanup());
            Items.Clear();
            // For a shape not shown for the active size, or one without a contour element, the
            // list stays empty.
            if(!GksSingleShapeViewModel.IsSingleShapeForActiveSize) return;
            var shapeElementDataViewModel = GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeElementCollection.FirstOrDefault(m => m.ShapeElementType.Equals(ShapeElementType.Contour));
            if(shapeElementDataViewModel is null) return;
            var stepping = GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness.SteppingInfoBusiness.GetSteppingInfoOfShapeElement(shapeElementDataViewModel);
            // Pairs are added in the reverse of the order the stepping business returns them; each
            // key is a shape line and each value its declaration.
            foreach(var keyValuePair in stepping.Reverse())
            {
                Items.Add(new SteppingInfoContourItemViewModel(keyValuePair.Key, keyValuePair.Value));
            }
        }

        /// <summary>
        /// Items are cleaned up but left in the collection.
        /// </summary>
        internal override void Cleanup()
        {
            base.Cleanup();
            Items.ForEach(m => m.Cleanup());
            GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged -= GradingPropertiesDataViewModelOnItemChanged;
        }

        public override void UiPositionHasChanged()
        {
            // A move in the UI is written straight back to the stored geometry position.
            GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.GeometryPosition = ConvertUiPositionToDataPosition(UiPosition);
            UpdateDebugOutput();
        }

        public override void TransformDataToUiPositionRequest()
        {
            TransformDataToUiPosition(GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.GeometryPosition);
        }

        public void OnLanguageChanged()
        {
            Items.ForEach(itm => itm.OnLanguageChanged());
            OnPropertyChanged(() => Title);
        }

        internal override void UpdateDebugOutput()
        {
            DataPosition4DebugOutput = GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.GeometryPosition.ToPoint();
        }

        private void GradingPropertiesDataViewModelOnItemChanged(object sender, EventArgs<GradingPropertiesDataProperties> eventArgs)
        {
            // Changes to other grading properties are ignored.
            if(eventArgs.Argument == GradingPropertiesDataProperties.IsHandKnittingMethod) OnPropertyChanged(() => Title);
        }
    }
}
