/*
 * Presents one form-piece data row for editing, selection, renaming and name checks. Edits to
 * color, name and the CA form-piece number are written to the data item in a transaction; the
 * resulting TableItemChanged from the data item becomes property notifications and is forwarded to
 * this item's ItemChanged listeners and to the parent table. Selection and rename state are held
 * only in this view model. NameValidation and PossibleCombineableItems are computed from the
 * parent's current items each time they are read.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;
using static Phx.Components.ViewModelFactory.Factory;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;

[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemFormPieceViewModel : TableItemRefBaseViewModel<TableFormPieceViewModel, ITableItemRefFormPiece>, ITableItemFormPieceViewModel
{
    #region fields
    /// <summary>
    /// View-model-only state; neither field is stored in the data item.
    /// </summary>
    private bool isSelected = false;
    private bool isRenamingActive = false;
    #endregion

    #region uiweakevent fields
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();
    private readonly UiWeakEvent itemIsSelectedUiWeakEvent = new();
    #endregion

    #region constructors
    public TableItemFormPieceViewModel(TableFormPieceViewModel parentViewModel, ITableItemRefFormPiece tableDataItem) : base(parentViewModel, tableDataItem)
    {
        DataItem.TableItemChanged += OnTableItemChanged;
    }
    #endregion

    #region properties
    public string DebuggerDisplay => $"{"TableItemFormPieceViewModel"} {"Key"} : {Key.Key}";

    public ISinglePatternDataViewModel? SinglePatternDataViewModel => ParentViewModel.SinglePatternDataViewModel;

    public IPatternElementLocalViewModel? PatternElementLocalViewModel => ParentViewModel.PatternElementLocalViewModel;

    [JetBrains.Annotations.NotNull]
    public DataColor ItemColor
    {
        get => DataItem.ItemColor;
        set
        {
            if (ItemColor != value)
                _ = TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.ItemColor = value);
        }
    }

    [JetBrains.Annotations.NotNull]
    public string Name
    {
        // DataItem.Name is looked up as a translation ID, so the getter returns the translated
        // text.
        get => TranslationManager.GetTextByGID(DataItem.Name);
        set
        {
            // The translated text is compared with the new value, and the raw value is then
            // written to DataItem.Name.
            if (Name != value)
                _ = TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.Name = value);
        }
    }

    public bool IsDefaultItem => false;

    /// <summary>
    /// All items except the one with this item's key; UpdateCombinableList re-announces it when the
    /// parent's items change.
    /// </summary>
    public IEnumerable<ITableItemFormPieceViewModel> PossibleCombineableItems => ParentViewModel.Items.Where(x => x.Key.Key != this.Key.Key);

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            if (IsSelected != value)
            {
                isSelected = value;
                // Only a change to true raises ItemIsSelectedChanged; deselecting just raises the
                // property notification.
                if (value)
                    itemIsSelectedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemFormPieceViewModel>(this));

                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsRenamingActive
    {
        get => isRenamingActive;
        set
        {
            if (IsRenamingActive != value)
            {
                isRenamingActive = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public byte CaFormPiece
    {
        get => DataItem.CaFormPiece;
        set
        {
            if (CaFormPiece != value)
                _ = TransactionManagerHelper.UseTransaction(TransactionId.ItemColorChange, () => DataItem.CaFormPiece = value);
        }
    }

    /// <summary>
    /// A value of 0 maps to the "nothing" symbol; any other value n picks the n-th symbol, counted
    /// from 1, among symbols whose value lies between 4201 and 4231 inclusive, e.g. 1 gives the
    /// first symbol in that range.
    /// </summary>
    public ISymbolItemViewModel? SelectedCaFormPieceSymbolIdViewModel => CaFormPiece == 0
    ? ViewModel.Factory.GetSymbolViewModel().GetSymbol(Data.PatternData.State.SymbolId.FormPieceNothing)
    : ViewModel.Factory.GetSymbolViewModel().Items.Where(itm => (int)itm.Value >= 4201 && (int)itm.Value <= 4231).ToList()[CaFormPiece - 1];

    /// <summary>
    /// A new validator is built on every read, so the denied names always match the table as it is
    /// now.
    /// </summary>
    public Validator NameValidation
    {
        get
        {
            Validator validation = new();
            validation.AddRule(new DenyEmptyValueRule());

            BannedStringRule bannedString = new BannedStringRule()
            {
                BannedChars = """*/%&()[]={}!("§$`´@<>|;:._~^°"""
            };
            validation.AddRule(bannedString);

            DenyValuesRule deny = new DenyValuesRule();
            // The names of all items, this one included, are collected first.
            List<string> list = ParentViewModel.Items.Select(itm => itm.Name).ToList();

            // List.Remove takes out only the first match, so for items A, B and C this item B is
            // checked against A and C, while a second item also named B would stay in the list.
            _ = list.Remove(Name);
            deny.DeniedValues = list;
            validation.AddRule(deny);
            return validation;
        }
    }
    #endregion

    #region methods
    /// <summary>
    /// Orders form pieces by key difference, with the smaller key first; other objects use the base
    /// comparison.
    /// </summary>
    public override int CompareTo(object? obj) => obj is TableItemFormPieceViewModel model ? Key.Key - model.Key.Key : base.CompareTo(obj);
    #endregion

    #region events
    public event EventHandler<EventArgs<TableItemRefFormPieceProperties>>? ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    public event EventHandler<EventArgs<ITableItemFormPieceViewModel>>? ItemIsSelectedChanged
    {   
        add => itemIsSelectedUiWeakEvent.Add(value);
        remove => itemIsSelectedUiWeakEvent.Remove(value);
    }
    #endregion

    #region IHighlightMouseOverInformation
    public Color IndicatorColor
    {
        get => ItemColor.Color;
        set
        {
            if (ItemColor.Color != value)
                ItemColor = new DataColor(value);
        }
    }

    /// <summary>
    /// The highlight label shows the translated name.
    /// </summary>
    public string IndicatorText => Name;
    #endregion
    public void UpdateCombinableList() => OnPropertyChanged(() => PossibleCombineableItems);


    /// <summary>
    /// Unhooks from the data item and removes the subscribers of both events.
    /// </summary>
    public override void Cleanup()
    {
        DataItem.TableItemChanged -= OnTableItemChanged;
        itemChangedUiWeakEvent.Clear();
        itemIsSelectedUiWeakEvent.Clear();
    }

    private void OnTableItemChanged(object? sender, EventArgs<TableItemRefFormPieceProperties> eventArgs)//wird von Datamodel aufgerufen
    {
        switch (eventArgs.Argument)
        {
            case TableItemRefFormPieceProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                OnPropertyChanged(() => IndicatorColor);
                break;
            case TableItemRefFormPieceProperties.Name:
                OnPropertyChanged(() => Name);
                break;
            case TableItemRefFormPieceProperties.CaFormPiece:
                OnPropertyChanged(() => CaFormPiece);
                // The chosen symbol is derived from CaFormPiece, so it is announced whenever the
                // number changes.
                OnPropertyChanged(() => SelectedCaFormPieceSymbolIdViewModel);
                break;
            default:
                break;
        }

        // Both forwards run for every argument, including ones the switch does not list.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefFormPieceProperties>(eventArgs.Argument));
        ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefFormPieceProperties>(eventArgs.Argument));

    }
}
