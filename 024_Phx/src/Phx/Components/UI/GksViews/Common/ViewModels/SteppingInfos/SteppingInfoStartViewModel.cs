/*
 * Keeps the start-section stepping info of a single shape in step between its on-screen position
 * and the stored StartPosition, and builds the text it shows. The base constructor gets the fixed
 * point (-30, -1), and the UI position is then derived from the stored data position. When the UI
 * moves the label, the position is converted back, written to the business layer and echoed into
 * the debug point. Refresh builds the text from the Base shape element. The text holds the
 * knitting action name, RS1, start height and width, and an optional yarn line. Height and width
 * are summed from main start-geometry lines of the left and right halves.
 */
using Phx.Components.Business.ShapingBusiness;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Fabric;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos.Utility;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Extensions.UI;
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos
{
    public class SteppingInfoStartViewModel : SteppingInfoTextViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="gksSingleShapeViewModel">The ViewModel of the GksSingleShapeDisplay</param>
        public SteppingInfoStartViewModel(GksSingleShapeViewModel gksSingleShapeViewModel)
            : base(gksSingleShapeViewModel, new System.Windows.Point(-30, -1))
        {
            // Sets the initial UI position from the stored StartPosition. The override is sealed,
            // so this constructor call cannot dispatch into a subclass override.
            TransformDataToUiPositionRequest();
        }
        #endregion


        #region Methods

        /// <summary>
        /// Called when the stepping info has been moved by the UI.
        /// </summary>
        public override void UiPositionHasChanged()
        {
            // hand over position to business layer
            this.GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.StartPosition
                = this.ConvertUiPositionToDataPosition(this.UiPosition);

            // Runs after the write, so the debug point shows the converted and stored data
            // position rather than the raw UI position.
            UpdateDebugOutput();
        }

        /// <summary>
        /// Makes a request to transform the data position to the UI position
        /// </summary>
        public override sealed void TransformDataToUiPositionRequest()
        {
            TransformDataToUiPosition(GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.StartPosition);
        }

        /// <summary>
        /// Copies the stored StartPosition into DataPosition4DebugOutput so the debug display
        /// always reflects what was actually saved.
        /// </summary>
        internal override void UpdateDebugOutput()
        {
            DataPosition4DebugOutput = GksSingleShapeViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.SteppingTextPositionsRef.StartPosition.ToPoint();
        }

        /// <summary>
        /// Calls the TextInformation method of the business layer and shows the result in the UI
        /// </summary>
        public override void Refresh()
        {
            // Shapes that do not belong to the active size keep their previous Text; nothing is
            // rebuilt for them.
            if (!GksSingleShapeViewModel.IsSingleShapeForActiveSize)
            {
                return;
            }
            // First throws InvalidOperationException if the collection holds no element of type
            // Base.
            Text = GetStartDescriptionInfo(GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeElementCollection
                .First(m => m.ShapeElementType.Equals(ShapeElementType.Base)));
        }

        /// <summary>
        /// Builds the description text of the start section
        /// </summary>
        internal string GetStartDescriptionInfo(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            // If any link in this chain is missing, the text becomes empty instead of throwing
            // further down.
            if (shapeElementDataViewModel == null
                || shapeElementDataViewModel.SingleShapeDataViewModel == null
                || shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel == null
                )
            {
                return string.Empty;
            }

            StringBuilder allInfo = new StringBuilder();

            // Empty when no knitting action is set, in which case no module line is added.
            string info = this.GetStartModuleInfo(shapeElementDataViewModel, out bool isM1PlusModule);
            if (!string.IsNullOrEmpty(info))
            {
                allInfo.AppendLine(info);
            }

            if (!isM1PlusModule)
            {
                allInfo.AppendLine($"RS1 = {shapeElementDataViewModel.SingleShapeStartDataViewModel.Rs1}");
            }

            // Height in touren/Stitches
            var startHeightInStitches = GetStartHeightInStitches(shapeElementDataViewModel);
            // In hand-knitting mode the height is labelled with the "Touren" translation and
            // halved; otherwise it is shown in stitches.
            bool isPtr = shapeElementDataViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.
                GradingPropertiesDataViewModel.IsHandKnittingMethod;

            var heightSuffix = isPtr ? Phx.Translation.TranslationManager.Translation["SingleShapeViewModel_Touren"].ToString() :
                    Phx.Translation.TranslationManager.Translation["ShapeGradingProperties_RadioBttn_Stitch"].ToString();
            // Integer division truncates, so for example 7 stitches become 3 Touren.
            startHeightInStitches = isPtr ? startHeightInStitches / 2 : startHeightInStitches;
            allInfo.AppendLine(string.Format(Phx.Translation.TranslationManager.Translation["SingleShapeViewModel_Stepping_Info_Height"].ToString(), startHeightInStitches, heightSuffix));

            // Width in Stitches
            int startWidthInStitches = GetStartWidthInStitches(shapeElementDataViewModel);
            // Append, not AppendLine, so the width line has no line ending of its own.
            allInfo.Append(string.Format(Phx.Translation.TranslationManager.Translation["SingleShapeViewModel_Stepping_Info_Width"].ToString(), startWidthInStitches,
               Phx.Translation.TranslationManager.Translation["ShapeGradingProperties_RadioBttn_Stitch"]));

            // Uses the start data's own color key when it differs from Key16.Empty; otherwise
            // falls back to the fabric piece's pattern color key.
            Key16 colorKeyInfo = (shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StartData.ColorKey
                    .Key != Key16.Empty.Key)
                    ? shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StartData.ColorKey
                    : shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.PatternColorKey;
            // The yarn text comes from the shaping business for the chosen color key, and only a
            // non-empty result is added.
            var yarnString = GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness.SteppingInfoBusiness.GetYarnString(shapeElementDataViewModel,
                colorKeyInfo);
            if (yarnString != string.Empty)
            {
                // AppendLine("\n") writes the "\n" plus a line terminator, which ends the width
                // line and leaves a blank line before the yarn text.
                allInfo.AppendLine("\n");
                allInfo.AppendLine(yarnString);
            }

            // Without yarn text, the result ends right after the width value with no trailing
            // newline.
            return allInfo.ToString();
        }

        /// <summary>
        /// Repeats the null guard because it is also reachable on its own; a missing link gives a
        /// height of 0.
        /// </summary>
        private int GetStartHeightInStitches(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            if (shapeElementDataViewModel == null
                || shapeElementDataViewModel.SingleShapeDataViewModel == null
                || shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel == null
                )
            {
                return 0;
            }
            // Only main lines with start geometry and a positive Y size count. Each half is summed
            // separately and the taller half wins: left 10+4=14 against right 12 gives 14.
            int leftStartHeight = shapeElementDataViewModel.TableItemShapeLineCollection
                .Where(m => m.IsMainLine
                            && m.IsStartGeometry
                            && m.LineSizeYInStitches > 0
                            && m.LineLocationForMainLine.Equals(LineLocation.LeftHalf)
                           )
                .Sum(m => m.LineSizeYInStitches);

            int rightStartHeight = shapeElementDataViewModel.TableItemShapeLineCollection
                 .Where(m => m.IsMainLine
                             && m.IsStartGeometry
                             && m.LineSizeYInStitches > 0
                             && m.LineLocationForMainLine.Equals(LineLocation.RightHalf)
                            )
                 .Sum(m => m.LineSizeYInStitches);

            return Math.Max(leftStartHeight, rightStartHeight);
        }

        /// <summary>
        /// Width adds both halves instead of taking the maximum, for example left 20 plus right 22
        /// gives 42. X sizes are not filtered for sign, and there is no null guard, so this relies
        /// on the caller's checks.
        /// </summary>
        private int GetStartWidthInStitches(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            int leftStartWidth = shapeElementDataViewModel.TableItemShapeLineCollection
                .Where(m => m.IsMainLine
                            && m.IsStartGeometry
                            && m.LineLocationForMainLine.Equals(LineLocation.LeftHalf)
                           )
                .Sum(m => m.LineSizeXInStitches);

            int rightStartWidth = shapeElementDataViewModel.TableItemShapeLineCollection
                 .Where(m => m.IsMainLine
                             && m.IsStartGeometry
                             && m.LineLocationForMainLine.Equals(LineLocation.RightHalf)
                            )
                 .Sum(m => m.LineSizeXInStitches);

            return leftStartWidth + rightStartWidth;
        }

        private string GetStartModuleInfo(IShapeElementDataViewModel shapeElementDataViewModel, out bool isM1PlusModule)
        {
            isM1PlusModule = false;
            if (shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel != null)
            {
                // The name is returned only when the start data reference carries a knitting
                // action view model.
                if (shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel?.StartDataRefViewModel
                    ?.StartKnittingActionIdentifierViewModel.KnittingActionViewModel != null)
                {
                    return shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel
                    .StartKnittingActionIdentifierViewModel.KnittingActionViewModel.Name;
                }
            }
            // Reached when there is no fabric piece or no knitting action, and gives an empty
            // module line.
            return string.Empty;
        }
        #endregion
    }
}
