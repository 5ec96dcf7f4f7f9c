using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions.UI;
using System.Collections.Specialized;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos
{
    /// <summary>
    /// Handles the UserControl to move the SteppingInfoShapeMarks, which are located above the GksSingleShapeUc.
    /// </summary>
    public sealed class SteppingInfoShapeMarksViewModel : SteppingInfoItemsPositionBaseViewModel
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="gksSingleShapeViewModel">The ViewModel of the GksSingleShapeDisplay</param>
        public SteppingInfoShapeMarksViewModel(GksSingleShapeViewModel gksSingleShapeViewModel)
            : base(gksSingleShapeViewModel, new System.Windows.Point(20, 60))
        {
            // The label is placed from the stored data position before any UI move can write back
            // to it.
            TransformDataToUiPositionRequest();
            // Subscribed for the view model's lifetime; Cleanup removes the same handler, so both
            // calls must stay paired.
            GksSingleShapeViewModel.SingleShapeDataViewModel.FreeTableItemShapeMarkCollection
                .AddCollectionChanged<ITableItemShapeMarkViewModel>(FreeTableItemShapeMarkCollection_Changed);
        }

        #endregion


        #region Properties

        /// <summary>
        /// The TableItemShapeMarks
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<ITableItemShapeMarkViewModel> Items
        {
            get
            {
                // Returns the live collection, so bindings see each mark change without a copy.
                return GksSingleShapeViewModel.SingleShapeDataViewModel.FreeTableItemShapeMarkCollection;
            }
        }

        #endregion


        #region Members

        private void FreeTableItemShapeMarkCollection_Changed(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Re-raises Items so the label control re-reads the collection whenever free marks are
            // added or removed.
            OnPropertyChanged(() => Items);
        }

        /// <summary>
        /// Must run when the label is discarded, otherwise the shape data collection keeps this
        /// view model alive through its handler.
        /// </summary>
        internal override void Cleanup()
        {
            base.Cleanup();
            GksSingleShapeViewModel.SingleShapeDataViewModel.FreeTableItemShapeMarkCollection
                .RemoveCollectionChanged<ITableItemShapeMarkViewModel>(FreeTableItemShapeMarkCollection_Changed);
        }

        #endregion


        /// <summary>
        /// Called when the stepping info has been moved by the UI.
        /// </summary>
        public override void UiPositionHasChanged()
        {
            // hand over position to business layer
            GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.ShapeMarkPosition
                = ConvertUiPositionToDataPosition(UiPosition);

            // Runs after the write so the debug point shows the position as stored, not as
            // dragged.
            UpdateDebugOutput();
        }

        internal override void UpdateDebugOutput()
        {
            DataPosition4DebugOutput = GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.ShapeMarkPosition.ToPoint();
        }

        /// <summary>
        /// Makes a request to transform the data position to the UI position.
        /// </summary>
        public override void TransformDataToUiPositionRequest()
        {
            // Reads ShapeMarkPosition, the same field UiPositionHasChanged writes, so a round trip
            // keeps the label where it was dropped.
            TransformDataToUiPosition(GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.ShapeMarkPosition);
        }
    }
}
