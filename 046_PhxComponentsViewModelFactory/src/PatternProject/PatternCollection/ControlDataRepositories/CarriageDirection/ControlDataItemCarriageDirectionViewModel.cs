using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection
{
  #region Using directives

  using CarriageDirection = Phx.Components.Data.PatternData.State.CarriageDirection;

  #endregion

  /// <summary>
  /// Item view model for one carriage or yarn carrier direction instruction, giving its translated
  /// text, colour and short symbol.
  /// </summary>
  public class ControlDataItemCarriageDirectionViewModel : ControlDataRepositoryItem<IControlDataCarriageDirectionRw>, IControlDataItemCarriageDirectionViewModel
  {
    #region Constructor & Destructor

    public ControlDataItemCarriageDirectionViewModel(IControlDataCarriageDirectionRw controlData) : base(controlData)
    {
      SetLanguageDependentProperties();
      SetFixedProperties();
    }

    #endregion

    #region IControlDataWithCarriageDirection Members

    public CarriageDirection? CarriageDirectionInstruction
    {
      get => ControlData.CarriageDirectionInstruction;

      set
      {
        // Null is ignored, so this setter cannot clear an instruction.
        if (value != null && ControlData.CarriageDirectionInstruction != value)
        {
          ControlData.SetCarriageDirectionInstruction((CarriageDirection) value);
          OnAutoPropertyChanged();
        }
      }
    }

    #endregion

    /// <summary>
    /// Sealed because the constructor calls it. An unlisted value leaves DisplayText unchanged.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
      var instruction = this.ControlData.CarriageDirectionInstruction;
      if (instruction != null)
      {
        switch (instruction)
        {
          case CarriageDirection.KnittingPosition:
            // The two knitting directions combine a shared prefix text with a direction part,
            // joined by a space. The other values each use a single key.
            DisplayText = Translation["SymbolView_MenuItem_CdCarriageDirectionCarriageDirection"].ToString() + " " + Translation["SymbolView_MenuItem_CdCarriageDirectionTextPartToTheRight"].ToString();
            break;
          case CarriageDirection.KnittingDirectionLeft:
            DisplayText = Translation["SymbolView_MenuItem_CdCarriageDirectionCarriageDirection"].ToString() + " " + Translation["SymbolView_MenuItem_CdCarriageDirectionTextPartToTheLeft"].ToString();
            break;
          case CarriageDirection.CarriageDirectionRightYca:
            DisplayText = Translation["SymbolView_MenuItem_CdYarnCarrierDirectionToRightYCA"].ToString();
            break;
          case CarriageDirection.CarriageDirectionLeftYca:
            DisplayText = Translation["SymbolView_MenuItem_CdYarnCarrierDirectionToLeftYCA"].ToString();
            break;
          case CarriageDirection.CarriageDirectionUndefinedYca:
            DisplayText = Translation["SymbolView_MenuItem_CdYarnCarrierDirectionUndefinedYCA"].ToString();
            break;
          case CarriageDirection.CarriageDirectionSwitchToVerticalKnittingPosYca:
            DisplayText = Translation["ViewModelFactory_ControlDataRepository_YarnCarrierDirectionVerticalKnittingPosYCA"].ToString();
            break;
          case CarriageDirection.CarriageDirectionSwitchToVerticalUpperPosYca:
            DisplayText = Translation["ViewModelFactory_ControlDataRepository_YarnCarrierDirectionVerticalUpperPosYCA"].ToString();
            break;
          case CarriageDirection.CarriageDirectionSwitchToVerticalLowerPosYca:
            DisplayText = Translation["ViewModelFactory_ControlDataRepository_YarnCarrierDirectionVerticalLowerPosYCA"].ToString();
            break;
        }
      }
    }

    /// <summary>
    /// The colour is looked up only when an instruction is set. A missing instruction clears both
    /// the symbol and the colour.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
      var instruction = ControlData.CarriageDirectionInstruction;
      if (instruction != null)
      {
        IndicatorColor = ApplicationSettings.DefaultColors.CarriageDirection[ControlData.CarriageDirectionInstruction];
        var value = ControlData.CarriageDirectionInstruction;
        if (value != null)
        {
          switch (value)
          {
            case CarriageDirection.KnittingPosition:
              IndicatorText = ">> ";
              // Return skips the "-" fallback below.
              return;
            case CarriageDirection.KnittingDirectionLeft:
              IndicatorText = "<<";
              return;
            case CarriageDirection.CarriageDirectionRightYca:
              IndicatorText = "Y>";
              return;
            case CarriageDirection.CarriageDirectionLeftYca:
              IndicatorText = "Y<";
              return;
            case CarriageDirection.CarriageDirectionUndefinedYca:
              IndicatorText = "Y<>";
              return;
            case CarriageDirection.CarriageDirectionSwitchToVerticalKnittingPosYca:
              IndicatorText = "Y-";
              return;
            case CarriageDirection.CarriageDirectionSwitchToVerticalUpperPosYca:
              IndicatorText = "Y^";
              return;
            case CarriageDirection.CarriageDirectionSwitchToVerticalLowerPosYca:
              IndicatorText = "Yv";
              return;
          }
        }

        // Reached only for a value without a case. It gets a generic symbol but still keeps its
        // looked-up colour.
        IndicatorText = "-";
      }
      else
      {
        // Transparent hides the indicator when there is no instruction.
        IndicatorText = string.Empty;
        IndicatorColor = Colors.Transparent;
      }
    }
  }
}
