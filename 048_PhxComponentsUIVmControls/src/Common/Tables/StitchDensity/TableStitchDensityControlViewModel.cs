/*
 * Presents a grading stitch-density table as an editable data grid, with a collection view that
 * live-sorts the wrapped rows by key and columns built according to the user's rights. Rows come
 * from the grading table view model given to the base class; each is wrapped so the grid binds to
 * the wrapper and its inner item view model. Two grading-property events drive the view: switching
 * the hand-knitting method swaps which pair of row columns is visible, and switching the input
 * unit refreshes the stitch-density value, its validator and its unit label. Templates are saved
 * with needle and row counts scaled to a 10 cm reference density and scaled back to the current
 * density on load. Cleanup must run to detach both event handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchDensity;

/// <summary>
/// Table Stitch Density view model.
/// </summary>
public class TableStitchDensityControlViewModel : TableBaseControlViewModel<ITableRefStitchDensity, ITableItemRefStitchDensity, ITableItemStitchDensityViewModel, TableItemStitchDensityWrapperViewModel>
{
    /// <summary>
    /// Identifies each grid column through ColumnIdentification, so columns are found by identity
    /// rather than by position; position would shift because the Key column is added only when the
    /// user has the right for it.
    /// </summary>
    private enum StitchDensityColumns
    {
        Key = 0,
        ColorPicker = 1,
        Description = 2,
        Needles = 3,
        Rows = 4,
        RowsHandKnitting = 5,
        NeedlesAfterKnitForChecking = 6,
        RowsAfterKnitForChecking = 7,
        RowsHandKnittingAfterKnitForChecking = 8,
    }

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="TableStitchDensityControlViewModel"/> class.
    /// </summary>
    /// <param name="shapeCollectionViewModel">IShapeCollectionViewModel view model.</param>
    public TableStitchDensityControlViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
            : base(shapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel)
    {
#region Properties

        // Kept because the grading-property events, Cleanup and the template commands all reach
        // the grading data through this reference.
        this.ShapeCollectionViewModel = shapeCollectionViewModel;

        // The grid binds to this view rather than to InternalItems directly, so sorting does not
        // reorder the underlying collection.
        this.CollectionView = new ListCollectionView(this.InternalItems);

        if (this.CollectionView.CanChangeLiveSorting)
        {
            // Live sorting keeps rows ordered by Key even when a key changes after insertion; if
            // the view cannot live-sort, no sort description is added and rows stay in collection
            // order.
            this.CollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => this.DummyItem.Key), ListSortDirection.Ascending));
            this.CollectionView.IsLiveSorting = true;
        }

        // Feeds the items the table already holds through the same handler used for later
        // additions, as a single Add notification, so existing and newly added rows take one path
        // into InternalItems.
        this.OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.TableBaseViewModel.Items));

        // Watches for the hand-knitting switch; Cleanup removes this handler again.
        this.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged += this.OnGradingPropertiesChanged;
#endregion

#region Commands

        // Both ribbon commands open file dialogs and exchange stitch-density tables as template
        // files.
        this.SaveTemplateCommand = new ActionRibbonCommand(this.OnSaveTemplateCommandExecute) { ImageSourceSmallKey = "FileSave16" };
        this.LoadTemplateCommand = new ActionRibbonCommand(this.OnLoadTemplateCommandExecute) { ImageSourceSmallKey = "FileOpen16" };
#endregion

        // Columns must exist before the second subscription below, whose handler ends up in column
        // visibility updates that depend on ColumnsSource.
        this.CreateColumns();

        // A second handler on the grading properties reacts only to changes of the input unit.
        this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged += this.OnGradingPropertiesDataViewModelChanged;
    }
#endregion

    /// <inheritdoc/>
    public override void Cleanup()
    {
        // Both handlers must be detached here, or the grading properties would keep this view
        // model alive and keep calling into it after the table is closed.
        this.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged -= this.OnGradingPropertiesChanged;

        this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged -= this.OnGradingPropertiesDataViewModelChanged;

        base.Cleanup();
    }

#region Public Properties

    /// <summary>
    /// Gets the table collection view.
    /// </summary>
    public ListCollectionView CollectionView { get; }

    /// <summary>
    /// Gets StitchDensityValidation.
    /// </summary>
    public Validator StitchDensityValidation
    {
        get
        {
            // A new validator is built on every read, so after a unit change the binding that
            // re-reads this property gets rules matching the current unit.
            var validator = new Validator();

            // In centimetres the allowed range is 1 to 100; in inches the minimum drops to 0.39
            // while the maximum stays 100.
            var actualMinValue = (decimal)(this.IsInputInCm ? 1d : 0.39);
            validator.AddRule(new RangeRule { Maximum = 100m, Minimum = actualMinValue });
            // Decimal places and step size follow the unit together: centimetres allow one decimal
            // and steps of 0.1, inches two decimals and steps of 0.01.
            validator.AddRule(new DecimalPlacesRule { DecimalPlaces = this.IsInputInCm ? 1 : 2 });
            validator.AddRule(new StepSizeRule { StepSize = this.IsInputInCm ? 0.1m : 0.01m });

            return validator;
        }
    }

    /// <summary>
    /// Gets or sets StitchDensity.
    /// </summary>
    public double StitchDensity
    {
        get
        {
            // The stored value is kept in centimetres; in inch mode it is divided by 2.54 and
            // rounded to two places, so a stored 10 shows as 3.94, while centimetre mode rounds
            // the stored value to one place.
            return this.IsInputInCm
                       ? Math.Round(this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo, 1)
                       : Math.Round(this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo / 2.54, 2);
        }

        set
        {
            // The incoming value is in the unit shown to the user, so it is brought back to
            // centimetres before the comparison.
            var parameterCm = value;
            if (!this.IsInputInCm)
            {
                // For example, an entry of 4 inches becomes 4 × 2.54 = 10.16.
                parameterCm = value * 2.54;
            }

            // A transaction is opened only when the compared values differ, so re-entering the
            // same value causes no write.
            if (!this.StitchDensity.Equals(parameterCm))
            {
                // The write happens inside a transaction tagged ManualStitchDensity rather than by
                // assigning the view model directly.
                TransactionManagerHelper.UseTransaction(
                    TransactionId.ManualStitchDensity,
                    () =>
                    {
                        // The grading business logic is reached through the application service
                        // resolved from the container at the moment of the change.
                        var shapeService = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService;

                        shapeService.ShapingBase.GradingPropertiesBusiness.SetStitchDensityTo(
                            this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel, value);
                    });
            }
        }
    }

    /// <summary>
    /// Gets UnitText.
    /// </summary>
    public string UnitText
    {
        get
        {
            // The label text comes from the same translation keys used for the unit radio buttons,
            // chosen by the current input unit.
            return this.IsInputInCm
                ? this.Translation["OptionsDlgGradingControl_RadioButton_Cm"].ToString()
                : this.Translation["OptionsDlgGradingControl_RadioButton_Inch"].ToString();
        }
    }

    /// <summary>
    /// Gets IsInputInCm.
    /// </summary>
    public bool IsInputInCm => this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm;

    /// <summary>
    /// Gets the LoadTemplateCommand command for the default table fields.
    /// </summary>
    public ActionRibbonCommand LoadTemplateCommand { get; }

    /// <summary>
    /// Gets the SaveTemplateCommand command for the default table fields.
    /// </summary>
    public ActionRibbonCommand SaveTemplateCommand { get; }

    /// <summary>
    /// Gets IShapeCollectionViewModel.
    /// </summary>
    public IShapeCollectionViewModel ShapeCollectionViewModel { get; }
#endregion

#region Public Methods

    /// <inheritdoc />
    public override bool HandleHotKey(KeyEventArgs e)
    {
        // Only the tool-window help hotkey is handled here; every other action, including none,
        // goes to the base class, whose result is returned.
        var action = HotkeyConfiguration.GetHotKeyAction(this, e);
        switch (action)
        {
            case HotkeyActions.ShowToolWindowHelp:
                this.OnShowToolWindowHelpCommandExecute();
                return true;
            default:
                return base.HandleHotKey(e);
        }
    }

    /// <inheritdoc />
    internal override sealed void CreateColumns()
    {
        // The Key column is read-only and added only when the TableKeys right is granted; without
        // it the grid starts at the colour picker.
        if (AccessSecurity.IsRightGranted(SecurityRights.TableKeys))
        {
            this.ColumnsSource.Add(new TextColumnPropertyWrapper(StitchDensityColumns.Key)
            {
                Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.Key), CellProperties = { CanUserEdit = false, HorizontalAlignment = HorizontalAlignment.Right },
                ColumnProperties =
                {
                    LocalizedName = "KEY", TranslationToolTipKey = "Key", IsAvailableInHeaderContextMenu = false
                }
            });
        }

        // The colour column sorts by whether the item is used and copies or pastes the colour as a
        // hex string, because the button cell itself has no bound value.
        this.ColumnsSource.Add(new ButtonColumnPropertyWrapper(StitchDensityColumns.ColorPicker)
        {
            Binding = string.Empty,
            CommandParameterPath = string.Empty,
            CommandPath = Property.NameOf(() => this.DummyItem.ChangeColorCommand),
            ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerButtonDataTemplate,
            CanBeNull = false,
            ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    TranslationToolTipKey = "ColorTooltipTables",
                    Width = new DataGridLength(34),
                    SortMemberPath = Property.NameOf(() => this.DummyItem.ItemViewModel.IsUsed),
                    CopyPasteBindingPath = Property.NameOf(() => this.DummyItem.ColorInHex)
                }
        });

        // Description is the only free-text column that can be edited.
        this.ColumnsSource.Add(new TextColumnPropertyWrapper(StitchDensityColumns.Description)
        {
            Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.Description),
            ColumnProperties =
            {
                TranslationKey = "DescriptionHeaderTables", TranslationToolTipKey = "DescriptionTooltipTables"
            }
        });

        // The format string has positive, negative and zero sections; the empty zero section makes
        // a value of 0 show as a blank cell, and negatives show without a minus sign.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(StitchDensityColumns.Needles)
        {
            Binding = Property.NameOf(() => this.DummyItem.Needles),
            DecimalPlaces = 2,
            CanBeNull = false,
            MaxValue = ValueRanges.Table_StitchDensity_Needles_MaxValue,
            MinValue = ValueRanges.Table_StitchDensity_Needles_MinValue,
            StepSize = 0.01,
            StringFormat = "0.00;0.00;",
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
            ColumnProperties = { TranslationKey = "Tables_StitchTable_Column_Needles", TranslationToolTipKey = "Tables_StitchTable_Column_NeedlesToolTip" }
        });

        // This column and the next bind the same Rows property and differ only in header text;
        // UpdateColumnVisibility shows exactly one of them depending on the knitting method.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(StitchDensityColumns.Rows)
        {
            Binding = Property.NameOf(() => this.DummyItem.Rows),
            DecimalPlaces = 2,
            CanBeNull = false,
            MaxValue = ValueRanges.Table_StitchDensity_Rows_MaxValue,
            MinValue = ValueRanges.Table_StitchDensity_Rows_MinValue,
            StepSize = 0.01,
            StringFormat = "0.00;0.00;",
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
            ColumnProperties = { TranslationKey = "NewGradingShapeDialog_StitchDensityHeightInRows", TranslationToolTipKey = "Tables_StitchTable_Column_RowsToolTip" }
        });

        // Hand-knitting counterpart of the Rows column, with the same binding, limits and format.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(StitchDensityColumns.RowsHandKnitting)
        {
            Binding = Property.NameOf(() => this.DummyItem.Rows),
            DecimalPlaces = 2,
            CanBeNull = false,
            MaxValue = ValueRanges.Table_StitchDensity_Rows_MaxValue,
            MinValue = ValueRanges.Table_StitchDensity_Rows_MinValue,
            StepSize = 0.01,
            StringFormat = "0.00;0.00;",
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
            ColumnProperties = { TranslationKey = "NewGradingShapeDialog_StitchDensityHeightInCourses", TranslationToolTipKey = "Tables_StitchTable_Column_RowsToolTip" }
        });

        // The after-knit checking columns accept null, so a cell may stay empty, unlike Needles
        // and Rows; this one uses the row value limits rather than the needle limits.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(StitchDensityColumns.NeedlesAfterKnitForChecking)
        {
            Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.NeedlesAfterKnitForChecking),
            DecimalPlaces = 2,
            CanBeNull = true,
            MaxValue = ValueRanges.Table_StitchDensity_Rows_MaxValue,
            MinValue = ValueRanges.Table_StitchDensity_Rows_MinValue,
            StepSize = 0.01,
            StringFormat = "0.00;0.00;",
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
            ColumnProperties =
            {
                TranslationKey = "Tables_StitchTable_Column_NeedlesAfterKnit", TranslationToolTipKey = "Tables_StitchTable_Column_NeedlesAfterKnitToolTip"
            }
        });

        // This column and the next both bind RowsAfterKnitForChecking; only one of the pair is
        // visible at a time.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(StitchDensityColumns.RowsAfterKnitForChecking)
        {
            Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.RowsAfterKnitForChecking),
            DecimalPlaces = 2,
            CanBeNull = true,
            MaxValue = ValueRanges.Table_StitchDensity_Rows_MaxValue,
            MinValue = ValueRanges.Table_StitchDensity_Rows_MinValue,
            StepSize = 0.01,
            StringFormat = "0.00;0.00;",
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
            ColumnProperties =
            {
                TranslationKey = "Tables_StitchTable_Column_RowsAfterKnit", TranslationToolTipKey = "Tables_StitchTable_Column_RowsAfterKnitToolTip"
            }
        });

        // Hand-knitting counterpart of the previous column, differing only in its header.
        this.ColumnsSource.Add(new NumberColumnPropertyWrapper(StitchDensityColumns.RowsHandKnittingAfterKnitForChecking)
        {
            Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.RowsAfterKnitForChecking),
            DecimalPlaces = 2,
            CanBeNull = true,
            MaxValue = ValueRanges.Table_StitchDensity_Rows_MaxValue,
            MinValue = ValueRanges.Table_StitchDensity_Rows_MinValue,
            StepSize = 0.01,
            StringFormat = "0.00;0.00;",
            CellProperties = { HorizontalAlignment = HorizontalAlignment.Right },
            ColumnProperties =
            {
                TranslationKey = "Tables_StitchTable_Column_ToursAfterKnit", TranslationToolTipKey = "Tables_StitchTable_Column_RowsAfterKnitToolTip"
            }
        });

        // Runs once all columns exist, so the lookups by column identity inside it find their
        // targets.
        this.UpdateColumnVisibility();
    }
#endregion

#region Protected/Private Methods

    /// <inheritdoc/>
    protected override void CopyDataItemToItem(ITableItemRefStitchDensity clipboardItem, TableItemStitchDensityWrapperViewModel wrapperItem)
    {
        // Every field except Key is copied, so a pasted row keeps its own identity and only takes
        // over the clipboard item's content.
        wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor;
        wrapperItem.ItemViewModel.Rows = clipboardItem.Rows;
        wrapperItem.ItemViewModel.Needles = clipboardItem.Needles;
        wrapperItem.ItemViewModel.RowsAfterKnitForChecking = clipboardItem.RowsAfterKnitForChecking;
        wrapperItem.ItemViewModel.NeedlesAfterKnitForChecking = clipboardItem.NeedlesAfterKnitForChecking;
        wrapperItem.ItemViewModel.Description = clipboardItem.Description;
    }

    /// <inheritdoc/>
    protected override string GetCopyPasteFormat()
    {
        // Clipboard entries are tagged with this format name, and the base class uses it to tell
        // stitch-density data from other tables.
        return "Table_StitchDensity";
    }

    /// <inheritdoc/>
    protected override IList<TableItemStitchDensityWrapperViewModel> GetItemsForSorting()
    {
        // Returns a snapshot list, so sorting it does not touch InternalItems or the collection
        // view bound to the grid.
        return this.InternalItems.ToList();
    }

    /// <inheritdoc/>
    protected override TableItemStitchDensityWrapperViewModel OnItemAdded(ITableItemStitchDensityViewModel newItem)
    {
        // Each new item from the table view model gets a wrapper that holds a reference back to
        // this control view model.
        return new TableItemStitchDensityWrapperViewModel(this, newItem);
    }

    /// <summary>
    /// Scales needle and row counts from the 10 cm reference back to the current density, in place;
    /// for example, with a density of 5, 20 needles become 20 × 5 / 10 = 10.
    /// </summary>
    private static void CovertToDensityFrom10CmToActual(ITableRefStitchDensity tableRefStitchDensity, double actualStitchDensityTo)
    {
        // A density of exactly 10 needs no scaling, so the loop is skipped.
        if (actualStitchDensityTo.Equals(10))
        {
            return;
        }

        foreach (var tableItem in tableRefStitchDensity)
        {
            tableItem.Needles = tableItem.Needles * (actualStitchDensityTo / 10);
            tableItem.Rows = tableItem.Rows * (actualStitchDensityTo / 10);
        }
    }

    /// <summary>
    /// Inverse of the conversion above: with a density of 5, 10 needles become 10 × 10 / 5 = 20,
    /// and a save followed by a load gives back the original counts.
    /// </summary>
    private static void CovertToDensityTo10Cm(ITableRefStitchDensity tableRefStitchDensity, double actualStitchDensityTo)
    {
        if (actualStitchDensityTo.Equals(10))
        {
            return;
        }

        foreach (var tableItem in tableRefStitchDensity)
        {
            // The after-knit checking values are left unscaled, as in the reverse conversion.
            tableItem.Needles = tableItem.Needles * (10 / actualStitchDensityTo);
            tableItem.Rows = tableItem.Rows * (10 / actualStitchDensityTo);
        }
    }

    /// <inheritdoc/>
    protected override void SetParentToItem(TableItemStitchDensityWrapperViewModel newWrapper)
    {
        // Reattaches a wrapper to this view model, such as one created without a parent.
        newWrapper.SetParent(this);
    }

    private void OnGradingPropertiesChanged(object sender, EventArgs<GradingPropertiesDataProperties> e)
    {
        // Only the hand-knitting switch matters here; every other grading property change is
        // ignored.
        if (e.Argument != GradingPropertiesDataProperties.IsHandKnittingMethod)
        {
            return;
        }

        // Each row refreshes itself for the new method first, then the columns switch to the
        // matching headers.
        this.InternalItems.ForEach(itm => itm.UpdateForHandKnitting());
        this.UpdateColumnVisibility();
    }

    private void OnLoadTemplateCommandExecute()
    {
        var shapeCollection = this.ShapeCollectionViewModel.ShapeCollection;

        // Only one existing file can be picked, so the load below always has a single path.
        var dialog = new CommonOpenFileDialog { EnsureFileExists = true, EnsurePathExists = true, EnsureValidNames = true, Multiselect = false };
        dialog.Filters.Add(
            new CommonFileDialogFilter(
                TranslationManager.Translation["Tables_CommonSaveFileDialog_DialogFilterStitchDensity"].ToString(),
                ".sdtpl"));
        // The default directory follows the general last-used folder, while the initial directory
        // is the last folder used for stitch-density templates.
        dialog.DefaultDirectory = this.InterProcessData.GetLastDirectory();
        dialog.DefaultExtension = ".sdtpl";
        dialog.InitialDirectory = this.InterProcessData.GetLastDirectoryForStitchDensity();
        if (dialog.ShowDialog() == CommonFileDialogResult.Cancel)
        {
            return;
        }

        var path = dialog.FileName;
        // The extension is appended only when the chosen path is identical to its own
        // extension-less file name, meaning it has neither a folder part nor an extension.
        if (path == Path.GetFileNameWithoutExtension(path))
        {
            path += ".sdtpl";
        }

        // Remembers the folder for the next template dialog; a path without a directory stores an
        // empty string.
        this.InterProcessData.SetLastDirectoryForStitchDensity(Path.GetDirectoryName(path) ?? string.Empty);

        var document = YDocument.Load(path);

        // The file is loaded into the grading table instance resolved from the container, not into
        // the rows shown here; the rows are updated from it afterwards.
        var instance = DependencyInjectionFactory.GetInstance<IShapeCollection>().Grading.TableStitchDensity;
        var result = instance.Load(document.Root);
        // On a failed load the user sees an error box and no row is changed.
        if (!result)
        {
            var text = this.Translation["Tables_StitchDensity_FailToLoad"].ToString();
            var caption = this.Translation["Tables_StitchDensity_FailToLoadMessageHeader"].ToString();
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // Template files hold counts for the 10 cm reference, so they are rescaled to the
        // project's current stitch density before being copied.
        CovertToDensityFrom10CmToActual(instance, shapeCollection.Grading.GradingProperties.StitchDensityTo);

        foreach (var newItem in instance)
        {
            // Template items are matched to rows by Key; template items without a matching row are
            // skipped, and rows missing from the template keep their values.
            var itm = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Key.Equals(newItem.Key));
            if (itm == null)
            {
                continue;
            }

            // Only needles, rows, colour and description are taken over; the after-knit checking
            // values of each row stay as they were.
            itm.Rows = newItem.Rows;
            itm.Needles = newItem.Needles;
            itm.ItemViewModel.ItemColor = newItem.ItemColor;
            itm.ItemViewModel.Description = newItem.Description;
        }
    }

    private void OnSaveTemplateCommandExecute()
    {
        var shapeCollection = this.ShapeCollectionViewModel.ShapeCollection;

        // Unlike the open dialog, the save dialog sets no existence checks, so a new file name can
        // be entered.
        var dialog = new CommonSaveFileDialog();
        dialog.Filters.Add(
            new CommonFileDialogFilter(
                TranslationManager.Translation["Tables_CommonSaveFileDialog_DialogFilterStitchDensity"].ToString(),
                ".sdtpl"));
        dialog.DefaultExtension = ".sdtpl";
        dialog.DefaultDirectory = this.InterProcessData.GetLastDirectory();

        // The default file name comes from the shape collection name, or from the pattern
        // collection name when the former is empty, with known project extensions removed; for
        // example, "Sweater.sgsf" becomes "Sweater".
        if (!string.IsNullOrEmpty(shapeCollection.MetaData.Name))
        {
            dialog.DefaultFileName = shapeCollection.MetaData.Name.Replace(".sgsf", string.Empty);
            dialog.DefaultFileName = dialog.DefaultFileName.Replace(".gks", string.Empty);
        }
        else if (!string.IsNullOrEmpty(shapeCollection.PatternProject.PatternCollection?.MetaData.Name))
        {
            // The longer extension is stripped before the shorter one; the other order would leave
            // a trailing "kw".
            dialog.DefaultFileName = shapeCollection.PatternProject.PatternCollection.MetaData.Name.Replace(".spfkw", string.Empty);
            dialog.DefaultFileName = dialog.DefaultFileName.Replace(".spf", string.Empty);
        }

        // Applied in every case, so without any name the suggested file name is just the
        // extension.
        dialog.DefaultFileName += ".sdtpl";

        if (dialog.ShowDialog() == CommonFileDialogResult.Cancel)
        {
            return;
        }

        // Saving updates the general last directory, not the stitch-density one used as the open
        // dialog's initial folder.
        this.InterProcessData.SetLastDirectory(Path.GetDirectoryName(dialog.FileName));

        /* prepare for export version */
        var clone = shapeCollection.Grading.TableStitchDensity.PhxClone();

        // A clone is scaled to the 10 cm reference, so the live table keeps its current values
        // while the file gets reference counts.
        CovertToDensityTo10Cm(clone, shapeCollection.Grading.GradingProperties.StitchDensityTo);

        // The latest storage schema is loaded before the table is serialized with it.
        var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        storageSchema.LoadLatestSchema();

        // The file is a header plus one root element named Table holding the serialized clone,
        // which is the element the load path reads back from the document root.
        var template = new YDocument();
        template.WriteHeader();
        template.Root.Add(clone.Save(storageSchema, new YElement("Table")));
        template.Save(dialog.FileName);
    }

    /// <inheritdoc/>
    protected override void UpdateColumnVisibility()
    {
        // Can be called while no columns exist yet, in which case it does nothing; once columns
        // exist, all four row columns are always present, so the First lookups below find them.
        if (!this.ColumnsSource.Any())
        {
            return;
        }

        // Lookups go by column identity because the optional Key column shifts the positions.
        var columnRows = this.ColumnsSource.First(itm => (StitchDensityColumns)itm.ColumnIdentification == StitchDensityColumns.Rows);
        var columnRowsHandKnitting = this.ColumnsSource.First(itm => (StitchDensityColumns)itm.ColumnIdentification == StitchDensityColumns.RowsHandKnitting);
        var columnRowsAfterKnitForChecking = this.ColumnsSource.First(itm => (StitchDensityColumns)itm.ColumnIdentification == StitchDensityColumns.RowsAfterKnitForChecking);
        var columnRowsHandKnittingAfterKnitForChecking = this.ColumnsSource.First(itm => (StitchDensityColumns)itm.ColumnIdentification == StitchDensityColumns.RowsHandKnittingAfterKnitForChecking);

        // In hand-knitting mode the hand-knitting headers replace the regular row headers; each
        // pair binds the same data, so only the labels seen by the user change.
        if (this.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsHandKnittingMethod)
        {
            columnRowsHandKnitting.ColumnProperties.IsVisible = true;
            columnRowsHandKnittingAfterKnitForChecking.ColumnProperties.IsVisible = true;

            columnRows.ColumnProperties.IsVisible = false;
            columnRowsAfterKnitForChecking.ColumnProperties.IsVisible = false;
        }
        else
        {
            columnRowsHandKnitting.ColumnProperties.IsVisible = false;
            columnRowsHandKnittingAfterKnitForChecking.ColumnProperties.IsVisible = false;

            columnRows.ColumnProperties.IsVisible = true;
            columnRowsAfterKnitForChecking.ColumnProperties.IsVisible = true;
        }
    }

    private void OnGradingPropertiesDataViewModelChanged(object sender, EventArgs<GradingPropertiesDataProperties> e)
    {
        // Validation, displayed value and unit text all depend on IsInputInCm, so all three
        // bindings are told to re-read after a unit change.
        if (e.Argument == GradingPropertiesDataProperties.UserInputUnit)
        {
            this.OnPropertyChanged(() => this.StitchDensityValidation);
            this.OnPropertyChanged(() => this.StitchDensity);
            this.OnPropertyChanged(() => this.UnitText);
        }
    }

    private void OnShowToolWindowHelpCommandExecute()
    {
        // Local help content is prepared before any browser is started.
        var helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
        helpSystem.PrepareLocalHelp();

        try
        {
            // The stitch-density help topic is the one opened here.
            var topicId = false /* other version: ProjectKind == PatternProjectKind.AllInOne (no such kind here) */ ? HelpTopicId.HLP_tables_stitch_density_allinone : HelpTopicId.HLP_tables_stitch_density;

            ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(topicId));
        }
        catch
        {
            // If opening the specific topic throws, the general tables help topic is opened
            // instead.
            ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.HLP_tables));
        }
    }
#endregion
}
