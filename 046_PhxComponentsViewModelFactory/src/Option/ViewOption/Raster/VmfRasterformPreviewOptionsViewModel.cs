using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

/// <summary>
/// Daten-ViewModel für die Optionen des <see cref="View.Raster.IVmfRasterViewBaseView"/> Vorschau.
/// </summary>
public partial class VmfRasterformPreviewOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfRasterformPreviewOptionsViewModel
{
    /// <summary>
    /// Schnittstelle für das ändern einer Eigenschaft
    /// </summary>
    private readonly UiWeakEvent changedEvent = new();

    #region Felder

    private bool showKnittingElementBorder;
    private bool showRasterformBorderColors;
    private bool showRasterformSymbols;

    #endregion

    #region Konstruktoren

    #endregion

    #region Eigenschaften

    /// <summary>
    /// Identifies this option set as belonging to the raster preview view.
    /// </summary>
    internal override ViewOptionType ViewOptionType => ViewOptionType.RasterPreviewRasterView;

    #endregion

    #region Ressourcen

    #endregion

    #region Speichern

    #endregion

    /// <summary>
    /// Ereignishandler für Änderungen.
    /// </summary>
    public event EventHandler<EventArgs<RasterformPreviewOptionProperties>> Changed
    {
        // The handlers are kept by a weak event, so subscribing does not by itself keep the
        // subscriber alive.
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    #region Eigenschaften

    public bool ShowRasterformBorderColors
    {
        get => this.showRasterformBorderColors;
        set
        {
            // Assigning the same value raises no event and leaves the modified flag untouched.
            if(this.ShowRasterformBorderColors == value)
            {
                return;
            }
            this.showRasterformBorderColors = value;
            this.FireChangedEvent(RasterformPreviewOptionProperties.ShowRasterformBorderColors);
            this.OnAutoPropertyChanged(nameof(this.ShowRasterformBorderColors));
        }
    }

    public bool ShowRasterformSymbols
    {
        get => this.showRasterformSymbols;
        set
        {
            if(this.ShowRasterformSymbols == value)
            {
                return;
            }
            this.showRasterformSymbols = value;
            this.FireChangedEvent(RasterformPreviewOptionProperties.ShowRasterformSymbols);
            this.OnAutoPropertyChanged(nameof(this.ShowRasterformSymbols));
        }
    }

    #endregion


    #region Protected-Methoden

    protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
    {
        // Enum.Parse throws if this enum has no member with the name of the base property.
        this.FireChangedEvent((RasterformPreviewOptionProperties)Enum.Parse(typeof(RasterformPreviewOptionProperties), property.ToString()));
    }

    /// <summary>
    /// The fourth layer, which draws an inactive foreground over cell backgrounds, is present only
    /// in the preview's defaults.
    /// </summary>
    protected override void SetDefaultDisplayParameter()
    {
        this.DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
        {
            Id = SymbolViewDisplayParameterDefaultOption.YarnColorsId,
            // Foreground = RasterViewImageForegroundMode.None, (other version: no such foreground mode here)
            MiddleHorizontal = null,
            // Background = Native.RasterImageBackgroundMode.Cell, (other version: no such background mode here)
        });
        this.DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
        {
            Id = SymbolViewDisplayParameterDefaultOption.StitchLengthId,
            // Foreground = RasterViewImageForegroundMode.None, (other version: no such foreground mode here)
            MiddleHorizontal = null,
            // Background = Native.RasterImageBackgroundMode.ValueYellow, (other version: no such background mode here)
        });
        this.DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
        {
            Id = SymbolViewDisplayParameterDefaultOption.KnittingElementColorsId,
            // Foreground = RasterViewImageForegroundMode.Cell, (other version: no such foreground mode here)
            MiddleHorizontal = null,
            // Background = Native.RasterImageBackgroundMode.Black, (other version: no such background mode here)
        });
        this.DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
        {
            Id = SymbolViewDisplayParameterDefaultOption.BackgroundAndForegroundDisabled,
            // Foreground = RasterViewImageForegroundMode.Inactive, (other version: no such foreground mode here)
            MiddleHorizontal = null,
            // Background = Native.RasterImageBackgroundMode.Cell, (other version: no such background mode here)
        });
    }

    #endregion

    #region Methoden

    /// <summary>
    /// Kopiert die Werte einer anderen VmfRasterformPreviewOptionsViewModel
    /// </summary>
    /// <param name="source">Instanz von welcher die Daten genutzt werden</param>
    internal void UseValues(VmfRasterformPreviewOptionsViewModel source)
    {
        // The border flag raises Changed even when the value is unchanged.
        this.ShowKnittingElementBorder = source.ShowKnittingElementBorder;
        this.ShowRasterformBorderColors = source.ShowRasterformBorderColors;
        this.ShowRasterformSymbols = source.ShowRasterformSymbols;
        this.UseValues((VmfRasterViewBaseOptionsViewModel)source);
    }

    #endregion

    #region Private Methoden

    /// <summary>
    /// Löst die Ereignisse aus, die über die Änderung der Eigeschaft informieren.
    /// </summary>
    /// <param name="property">Eigenschaft, welche geändert wurde</param>
    private void FireChangedEvent(RasterformPreviewOptionProperties property)
    {
        // Handlers run before the options are marked as modified.
        this.changedEvent.FireEvent(this, new EventArgs<RasterformPreviewOptionProperties>(property));
        this.SetModified(true);
    }

    #endregion
}
