namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

using System;
using System.Linq.Expressions;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// IPatternElementMcJacquardLocalViewModel implementation
/// </summary>
public class PatternElementMcJacquardLocalViewModel : PatternElementLocalViewModel
    , IPatternElementMcJacquardLocalViewModel
{
    /// <summary>Initializes a new instance of the <see cref="PatternElementMcJacquardLocalViewModel" /> class.</summary>
    /// <param name="parentViewModel">The parentViewModel.</param>
    /// <param name="mcJacquardPatternElementData">The mcJacquardPatternElementData.</param>
    /// <returns>A new instance of the <see cref="PatternElementMcJacquardLocalViewModel" /> class.</returns>
    public PatternElementMcJacquardLocalViewModel(PatternElementCollectionViewModel parentViewModel, IMcJacquardPatternElementData mcJacquardPatternElementData)
        : base(parentViewModel, mcJacquardPatternElementData)
    {
        // The same data object is held here and by the base; the subscription below must be undone
        // in Cleanup, or the data keeps this view model alive and keeps raising notifications into
        // it.
        this.McJacquardPatternElementData = mcJacquardPatternElementData;
        this.McJacquardPatternElementData.Changed += this.OnDataChanged;
    }

    /// <summary>Gets or sets the jacquard start line.</summary>
    /// <returns>The jacquard start line.</returns>
    public ushort JacquardStartLine
    {
        get
        {
            return this.McJacquardPatternElementData.JacquardStartLine;
        }
        set
        {
            // Equal values return without opening a transaction, so setting the current value adds
            // no undo step and raises no change.
            if (this.JacquardStartLine != value)
            {
                // The write runs inside a transaction under its own id, so it becomes an undoable
                // edit; the property notification arrives later through OnDataChanged, not from
                // this setter.
                TransactionManagerHelper.UseTransaction(TransactionId.JacquardStartLineSet,
                    delegate
                    {
                        return this.McJacquardPatternElementData.JacquardStartLine = value;
                    });
            }
        }
    }

    /// <summary>Gets or sets the jacquard ending line.</summary>
    /// <returns>The jacquard ending line.</returns>
    public ushort JacquardEndingLine
    {
        get
        {
            return this.McJacquardPatternElementData.JacquardEndingLine;
        }
        set
        {
            // Equal values are skipped, so no empty undo step is recorded.
            if (this.JacquardEndingLine != value)
            {
                // The ending line is stored as given; nothing here checks it against the start
                // line.
                TransactionManagerHelper.UseTransaction(TransactionId.JacquardEndingLineSet,
                    delegate
                    {
                        return this.McJacquardPatternElementData.JacquardEndingLine = value;
                    });
            }
        }
    }

    /// <summary>Gets or sets a value indicating whether [jacquard use ending line].</summary>
    /// <returns>
    /// <c>true</c> if [jacquard use ending line]; otherwise, <c>false</c>.</returns>
    public bool JacquardUseEndingLine
    {
        get
        {
            return this.McJacquardPatternElementData.JacquardUseEndingLine;
        }
        set
        {
            // Toggling to the same state records nothing.
            if (this.JacquardUseEndingLine != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.JacquardUseEndingLineSet,
                    delegate
                    {
                        return this.McJacquardPatternElementData.JacquardUseEndingLine = value;
                    });
            }
        }
    }

    /// <summary>Gets or sets the jacquard step width.</summary>
    /// <returns>The jacquard step width.</returns>
    public ushort JacquardStepWidth
    {
        get
        {
            return this.McJacquardPatternElementData.JacquardStepWidth;
        }
        set
        {
            // Only a real change of step width opens a transaction.
            if (this.JacquardStepWidth != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.JacquardStepWidthSet,
                    delegate
                    {
                        return this.McJacquardPatternElementData.JacquardStepWidth = value;
                    });
            }
        }
    }

    /// <summary>Gets the mcJacquardPatternElementData.</summary>
    /// <returns>The mcJacquardPatternElementData.</returns>
    public IMcJacquardPatternElementData McJacquardPatternElementData { get; }

    /// <summary>Gets the (readonly) viewModel for the PatternProject.</summary>
    /// <returns>The (readonly) viewModel for the PatternProject.</returns>
    public override IPatternProjectDataViewModel PatternProjectDataViewModel
    {
        get
        {
            return this.ParentViewModel.PatternProjectDataViewModel;
        }
    }

    /// <summary>Does the cleanup.</summary>
    public override void Cleanup()
    {
        // The handler is detached before the base cleanup runs, so no data notification reaches a
        // view model that is being torn down.
        this.McJacquardPatternElementData.Changed -= this.OnDataChanged;
        base.Cleanup();
    }

    /// <summary>Called when [data changed].</summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs{PatternElementDataProperties}" /> instance containing the event data.</param>
    private void OnDataChanged(object sender, EventArgs<PatternElementDataProperties> e)
    {
        // Each data property maps to one view-model property; values not listed here raise no
        // notification.
        switch (e.Argument)
        {
            // The start line is refreshed on McJacquardDataPropertyChange, not on a member named
            // after the start line.
            // case PatternElementDataProperties.McJacquardDataPropertyChange: (other version)
            //     this.OnPropertyChanged(() => this.JacquardStartLine);
            //     break;
            case PatternElementDataProperties.JacquardEndingLine:
                this.OnPropertyChanged(() => this.JacquardEndingLine);
                break;
            case PatternElementDataProperties.JacquardStepWidth:
                this.OnPropertyChanged(() => this.JacquardStepWidth);
                break;
            case PatternElementDataProperties.JacquardUseEndingLine:
                this.OnPropertyChanged(() => this.JacquardUseEndingLine);
                break;
        }
    }
}
