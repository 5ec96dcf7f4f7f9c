/*
 * Item view model that shows one carriage-direction control record as a translated display text
 * plus a short indicator text and colour. The constructor and the CarriageDirectionInstruction
 * setter both write to the wrapped control data and then rebuild the derived properties from it.
 * The record therefore decides everything that is shown: text first, then indicator, and then a
 * change notification.
 */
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
        // A null assignment is ignored, so the record can't be cleared through this property. An
        // unchanged value is skipped as well, which avoids redundant rebuilds and notifications.
        if (value != null && ControlData.CarriageDirectionInstruction != value)
        {
          ControlData.SetCarriageDirectionInstruction((CarriageDirection) value);
          // Both derived sets are rebuilt before the notification is raised, so bound views read
          // text and indicator that already match the new direction.
          SetLanguageDependentProperties();
          SetFixedProperties();
          OnAutoPropertyChanged();
        }
      }
    }

    #endregion

    /// <summary>
    /// Sealed, so no subclass can change what the constructor's call runs.
    /// </summary>
    protected sealed override void SetLanguageDependentProperties()
    {
      var instruction = this.ControlData.CarriageDirectionInstruction;
      if (instruction != null)
      {
        // The two plain directions join a shared carriage-direction text, a space and a direction
        // part. Each YCA member uses a single key of its own. If the instruction is null, or is a
        // member not listed here, DisplayText keeps its previous value.
        switch (instruction)
        {
          case CarriageDirection.LeftToRight:
            DisplayText = Translation["SymbolView_MenuItem_CdCarriageDirectionCarriageDirection"].ToString() + " " + Translation["SymbolView_MenuItem_CdCarriageDirectionTextPartToTheRight"].ToString();
            break;
          case CarriageDirection.RightToLeft:
            DisplayText = Translation["SymbolView_MenuItem_CdCarriageDirectionCarriageDirection"].ToString() + " " + Translation["SymbolView_MenuItem_CdCarriageDirectionTextPartToTheLeft"].ToString();
            break;
          case CarriageDirection.LeftToRightYCA:
            DisplayText = Translation["SymbolView_MenuItem_CdYarnCarrierDirectionToRightYCA"].ToString();
            break;
          case CarriageDirection.RightToLeftYCA:
            DisplayText = Translation["SymbolView_MenuItem_CdYarnCarrierDirectionToLeftYCA"].ToString();
            break;
          case CarriageDirection.OppositeDirectionYCA:
            DisplayText = Translation["SymbolView_MenuItem_CdYarnCarrierDirectionUndefinedYCA"].ToString();
            break;
          case CarriageDirection.VerticalKnittingPosYCA:
            DisplayText = Translation["ViewModelFactory_ControlDataRepository_YarnCarrierDirectionVerticalKnittingPosYCA"].ToString();
            break;
          case CarriageDirection.VerticalUpperPosYCA:
            DisplayText = Translation["ViewModelFactory_ControlDataRepository_YarnCarrierDirectionVerticalUpperPosYCA"].ToString();
            break;
          case CarriageDirection.VerticalLowerPosYCA:
            DisplayText = Translation["ViewModelFactory_ControlDataRepository_YarnCarrierDirectionVerticalLowerPosYCA"].ToString();
            break;
        }
      }
    }

    protected sealed override void SetFixedProperties()
    {
      var instruction = ControlData.CarriageDirectionInstruction;
      if (instruction != null)
      {
        // The colour is looked up in the application's default carriage-direction colour table,
        // keyed by the nullable instruction.
        IndicatorColor = ApplicationSettings.DefaultColors.CarriageDirection[ControlData.CarriageDirectionInstruction];
        var value = ControlData.CarriageDirectionInstruction;
        if (value != null)
        {
          switch (value)
          {
            case CarriageDirection.LeftToRight:
              IndicatorText = ">> ";
              return;
            case CarriageDirection.RightToLeft:
              IndicatorText = "<<";
              return;
            case CarriageDirection.LeftToRightYCA:
              IndicatorText = "Y>";
              return;
            case CarriageDirection.RightToLeftYCA:
              IndicatorText = "Y<";
              return;
            case CarriageDirection.OppositeDirectionYCA:
              IndicatorText = "Y<>";
              return;
            case CarriageDirection.VerticalKnittingPosYCA:
              IndicatorText = "Y-";
              return;
            case CarriageDirection.VerticalUpperPosYCA:
              IndicatorText = "Y^";
              return;
            case CarriageDirection.VerticalLowerPosYCA:
              IndicatorText = "Yv";
              return;
          }
        }

        // Reached only for a member the switch does not cover, and gives a neutral placeholder.
        IndicatorText = "-";
      }
      else
      {
        // With no instruction there is no indicator text, and the colour is transparent, so the
        // indicator shows nothing.
        IndicatorText = string.Empty;
        IndicatorColor = Colors.Transparent;
      }
    }
  }
}
