/*
 * Base for a stepping text block the user can move on the shape view. It holds the block's UI
 * position and converts between that and an integer data position, using the shape's visual offset
 * and the view's zoom. Subclasses decide where the data position is stored:
 * TransformDataToUiPositionRequest reads it and UiPositionHasChanged writes it. Setting UiPosition
 * calls UiPositionHasChanged, so mapping a stored position to the UI also writes its converted
 * value back to data.
 */
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos
{
    public abstract class SteppingInfoItemsPositionBaseViewModel : BindingBase
    {
        #region Fields

        private Point dataPosition4DebugOutput;
        private Point uiPosition;

        private bool isReadOnly;

        #endregion

        #region CONSTRUCTORS

        protected SteppingInfoItemsPositionBaseViewModel(GksSingleShapeViewModel gksSingleShapeViewModel, Point defaultDataPositionInCm)
        {
            GksSingleShapeViewModel = gksSingleShapeViewModel;
            // The default point is converted to an integer position once; it replaces a stored
            // position of exactly 0,0.
            DefaultDataPositionInCm = defaultDataPositionInCm.ToPositionInt();
        }

        #endregion

        #region PROPERTIES

        public GksSingleShapeViewModel GksSingleShapeViewModel { get; set; }

        public Point UiPosition
        {
            get => uiPosition;
            set
            {
                if(uiPosition == value) return;
                uiPosition = value;
                OnAutoPropertyChanged();
                UiPositionHasChanged();
            }
        }

        public bool IsDebugShowDebugOutput => GksSingleShapeViewModel.GksViewViewModelBase.IsDebugShowDebugOutput;

        public Point DataPosition4DebugOutput
        {
            get => dataPosition4DebugOutput;
            set
            {
                if(dataPosition4DebugOutput == value) return;
                dataPosition4DebugOutput = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if(isReadOnly == value) return;
                isReadOnly = value;
                OnAutoPropertyChanged();
            }
        }

        public Position<int> DefaultDataPositionInCm { get; }

        #endregion

        public abstract void UiPositionHasChanged();

        public abstract void TransformDataToUiPositionRequest();


        internal void TransformDataToUiPosition(Position<int> dataPosition)
        {
            // While a bulk change on the shape is running, the UI position is left as it is.
            if(!this.GksSingleShapeViewModel.IsBulkChangeFinished) return;
            // A stored 0,0 counts as unset, so the knitting range block's default of 20,0 is shown
            // instead. If the UI position changes, that default is then handed back to data
            // through the UiPosition setter.
            if(dataPosition.X == 0 && dataPosition.Y == 0)
            {
                dataPosition = DefaultDataPositionInCm;
            }

            UpdateDebugOutput();
            this.UiPosition = ConvertDataPositionToUiPosition(dataPosition);
        }

        internal Point ConvertDataPositionToUiPosition(Position<int> dataPosition)
        {
            // Data to UI inverts Y, adds the visual offset and then scales by zoom; the reverse
            // conversion below undoes these steps in the opposite order and ends in an integer
            // position.
            return dataPosition.ToPoint().InvertY()
                               .Addition(GksSingleShapeViewModel.VisualOffsetOfDrawingVisuals)
                               .Multiply(GksSingleShapeViewModel.GksViewViewModelBase.Zoom);
        }

        internal Position<int> ConvertUiPositionToDataPosition(Point uiPoint)
        {
            return uiPoint.Divide(GksSingleShapeViewModel.GksViewViewModelBase.Zoom).Subtract(GksSingleShapeViewModel.VisualOffsetOfDrawingVisuals).InvertY().ToPositionInt();
        }

        internal virtual void Cleanup()
        {
        }

        /// <summary>
        /// The default debug position is the origin; subclasses show their stored position instead.
        /// </summary>
        internal virtual void UpdateDebugOutput()
        {
            this.DataPosition4DebugOutput = new Point();
        }
    }
}
