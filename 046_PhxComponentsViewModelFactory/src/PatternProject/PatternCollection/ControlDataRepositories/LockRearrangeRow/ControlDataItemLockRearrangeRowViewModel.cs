using System.Windows.Media;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;

/// <summary>
/// Interface for class "ControlDataItemLockRearrangeRowViewModel".
/// </summary>
public partial interface IControlDataItemLockRearrangeRowViewModel : IControlDataRepositoryItem<IControlDataLockRearrangeRowRw>
{

}

/// <summary>
/// Represents the view model for managing the lock rearrange row control data items.
/// This class inherits from <see cref="ControlDataRepositoryItem{IControlDataLockRearrangeRowRw}"/> 
/// and implements the <see cref="IControlDataItemLockRearrangeRowViewModel"/> interface, providing 
/// the necessary properties and methods to handle the lock rearrange row data.
/// </summary>
public class ControlDataItemLockRearrangeRowViewModel : ControlDataRepositoryItem<IControlDataLockRearrangeRowRw>, 
    IControlDataItemLockRearrangeRowViewModel
{
    #region Constructors

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    /// <param name="controlData">Control data instance as value holder.</param>
    public ControlDataItemLockRearrangeRowViewModel(IControlDataLockRearrangeRowRw controlData) : base(controlData)
    {
        SetLanguageDependentProperties();

        SetFixedProperties();
    }

    #endregion Constructors

    #region Public Members

    /// <summary>
    /// Null input is ignored, and assigning the instruction already stored sends no change
    /// notification.
    /// </summary>
    public LockInstructionKind? LockInstruction
    {
        get => ControlData.LockInstruction;

        set
        {
            if (value.HasValue && ControlData.LockInstruction != value)
            {
                ControlData.SetInstruction(value.Value);
                OnAutoPropertyChanged();
            }
        }
    }

    #endregion Public Members

    #region Private Members

    /// <summary>
    /// Sets the language dependent properties of this instance.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
        // When no instruction is set, the lookup uses this empty key.
        string languageString = string.Empty;

        if (LockInstruction.HasValue)
        {
            // Every LockInstructionKind needs a case here. A member without one throws from the
            // constructor.
            languageString = LockInstruction switch
            {
                LockInstructionKind.KeepSequence => LanguageStrings.SymbolView_MenuItem_CdLockRearrangeRowDontSort,
                LockInstructionKind.InlayRow => LanguageStrings.ControlDataEnumDescription_CdLockRearrangeRowInlayRow,
                LockInstructionKind.EnclosingRow => LanguageStrings.ControlDataEnumDescription_CdLockRearrangeRowEnclosingRow,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        DisplayText = Translation[languageString].ToString();
    }

    /// <summary>
    /// Sets the fixed properties of this instance.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        // With no instruction, the indicator properties keep their defaults.
        if (!LockInstruction.HasValue) return;

        switch (LockInstruction)
        {
            case LockInstructionKind.KeepSequence:
                IndicatorIconResource = "ReArrangeNoTransferCdSubContextRowBar16";
                // The white icon name is derived by appending "_White", e.g.
                // "InlayRowWeftYarnCd16_White", so a resource with that name must exist alongside.
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                IndicatorColor = Colors.White;
                break;

            case LockInstructionKind.InlayRow:
                IndicatorIconResource = "InlayRowWeftYarnCd16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                IndicatorColor = Colors.White;
                break;

            case LockInstructionKind.EnclosingRow:
                IndicatorIconResource = "EnclosingRowWeftYarnCd16";
                IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                IndicatorColor = Colors.White;
                break;

            default:
                // As in the text lookup, a kind without a case makes construction throw.
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion Private Members
}
