/*
 * Wraps a table item that is either a measurement or a formula, and mirrors its size-specific data
 * entries as child view models. The constructor builds the child list from the data item's current
 * entries and then keeps it in step through the data item's change event: an added entry gets a
 * new child, and a removed entry's child is dropped and cleaned up. Property setters write back to
 * the data item inside a transaction, and the add, remove and clear methods only forward to the
 * data item. Cleanup unhooks that event.
 */
namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Extensions;
using Phx.Translation;

public abstract class
    TableItemRefMeasurementOrFormulaBaseViewModel<TViewModel, TDataTableItem> : TableItemRefBaseViewModel
                                                                                <TViewModel, TDataTableItem>,
                                                                                ITableItemRefMeasurementOrFormulaBaseViewModel
                                                                                where TViewModel :
                                                                                    TableRefBaseViewModel
                                                                                where TDataTableItem :
                                                                                ITableItemRefMeasurementOrFormulaBase
{
    public abstract bool IsFormula { get; }

    public abstract IShapeCollectionViewModel ShapeCollectionViewModel { get; }

    protected
        TableItemRefMeasurementOrFormulaBaseViewModel(TViewModel parentViewModel, TDataTableItem tableDataItem) :
        base(parentViewModel, tableDataItem)
    {
        // The list must exist before the handler is attached, because the handler adds to it.
        this.SizeSpecificMeasurementOrFormulas = [];

        tableDataItem.SizeSpecificMeasurementOrFormulaDataCollectionChanged +=
            this.OnSizeSpecificDataCollectionChanged;

        // Children for entries already present are built here, since the change event only reports
        // later changes.
        this.InitSizeSpecificMeasurementOrFormulas();

        // -----------------------------
        this.SizeSpecificMeasurementOrFormulaCollection =
            new(this.SizeSpecificMeasurementOrFormulas);
    }

    // -----------------------------
    public ISizeSpecificMeasurementOrFormulaViewModel CurrentSizeSpecificMeasurementOrFormula
    {
        get
        {
            // Matches on the shape size id selected in the grading view model; yields null when no
            // child has that id, for example before any size-specific entry exists.
            return this.SizeSpecificMeasurementOrFormulaCollection
                .FirstOrDefault(itm =>
                    itm.ShapeSizeId == this.ShapeCollectionViewModel.GradingDataViewModel.SelectedShapeSizeId);
        }
    }

    // -----------------------------
    public string Description
    {
        // The stored description is looked up through the translation manager on each read;
        // DescriptionWithoutTranslation returns the stored value as is.
        get => TranslationManager.GetTextByGID(this.DataItem.Description);
        set
        {
            // The comparison is against the translated text, and equal values skip the
            // transaction, so setting the same text records nothing.
            if (this.Description != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.MeasurementDescription,
                    () => this.DataItem.Description = value);
            }
        }
    }

    public string DescriptionWithoutTranslation
    {
        get { return this.DataItem.Description; }
    }

    // -----------------------------
    public string DisplayIndex
    {
        get
        {
            // Formulas get letters and measurements get a 1-based number. For example, Index 0
            // shows "A" for a formula and "1" for a measurement, and Index 26 shows "AA" or "27".
            if (this.IsMeasurement is false)
                return GetFormulaIndex(this.Index);

            return $"{this.Index + 1}";
        }
    }

    // -----------------------------
    public int Index
    {
        get => this.DataItem.Index;
        set
        {
            if (this.Index != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.ItemIndexValue,
                    () => this.DataItem.Index = value);
            }
        }
    }

    // -----------------------------
    public bool IsMeasurement => !this.IsFormula;

    // -----------------------------
    public DataColor ItemColor
    {
        get => this.DataItem.ItemColor;
        set
        {
            if (this.ItemColor != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.ItemColorValue,
                    () => this.DataItem.ItemColor = value);
            }
        }
    }

    // -----------------------------
    public Validator MeasurementOrFormulaDescriptionValidation
    {
        get
        {
            return ValidationHelper.GetMeasurementOrFormulaDescriptionValidation(this.ShapeCollectionViewModel, this);
        }
    }

    // -----------------------------
    public Guid ShapeTypeControlId
    {
        get => this.DataItem.ShapeTypeControlId;
        set
        {
            if (this.ShapeTypeControlId != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.MeasurementOrFormulaSetupControlId,
                    () => this.DataItem.ShapeTypeControlId = value);
            }
        }
    }

    // -----------------------------
    public ReadOnlyObservableCollection<ISizeSpecificMeasurementOrFormulaViewModel>
        SizeSpecificMeasurementOrFormulaCollection { get; }

    public IEnumerable<ISizeSpecificMeasurementOrFormulaData> SizeSpecificMeasurementOrFormulaDataCollection
    {
        get { return this.DataItem.SizeSpecificMeasurementOrFormulaDataCollection; }
    }

    // -----------------------------
    internal
        AsyncObservableCollection<ISizeSpecificMeasurementOrFormulaViewModel>
        SizeSpecificMeasurementOrFormulas { get; }

    /// <summary>
    /// These four methods only forward to the data item; the child view models follow through
    /// OnSizeSpecificDataCollectionChanged, not here.
    /// </summary>
    public void AddSizeSpecificMeasurementOrFormulaData(ISizeSpecificMeasurementOrFormulaData value)
    {
        this.DataItem.AddSizeSpecificMeasurementOrFormulaData(value);
    }

    public void ClearAllSizeSpecificMeasurementOrFormulaData()
    {
        this.DataItem.ClearAllSizeSpecificMeasurementOrFormulaData();
    }

    public ISizeSpecificMeasurementOrFormulaData CreateSizeSpecificMeasurementOrFormulaData()
    {
        return this.DataItem.CreateSizeSpecificMeasurementOrFormulaData();
    }

    public bool RemoveSizeSpecificMeasurementOrFormulaData(ISizeSpecificMeasurementOrFormulaData value)
    {
        return this.DataItem.RemoveSizeSpecificMeasurementOrFormulaData(value);
    }

    // -----------------------------
    public override void ChangeLanguage()
    {
        // -----------------------------
        this.OnPropertyChanged(() => this.Description);

        // -----------------------------
        base.ChangeLanguage();
    }

    // -----------------------------
    /// <summary>
    /// Unhooks the data item's size-specific collection handler. Subclasses that override Cleanup
    /// call this.
    /// </summary>
    public override void Cleanup()
    {
        this.DataItem.SizeSpecificMeasurementOrFormulaDataCollectionChanged -=
            this.OnSizeSpecificDataCollectionChanged;
    }

    /// <summary>
    /// Converts a 0-based index to spreadsheet-style column letters, a base 26 with no zero digit.
    /// For number 27, dividend is 28; modulo 1 gives 'B' and dividend becomes 1; modulo 0 gives 'A'
    /// and dividend becomes 0, giving "AB". For number 25, dividend 26 gives 'Z' and then 0, so the
    /// result is "Z". A number below 0 leaves dividend at 0 or less and returns an empty string.
    /// </summary>
    private static string GetFormulaIndex(int number)
    {
        int dividend = number + 1;
        string columnName = string.Empty;

        while (dividend > 0)
        {
            int modulo = (dividend - 1) % 26;
            char letter = Convert.ToChar(65 + modulo);

            columnName = $"{letter}{columnName}";

            // Taking away the digit before dividing keeps 26 from spilling into an extra letter;
            // for example, 26 maps to "Z" rather than "AZ".
            dividend = (dividend - modulo) / 26;
        }

        return columnName;
    }

    private void InitSizeSpecificMeasurementOrFormulas()
    {
        foreach (ISizeSpecificMeasurementOrFormulaData itm in this.DataItem
                    .SizeSpecificMeasurementOrFormulaDataCollection)
        {
            this.SizeSpecificMeasurementOrFormulas.Add(new SizeSpecificMeasurementOrFormulaViewModel(this, itm));
        }
    }

    private void OnSizeSpecificDataCollectionChanged(object? sender,
                                                     EventArgs<SizeSpecificMeasurementOrFormulaDataChangeType,
                                                         ISizeSpecificMeasurementOrFormulaData> e)
    {
        // Only Added and Removed are handled; any other change type is ignored.
        switch (e.FirstArgument)
        {
            case SizeSpecificMeasurementOrFormulaDataChangeType.Added:
            {
                this.SizeSpecificMeasurementOrFormulas.Add(new SizeSpecificMeasurementOrFormulaViewModel(this,
                                                               e.SecondArgument));
                break;
            }
            case SizeSpecificMeasurementOrFormulaDataChangeType.Removed:
            {
                // The match is on the data reference held by each child, because the event carries
                // the data entry, not its view model.
                ISizeSpecificMeasurementOrFormulaViewModel? toRemove =
                    this.SizeSpecificMeasurementOrFormulas.FirstOrDefault(itm =>
                        itm.SizeSpecificMeasurementOrFormulaData == e.SecondArgument);

                // An entry with no matching child is ignored, so a duplicate Removed event does
                // nothing.
                if (toRemove is not null)
                {
                    // The child leaves the list before Cleanup runs, so bound views stop showing
                    // it first.
                    this.SizeSpecificMeasurementOrFormulas.Remove(toRemove);
                    ((SizeSpecificMeasurementOrFormulaViewModel)toRemove).Cleanup();
                }

                break;
            }
        }
    }
}
