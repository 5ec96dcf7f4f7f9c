/*
 * View model for one row of a color replacement: the old table color, the new color chosen for it,
 * and the drawing attribute kind it applies to. Both colors start as the same item, so the reset
 * command stays disabled until a different new color is assigned. A table color of type None is
 * shown as either a delete marker or transparent, depending on IsEmptyColorDeleteMode and the old
 * color's type, and the keys, texts, brushes and colors derive from that. Changing the new item
 * raises property notifications and then NewColorItemChanged with its key, and language changes
 * refresh the translated texts.
 */
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Windows.Media;
using Phx.Translation;

namespace Phx.Components.Business.DrawingAttribute;

public class ReplaceColorItem : ViewModelBase, IReplaceColorItem
{
    private readonly ActionCommand resetCommand;
    private readonly WeakEvent newColorKeyChangedEvent = new();
    private ITableItemRefColor newColorTableItem;
    private ITableItemRefColor oldColorTableItem;

    public ReplaceColorItem(ITableItemRefColor tableItemColor, DrawingAttributeKind type, bool isEmptyColorDeleteMode)
    {
        this.resetCommand = new ActionCommand(this.OnResetCommandExecute, this.OnResetCommandCanExecute, true);

        this.IsEmptyColorDeleteMode = isEmptyColorDeleteMode;
        // Old is assigned before new and both get the same item, so the row starts unchanged and
        // Reset cannot execute. The NewColorItemChanged raised here reaches no handler, because
        // none can be attached before construction ends.
        this.OldColorTableItem = tableItemColor;
        this.NewColorTableItem = tableItemColor;
        this.Type = type;

        // Lets the translated texts and tooltips refresh when the language changes.
        TranslationManager.LanguageChanged += this.TranslationManagerOnLanguageChanged;
    }

    /// <inheritdoc />
    public event EventHandler<EventArgs<Key16>> NewColorItemChanged
    {
        add => this.newColorKeyChangedEvent.Add(value);
        remove => this.newColorKeyChangedEvent.Remove(value);
    }

    /// <inheritdoc />
    public bool IsEmptyColorDeleteMode { get; }

    /// <inheritdoc />
    public bool IsNewColorDelete => this.IsEmptyColorDeleteMode && this.OldColorTableItem.ColorType == TableColorTypes.None && this.NewColorTableItem.ColorType == TableColorTypes.None;

    /// <inheritdoc />
    public bool IsNewColorTransparent => (!this.IsEmptyColorDeleteMode || this.OldColorTableItem.ColorType != TableColorTypes.None) && this.NewColorTableItem.ColorType == TableColorTypes.None;

    /// <inheritdoc />
    public bool IsNewColorDeleteOrTransparent => this.NewColorTableItem.ColorType == TableColorTypes.None;

    /// <inheritdoc />
    public bool IsOldColorDelete => this.OldColorTableItem.ColorType == TableColorTypes.None;

    /// <inheritdoc />
    public Key16 NewColorKey => this.NewColorTableItem?.Key ?? Key16.Empty;

    /// <summary>
    /// Gets the new color key text.
    /// </summary>
    /// <value>
    /// The new color key.
    /// </value>
    public string NewColorKeyText =>
        this.IsNewColorDelete ? TranslationManager.Translation["TableColor_EmptyColorText"].ToString() :
        this.IsNewColorTransparent ? TranslationManager.Translation["Transparent"].ToString() :
        this.NewColorKey.Key.ToString();

    public ITableItemRefColor NewColorTableItem
    {
        get => this.newColorTableItem;
        set
        {
            // Reference comparison, so assigning the same instance raises nothing.
            if (this.newColorTableItem != value)
            {
                this.newColorTableItem = value;

                this.OnPropertyChanged(() => this.NewColorKey);
                this.OnPropertyChanged(() => this.NewColorKeyText);
                this.OnPropertyChanged(() => this.NewColorBrush);
                this.OnPropertyChanged(() => this.NewColorColor);
                this.OnPropertyChanged(() => this.IsNewColorDelete);
                this.OnPropertyChanged(() => this.IsNewColorTransparent);
                this.OnPropertyChanged(() => this.IsNewColorDeleteOrTransparent);
                this.OnAutoPropertyChanged();

                // Fired last, after all bindings are notified, and carries Key16.Empty when the
                // item is null.
                this.FireNewColorKeyChanged(this.NewColorKey);
            }
        }
    }

    /// <summary>
    /// Transparent is tested before delete, but the two never hold together. Delete needs delete
    /// mode with an old None color, while transparent needs the opposite; for example, delete mode
    /// off with old None and new None gives transparent. Items whose type is not None use their own
    /// brush.
    /// </summary>
    public Brush NewColorBrush
    {
        get
        {
            if (this.IsNewColorTransparent)
            {
                return ImageLibrary.LoadDrawingBrush("YarnColorTransparent16", false);
            }

            if (this.IsNewColorDelete)
            {
                return ImageLibrary.LoadDrawingBrush("DeletePatternColor16", false);
            }

            return this.NewColorTableItem?.ItemColor.Brush ?? new SolidColorBrush(Colors.Transparent);
        }
    }

