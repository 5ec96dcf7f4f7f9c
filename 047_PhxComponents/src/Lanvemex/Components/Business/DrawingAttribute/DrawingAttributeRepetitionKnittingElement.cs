/*
 * Keeps repetition state for the module of a module region host and produces a regionized module
 * with the current repetition factor applied. Assigning ModuleRegionHost moves the metadata
 * Changed subscription from the old module to the new one, initializes the repetition business
 * object with the new module in design mode, and recomputes the result. After that, the result is
 * recomputed whenever the factor changes, SetDimension derives a new factor, or the module's
 * active region kind changes.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business.DrawingAttribute;

internal class DrawingAttributeRepetitionKnittingElement : DrawingAttributeRepetitionElement
{
    private IModuleRegionHost moduleRegionHost;
    private IRegionizedModuleData regionizedModuleWithRepetitions;

    /// <summary>
    /// Gets or sets the pattern element with repetitions. The Repetition factor will only change if this property was set with null to clear it, else the factor will stay the same.
    /// </summary>
    public IRegionizedModuleData RegionizedModuleWithRepetitions
    {
        get => this.regionizedModuleWithRepetitions;
        set
        {
            // Assigning null while already null is ignored, so no factor reset is triggered.
            if (this.regionizedModuleWithRepetitions == null && value == null)
            {
                return;
            }

            this.regionizedModuleWithRepetitions = value;

            if (this.regionizedModuleWithRepetitions == null)
            {
                // When the factor was not already (1,1), the base setter re-runs
                // CalculateAndSetRepetitionElement; for example, with (3,2) and a null result, the
                // module is recomputed at (1,1) and that result is stored.
                this.RepetitionFactor = new Position<int>(1, 1);
            }
        }
    }

    internal IModuleRegionHost ModuleRegionHost
    {
        get => this.moduleRegionHost;
        set
        {
            if (this.moduleRegionHost != value)
            {
                if (this.moduleRegionHost != null)
                {
                    // Detaches from the previous module before the host is replaced, so that
                    // module's metadata changes no longer trigger recalculation here.
                    this.moduleRegionHost.Module.MetaData.Changed -= this.OnKnittingElementMetaDataChanged;
                }

                this.moduleRegionHost = value;
                this.BusinessPatternElementRepetition.Init(this.ModuleRegionHost.Module, isDesign: true);
                // Builds the repeated module for the new host using the factor already in effect.
                this.CalculateAndSetRepetitionElement();

                if (this.moduleRegionHost != null)
                {
                    this.moduleRegionHost.Module.MetaData.Changed += this.OnKnittingElementMetaDataChanged;
                }
            }
        }
    }

    /// <inheritdoc />
    public override void CalculateAndSetRepetitionElement()
    {
        var regionizedModuleDataWithRepetitions = this.BusinessPatternElementRepetition.GetKnittingElementWithRepetitions(this.RepetitionFactor);
        this.RegionizedModuleWithRepetitions = regionizedModuleDataWithRepetitions;
    }

    /// <inheritdoc />
    public override void SetDimension(Dimension<int> dimension)
    {
        // Re-initializes only when the business object was set up for another module; the factor
        // setter then recomputes the result if the derived factor differs.
        if (this.BusinessPatternElementRepetition.SourceModule != this.ModuleRegionHost.Module)
        {
            this.BusinessPatternElementRepetition.Init(this.ModuleRegionHost.Module, isDesign: true);
        }

        this.RepetitionFactor = this.BusinessPatternElementRepetition.GetRepetitionFromExpansion(dimension);
    }

    private void OnKnittingElementMetaDataChanged(object sender, EventArgs<ModuleMetaDataProperties> e)
    {
        // Only active-region-kind changes lead to recalculation; other metadata properties are
        // ignored.
        if (e.Argument == ModuleMetaDataProperties.ActiveRegionKind)
        {
            this.CalculateAndSetRepetitionElement();
        }
    }
}
