/*
 * Turns one pair of front and rear system modifications into a list entry with a translated label,
 * two icon resource names and an indicator color that depends on the theme. The constructor stores
 * the tuple first and then runs the two setters, each of which matches that tuple by position.
 * Only four pairs are recognised, and in each one side is NotSunken or MotivThread while the other
 * is None.
 */
using System.Windows.Media;

using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.SystemModification;

/// <inheritdoc/>
public class SystemModificationItemViewModel : StaticRepositoryItem<(SystemModificationKind Front, SystemModificationKind Rear)>, ISystemModificationItemViewModel
{
    /// <summary>
    /// Creates a new instance of <see cref="SystemModificationItemViewModel"/>.
    /// </summary>
    /// <param name="systemModificationTuple">The value for <see cref="StaticRepositoryItem{TValue}.Value"/>.</param>
    public SystemModificationItemViewModel((SystemModificationKind, SystemModificationKind) systemModificationTuple)
    {
        // This must come first, because both setters below switch on Value and would otherwise
        // match an unset value.
        Value = systemModificationTuple;
        SetLanguageDependentProperties();
        SetFixedProperties();
        // The color is evaluated once, from the theme active at construction: black when that
        // theme is dark, white otherwise.
        IndicatorColor = ActiproSoftware.Windows.Themes.ThemeManager.IsDarkTheme(ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme) ? Colors.Black : Colors.White;
    }

    /// <inheritdoc/>
    protected sealed override void SetLanguageDependentProperties()
    {
        // For any pair other than the four below, the key stays empty and is still passed to the
        // translation lookup.
        string displayNameKey = string.Empty;

        switch (Value)
        {
            case (SystemModificationKind.NotSunken, SystemModificationKind.None):
                displayNameKey = "NotSunkenFrontToolwinIcon";
                break;
            case (SystemModificationKind.None, SystemModificationKind.NotSunken):
                displayNameKey = "NotSunkenRearToolwinIcon";
                break;
            case (SystemModificationKind.MotivThread, SystemModificationKind.None):
                displayNameKey = "ViewModelFactory_NeedleActionDevoreeFront";
                break;
            case (SystemModificationKind.None, SystemModificationKind.MotivThread):
                displayNameKey = "ViewModelFactory_NeedleActionDevoreeRear";
                break;
        }
        DisplayText = this.Translation[displayNameKey].ToString();
    }

    /// <inheritdoc/>
    protected sealed override void SetFixedProperties()
    {
        // Unmatched pairs reach the default branch and leave both icon names unchanged.
        switch (Value)
        {
            case (SystemModificationKind.NotSunken, SystemModificationKind.None):
                // nameof yields the enum member's name as a string, so this key is
                // NotSunkenStitchFront21 and follows any rename of that member.
                IndicatorIconResource = $"{nameof(NaSymbolIconCategories.NotSunkenStitchFront21)}";
                // The white variant is the same key with a suffix, so DevoreeFront16 becomes
                // DevoreeFront16_White; every branch repeats this.
                this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case (SystemModificationKind.None, SystemModificationKind.NotSunken):
                IndicatorIconResource = $"{nameof(NaSymbolIconCategories.NotSunkenStitchRear21)}";
                this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case (SystemModificationKind.MotivThread, SystemModificationKind.None):
                IndicatorIconResource = "DevoreeFront16";
                this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            case (SystemModificationKind.None, SystemModificationKind.MotivThread):
                IndicatorIconResource = "DevoreeRear16";
                this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                break;
            default:
                break;
        }
    }
}
