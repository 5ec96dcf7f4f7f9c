/*
 * Keeps repetition state for a pattern element and produces a copy of it repeated by the current
 * factor. Setting PatternElementData initializes the repetition business object with the element
 * and recomputes the repeated element. CalculateAndSetRepetitionElement and SetDimension first
 * re-initialize that object whenever its source element is no longer the current one.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business.DrawingAttribute;

internal class DrawingAttributeRepetitionPatternElement : DrawingAttributeRepetitionElement
{
    private IPatternElementData patternElementDataWithRepetitions;

    private IPatternElementData patternElementData;

    /// <inheritdoc />
    public override void CalculateAndSetRepetitionElement()
    {
        // Makes sure the business object is not still holding another source element before
        // repetitions are computed.
        if (this.BusinessPatternElementRepetition.SourcePatternElement != this.PatternElementData)
        {
            this.BusinessPatternElementRepetition.Init(this.PatternElementData);
        }

        var patternElementDataWithRepetitions = this.BusinessPatternElementRepetition.GetPatternElementWithRepetitions(this.RepetitionFactor);
        this.PatternElementDataWithRepetitions = patternElementDataWithRepetitions;
    }

    /// <summary>
    /// Gets or sets the pattern element.
    /// </summary>
    public IPatternElementData PatternElementData
    {
        get => this.patternElementData;
        set
        {
            // Reference inequality keeps a reassignment of the same element from re-initializing
            // and recomputing.
            if (this.patternElementData != value)
            {
                this.patternElementData = value;
                this.BusinessPatternElementRepetition.Init(this.PatternElementData);
                this.CalculateAndSetRepetitionElement();
            }
        }
    }

    /// <summary>
    /// Gets or sets the pattern element with repetitions. The Repetition factor will only change if this property was set with null to clear it, else the factor will stay the same.
    /// </summary>
    public IPatternElementData PatternElementDataWithRepetitions
    {
        get => this.patternElementDataWithRepetitions;
        set
        {
            this.patternElementDataWithRepetitions = value;
            // A null result resets the factor to (1,1); if the factor was different, the base
            // setter recomputes once more at (1,1) and stores that result.
            if (this.patternElementDataWithRepetitions == null)
            {
                this.RepetitionFactor = new Position<int>(1, 1);
            }
        }
    }

    /// <inheritdoc />
    public override void SetDimension(Dimension<int> dimension)
    {
        if (this.BusinessPatternElementRepetition.SourcePatternElement != this.PatternElementData)
        {
            this.BusinessPatternElementRepetition.Init(this.PatternElementData);
        }

        // The base setter recomputes the repeated element and fires ChangedRepetitionFactor only
        // when the derived factor differs from the current one.
        this.RepetitionFactor = this.BusinessPatternElementRepetition.GetRepetitionFromExpansion(dimension);
    }
}
