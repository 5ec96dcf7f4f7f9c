/*
 * Wraps one lock border fixation control data value for display and editing, deriving a translated
 * label, a short indicator code and an indicator color from the current lock kind. The constructor
 * fills the label first and the indicator second, and the Lock property writes changes straight
 * through to the wrapped control data. The two overrides each map four lock kinds: NotLocked,
 * Locked, LockedLeft and LockedRight.
 */
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;


namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;

/// <summary>
/// Interface for class "ControlDataItemLockBorderFixationViewModel".
/// </summary>
public partial interface IControlDataItemLockBorderFixationViewModel : IControlDataRepositoryItem<IControlDataLockBorderFixationRw>
{

}

/// <summary>
/// Represents the view model for managing the lock border fixation control data items.
/// This class inherits from <see cref="ControlDataRepositoryItem{IControlDataLockBorderFixationRw}"/> 
/// and implements the <see cref="IControlDataItemLockBorderFixationViewModel"/> interface, providing 
/// the necessary properties and methods to handle the lock border fixation data.
/// </summary>
public class ControlDataItemLockBorderFixationViewModel : ControlDataRepositoryItem<IControlDataLockBorderFixationRw>, 
    IControlDataItemLockBorderFixationViewModel
{
    #region Constructors

    /// <summary>
    /// Constructor for this class.
    /// </summary>
    /// <param name="controlData">Control data instance as value holder.</param>
    public ControlDataItemLockBorderFixationViewModel(IControlDataLockBorderFixationRw controlData) : base(controlData)
    {
        // Both setup calls read ControlData.Lock, so they run after the base constructor has
        // received controlData.
        SetLanguageDependentProperties();

        SetFixedProperties();
    }

    #endregion Constructors

    #region Public Members

    public LockBorderFixationKind? Lock
    {
        get => ControlData.Lock;

        set
        {
            // A null value is ignored, so Lock cannot be cleared through this setter, and
            // assigning the current kind (for example Locked when Locked is already set) neither
            // writes nor raises a change notification.
            if (value.HasValue && ControlData.Lock != value)
            {
                ControlData.SetLock(value.Value);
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
        // Clearing first means a null Lock, or a kind with no case below, ends with an empty label
        // rather than a stale one.
        DisplayText = string.Empty;

        // Only a lock kind that is actually set gets a translated label; each case maps one kind
        // to its own menu-item string.
        if ((ControlData.Lock != null) && (ControlData.Lock.HasValue))
        {
            switch (ControlData.Lock)
            {
                case LockBorderFixationKind.NotLocked:
                    DisplayText = Translation[LanguageStrings.SymbolView_MenuItem_CdLockBorderFixationUnlocked].ToString();
                    break;

                case LockBorderFixationKind.Locked:
                    DisplayText = Translation[LanguageStrings.SymbolView_MenuItem_CdLockBorderFixationLocked].ToString();
                    break;

                case LockBorderFixationKind.LockedLeft:
                    DisplayText = Translation[LanguageStrings.SymbolView_MenuItem_CdLockBorderFixationLeftLocked].ToString();
                    break;

                case LockBorderFixationKind.LockedRight:
                    DisplayText = Translation[LanguageStrings.SymbolView_MenuItem_CdLockBorderFixationRightLocked].ToString();
                    break;
            }
        }
    }

    /// <summary>
    /// Sets the fixed properties of this instance.
    /// </summary>
    protected sealed override void SetFixedProperties()
    {
        // The icon and color are reset up front, but IndicatorText is not, so with a null Lock it
        // keeps whatever value it already had.
        IndicatorIconResource = string.Empty;
        IndicatorColor = Colors.Transparent;

        if ((ControlData.Lock != null) && (ControlData.Lock.HasValue))
        {
            switch (ControlData.Lock)
            {
                case LockBorderFixationKind.NotLocked:
                    // NotLocked shows a dash with a transparent color, so it gets no colored
                    // marker.
                    IndicatorText = "-";
                    IndicatorColor = Colors.Transparent;
                    break;

                case LockBorderFixationKind.Locked:
                    // Each locked kind gets a two-letter code (F0, FL, FR) and its own color from
                    // the border fixation defaults.
                    IndicatorText = "F0";
                    IndicatorColor = ApplicationSettings.DefaultColors.BorderFixation.ColorBorderFixationLocked;
                    break;

                case LockBorderFixationKind.LockedLeft:
                    IndicatorText = "FL";
                    IndicatorColor = ApplicationSettings.DefaultColors.BorderFixation.ColorBorderFixationLockedLeft;
                    break;

                case LockBorderFixationKind.LockedRight:
                    IndicatorText = "FR";
                    IndicatorColor = ApplicationSettings.DefaultColors.BorderFixation.ColorBorderFixationLockedRight;
                    break;
            }
        }
    }

    #endregion Private Members
}
