using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;

namespace Phx.Components.UI.VmControls.Common.Tables.Measurement;

/// <summary>
/// The measurement table of a shape collection's grading (the measurement tool window): the upper
/// grid holds the measurements, the lower one the formulas, each with the dimensionings that depend
/// on them as sub rows. The rows follow the grading's measurement, formula and dimensioning tables.
/// </summary>
public class TableMeasurementControlViewModel : TableBaseControlViewModel
{
    /// <summary>
    /// Characters a description may not hold: descriptions name measurements in formulas.
    /// </summary>
    private const string BannedDescriptionChars = "()[]{}";

    public TableMeasurementControlViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        : base(shapeCollectionViewModel.PatternProjectDataViewModel)
    {
        ShapeCollectionViewModel = shapeCollectionViewModel;
        AddRowsOfAllTables();
        foreach (INotifyCollectionChanged items in GetTableItems())
        {
            items.CollectionChanged += OnTableItemsChanged;
        }
    }

    public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    /// <summary>
    /// The rows of the upper grid: the measurements and the dimensionings depending on one.
    /// </summary>
    public ObservableCollection<MeasurementBaseWrapperViewModel> MeasurementItems { get; } = new();

    /// <summary>
    /// The rows of the lower grid: the formulas and the dimensionings depending on one.
    /// </summary>
    public ObservableCollection<MeasurementBaseWrapperViewModel> FormulaItems { get; } = new();

    public IEnumerable<MeasurementBaseWrapperViewModel> AllItems => MeasurementItems.Concat(FormulaItems);

    /// <summary>
    /// Set by the view once it is loaded.
    /// </summary>
    public bool IsLoaded { get; set; }

    /// <summary>
    /// The measurement grid; the view focuses it when loaded. Null while no grid is handed over.
    /// </summary>
    public TableDataGridBase MeasureTable { get; set; }

    /// <summary>
    /// The description a pasted text gives a measurement or formula: without the brackets a
    /// description may not hold, and unique among the measurement and formula descriptions (a
    /// number is added, as new items are numbered); an empty text gets a new measurement's name.
    /// </summary>
    public string GetValidDescription(string text)
    {
        string description = new string(text.Where(c => !BannedDescriptionChars.Contains(c)).ToArray()).Trim();
        var grading = ShapeCollectionViewModel.GradingDataViewModel;
        if (description.Length == 0)
        {
            return grading.TableMeasurementViewModel.GetNewItemText();
        }

        var used = grading.TableMeasurementViewModel.Items.Select(itm => itm.Description)
            .Concat(grading.TableFormulaViewModel.Items.Select(itm => itm.Description)).ToList();
        string candidate = description;
        for (int number = 1; used.Contains(candidate); number++)
        {
            candidate = description + " " + number;
        }

        return candidate;
    }

    /// <summary>
    /// A row was selected: brings it into view in the measurement grid when it stands there.
    /// </summary>
    public void OnRequestScrollToItem(object sender, EventArgs e)
    {
        if (sender is MeasurementBaseWrapperViewModel row && MeasurementItems.Contains(row))
        {
            MeasureTable?.ScrollIntoView(row);
        }
    }

    /// <summary>
    /// Saves where the splitter between the two grids stands: the measurement grid's share of the
    /// page's height in percent. Without a measurement grid nothing is saved.
    /// </summary>
    public void SaveGridSplitterPosition()
    {
        if (MeasureTable?.Parent is Grid grid && grid.ActualHeight > 0)
        {
            InterProcessData.SetTableMasurementGridSplitterRelationPosition((int)(MeasureTable.ActualHeight * 100 / grid.ActualHeight));
        }
    }

    public override void Cleanup()
    {
        foreach (INotifyCollectionChanged items in GetTableItems())
        {
            items.CollectionChanged -= OnTableItemsChanged;
        }

        RemoveAllRows();
        base.Cleanup();
    }

    private IEnumerable[] GetTableItems()
    {
        var grading = ShapeCollectionViewModel.GradingDataViewModel;
        return new IEnumerable[] { grading.TableMeasurementViewModel.Items, grading.TableFormulaViewModel.Items, grading.TableDimensioningViewModel.Items };
    }

    /// <summary>
    /// The dimensionings come last, so that a sub row finds the row it depends on.
    /// </summary>
    private void AddRowsOfAllTables()
    {
        foreach (IEnumerable items in GetTableItems())
        {
            AddRows(items);
        }
    }

    private void AddRows(IEnumerable items)
    {
        foreach (object item in items)
        {
            switch (item)
            {
                case ITableItemMeasurementViewModel measurement:
                    MeasurementItems.Add(new MeasurementWrapperViewModel(this, measurement));
                    break;

                case ITableItemFormulaViewModel formula:
                    FormulaItems.Add(new FormulaWrapperViewModel(this, formula));
                    break;

                case ITableItemDimensioningViewModel dimensioning:
                    (dimensioning.IsDependentOnMeasurement ? MeasurementItems : FormulaItems).Add(new DimensioningWrapperViewModel(this, dimensioning));
                    break;
            }
        }
    }

    private void RemoveAllRows()
    {
        foreach (MeasurementBaseWrapperViewModel row in AllItems)
        {
            row.Cleanup();
        }

        MeasurementItems.Clear();
        FormulaItems.Clear();
    }

    private void OnTableItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            RemoveAllRows();
            AddRowsOfAllTables();
        }

        if (e.OldItems != null)
        {
            foreach (MeasurementBaseWrapperViewModel row in AllItems.Where(row => e.OldItems.Contains(row.ItemViewModel)).ToList())
            {
                row.Cleanup();
                if (!MeasurementItems.Remove(row))
                {
                    FormulaItems.Remove(row);
                }
            }
        }

        if (e.NewItems != null)
        {
            AddRows(e.NewItems);
        }

        // A dimensioning added or removed changes whether its measurement or formula has sub rows.
        foreach (MeasurementBaseWrapperViewModel row in AllItems)
        {
            row.UpdateHasShowAbleSubItems();
        }
    }
}
