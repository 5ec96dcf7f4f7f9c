using System;
using System.Windows;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows.Input;
using ActiproSoftware.Windows.Themes;
using Phx.Components.Data;
using System.ComponentModel;
using System.Collections;
using Phx.Components.UI.BasicControls.Behaviors.DataGrid;
using Phx.Components.UI.BasicControls.Converter;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

/// <summary>
/// Basisklasse der Tabellen-DataGrids.
/// </summary>
public class TableDataGridBase : DataGridBase
{
  /// <summary>
  /// Gibt an, ob das Ressourcenverzeichnis der Tabellen bereits geladen wurde.
  /// </summary>
  private static bool isResourceDictionaryLoaded;

  /// <summary>
  /// Identifiziert die <see cref="ResetSelectionTrigger"/> Abhängigkeitseigenschaft.
  /// </summary>
  public static readonly DependencyProperty ResetSelectionTriggerProperty = DependencyProperty.Register("ResetSelectionTrigger",
                                                                                                        typeof(bool),
                                                                                                        typeof(TableDataGridBase),
                                                                                                        new PropertyMetadata(false, OnResetSelectionTriggerPropertyChanged));
  /// <summary>
  /// Statischer Konstruktor.
  /// </summary>
  static TableDataGridBase()
  {
    // Makes the implicit style keyed on this type apply to all derived grids.
    DefaultStyleKeyProperty.OverrideMetadata(typeof(TableDataGridBase), new FrameworkPropertyMetadata(typeof(TableDataGridBase)));

    #region lade Style
    //zum Laden des Styles
    if (!isResourceDictionaryLoaded)
    {
      // Merged into the application resources once per process; the static flag and static
      // constructor both guard against adding duplicates.
      var toLoad = new SharedResourceDictionary("pack://application:,,,/Dalranix.Cps.Vision;component/048_PhxComponentsUIVmControls/src/Resources/TablesResourceDictionary.xaml");
      Application.Current.Resources.MergedDictionaries.Add(toLoad);
      isResourceDictionaryLoaded = true;
    }

    #endregion
  }

  /// <summary>
  /// Konstruktor.
  /// </summary>
  public TableDataGridBase()
  {
    CanUserResizeRows = false;
    CanUserDeleteRows = true;
    AutoGenerateColumns = false;
    PasteConverter = new CopyPasteConverter();
    SetValue(BackgroundProperty, new DynamicResourceExtension(AssetResourceKeys.ContainerBackgroundLowestBrushKey).ProvideValue(null));
  }


  #region Delete-Command

  /// <summary>
  /// Prüft, ob Löschen ausgeführt werden kann.
  /// </summary>
  /// <returns>true, wenn Löschen ausgeführt werden kann.</returns>
  internal bool CanExecuteDelete()
  {
    IEditableCollectionView itemsView = Items;

    // PreviewDeleteItems may filter the selection; passing false signals a check only, so nothing
    // is changed while computing CanExecute.
    if (CanUserDeleteRows && itemsView != null)
    {
      IList itemsToRemove = SelectedItems;

      if (PreviewDeleteItems != null)
      {
        itemsToRemove = PreviewDeleteItems.Invoke(itemsToRemove, false);
      }

      if (itemsToRemove.Count > 0)
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Prüft, ob Löschen ausgeführt werden kann.
  /// </summary>
  /// <param name="e">Die Event Daten.</param>
  protected override void OnCanExecuteDelete(CanExecuteRoutedEventArgs e)
  {
    e.CanExecute = CanExecuteDelete();
    // Marked handled so the base grid's own delete check does not override this result.
    e.Handled = true;
  }

  /// <summary>
  /// Führt Löschen aus.
  /// </summary>
  /// <param name="e">Event Daten.</param>
  protected override void OnExecutedDelete(ExecutedRoutedEventArgs e)
  {
    // Without a preview filter the base grid's default delete applies; with one, true signals the
    // actual deletion.
    if (PreviewDeleteItems != null)
    {
      IEditableCollectionView itemsView = Items;
      var itemsToRemove = SelectedItems;

      itemsToRemove = PreviewDeleteItems.Invoke(itemsToRemove, true);
      // An empty filtered list leaves the event unhandled and deletes nothing.
      if (itemsToRemove.Count > 0)
      {
        if (DeleteItemsFunction != null)
        {
          DeleteItemsFunction.Invoke(itemsToRemove);
        }
        else
        {
          if (itemsView != null)
          {
            // All removals share one transaction unit so the deletion is grouped as a single step.
            using (var itemsViewTransUnit = new TransactionUnit(TransactionId.DeleteTableItems))
            {
              // The count is captured once; iterating over the filtered list, not the live
              // selection, which changes as rows are removed.
              for (int i = itemsToRemove.Count, j = 0; j < i; j++)
              {
                object item = itemsToRemove[j];
                // The new-row placeholder cannot be removed from the view and is skipped.
                if (!IsNewItemPlaceholder(item))
                {
                  itemsView.Remove(item);
                }
              }
            }
          }
        }

        // Return focus to the grid so keyboard commands keep working after deletion.
        Focus();
        e.Handled = true;
        return;
      }
    }
    else
    {
      base.OnExecutedDelete(e);
    }
  }
  #endregion

  /// <summary>
  /// Auslöser zum Zurücksetzen der Selektion aller Zellen.
  /// </summary>
  public bool ResetSelectionTrigger
  {
    get => (bool)GetValue(ResetSelectionTriggerProperty);
    set => SetValue(ResetSelectionTriggerProperty, value);
  }

  /// <summary>
  /// Methode, die beim Ändern des <see cref="ResetSelectionTriggerProperty"/>-Abhängigkeitseigenschaft ausgeführt wird.
  /// </summary>
  /// <param name="d">Getestete Abhängigkeitseigenschaft.</param>
  /// <param name="e">Ereignisargumente Veränderungen.</param>
  private static void OnResetSelectionTriggerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    // Any value change clears the selection, so bindings toggle the flag rather than set it to a
    // fixed value.
    if(d is TableDataGridBase tableDGB)
    {
      //makiert alle Zellen, Zeilen und Spalten zurücksetzen
      tableDGB.ClearSelection();
    }
  }

  /// <summary>
  /// Löscht alle Selektionen im Datagrid.
  /// </summary>
  public void ClearSelection()
  {
    this.SelectedItem = null;
    // Clearing SelectedItem alone leaves cell selections in cell selection mode; both are reset.
    this.SelectedCells.Clear();
  }
}
