/*
 * A list-item view model for one needle action: it holds the action's ids, an icon resource with a
 * matching white variant, a white indicator colour and text translated from a key. It also tracks
 * a mouse-over highlight flag that raises a change notification only when the flag actually
 * changes.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using Color = System.Windows.Media.Color;

namespace Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;

public class NeedleActionItemViewModel : StaticRepositoryItem<NeedleActionIds>, INeedleActionItemViewModel
{
  private bool hasHighlight;

  public NeedleActionItemViewModel(string translationKey, string iconResource, NeedleActionIds needleActionIds)
    : this(iconResource, needleActionIds)
  {
    TranslationKey = translationKey;
    SetLanguageDependentProperties();
    SetFixedProperties();

    IndicatorColor = Color.FromRgb(255, 255, 255);
  }

  /// <summary>
  /// Sets the icon resources and ids only; a derived type that uses this constructor alone gets no
  /// TranslationKey, so DisplayText is not assigned here.
  /// </summary>
  protected NeedleActionItemViewModel(string iconResource, NeedleActionIds needleActionIds)
  {
    IndicatorIconResource = iconResource;
    // The white icon name is the base name with a suffix, so "Needle" becomes "Needle_White".
    IndicatorWhiteIconResource = IndicatorIconResource + "_White";

    NeedleActionIds = needleActionIds;
  }

  public string TranslationKey { get; }

  public NeedleActionIds NeedleActionIds { get; }

  protected sealed override void SetLanguageDependentProperties()
  {
    // A null or empty key leaves DisplayText as it was rather than looking up a blank entry.
    if (!string.IsNullOrEmpty(TranslationKey))
    {
      DisplayText = Translation[TranslationKey].ToString();
    }
  }

  protected sealed override void SetFixedProperties()
  {
    // do nothing;
  }

  public bool HasHighlightMouseOver
  {
    get => hasHighlight;
    set
    {
      // Comparing first means that setting the same value again raises no change notification.
      if (HasHighlightMouseOver != value)
      {
        hasHighlight = value;
        OnAutoPropertyChanged();
      }
    }
  }

  public void SetHighlightMouseOver(bool value) => HasHighlightMouseOver = value;
}
