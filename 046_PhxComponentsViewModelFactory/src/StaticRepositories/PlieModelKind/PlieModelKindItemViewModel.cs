/*
 * A list-item view model for one plie model kind. It turns the kind into a translation key and
 * uses the translated text as both its display text and its indicator text.
 */
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.Base;
using PlieModelKindData = Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PlieModelKind;

public class PlieModelKindItemViewModel : StaticRepositoryItem<PlieModelKindData.PlieModelKind>, IPlieModelKindItemViewModel
{
  public PlieModelKindItemViewModel(PlieModelKindData.PlieModelKind plieModelKind)
  {
    Value = plieModelKind;
    SetLanguageDependentProperties();
    SetFixedProperties();
  }

  protected sealed override void SetLanguageDependentProperties()
  {
    // A value that matches none of the cases keeps this empty key and is looked up as such.
    var translationKey = string.Empty;

    switch (Value)
    {
      case PlieModelKindData.PlieModelKind.Standard:
        translationKey = nameof(Translations.PlieModelKind_Standard);
        break;
      case PlieModelKindData.PlieModelKind.Rope:
        translationKey = nameof(Translations.PlieModelKind_Rope);
        break;
      case PlieModelKindData.PlieModelKind.Cylinder:
        translationKey = nameof(Translations.PlieModelKind_Cylinder);
        break;
    }

    // Both texts come from the same key, so for Rope they are the same translated Rope string.
    DisplayText = Translation[translationKey].ToString();
    IndicatorText = Translation[translationKey].ToString(); ;
  }

  protected sealed override void SetFixedProperties()
  {
    // do nothing;
  }
}
