/*
 * A list-item view model that wraps one OperationModeSfo value and shows it as translated text.
 * The constructor stores the value and then fills in the text, because the text is chosen by
 * switching on Value.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;

public class OperationModeItemViewModel : StaticRepositoryItem<OperationModeSfo>, IOperationModeItemViewModel
{
  public OperationModeItemViewModel(OperationModeSfo operationMode)
  {
    Value = operationMode;
    SetLanguageDependentProperties();
    SetFixedProperties();
  }

  protected sealed override void SetLanguageDependentProperties()
  {
    // Each known mode maps to its own translation key, and any other value falls back to a lookup
    // with an empty key.
    string? displayText = Value switch
    {
      OperationModeSfo.DescentVoltage => Translation[nameof(Translations.OperationModeSfo_DescentVoltage)].ToString(),
      OperationModeSfo.Commute => Translation[nameof(Translations.OperationModeSfo_Commute)].ToString(),
      OperationModeSfo.WorkingVoltage => Translation[nameof(Translations.OperationModeSfo_WorkingVoltage)].ToString(),
      _ => Translation[string.Empty].ToString(),
    };

    DisplayText = displayText;
  }

  protected sealed override void SetFixedProperties()
  {
    // Do nothing.
  }
}
