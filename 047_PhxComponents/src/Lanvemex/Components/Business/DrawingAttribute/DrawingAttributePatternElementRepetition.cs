/*
 * Adds repetition to the pattern-element drawing attribute by delegating to a private
 * DrawingAttributeRepetitionPatternElement created in the constructor. Assigning
 * SourcePatternElementData also hands the element to that helper, which re-initializes the
 * repetition business logic and recomputes the repeated element. ActivePatternElementData then
 * returns the helper's repeated element instead of the source. Reads and writes of the repetition
 * factor, the ChangedRepetitionFactor event and SetDimension are forwarded to the helper, and this
 * class raises its own property notifications so bindings on it refresh.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using System;
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.DrawingAttribute;
internal class DrawingAttributePatternElementRepetition : DrawingAttributePatternElement, IDrawingAttributePatternElementRepetition
{
    public DrawingAttributePatternElementRepetition()
    {
        this.DrawingAttributeRepetitionPatternElement = new DrawingAttributeRepetitionPatternElement();
    }

    /// <summary>
    /// Created once in the constructor and never replaced, so handlers added through
    /// ChangedRepetitionFactor stay attached to the same helper.
    /// </summary>
    private DrawingAttributeRepetitionPatternElement DrawingAttributeRepetitionPatternElement { get; }

    /// <inheritdoc />
    public override IPatternElementData SourcePatternElementData
    {
        get => base.SourcePatternElementData;
        set
        {
            // Skips the helper update when the same instance is assigned again, which avoids a
            // re-init and recomputation of the repeated element.
            if (base.SourcePatternElementData != value)
            {
                base.SourcePatternElementData = value;
                this.DrawingAttributeRepetitionPatternElement.PatternElementData = value;
            }
        }
    }

    /// <inheritdoc />
    public bool IsRepetitionX => this.DrawingAttributeRepetitionPatternElement.IsRepetitionX;

    /// <inheritdoc />
    public bool IsRepetitionY => this.DrawingAttributeRepetitionPatternElement.IsRepetitionY;

    /// <inheritdoc />
    public event EventHandler ChangedRepetitionFactor
    {
        // Handlers are stored on the helper, whose RepetitionFactor setter raises this event after
        // recomputing the repeated element.
        add => this.DrawingAttributeRepetitionPatternElement.ChangedRepetitionFactor += value;
        remove => this.DrawingAttributeRepetitionPatternElement.ChangedRepetitionFactor -= value;
    }

    /// <inheritdoc />
    public Position<int> RepetitionFactor
    {
        get => this.DrawingAttributeRepetitionPatternElement.RepetitionFactor;
        set
        {
            if (this.DrawingAttributeRepetitionPatternElement.RepetitionFactor != value)
            {
                // The helper's setter recomputes the repeated element and fires
                // ChangedRepetitionFactor, but its property notifications reach only the helper's
                // own listeners, hence the notifications raised here.
                this.DrawingAttributeRepetitionPatternElement.RepetitionFactor = value;
                this.OnPropertyChanged(() => this.RepetitionFactorX);
                this.OnPropertyChanged(() => this.RepetitionFactorY);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <inheritdoc />
    public int RepetitionFactorX
    {
        get => this.DrawingAttributeRepetitionPatternElement.RepetitionFactorX;

        set
        {
            if (this.RepetitionFactorX != value)
            {
                // Routes through RepetitionFactor with the other axis kept, so recomputation and
                // notifications happen once; for example, with factor (2,3), setting X to 4 gives
                // (4,3).
                this.RepetitionFactor = new Position<int>(value, this.RepetitionFactorY);
            }
        }
    }

    /// <inheritdoc />
    public int RepetitionFactorY
    {
        get => this.DrawingAttributeRepetitionPatternElement.RepetitionFactorY;

        set
        {
            if (this.RepetitionFactorY != value)
            {
                this.RepetitionFactor = new Position<int>(this.RepetitionFactorX, value);
            }
        }
    }

    /// <inheritdoc />
    public void SetDimension(Dimension<int> dimension)
    {
        // The helper derives the factor from the dimension and assigns it itself, so the
        // notifications below are raised every time, even when the derived factor equals the old
        // one.
        this.DrawingAttributeRepetitionPatternElement.SetDimension(dimension);
        this.OnPropertyChanged(() => this.RepetitionFactor);
        this.OnPropertyChanged(() => this.RepetitionFactorX);
        this.OnPropertyChanged(() => this.RepetitionFactorY);
    }

    /// <inheritdoc />
    public override IPatternElementData ActivePatternElementData => this.DrawingAttributeRepetitionPatternElement.PatternElementDataWithRepetitions;

    /// <inheritdoc />
    public void CalculateAndSetRepetitionElement()
    {
        // Recomputes the repeated element from the current factor without changing that factor; if
        // the result is null, the helper resets the factor to (1,1).
        this.DrawingAttributeRepetitionPatternElement.CalculateAndSetRepetitionElement();
    }
}
