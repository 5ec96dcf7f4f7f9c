/*
 * Backs the yarn schema part of the color combination view. It exposes the project's color schema
 * table, commands to import, export and delete schema rows, and a list of not-combinable entries
 * that mirrors the table rows. The constructor takes shared view models from the parent,
 * subscribes to table item and collection changes, and seeds the mirror list; Cleanup removes both
 * subscriptions. Selecting a schema row pushes that selection to every mirror entry. Edits to the
 * selected row, drops, imports, deletions and not-combinable changes recompute shuffle mode
 * results when shuffle mode is active.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

using ActiproSoftware.Windows.Extensions;

using Microsoft.WindowsAPICodePack.Dialogs;

using Phx.Components.Business.Localizing;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.ColorCombination.Helper;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

#endregion

namespace Phx.Components.UI.VmControls.Common.ColorCombination;

public class YarnSchemaControlViewModel : BindingBase, ICleanup
{
    #region Constructors and Destructors

    /// <summary>
    /// The parent's yarn collection and project data are read right away, and the project data's
    /// color schema table is used at once for subscriptions and seeding.
    /// </summary>
    public YarnSchemaControlViewModel(ColorCombinationControlViewModel parentViewModel)
    {
        this.ParentViewModel = parentViewModel;

        this.YarnCollectionViewModel = this.ParentViewModel.YarnCollectionViewModel;
        this.PatternProjectDataViewModel = this.ParentViewModel.PatternProjectDataViewModel;
        // The drop handler keeps a reference back to this instance and uses its project data and
        // its shuffle update.
        this.DropHandler = new DropHandler(this);

        this.ImportColorCombinationCommand = new ActionRibbonCommand(this.OnImportColorCombinationCommandExecute);
        this.ExportColorCombinationCommand = new ActionRibbonCommand(this.OnExportColorCombinationCommandExecute);
        this.DeleteColorFromYarnSchema = new ActionRibbonCommand<ITableItemColorSchemaViewModel>(this.OnDeleteColorFromYarnSchemaExecute);
        this.KnitExplorerCommand = new ActionRibbonCommand(this.OnKnitExplorerCommandExecute)
        {
            LabelTranslationKey = "KnitExplorStartRibbonCommand",
            ImageSourceSmallKey = "KnitExplorerApplication16",
        };

        // These handlers let the table keep this instance alive and keep calling it until Cleanup
        // removes them.
        this.PatternProjectDataViewModel.TableColorSchemaViewModel.ItemChanged += this.TableColorSchemaViewModelOnItemChanged;
        this.PatternProjectDataViewModel.TableColorSchemaViewModel.Items.AddCollectionChanged(this.OnColorSchemaCollectionChanged);

        // This seeds the mirror list with rows already in the table. Later additions and removals
        // arrive through OnColorSchemaCollectionChanged.
        this.InitNotCombinableItems();
    }
    #endregion

    #region Public Properties

    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    public DropHandler DropHandler { get; }

    public IYarnElementCollectionViewModel YarnCollectionViewModel { get; }

    public ActionRibbonCommand KnitExplorerCommand { get; }

    public ColorCombinationControlViewModel ParentViewModel { get; }

    public ActionRibbonCommand ImportColorCombinationCommand { get; }

    public ActionRibbonCommand ExportColorCombinationCommand { get; }

    public ActionRibbonCommand<ITableItemColorSchemaViewModel> DeleteColorFromYarnSchema { get; }

    /// <summary>
    /// Each entry wraps one color schema row and is given the current selection whenever it
    /// changes.
    /// </summary>
    public ObservableCollection<NotCombinableItemViewModel> NotCombinableItems { get; } = [];

    private ITableItemColorSchemaViewModel selectedColorSchemaElementViewModel;

    public ITableItemColorSchemaViewModel SelectedColorSchemaElementViewModel
    {
        get
        {
            return this.selectedColorSchemaElementViewModel;
        }

        set
        {
            // The comparison is by reference, so assigning the current instance again skips both
            // the update and the notification.
            if (this.SelectedColorSchemaElementViewModel != value)
            {
                this.selectedColorSchemaElementViewModel = value;
                // Mirror entries are updated before PropertyChanged fires, so bindings that react
                // to the notification see entries already pointing at the new selection.
                this.UpdateNotCombinableItems();
                this.OnAutoPropertyChanged();
            }
        }
    }

    #endregion

    #region Public Methods and Operators

    public void UpdateShuffleModeResults()
    {
        // The recompute is skipped entirely while shuffle mode is off.
        if (this.ParentViewModel.ColorCombinationDetailControlViewModel.IsShuffleModeActive)
        {
            this.ParentViewModel.UpdateShuffleMode();
        }
    }

    public void AddNotCombinableColor(ITableItemColorSchemaViewModel tableItemColorSchemaViewModel)
    {
        if (tableItemColorSchemaViewModel != null)
        {
            // This works on the selected row's key array: it copies the array to a list, appends
            // the key, and assigns a new array through the property instead of changing the
            // existing one. List.Add does not check for duplicates, so adding a key already
            // present stores it twice.
            var schemaItemKeysNotCombinableList = this.SelectedColorSchemaElementViewModel.SchemaItemKeysNotCombinable.ToList();
            schemaItemKeysNotCombinableList.Add(tableItemColorSchemaViewModel.Key);
            this.SelectedColorSchemaElementViewModel.SchemaItemKeysNotCombinable = schemaItemKeysNotCombinableList.ToArray();
            this.UpdateShuffleModeResults();
        }
    }

    public void RemoveNotCombinableColor(ITableItemColorSchemaViewModel tableItemColorSchemaViewModel)
    {
        if (tableItemColorSchemaViewModel != null)
        {
            var schemaItemKeysNotCombinableList = this.SelectedColorSchemaElementViewModel.SchemaItemKeysNotCombinable.ToList();
            // List.Remove drops only the first occurrence of the key. A key that is not present
            // leaves the content unchanged, though a new array is still assigned and shuffle
            // results are still refreshed.
            schemaItemKeysNotCombinableList.Remove(tableItemColorSchemaViewModel.Key);
            this.SelectedColorSchemaElementViewModel.SchemaItemKeysNotCombinable = schemaItemKeysNotCombinableList.ToArray();
            this.UpdateShuffleModeResults();
        }
    }

    public void Cleanup()
    {
        // This undoes both constructor subscriptions. Without it, the table keeps raising events
        // into this instance.
        this.PatternProjectDataViewModel.TableColorSchemaViewModel.ItemChanged -= this.TableColorSchemaViewModelOnItemChanged;
        this.PatternProjectDataViewModel.TableColorSchemaViewModel.Items.RemoveCollectionChanged(this.OnColorSchemaCollectionChanged);
    }

    /// <summary>
    /// Raises change notification for Translation so that bound labels re-read their text in the
    /// new language.
    /// </summary>
    public void ChangeLanguage() => this.OnPropertyChanged(() => this.Translation);

    #endregion

    #region Methods

    private void OnColorSchemaCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Add and Remove actions change the mirror list. Each added row gets a new entry, and
        // each removed row drops every entry wrapping that row.
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is ITableItemColorSchemaViewModel newTableItemColorSchemaViewModel)
                    {
                        var notCombinableItemViewModel = new NotCombinableItemViewModel(newTableItemColorSchemaViewModel, this);
                        this.NotCombinableItems.Add(notCombinableItemViewModel);
                    }
                }
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    if (oldItem is ITableItemColorSchemaViewModel)
                    {
                        // Entries are matched by reference to the wrapped row instance.
                        this.NotCombinableItems.RemoveAll(x => x.TableItemColorSchemaViewModel == oldItem);
                    }
                }
            }
        }
    }

    private void InitNotCombinableItems()
    {
        foreach (var item in this.PatternProjectDataViewModel.TableColorSchemaViewModel.Items)
        {
            var notCombinableItemViewModel = new NotCombinableItemViewModel(item, this);
            this.NotCombinableItems.Add(notCombinableItemViewModel);
        }
    }

    private void UpdateNotCombinableItems()
    {
        foreach (var item in this.NotCombinableItems)
        {
            item.UpdateSelectedItemSchemaViewModel(this.SelectedColorSchemaElementViewModel);
        }
    }

    private void OnImportColorCombinationCommandExecute()
    {
        // Only a single existing file can be picked, and a cancelled dialog ends the import with
        // no change.
        var fileDialog = new CommonOpenFileDialog
        {
            EnsureFileExists = true,
            EnsurePathExists = true,
            EnsureValidNames = true,
            Multiselect = false,
        };

        // Set filter for file extension and default file extension
        fileDialog.Filters.Add(new CommonFileDialogFilter(this.Translation["ColorCombination_Label_YarnSchema"].ToString(), ".scs"));
        // The dialog starts in the last directory recorded in the inter-process data.
        fileDialog.DefaultDirectory = this.InterProcessData.GetLastDirectory();
        fileDialog.DefaultExtension = ".scs";

        // Display OpenFileDialog by calling ShowDialog method
        if (fileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
        {
            return;
        }

        // The import writes straight into the data table, and shuffle results are recomputed
        // afterwards.
        this.PatternProjectDataViewModel.TableColorSchemaViewModel.DataTable.ImportColorSchema(fileDialog.FileName);
        this.UpdateShuffleModeResults();
    }

    private void OnExportColorCombinationCommandExecute()
    {
        var saveFileDialog = new CommonSaveFileDialog
        {
            DefaultFileName = this.Translation["ColorCombination_Label_YarnSchema"].ToString(),
        };
        saveFileDialog.Filters.Add(new CommonFileDialogFilter(this.Translation["ColorCombination_Label_YarnSchema"].ToString(), ".scs"));

        // Set default file extension
        saveFileDialog.DefaultExtension = ".scs";
        // The dialog is shown owned by the application's main window. A cancel returns before any
        // schema is loaded or any file is written.
        saveFileDialog.InitialDirectory = this.InterProcessData.GetLastDirectory();

        // Display SaveFileDialog by calling ShowDialog method
        if (saveFileDialog.ShowDialog(Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
        {
            return;
        }

        // The ?. operator skips loading when the container returns no schema, and whatever was
        // resolved is passed to the export as is.
        var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        storageSchema?.LoadLatestSchema();

        // Export the Color Schema
        this.PatternProjectDataViewModel.TableColorSchemaViewModel.DataTable.ExportColorSchema(saveFileDialog.FileName, storageSchema);
    }

    private void OnKnitExplorerCommandExecute()
    {
        ProcessStarter.OpenKeExplorer(false /* other version: ProjectKind == PatternProjectKind.Gemini (no such kind here) */ ? "Design" : "Pattern");
    }

    private void OnDeleteColorFromYarnSchemaExecute(ITableItemColorSchemaViewModel itemToDelete)
    {
        // When this removes the row from Items, OnColorSchemaCollectionChanged also drops its
        // mirror entry.
        this.PatternProjectDataViewModel.TableColorSchemaViewModel.RemoveItem(itemToDelete);

        this.UpdateShuffleModeResults();
    }

    private void TableColorSchemaViewModelOnItemChanged(object sender, EventArgs<ITableItemColorSchemaViewModel, TableItemRefColorSchemaProperties> e)
    {
        // Only changes to the selected row trigger a recompute, with rows matched by Key.Key.
        // Changes to other rows are ignored, and nothing happens while no row is selected.
        if (this.SelectedColorSchemaElementViewModel is not null && e.FirstArgument.Key.Key == this.SelectedColorSchemaElementViewModel.Key.Key)
        {
            this.UpdateShuffleModeResults();
        }
    }

    #endregion
}
