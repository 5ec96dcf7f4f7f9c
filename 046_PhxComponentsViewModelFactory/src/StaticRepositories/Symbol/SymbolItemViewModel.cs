/*
 * Represents one symbol in the symbol repository. It holds the SymbolId, the resource key for its
 * name, a lazily built drawing brush and flags set by the repository. The constructor stores the
 * id and the key before running the setup hooks, because the language hook translates the stored
 * key into DisplayText. The needle-range-mark data can only be set through
 * SetItemAsNeedleRangeMark, and the mouse-over highlight is a plain flag that raises change
 * notifications.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Vectors;
using Phx.Components.ViewModelFactory.Base;
using Brush = System.Windows.Media.Brush;
using BrushConverter = System.Windows.Media.BrushConverter;
using Color = System.Drawing.Color;

namespace Phx.Components.ViewModelFactory.StaticRepositories.Symbol;

[DebuggerDisplay("{DebuggerDisplay}")]
public class SymbolItemViewModel : StaticRepositoryItem<SymbolId>, ISymbolItemViewModel
{
    /// <summary>
    /// Resource key for the display name, exposed so the repository can create copies of this item
    /// that carry the same text.
    /// </summary>
    private readonly string textResource;
    /// <summary>
    /// Null until SymbolBrush is first read, then cached for the item's lifetime.
    /// </summary>
    private Brush symbolBrush;
    private bool hasHighlightMouseOver;

    private NeedleRangeMark needleRangeMark;
    private bool isNeedleRangeMarkSymbol;

    public SymbolItemViewModel(SymbolId symbol, string textResource)
    {
        this.Value = symbol;
        this.textResource = textResource;

        this.SetLanguageDependentProperties();
        this.SetFixedProperties();
    }

    public string DebuggerDisplay
    {
        get { return $"{nameof(SymbolItemViewModel)} {nameof(this.DisplayText)} : {this.DisplayText}"; }
    }

    public Brush SymbolBrush
    {
        get
        {
            // On first access only, the brush is fetched from the vector cache in black with the
            // TherapySymbols variant. Later reads return the same instance, and creating it raises
            // no change notification.
            if (this.symbolBrush == null)
            {
                var cacheDefinition = new VectorCacheDefinition(VectorVariants.TherapySymbols);
                this.symbolBrush = DependencyInjectionFactory.GetInstance<IKnitVectorCache2>().GetSymbolBrush(this.Value, System.Windows.Media.Colors.Black, cacheDefinition);
            }

            return this.symbolBrush;
        }
    }

    public string TextResource
    {
        get { return this.textResource; }
    }

    public NeedleRangeMark NeedleRangeMark
    {
        get { return this.needleRangeMark; }
        private set
        {
            // Notifies only on a real change, so marking an item again with the same mark raises
            // no extra event.
            if (this.NeedleRangeMark != value)
            {
                this.needleRangeMark = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public bool IsNeedleRangeMarkSymbol
    {
        get { return this.isNeedleRangeMarkSymbol; }
        private set
        {
            if (this.IsNeedleRangeMarkSymbol != value)
            {
                this.isNeedleRangeMarkSymbol = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Called by the repository after construction. It sets the mark before the flag, so a listener
    /// that reacts to the flag turning true already finds the mark in place.
    /// </summary>
    internal void SetItemAsNeedleRangeMark(NeedleRangeMark needleRange)
    {
        this.NeedleRangeMark = needleRange;
        this.IsNeedleRangeMarkSymbol = true;
    }

    protected sealed override void SetLanguageDependentProperties()
    {
        this.DisplayText = this.Translation[this.textResource].ToString();
    }

    protected sealed override void SetFixedProperties()
    {
    }

    #region IHighlightMouseOverInformation members

    public bool HasHighlightMouseOver
    {
        get { return this.hasHighlightMouseOver; }
        set
        {
            if (this.HasHighlightMouseOver != value)
            {
                this.hasHighlightMouseOver = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public void SetHighlightMouseOver(bool value)
    {
        this.HasHighlightMouseOver = value;
    }

    #endregion IHighlightMouseOverInformation members
}
