/*
 * Holds the data for one knitting range in a grading calculation. The range is placed either by a
 * vertical span in centimetres or by a span of specific rows, together with its stitch density,
 * stacking index and placement data. The two filling constructors set one of these location forms
 * each, and the parameterless one leaves everything for the caller to set. ZIndex and the
 * placement data have no setters, so only those two constructors can give them values.
 */
using System;

namespace Phx.Components.Business
{
    internal class GradingCalculationKnittingRanges
    {
        /// <summary>
        /// Centimetre form: FirstSpecificRow and LastSpecificRow keep their default of 0.
        /// </summary>
        public GradingCalculationKnittingRanges(double start, double end, Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity.ITableItemStitchDensityViewModel density, int zIndex, Phx.Components.ViewModelFactory.Base.Table.IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel)
        {
            this.StartYInCm = start;
            this.EndYInCm = end;
            this.StitchDensity = density;
            this.ZIndex = zIndex;
            this.KnittingRangePlacementDataViewModel = knittingRangePlacementDataViewModel;
        }

        /// <summary>
        /// Row form: StartYInCm and EndYInCm keep 0, so HeightInCm reads 0 unless they are set
        /// later.
        /// </summary>
        public GradingCalculationKnittingRanges(int firstSpecificRow, int lastSpecificRow, Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity.ITableItemStitchDensityViewModel density, int zIndex, Phx.Components.ViewModelFactory.Base.Table.IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel)
        {
            this.FirstSpecificRow = firstSpecificRow;
            this.LastSpecificRow = lastSpecificRow;
            this.StitchDensity = density;
            this.ZIndex = zIndex;
            this.KnittingRangePlacementDataViewModel = knittingRangePlacementDataViewModel;
        }

        /// <summary>
        /// ZIndex stays 0 and KnittingRangePlacementDataViewModel stays null, because neither has a
        /// setter.
        /// </summary>
        public GradingCalculationKnittingRanges() {}

        #region Properties

        internal double EndYInCm { get; set; }

        internal int FirstSpecificRow { get; set; }
        
        internal Guid GroupGuid { get; set; }

        /// <summary>
        /// Recomputed on each read, so it follows later changes to either bound. For example, start
        /// 10 and end 25.5 give 15.5, and it turns negative if the end is below the start.
        /// </summary>
        internal double HeightInCm => this.EndYInCm - this.StartYInCm;
        internal int HeightInStitches { get; set; }

        internal int IndexofSubArea { get; set; }
        internal bool IsRoundedOnTours { get; set; }

        internal ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange.ITableItemKnittingRangeViewModel KnittingRangeType { get; set; }

        internal int LastSpecificRow { get; set; }

        internal double StartYInCm { get; set; }

        internal ViewModelFactory.PatternProject.TableRepositories.StitchDensity.ITableItemStitchDensityViewModel StitchDensity { get; set; }

        internal int ZIndex { get; }
        internal ViewModelFactory.Base.Table.IKnittingRangePlacementDataViewModel KnittingRangePlacementDataViewModel { get; }
        internal bool IsRangeStartOfKnittingRangePlacementData { get; set; }
        #endregion
    }
}
