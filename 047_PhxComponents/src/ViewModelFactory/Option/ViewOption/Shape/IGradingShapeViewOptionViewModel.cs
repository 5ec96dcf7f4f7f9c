using System;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Shape
{
    /// <summary>
    /// Interface for shape view options.
    /// </summary>

    public interface IGradingShapeViewOptionViewModel : IShapeViewOptionViewModel
    {
        ///<summary>
        /// Sets whether or not showAllSizes is displayed
        ///</summary>
        bool ShowAllSizes { get; set; }

        ///<summary>
        /// Sets whether or not showGradingDimension is displayed
        ///</summary>
        bool ShowGradingDimension { get; set; }

        ///<summary>
        /// Sets whether or not showGradingDimensionCorrectionValue is displayed
        ///</summary>
        bool ShowGradingDimensionCorrectionValue { get; set; }

        ///<summary>
        /// Sets whether or not showGradingDimensionMasters is displayed
        ///</summary>
        bool ShowGradingDimensionMasters { get; set; }

        ///<summary>
        /// Sets whether or not showMixedItemBorderAlways is displayed
        ///</summary>
        bool ShowMixedItemBorderAlways { get; set; }

        ///<summary>
        /// Sets whether or not showMixedItemHeaderAlways is displayed
        ///</summary>
        bool ShowMixedItemHeaderAlways { get; set; }

        ///<summary>
        /// Sets whether or not showSteppingInfo is displayed
        ///</summary>
        bool ShowSteppingInfo { get; set; }


        /// <summary>
        /// Grading-specific flags are reported with the common shape members in
        /// GradingShapeViewOptionProperties.
        /// </summary>
        event EventHandler<EventArgs<GradingShapeViewOptionProperties>>? Changed;
    }
}