    /// <summary>
    /// Delete maps to silver and transparent to Colors.Transparent, so a color-only consumer can
    /// still tell them apart; other items give their own color.
    /// </summary>
    public Color NewColorColor
    {
        get
        {
            if (this.IsNewColorDelete)
            {
                return Colors.Silver;
            }

            if (this.IsNewColorTransparent)
            {
                return Colors.Transparent;
            }

            return this.NewColorTableItem?.ItemColor.Color ?? Colors.Black;
        }
    }

    public string NewValueToolTip => TranslationManager.Translation["DrawingAttributesPanel_OptionSplitButton_NewValueTooltip"].ToString();

    public Key16 OldColorKey => this.OldColorTableItem?.Key ?? Key16.Empty;

    /// <summary>
    /// Gets the old color key text.
    /// </summary>
    /// <value>
    /// The old color key.
    /// </value>
    public string OldColorKeyText => this.IsOldColorDelete ? TranslationManager.Translation["TableColor_EmptyColorText"].ToString() : this.OldColorKey.Key.ToString();

    /// <summary>
    /// Also re-raises the new-color flags, because the choice between delete and transparent
    /// depends on the old color's type.
    /// </summary>
    public ITableItemRefColor OldColorTableItem
    {
        get => this.oldColorTableItem;
        set
        {
            if (this.oldColorTableItem != value)
            {
                this.oldColorTableItem = value;

                this.OnPropertyChanged(() => this.OldColorKey);
                this.OnPropertyChanged(() => this.OldColorKeyText);
                this.OnPropertyChanged(() => this.OldColorBrush);
                this.OnPropertyChanged(() => this.OldColorColor);
                this.OnPropertyChanged(() => this.IsOldColorDelete);
                this.OnPropertyChanged(() => this.IsNewColorDelete);
                this.OnPropertyChanged(() => this.IsNewColorTransparent);
                this.OnPropertyChanged(() => this.IsNewColorDeleteOrTransparent);
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// An old None color is shown as a plain silver brush, not the image brush used for a deleted
    /// new color.
    /// </summary>
    public Brush OldColorBrush
    {
        get
        {
            if (this.IsOldColorDelete)
            {
                return new SolidColorBrush(Colors.Silver);
            }

            return this.OldColorTableItem?.ItemColor.Brush ?? new SolidColorBrush(Colors.Transparent);
        }
    }

    public Color OldColorColor
    {
        get
        {
            if (this.IsOldColorDelete)
            {
                return Colors.Silver;
            }

            return this.OldColorTableItem?.ItemColor.Color ?? Colors.Black;
        }
    }

    public string OldValueToolTip => TranslationManager.Translation["DrawingAttributesPanel_OptionSplitButton_OldValueTooltip"].ToString();

    /// <inheritdoc />
    public DrawingAttributeKind Type { get; set; }

    public System.Windows.Input.ICommand ResetCommand => this.resetCommand;

    /// <summary>
    /// Copies old, then type, then new, so on a ReplaceColorItem target the last assignment raises
    /// NewColorItemChanged with the old color already in place.
    /// </summary>
    public void CopyTo([NotNull] IReplaceColorItem targetItem)
    {
        targetItem.OldColorTableItem = this.OldColorTableItem;
        targetItem.Type = this.Type;
        targetItem.NewColorTableItem = this.NewColorTableItem;
    }

    private bool OnResetCommandCanExecute(object obj)
    {
        // Enabled only while the new item is a different instance from the old one, even when both
        // carry equal keys.
        return !ReferenceEquals(this.NewColorTableItem, this.OldColorTableItem);
    }

    private void OnResetCommandExecute()
    {
        // Goes through the setter, so notifications and NewColorItemChanged are raised for the
        // restored item.
        this.NewColorTableItem = this.OldColorTableItem;
    }

    /// <summary>
    /// Reaction on translation language changed event
    /// </summary>
    private void TranslationManagerOnLanguageChanged(object sender, EventArgs e)
    {
        // Re-raises every property built from a translation so bound texts switch language.
        this.OnPropertyChanged(() => this.NewValueToolTip);
        this.OnPropertyChanged(() => this.OldValueToolTip);
        this.OnPropertyChanged(() => this.OldColorKeyText);
        this.OnPropertyChanged(() => this.NewColorKeyText);
    }

    /// <summary>
    /// Protected so derived classes can raise NewColorItemChanged themselves; the setter above
    /// passes the current NewColorKey.
    /// </summary>
    protected void FireNewColorKeyChanged(Key16 newColorKey2)
    {
        this.newColorKeyChangedEvent.FireEvent(this, new EventArgs<Key16>(newColorKey2));
    }
}
