using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

/// <summary>
/// Daten-ViewModel für die Optionen des <see cref="View.Raster.IVmfRasterViewBaseView"/> Rasterform.
/// </summary>
public partial class VmfPatternElementRasterformOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfPatternElementRasterformViewOptionsViewModel
{
    /// <summary>
    /// Schnittstelle für das ändern einer Eigenschaft
    /// </summary>
    private readonly UiWeakEvent changedEvent = new();

    /// <summary>
    /// Ereignishandler für Änderungen.
    /// </summary>
    public event EventHandler<EventArgs<PatternElementRasterformViewOptionProperties>> Changed
    {
        // The handlers are kept by a weak event, so subscribing does not by itself keep the
        // subscriber alive.
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    #region Felder

    private bool showRasterformBorderColors;
    private bool showRasterformSymbols;
    #endregion

    #region Konstruktoren
    #endregion

    #region Eigenschaften

    /// <summary>
    /// Identifies this option set as belonging to the pattern element rasterform raster view.
    /// </summary>
    internal override ViewOptionType ViewOptionType => ViewOptionType.PatternElementRasterformRasterView;
    #endregion

    #region Eigenschaften

    public bool ShowRasterformBorderColors
    {
        get => this.showRasterformBorderColors;
        set
        {
            // Assigning the same value raises no event and leaves the modified flag untouched.
            if (this.ShowRasterformBorderColors == value)
            {
                return;
            }
            this.showRasterformBorderColors = value;
            this.FireChangedEvent(PatternElementRasterformViewOptionProperties.ShowRasterformBorderColors);
            this.OnAutoPropertyChanged(nameof(this.ShowRasterformBorderColors));
        }
    }

    public bool ShowRasterformSymbols
    {
        get => this.showRasterformSymbols;
        set
        {
            if (this.ShowRasterformSymbols == value)
            {
                return;
            }
            this.showRasterformSymbols = value;
            this.FireChangedEvent(PatternElementRasterformViewOptionProperties.ShowRasterformSymbols);
            this.OnAutoPropertyChanged(nameof(this.ShowRasterformSymbols));
        }
    }

    /// <summary>
    /// The instance of the layout
    /// </summary>
    private ActiproSoftware.Windows.Controls.Docking.Serialization.XmlDockSiteLayout layout;

    /// <summary>
    /// Gets or sets the instance for the layout.
    /// </summary>
    public ActiproSoftware.Windows.Controls.Docking.Serialization.XmlDockSiteLayout Layout
    {
        get => this.layout;
        set
        {
            // This is a reference comparison; the layout is neither saved nor loaded by this
            // class's XML code.
            if (this.layout == value)
            {
                return;
            }
            this.layout = value;
            this.FireChangedEvent(PatternElementRasterformViewOptionProperties.Layout);
            this.OnAutoPropertyChanged(nameof(this.Layout));
        }
    }
    #endregion


    #region Protected-Methoden

    /// <summary>
    /// Relies on this class's enum having a member with the same name as every base property,
    /// because Enum.Parse throws otherwise.
    /// </summary>
    protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
    {
        this.FireChangedEvent((PatternElementRasterformViewOptionProperties)Enum.Parse(typeof(PatternElementRasterformViewOptionProperties), property.ToString()));
    }

    /// <summary>
    /// Sets up the same three default layers as the pattern element view, in the same order.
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
    /// Kopiert die Werte einer anderen PatternElementRasterformOptionsViewModel
    /// </summary>
    /// <param name="source">Instanz von welcher die Daten genutzt werden</param>
    internal void UseValues(VmfPatternElementRasterformOptionsViewModel source)
    {
        // Going through the setters means Changed is raised only for values that differ; the
        // layout is not copied.
        this.ShowRasterformBorderColors = source.ShowRasterformBorderColors;
        this.ShowRasterformSymbols = source.ShowRasterformSymbols;
        // The cast is needed to reach the base overload instead of recursing into this method.
        this.UseValues((VmfRasterViewBaseOptionsViewModel)source);
    }
    #endregion

    #region Private Methoden

    /// <summary>
    /// Löst die Ereignisse aus, die über die Änderung der Eigeschaft informieren.
    /// </summary>
    /// <param name="property">Eigenschaft, welche geändert wurde</param>
    private void FireChangedEvent(PatternElementRasterformViewOptionProperties property)
    {
        // Handlers run before the options are marked as modified.
        this.changedEvent.FireEvent(this, new EventArgs<PatternElementRasterformViewOptionProperties>(property));
        this.SetModified(true);
    }
    #endregion

}
