namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    using System.Linq;
    using Phx.Components.Business;
    using Phx.Components.Business.IDrawingAttribute;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Native.Drawing;
    using Phx.Components.UI.RasterViews.Common.Helpers;
    using Phx.Components.UI.RasterViews.Common.VisualHosts;
    using Phx.Components.UI.RasterViews.ViewModels;
    using Phx.Components.UI.RasterViews.ViewModels.KwProperties;
    using Phx.Translation;

    /// <summary>
    /// This class handles the drawing of columns (needles)
    /// in the drawing area of a raster view of kw- and stn- designs.
    /// </summary>
    public class DrawingToolInsertColumnsKw : DrawingToolInsertColumns
    {
        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingToolInsertColumnsKw"/> class.
        /// </summary>
        /// <param name="drawingViewViewModelBase">The view model that contains the raster area.</param>
        /// <param name="drawingKwPropertiesViewModel">The drawingKwProperties viewmodel.</param>
        public DrawingToolInsertColumnsKw(
            DrawingViewViewModelBase drawingViewViewModelBase,
            DrawingKwPropertiesViewModel drawingKwPropertiesViewModel)
            : base(drawingViewViewModelBase)
        {
            this.DrawingKwPropertiesViewModel = drawingKwPropertiesViewModel;
        }
        #endregion

        #region Public Properties
        public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel { get; set; }
        #endregion

        #region Public functions

        /// <summary>
        /// Handle the Hotkeys for the current drawing tool.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="keyEventArgs">The KeyEventArgs.</param>
        /// <returns>True if the hotkey was handled successfully; otherwise, false.</returns>
        public override bool HandleHotKey(object sender, System.Windows.Input.KeyEventArgs keyEventArgs)
        {
            return base.HandleHotKey(sender, keyEventArgs);
        }

        #endregion

        /// <summary>
        /// Determines the horizontal insert direction based on the column layer arrangement.
        /// </summary>
        /// <returns>The horizontal insert direction based on the column layer arrangement.</returns>
        protected override InsertDirectionHorizontalKind GetInsertDirection()
        {
            // Only the Kw design view is checked for a filter state; any other view skips straight
            // to the mouse-based rule below.
            if (this.DrawingViewViewModelBase is DesignKwViewViewModel designKwViewViewModel)
            {
                var designFilterState = designKwViewViewModel.DesignStateData.DesignFilterState;
                if (designFilterState != null)
                {
                    // The two product-information flags are masked out first, so a folded-in or
                    // collapsed view still counts as Invalid or Technical here and falls back to
                    // the base direction.
                    var designFilterStateCode = designFilterState.DesignFilterStateKind &
                                                (~DesignFilterStateKind.IsFoldedAndCollapsedFlag);
                    if (false /* designFilterStateCode is DesignFilterStateKind.Invalid or DesignFilterStateKind.Technical (other version) */)
                    {
                        return base.GetInsertDirection();
                    }
                }
            }

            // A negative unvalidated index means the mouse is outside the state columns; the
            // direction last stored on the business view model is then kept unchanged.
            if (this.DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated < 0)
            {
                return DrawingBusinessInsertNeedlesViewModel.InsertDirection;
            }

            var index = this.DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_Validated;
            // A null column yields a null layer, which is not L1, so the direction becomes Right.
            // The insert goes to the left of an L1 column and to the right of any other column.
            var knittingLayer = this.DrawingViewViewModelBase.StateData.GetColumnByIndex(index)
                ?.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
            return knittingLayer == KwLayer.L1 ? InsertDirectionHorizontalKind.Left : InsertDirectionHorizontalKind.Right;
        }

        /// <summary>
        /// This method performs the required actions for the left mouse button action.
        /// It is necessary to override this method since for Kw's extra rules apply.
        /// </summary>
        /// <param name="visualHostBase">The source <see cref="VisualHostBase"/.></param>
        /// <param name="startPositionRowColumnIndex">The start position.</param>
        /// <param name="isExternalTriggeringAllowed">Is external triggering of logic (like hotkeys) allowed.</param>
        /// <returns>True if the action was successful; otherwise, false.</returns>
        internal override bool StartAction(
            VisualHostBase visualHostBase,
            Position<int> startPositionRowColumnIndex,
            bool isExternalTriggeringAllowed = false)
        {
            // Clicks over the CD area never start an insert.
            if (this.DrawingViewViewModelBase.IsMouseOverCdArea)
            {
                return false;
            }

            if (this.DrawingViewViewModelBase.StateData is IDesignStateData stateData)
            {
                var designFilterState = stateData.DesignFilterState;
                // Inserting changes the width, which is refused while product information is
                // folded in or collapsed. Any one of the two flags is enough to block it.
                if (designFilterState != null &&
                    (designFilterState.DesignFilterStateKind &
                     DesignFilterStateKind.IsFoldedAndCollapsedFlag) != 0)
                {
                    this.DrawingViewViewModelBase.ErrorMessage =
                        this.DrawingViewViewModelBase.Translation["RasterView_Error_Message_NoSizeChangeWhenFoldedInOrCollapsed"].ToString();
                    return false;
                }
            }

            // The offset is copied before any echo or insert runs, so the business logic works in
            // the same horizontal frame as the raster image; with no image it is 0.
            this.DrawingBusinessInsertNeedlesViewModel.HorizontalStateOffset = this.DrawingViewViewModelBase.RasterImage?.HorizontalStateOffset ?? 0;

            if (this.WorkingMode == WorkingModeKind.WithEcho)
            {
                this.CallHitPointApply();
            }

            if (false /* this.DrawingBusinessInsertNeedlesViewModel.InsertMode == InsertModeKind.Drawing (other version) */)
            {
                // Check if the drawing attributes are consistent (we don't allow both).
                if (!this.IsDrawingAttributesOfGlobalStatusValidForDrawing(visualHostBase))
                {
                    return false;
                }

                // test drawing attributes for constraints that we want to forbid in this editing tool.
                if (this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.TryGetValue(
                        DrawingAttributeKind.PatternElement,
                        out IDrawingAttributePatternElement patternElement))
                {
                    int numberOfNeedles = patternElement.ActivePatternElementData.StateData.NrOfNeedles;
                    // An element without columns gives no layer; the zero-width check below then
                    // skips the layer test.
                    var firstColumnKnittingLayer = patternElement.ActivePatternElementData.StateData.Columns.FirstOrDefault()
                        ?.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer)
                        .KnittingLayer;
                    var firstColumnIsL1 = firstColumnKnittingLayer == KwLayer.L1;
                    // Zero width skips both checks. Otherwise the width must be even and the first
                    // column must be L1, so that L1/L2 pairs stay aligned. For example, a width of
                    // 3 is rejected, while a width of 4 that starts with L2 is rejected too.
                    if (numberOfNeedles != 0)
                    {
                        // modules with odd widths or/and odd start positions in Kw/Stn-designs
                        // cannot be plugged together with other modules
                        if (numberOfNeedles % 2 != 0)
                        {
                            this.DrawingViewViewModelBase.ErrorMessage =
                                this.DrawingViewViewModelBase.Translation["ColumnSelectionInsertDlg_ErrorText_OnlyPatternElementsWithEvenWidthCanBeInserted"]
                                    .ToString();
                            return false;
                        }

                        if (!firstColumnIsL1)
                        {
                            this.DrawingViewViewModelBase.ErrorMessage =
                                this.DrawingViewViewModelBase.Translation["ColumnSelectionInsertDlg_ErrorText_OnlyPatternElementsWithFirstL1ColumnCanBeInserted"]
                                    .ToString();
                            return false;
                        }
                    }
                }
                else if (this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.TryGetValue(
                             DrawingAttributeKind.KnittingElement,
                             out IDrawingAttributeKnittingElement knittingElement))
                {
                    int numberOfNeedles = knittingElement.ActiveRegionizedDesignModuleData.StateData.NrOfNeedles;

                    // The same holds here: a module without columns gives no layer.
                    var firstColumnKnittingLayer = knittingElement.ActiveRegionizedDesignModuleData.StateData.Columns.FirstOrDefault()
                        ?.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer)
                        .KnittingLayer;
                    var firstColumnIsL1 = firstColumnKnittingLayer == KwLayer.L1;

                    if (numberOfNeedles != 0)
                    {
                        // modules with odd widths or/and odd start positions in Kw/Stn-designs
                        // cannot be plugged together with other modules
                        if (numberOfNeedles % 2 != 0)
                        {
                            this.DrawingViewViewModelBase.ErrorMessage =
                                this.DrawingViewViewModelBase.Translation["ColumnSelectionInsertDlg_ErrorText_OnlyModulesWithEvenWidthCanBeInserted"]
                                    .ToString();
                            return false;
                        }

                        if (!firstColumnIsL1)
                        {
                            this.DrawingViewViewModelBase.ErrorMessage =
                                this.DrawingViewViewModelBase.Translation["ColumnSelectionInsertDlg_ErrorText_OnlyModulesWithFirstL1ColumnCanBeInserted"]
                                    .ToString();
                            return false;
                        }
                    }
                }
            }

            // This is reached only when every check passed, or when the insert mode is not
            // Drawing.
            this.StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex);

            return true;
        }
    }
}
