using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

/// <summary>
/// Daten-ViewModel für die Optionen des <see cref="View.Raster.IVmfRasterViewBaseView"/> Pattern element.
/// </summary>
public partial class VmfPatternElementOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfPatternElementViewOptionsViewModel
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
    /// Identifies this option set as belonging to the pattern element raster view.
    /// </summary>
    internal override ViewOptionType ViewOptionType => ViewOptionType.PatternElementRasterView;

    #endregion

    #region Ressourcen

    #endregion

    #region Speichern

    #endregion

    /// <summary>
    /// Ereignishandler für Änderungen.
    /// </summary>
    public event EventHandler<EventArgs<PatternElementViewOptionProperties>> Changed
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
            this.FireChangedEvent(PatternElementViewOptionProperties.ShowRasterformBorderColors);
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
            this.FireChangedEvent(PatternElementViewOptionProperties.ShowRasterformSymbols);
            this.OnAutoPropertyChanged(nameof(this.ShowRasterformSymbols));
        }
    }

    /// <summary>
    /// The instance of the layout
    /// </summary>
    private XmlDockSiteLayout layout;

    /// <summary>
    /// Gets or sets the instance for the layout.
    /// </summary>
    public XmlDockSiteLayout Layout
    {
        get => this.layout;
        set
        {
            // This is a reference comparison, so an equal layout held in a different instance
            // still counts as a change.
            if(this.layout == value)
            {
                return;
            }
            this.layout = value;
            this.FireChangedEvent(PatternElementViewOptionProperties.Layout);
            this.OnAutoPropertyChanged(nameof(this.Layout));
        }
    }

    #endregion


    #region Protected-Methoden

    /// <summary>
    /// Maps a base property to the member of the same name in this class's enum; Enum.Parse throws
    /// if that enum has no member with that name.
    /// </summary>
    protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
    {
        this.FireChangedEvent((PatternElementViewOptionProperties)Enum.Parse(typeof(PatternElementViewOptionProperties), property.ToString()));
    }

    /// <summary>
    /// Adds three layers in a fixed order (yarn colours, stitch length, knitting element colours),
    /// and only the knitting element colours layer draws a foreground.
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
    }

    #endregion

    #region Methoden

    /// <summary>
    /// Kopiert die Werte einer anderen PatternElementOptionsViewModel
    /// </summary>
    /// <param name="source">Instanz von welcher die Daten genutzt werden</param>
    internal void UseValues(VmfPatternElementOptionsViewModel source)
    {
        // Copying through the setters raises Changed for ShowKnittingElementBorder every time and
        // for the other two only when the value differs, and it marks the target as modified.
        this.ShowKnittingElementBorder = source.ShowKnittingElementBorder;
        this.ShowRasterformBorderColors = source.ShowRasterformBorderColors;
        this.ShowRasterformSymbols = source.ShowRasterformSymbols;
        // The cast selects the base overload; without it the call would resolve back to this
        // method and recurse.
        this.UseValues((VmfRasterViewBaseOptionsViewModel)source);
    }

    #endregion

    #region Private Methoden

    /// <summary>
    /// Löst die Ereignisse aus, die über die Änderung der Eigeschaft informieren.
    /// </summary>
    /// <param name="property">Eigenschaft, welche geändert wurde</param>
    private void FireChangedEvent(PatternElementViewOptionProperties property)
    {
        // The Changed event fires before the modified flag is set, so handlers still see the old
        // modified state.
        this.changedEvent.FireEvent(this, new EventArgs<PatternElementViewOptionProperties>(property));
        this.SetModified(true);
    }

    #endregion
}
