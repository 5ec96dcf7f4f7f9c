/*
 * Presents one knitting-in-racking control data value as a menu entry with an indicator. The
 * display text is a single fixed translation whatever the flag is, and the indicator is set only
 * when the flag is true. The IsVjaV property reads and writes the wrapped control data and raises
 * a change notification on a real change.
 */
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;

/// <summary>
/// Representation of a item of the <see cref="IControlDataKnittingInRackingViewModel"/>
/// </summary>
public class ControlDataItemKnittingInRackingViewModel
    : ControlDataRepositoryItem<IControlDataKnittingInRackingRw>
    , IControlDataItemKnittingInRackingViewModel
{
    #region [PublicConstructor]

    public ControlDataItemKnittingInRackingViewModel(IControlDataKnittingInRackingRw controlData) : base(controlData)
    {
        // Both property groups are filled at construction so the item displays immediately.
        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    #endregion

    #region [PrivateMethod: SetLanguageDependentProperties]

    /// <inheritdoc cref="ControlDataRepositoryItem{TControlData}.SetLanguageDependentProperties"/>
    protected sealed override void SetLanguageDependentProperties() => this.DisplayText = this.Translation["SymbolView_ContextMenu_VjaV"].ToString();

    #endregion

    #region [PrivateMethod: SetFixedProperties]

    /// <inheritdoc cref="ControlDataRepositoryItem{TControlData}.SetFixedProperties"/>
    protected sealed override void SetFixedProperties()
    {
        // GetValueOrDefault treats null as false. For false or null, no indicator text or color is
        // assigned here, so whatever values the base class set stay in place.
        if (this.ControlData.IsVjaV.GetValueOrDefault())
        {
            this.IndicatorText = "^V";
            this.IndicatorColor = DefaultColors.ColorKnitInRackingVjaV;
        }
    }

    #endregion

    #region [PublicProperty: IsVjaV]

    /// <inheritdoc cref="IControlDataItemKnittingInRackingViewModel.IsVjaV"/>
    public bool? IsVjaV
    {
        get => this.ControlData.IsVjaV;
        set
        {
            // Null is ignored, and an unchanged value skips both the write and the notification.
            if (value.HasValue)
            {
                if (this.ControlData.IsVjaV != value)
                {
                    this.ControlData.SetIsVjaV(value.Value);
                    this.OnAutoPropertyChanged();
                }
            }
        }
    }

    #endregion
}
