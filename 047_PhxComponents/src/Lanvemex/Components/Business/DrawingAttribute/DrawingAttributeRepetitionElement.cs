using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.Business.DrawingAttribute;

/// <summary>
/// Base for repetition helpers. It holds the X/Y repetition factor, starting at (1, 1), and leaves
/// rebuilding to subclasses.
/// </summary>
internal class DrawingAttributeRepetitionElement : ViewModelBase, IDrawingAttributeRepetitionElement
{
    private readonly WeakEvent changedRepetitionFactorEvent = new();
    private IPatternElementRepetition businessPatternElementRepetition;
    private Position<int> repetitionFactor = new Position<int>(1, 1);

    /// <summary>
    /// Gets a value indicating whether this instance is repetition x.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is repetition x; otherwise, <c>false</c>.
    /// </value>
    public bool IsRepetitionX => this.BusinessPatternElementRepetition.IncreasingStepSize.Width != 0;

    /// <summary>
    /// Gets a value indicating whether this instance is repetition y.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is repetition y; otherwise, <c>false</c>.
    /// </value>
    public bool IsRepetitionY => this.BusinessPatternElementRepetition.IncreasingStepSize.Height != 0;

    /// <summary>
    /// Gets the business pattern element repetition.
    /// </summary>
    /// <value>
    /// The business pattern element repetition.
    /// </value>
    public IPatternElementRepetition BusinessPatternElementRepetition
    {
        // The repetition service is resolved lazily from the dependency injection factory on first
        // use and then reused.
        get => this.businessPatternElementRepetition ?? (this.businessPatternElementRepetition = DependencyInjectionFactory.GetInstance<IPatternElementRepetition>());
    }

    /// <inheritdoc />
    public virtual Position<int> RepetitionFactor
    {
        get => this.repetitionFactor;

        set
        {
            // Equal values return early, so no rebuild or event happens. This also ends the
            // recursion when a subclass resets the factor to (1, 1) during a rebuild.
            if (this.repetitionFactor == value) { return; }
            this.repetitionFactor = value;
            // The rebuild runs before the event fires, so handlers already see the repeated
            // element for the new factor.
            this.CalculateAndSetRepetitionElement();
            this.FireChangedRepetitionFactorEvent();
            this.OnPropertyChanged(() => this.RepetitionFactorX);
            this.OnPropertyChanged(() => this.RepetitionFactorY);
            this.OnAutoPropertyChanged();
        }
    }

    /// <inheritdoc />
    public int RepetitionFactorX
    {
        get => this.RepetitionFactor.X;

        set
        {
            // No equality check is needed here because the RepetitionFactor setter ignores
            // unchanged values.
            this.RepetitionFactor = new Position<int>(value, this.RepetitionFactorY);
            this.OnAutoPropertyChanged();
        }
    }

    /// <inheritdoc />
    public int RepetitionFactorY
    {
        get => this.RepetitionFactor.Y;

        set
        {
            this.RepetitionFactor = new Position<int>(this.RepetitionFactorX, value);
            this.OnAutoPropertyChanged();
        }
    }

    /// <inheritdoc />
    public event EventHandler ChangedRepetitionFactor
    {
        add => this.changedRepetitionFactorEvent.Add(value);
        remove => this.changedRepetitionFactorEvent.Remove(value);
    }

    /// <inheritdoc />
    public virtual void SetDimension(Dimension<int> dimension)
    {
    }

    /// <inheritdoc />
    public virtual void CalculateAndSetRepetitionElement()
    {
    }

    private void FireChangedRepetitionFactorEvent()
    {
        this.changedRepetitionFactorEvent?.FireEvent(this, EventArgs.Empty);
    }
}
