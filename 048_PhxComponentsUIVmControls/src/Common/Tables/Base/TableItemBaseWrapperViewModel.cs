using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

/// <summary>
/// Basisklasse für die Datenhaltung für die Zeilen/Datensätze der Tabellen im Rezeptmanager.
/// </summary>
/// <typeparam name="TDataTableItem"></typeparam>
/// <typeparam name="TItemViewModel"></typeparam>
/// <typeparam name="TDataNode"></typeparam>
/// <typeparam name="TNodeViewModel"></typeparam>
public abstract partial class TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel> : BindingBase
                                                   , ICleanup
                                                   , IDataGridDragDropItem
                                                   , INotifyPropertyChanged
                                                   , IChangeableColor
  where TDataTableItem : ITableItemRefParameterBase<TDataNode>
  where TItemViewModel : ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
  where TDataNode : ITableItemRefNodeBase
  where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
{
  /// <summary>
  /// Prüft, ob dieses Element ausgewählt ist.
  /// </summary>
  public bool IsSelected => isSelected;

  private bool isSelected;

  /// <summary>
  /// Element wird aktualisiert.
  /// </summary>
  public void UpdateDragDrop()
  {
    OnPropertyChanged(() => CanDrag);
  }

  /// <summary>
  /// Prüft, ob dieses Element ausgewählt ist.
  /// </summary>
  public bool IsSelectedInternal
  {
    get => isSelectedInternal;
    set
    {
      if (IsSelectedInternal != value)
      {
        isSelectedInternal = value;
        OnAutoPropertyChanged();
      }
    }
  }

  private bool isSelectedInternal;

  /// <summary>
  /// Selektiert dieses Element und Informiert per Abhängigkeitseigenschaft die Oberlfläche.
  /// </summary>
  internal void SetIsSelected()
  {
    isSelected = true;
    isSelectedInternal = true;

    OnPropertyChanged(() => IsSelected);
    OnPropertyChanged(() => IsSelectedInternal);
  }

  /// <summary>
  /// Selektiert dieses Element.
  /// </summary>
  internal void SetIsSelectedWithoutUpdate()
  {
    isSelected = true;
    isSelectedInternal = true;
  }

  /// <summary>
  /// Hebt die Selektion ohne visuelle auswirkung auf.
  /// </summary>
  internal void UnSelectWithoutUpdate()
  {
    if (isSelected)
    {
      isSelected = false;
    }

    if (isSelectedInternal)
    {
      isSelectedInternal = false;
    }
  }

  /// <summary>
  /// Hebt die Selektion per Abhängigkeitseigenschaft auf.
  /// </summary>
  internal void UnSelect()
  {
    if (isSelected)
    {
      isSelected = false;
      OnPropertyChanged(() => IsSelected);
    }

    if (isSelectedInternal)
    {
      isSelectedInternal = false;
      OnPropertyChanged(() => IsSelectedInternal);
    }
  }

  /// <summary>
  /// Legt die Sortiernummer fest.
  /// </summary>
  public decimal SortIndexForWorkWithOrder
  {
    get => SortIndex;
    set
    {
      int newValue = (int)value;
      if (SortIndex != newValue)
      {
        ReorderItems(newValue);
      }
    }
  }

  /// <summary>
  /// Legt die Sortiernummer fest.
  /// </summary>
  public decimal SortIndexForWorkWithGroup
  {
    get => SortIndex;
    set
    {
      int newValue = (int)value;
      if (SortIndex != newValue)
      {
        ReorderItems(newValue);
      }
    }
  }

  /// <summary>
  /// Legt die Sortiernummer fest.
  /// </summary>
  public decimal SortIndex
  {
    get => ItemViewModel.SortIndex;
    set
    {
      int newValue = (int)value;
      if (SortIndex != newValue)
      {
        ReorderItems(newValue);
      }
    }
  }

  /// <summary>
  /// Ruft den Untereintrag der Tabellen Einträgen.<br/>
  /// Aktuell nur für Farbtabelle genutzt.
  /// </summary>
  internal Collection<TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>> SubItems { get; } = new();

  /// <summary>
  /// Initialisiert eine neue Instanz von <see cref="TableItemBaseWrapperViewModel{TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel}"/>.
  /// </summary>
  /// <param name="itemViewModel"></param>
  /// <param name="type"></param>
  protected TableItemBaseWrapperViewModel(TItemViewModel itemViewModel, WrapperType type, bool initItemViewModel = true)
  {
    #region arg check
#if DEBUG
    if (itemViewModel == null)
    {
      throw ExceptionHelper.GetArgumentNullException(nameof(itemViewModel));
    }
#endif
    #endregion

    Type = type;
    ItemViewModel = itemViewModel;
    if (initItemViewModel)
    {
      InitItemViewModel();
    }

    ChangeColorCommand = new ActionCommand<IChangeableColor>(OnChangeColorCommandExecute);
  }

  /// <summary>
  /// Beinhaltet den Text, der im Validation-Bereich angezeigt werden soll.
  /// </summary>
  public string IndexValidationErrorText => Translation["Table_ColumnIndex_ErrorText"].ToString();

  /// <summary>
  /// Ruft die Farbe in hexadezimaler Schreibweise ab oder legt sie fest.
  /// </summary>
  public string ColorInHex
  {
    get { return ItemColor.ToHex(); }
    set
    {
      if (ColorInHex != value)
      {
        var color = new DataColor(value);

        ItemColor = color;
      }
    }
  }

  /// <summary>
  /// Ruft den Befehl zum Ändern der Farbe der Zeile ab.
  /// </summary>
  public ActionCommand<IChangeableColor> ChangeColorCommand { get; }

  /// <summary>
  /// Wechselt zur direkten Werteingabe.
  /// </summary>
  public virtual void ChangeToDirectValue()
  { }

  /// <summary>
  /// Wechselt zur Index-Werteingabe.
  /// </summary>
  public virtual void ChangeToIndexValue()
  { }

  /// <summary>
  /// Liefert ab, ob der Messwert direkt eingegeben werden kann.
  /// </summary>
  public virtual bool CanChangeToDirectValue { get; }

  /// <summary>
  /// Liefert ab, ob der Index-Wert eingegeben werden kann.
  /// </summary>
  public virtual bool CanChangeToIndexValue { get; }

  /// <summary>
  /// Ruft den größten Sortierindex der Tabelle ab.
  /// </summary>
  public int MaxSortIndex => GetMaxSortIndex();

  /// <summary>
  /// Liefert den größten Sortierindex.
  /// </summary>
  /// <returns></returns>
  protected abstract int GetMaxSortIndex();

  /// <summary>
  /// Initialisiert Klasse <see cref="TableItemBaseWrapperViewModel{TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel}"/> ohne <see cref="ItemViewModel"/>.
  /// </summary>
  protected TableItemBaseWrapperViewModel()
  {
    Type = WrapperType.MainItem;
    ChangeColorCommand = new ActionCommand<IChangeableColor>(OnChangeColorCommandExecute);
  }

  /// <summary>
  /// Ruft die aktuelle Farbe ab oder legt sie fest.
  /// </summary>
  public System.Windows.Media.Color Color
  {
    get { return ItemColor.Color; }
    set
    {
      if (ItemColor.Color != value)
      {
        ItemColor = new DataColor(value);
      }
    }
  }

  /// <summary>
  /// Ruft das aktuelle Knoten-ViewModel ab oder legt es fest.
  /// </summary>
  public TNodeViewModel CurrentNodeViewModel
  {
    get => currentNodeViewModel;
    set
    {
      if (Equals(CurrentNodeViewModel, value) == false)
      {
        OnCurrentNodeViewModelChanged(currentNodeViewModel, value);
        currentNodeViewModel = value;
        OnAutoPropertyChanged();
      }
    }
  }

  /// <summary>
  /// Wird aufgerufen, wenn sich der Wert von <see cref="CurrentNodeViewModel"/> ändert.
  /// </summary>
  /// <param name="oldValue">Alter Wert.</param>
  /// <param name="newValue">Neuer Wert.</param>
  internal virtual void OnCurrentNodeViewModelChanged(TNodeViewModel oldValue, TNodeViewModel newValue)
  { }

  /// <summary>
  /// Gibt <c>true</c> zurück, wenn unter den Unterelementen welche vorhanden sind, die auch sichtbar sind.<br/>
  /// Aktuell nur für Farbtabelle genutzt.
  /// </summary>
  public bool HasShowAbleSubItems
  {
    get
    {
      if (SubItems.Count == 0)
      {
        return false;
      }

      return SubItems.Any(itm => itm.ResolvedVisibility);
    }
  }

  /// <summary>
  /// Bestimmt, ob das Objekt in der Ansicht enthalten ist.<br/>
  /// Aktuell nur für Farbtabelle genutzt.
  /// </summary>
  public bool ResolvedVisibility
  {
    get => resolvedVisibility;
    set
    {
      if (value == resolvedVisibility)
      {
        return;
      }

      resolvedVisibility = value;

      OnPropertyChanged(() => ResolvedVisibility);

      if (Type == WrapperType.SinglePatternItem)
      {
        MainItem?.SubItemVisibiltyChanged();
      }
    }
  }

  private bool resolvedVisibility;

  /// <summary>
  /// teilt mit, dass die Sichtbarkeit einse Unterelementes geändert wurden.
  /// </summary>
  private void SubItemVisibiltyChanged()
  {
    OnPropertyChanged(() => HasShowAbleSubItems);
  }

  /// <summary>
  /// Prüft, ob Eintrag in globalem Impuls ist.
  /// </summary>
  public virtual bool IsInGlobalStatus
  {
    get { return isInGlobalStatus; }
    set
    {
      if (IsInGlobalStatus != value)
      {
        isInGlobalStatus = value;
        OnAutoPropertyChanged();
      }
    }
  }

  /// <summary>
  /// Prüft, ob Eintrag in vorderem globalem Impuls ist.
  /// </summary>
  public virtual bool IsInGlobalStatusFront
  {
    get { return isInGlobalStatusFront; }
    set
    {
      if (IsInGlobalStatusFront != value)
      {
        isInGlobalStatusFront = value;
        OnAutoPropertyChanged();
      }
    }
  }

  /// <summary>
  /// Prüft, ob Eintrag in hinterem globalem Impuls ist.
  /// </summary>
  public virtual bool IsInGlobalStatusRear
  {
    get { return isInGlobalStatusRear; }
    set
    {
      if (IsInGlobalStatusRear != value)
      {
        isInGlobalStatusRear = value;
        OnAutoPropertyChanged();
      }
    }
  }

  /// <summary>
  /// Beinhaltet die Information, ob es sich um den Hauptknoten handelt.
  /// </summary>
  public bool IsMainItem
  {
    get { return Type == WrapperType.MainItem; }
  }

  /// <summary>
  /// Beinhaltet die Information, ob es sich um einen untergeordneten Knoten bzw. einem einzelnen Impuls handelt.
  /// </summary>
  public bool IsSinglePatternItem
  {
    get
    {
      return Type == WrapperType.SinglePatternItem;
    }
  }

  /// <summary>
  /// Gibt an, ob die Unterelemente angezeigt werden.
  /// </summary>
  public bool IsShownSubItems
  {
    get => isShownSubItems;
    set
    {
      if (isShownSubItems == value)
      {
        return;
      }

      isShownSubItems = value;

      foreach (var proxyItem in GetInternalItems().Where(itm => Equals(itm.ItemViewModel, ItemViewModel) && itm.Type == WrapperType.SinglePatternItem))
      {
        proxyItem.IsSubItemVisible = IsShownSubItems;
      }

      OnAutoPropertyChanged();
    }
  }

  private bool isShownSubItems = true;

  /// <summary>
  /// Gibt an, ob das Unterelement sichtbar ist.
  /// </summary>
  public bool IsSubItemVisible
  {
    get { return isSubItemVisible; }
    set
    {
      if (IsSubItemVisible != value)
      {
        isSubItemVisible = value;
        OnAutoPropertyChanged();
      }
    }
  }

  private bool isSubItemVisible = true;

  /// <summary>
  /// Beinhaltet das hinter der Zeile liegende ItemViewModel.
  /// </summary>
  public TItemViewModel ItemViewModel { get; private set; }

  /// <summary>
  ///  Beinhaltet den Typ der Wrapper-Instanz.
  /// </summary>
  public WrapperType Type { get; set; }

  /// <summary>
  /// Übernimmt den neuen Wert und benachrichtigt über die Änderung.
  /// </summary>
  internal void SetIsInGlobalFrontStatus(bool newValue)
  {
    isInGlobalStatusFront = newValue;
    OnPropertyChanged(() => IsInGlobalStatusFront);
  }

  /// <summary>
  /// Übernimmt den neuen Wert und benachrichtigt über die Änderung.
  /// </summary>
  internal void SetIsInGlobalRearStatus(bool newValue)
  {
    isInGlobalStatusRear = newValue;
    OnPropertyChanged(() => IsInGlobalStatusRear);
  }

  /// <summary>
  /// Übernimmt den neuen Wert und benachrichtigt über die Änderung.
  /// </summary>
  internal void SetIsInGlobalStatus(bool newValue)
  {
    isInGlobalStatus = newValue;
    OnPropertyChanged(() => IsInGlobalStatus);
  }

  /// <summary>
  /// Wird aufgerufen, wenn die Nodes einer ItemViewModelCollection geändert wurde.
  /// </summary>
  /// <param name="sender">Collection in der geändert wurde.</param>
  /// <param name="e">Argumente die die Änderung beschreiben.</param>
  private void OnNodeCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add:
        {
          if (e.NewItems != null)
          {
            OnAddSinglePatternItems(e.NewItems.OfType<TNodeViewModel>().ToList());
          }
        }
        break;
      case NotifyCollectionChangedAction.Remove:
        {
          if (e.OldItems != null)
          {
            foreach (var subItem in OnRemoveSinglePatternItems(e.OldItems.OfType<TNodeViewModel>().ToList()))
            {
              SubItems.Remove(subItem);
            }
          }
        }
        break;
    }

    OnPropertyChanged(() => HasShowAbleSubItems);
  }

  /// <summary>
  /// Fügt Unterelemente hinzu.
  /// </summary>
  /// <param name="newItems"></param>
  protected abstract void OnAddSinglePatternItems(IList<TNodeViewModel> newItems);

  /// <summary>
  /// Entfernt Unterelemente und liefert die zu entfernenden Einträge.
  /// </summary>
  /// <param name="oldItems"></param>
  protected abstract IEnumerable<TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>> OnRemoveSinglePatternItems(IList<TNodeViewModel> oldItems);

  /// <summary>
  /// Ruft das Hauptelement ab oder legt es fest.
  /// </summary>
  public TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel> MainItem { get; set; }

  /// <summary>
  /// Reordnet den Index.
  /// </summary>
  protected abstract void ReorderItems(int newSortIndex);

  /// <summary>
  /// Ruft das Element ab, welches den InternenItems Items verwaltet.
  /// </summary>
  /// <returns></returns>
  protected abstract IEnumerable<TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>> GetInternalItems();

  /// <summary>
  /// Führt das Ändern der Farbe aus.
  /// </summary>
  /// <param name="changeableColor">Das Color Item, welches die Farbe geändert werden soll.</param>
  private void OnChangeColorCommandExecute(IChangeableColor changeableColor)
  {
    var csd = DependencyInjectionFactory.GetInstance<Dialogs.Common.ColorSelection.IColorSelectionDialog>();
    csd.SelectedColor = changeableColor.Color;

    csd.DoModal(Application.Current.MainWindow, true);
    if (csd.ExitState == BasicControls.Enums.DialogExitState.Ok)
    {
      changeableColor.Color = csd.SelectedColor;
    }
  }

  /// <summary>
  /// Ruft ab, ob das Element gezogen werden kann.
  /// </summary>
  public virtual bool CanDrag { get; }

  /// <summary>
  /// Ruft ab, ob etwas auf diesem Element abgelegt werden kann.
  /// </summary>
  public virtual bool CanDrop { get; }

  /// <summary>
  /// Ruft ab, ob das übergebene Item auf diesem Element abgelegt werden kann.
  /// </summary>
  /// <param name="dataGridDragDropItem">Das zu prüfende Item.</param>
  /// <returns><see langword="true"/>, wenn das Element droppbar ist, sonst <see langword="false"/>.</returns>
  public virtual bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
  {
    return false;
  }

  private TNodeViewModel currentNodeViewModel;

  private bool isInGlobalStatus;

  private bool isInGlobalStatusFront;

  private bool isInGlobalStatusRear;
}
