/*
 * Shows the knitting range yarn and module text of a shape as a block the user can move, and
 * stores its position in the shape's stepping text positions as the knitting range position.
 * Refresh asks the stepping business for the entries and writes one line per entry into Text; a
 * language change simply refreshes.
 */
using System.Linq;
using System.Text;
using System.Windows;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Extensions;
using Phx.Extensions.UI;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos
{
    /// <summary>
    /// Repräsentiert eine vom Benutzer auf der View verschiebbare Info
    /// </summary>
    public class SteppingInfoKnittingRangePlacementsViewModel : SteppingInfoTextViewModelBase
    {
        #region CONSTRUCTORS

        /// <summary>
        /// The default position 20,0 is used while no knitting range position is stored.
        /// </summary>
        public SteppingInfoKnittingRangePlacementsViewModel(GksSingleShapeViewModel gksSingleShapeViewModel)
            : base(gksSingleShapeViewModel, new Point(20d, 0d))
        {
            // TransformDataToUiPositionRequest is sealed here, so this call from the constructor
            // cannot reach a further override.
            TransformDataToUiPositionRequest();
        }

        #endregion

        public override void Refresh()
        {
            // For a shape not shown for the active size, the previous Text is kept.
            if(!GksSingleShapeViewModel.IsSingleShapeForActiveSize) return;
            var result = new StringBuilder();
            var modules = this.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness.SteppingInfoBusiness.GetKnittingRangeYarnAndModuleText(GksSingleShapeViewModel.SingleShapeDataViewModel).ToList();
            foreach(var knittingRangeYarnAndModuleText in modules)
            {
                // Each entry is indexed at 0 and 1, so it must have at least two parts. The joined
                // text is appended as is.
                result.Append(knittingRangeYarnAndModuleText[0] + "  " + knittingRangeYarnAndModuleText[1] + "\n");
            }

            Text = result.ToString();
        }

        internal override void UpdateDebugOutput()
        {
            DataPosition4DebugOutput = GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.KnittingRangePosition.ToPoint();
        }

        public sealed override void TransformDataToUiPositionRequest()
        {
            TransformDataToUiPosition(GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.KnittingRangePosition);
        }

        public override void UiPositionHasChanged()
        {
            // A move writes the converted position back and refreshes the debug point.
            GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.KnittingRangePosition = ConvertUiPositionToDataPosition(UiPosition);
            UpdateDebugOutput();
        }

        public void OnLanguageChanged()
        {
            Refresh();
        }
    }
}
