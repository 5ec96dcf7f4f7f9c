using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using devDept;
using devDept.Eyeshot;
using Eyeshot = devDept.Eyeshot;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Resources;
using Phx.Extensions;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;

/// <summary>
/// The Viewmodel for the table dxf layer.
/// </summary>
public class TableLayerViewModel : ViewModelBase
{
    #region Fields

    #region Fields

    /// <summary>
    ///     Defines the Date grid
    /// </summary>
    private TableDataGridBase dataGridControl;

    #endregion

    #endregion

    #region Constructors and Destructors

    /// <summary>
    ///     Initializes a new instance of the <see cref="TableLayerViewModel" /> class.
    ///     Constructor.
    ///     Initializes a new instance of the TableLayerViewModel class.
    /// </summary>
    /// <param name="dxfImportToolViewModel">Needed for usage of events.</param>
    public TableLayerViewModel(DxfImportToolViewModel dxfImportToolViewModel)
    {
        // Layers is the same collection object as DxfImportToolViewModel.Layers, so it reflects
        // changes made through either reference.
        DxfImportToolViewModel = dxfImportToolViewModel;
        Layers = DxfImportToolViewModel.Layers;

        // Row ids are 1-based and count only the layers that get a row, so they stay gapless even
        // when unused layers are skipped.
        var id = 1;
        // Both lists are materialised once so the per-layer checks below do not re-enumerate the
        // model for every layer.
        List<Eyeshot.Entities.Entity> entities = DxfImportToolViewModel.DxfModel.Entities.ToList();

        List<Eyeshot.Entities.Entity> blockEntities = DxfImportToolViewModel.DxfModel.Blocks.SelectMany(b => b.Entities).ToList();

        // Rows are ordered by their enum value from GetAamaLayer; every name that is not a defined
        // layer maps to OtherLayer, and those rows keep their relative order because OrderBy is
        // stable.
        foreach (Eyeshot.Layer layer in Layers.OrderBy(l => GetAamaLayer(l)))
        {
            // A layer gets a row only if at least one top-level or block entity references it by
            // name; layers that no entity uses are left out of the table.
            if (!entities.All(e => e.LayerName != layer.Name) || !blockEntities.All(e => e.LayerName != layer.Name))
            {
                TableLayerItemViewModel newItm = new TableLayerItemViewModel(layer, this, id);
                LayerItemCollection.Add(newItm);
                id += 1;
            }
        }

        // The handler is attached after the initial fill, so the Add events raised above do not
        // add the layers to the model a second time.
        LayerItemCollection.CollectionChanged += OnCollectionChanged;

        ColumnsSource = new ObservableCollection<ColumnPropertyWrapper>();
        RemoveLayerCommand = new ActionCommand(OnRemoveLayerCommandExecute);
        CreateColumns();
    }

    #endregion

    #region Columns

    private enum LayerColumns
    {
        /// <summary>
        /// The KeyedCollectionKey of the layer.
        /// </summary>
        Key,

        /// <summary>
        /// The column that indicates whether the layer is visible or not.
        /// This is represented by a checkbox.
        /// </summary>
        Visible,

        /// <summary>
        /// The column that describes the name of the layer.
        /// </summary>
        Name,

        /// <summary>
        /// The column that describes the color of the layer.
        /// </summary>
        Color
    }

    #endregion

    #region Properties

    #region None-public

    /// <summary>
    /// Gets the LayerItemCollection.
    /// </summary>
    public ObservableCollection<TableLayerItemViewModel> LayerItemCollection { get; } = new ObservableCollection<TableLayerItemViewModel>();

    /// <summary>
    /// The import related view model to provide access to the eyeshot instances.
    /// </summary>
    public DxfImportToolViewModel DxfImportToolViewModel { get; }

    /// <summary>
    /// Gets the tables layers.
    /// </summary>
    public LayerKeyedCollection Layers { get; }

    /// <summary>
    /// Returns a read-only collection of layers that are visible.
    /// </summary>
    public ReadOnlyCollection<TableLayerItemViewModel> VisibleLayers => new ReadOnlyCollection<TableLayerItemViewModel>(LayerItemCollection.Where(m => m.Visible).ToList());

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the ItemsSource of the DataGrid.
    /// </summary>
    public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; }

    /// <summary>
    ///     Gets or sets the Data Grid
    /// </summary>
    public TableDataGridBase DataGridControl
    {
        get => dataGridControl;
        set
        {
            // Equals handles a null current value, so the first assignment from null always stores
            // the grid.
            if (!Equals(DataGridControl, value))
            {
                dataGridControl = value;
            }
        }
    }

    /// <summary>
    /// The function that should be applied when deleting items.
    /// </summary>
    public Func<IList, bool> DeleteItemFunction =>
        delegate(IList arg)
        {
            // OfType drops anything in the list that is not a layer row, so foreign items are
            // ignored instead of failing a cast.
            RemoveItems(arg.OfType<TableLayerItemViewModel>().ToList());

            // True is returned even for an empty list, and removal has already happened by this
            // point.
            return true;
        };

    /// <summary>
    /// The command that removes a layer.
    /// </summary>
    public ActionCommand RemoveLayerCommand { get; }

    #endregion

    #endregion

    #region Methods

    #region Public Methods

    /// <summary>
    /// Removes all event handlers.
    /// </summary>
    public override void Cleanup()
    {
        LayerItemCollection.CollectionChanged -= OnCollectionChanged;
        // Each row is cleaned up here, but the rows stay in the collection.
        LayerItemCollection.ForEach(itm => itm.Cleanup());

        base.Cleanup();
    }

    /// <summary>
    /// Executed when the language changed.
    /// </summary>
    public override void OnLanguageChanged()
    {
        OnPropertyChanged(() => Translation);
        DataGridControl?.TranslationChanged();

        base.OnLanguageChanged();
    }

    /// <summary>
    /// Gets the AamaLayer out of the layer to have a prepared Enum.
    /// </summary>
    /// <param name="layer">The layer</param>
    /// <returns>The given aama layer value. Fallback value: OtherLayer.</returns>
    public static DxfAamaLayer GetAamaLayer(Eyeshot.Layer layer)
    {
        // Enum.TryParse also accepts numeric strings such as "999", which parse to undefined
        // values; IsDefined sends those to OtherLayer.
        if (layer != null && Enum.TryParse(layer.Name, out DxfAamaLayer aamaLayer))
        {
            return Enum.IsDefined(typeof(DxfAamaLayer), aamaLayer) ? aamaLayer : DxfAamaLayer.OtherLayer;
        }

        return DxfAamaLayer.OtherLayer;
    }

    /// <summary>
    /// Gets the color value of the predefined layer.
    /// These colors were not chosen randomly.
    /// Please do not change them without knowing what you are doing.
    /// </summary>
    /// <param name="layer">The layer which color you want to have.</param>
    public static System.Drawing.Color GetAamaLayerColor(Eyeshot.Layer layer)
    {
        // Unlike GetAamaLayer, this method has no null check, so layer must not be null.
        if (Enum.TryParse(layer.Name, out DxfAamaLayer aamaLayer))
        {
            // Layers that are not listed here, including OtherLayer, fall through to black after
            // the switch.
            switch (aamaLayer)
            {
                case DxfAamaLayer.BoundaryLines:
                    return System.Drawing.Color.FromArgb(0, 0, 0);
                case DxfAamaLayer.TurnPoints:
                    return System.Drawing.Color.FromArgb(0, 0, 128);
                case DxfAamaLayer.CurvePoints:
                    return System.Drawing.Color.FromArgb(0, 0, 255);
                case DxfAamaLayer.Notches:
                    return System.Drawing.Color.FromArgb(0, 128, 0);
                case DxfAamaLayer.GradeReferenceLines:
                    return System.Drawing.Color.FromArgb(0, 128, 128);
                case DxfAamaLayer.MirrorLine:
                    return System.Drawing.Color.FromArgb(0, 128, 255);
                case DxfAamaLayer.GrainLine:
                    return System.Drawing.Color.FromArgb(0, 255, 0);
                case DxfAamaLayer.InternalLine:
                    return System.Drawing.Color.FromArgb(0, 255, 128);
                case DxfAamaLayer.StripReferenceLines:
                    return System.Drawing.Color.FromArgb(0, 255, 255);
                case DxfAamaLayer.PlaidReferenceLines:
                    return System.Drawing.Color.FromArgb(128, 0, 0);
                case DxfAamaLayer.InternalCutOuts:
                    return System.Drawing.Color.FromArgb(128, 0, 128);
                case DxfAamaLayer.CutterInstructions:
                    return System.Drawing.Color.FromArgb(128, 0, 255);
                case DxfAamaLayer.DrillHoles:
                    return System.Drawing.Color.FromArgb(128, 128, 0);
                case DxfAamaLayer.SewLine:
                    return System.Drawing.Color.FromArgb(128, 128, 128);
                case DxfAamaLayer.MeasurementLines:
                    return System.Drawing.Color.FromArgb(128, 0, 128);
                case DxfAamaLayer.Text:
                    return System.Drawing.Color.FromArgb(0, 0, 0);
            }
        }

        // Black is the fallback for names that do not parse and for layers that have no case.
        return System.Drawing.Color.FromArgb(0, 0, 0);
    }

    /// <summary>
    ///     Sets table of layers data grid
    /// </summary>
    /// <param name="tableDataGridBase">Data Grid table of layers</param>
    public void SetInitialDataGrid(TableDataGridBase tableDataGridBase)
    {
        DataGridControl = tableDataGridBase;
    }

    #endregion

    #region None-public Methods

    /// <summary>
    /// Adds columns to the given collection.
    /// </summary>
    private void CreateColumns()
    {
        // dummyItem is never dereferenced; it only serves as the target of the lambdas that
        // Property.NameOf uses to take member names.
        TableLayerItemViewModel dummyItem = null;

        ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(LayerColumns.Visible)
        {
            Binding = Property.NameOf(() => dummyItem.Visible),
            ColumnProperties = { HeaderIconResource = "Eye16_Checked" },
        });
        // An empty binding passes the whole row item to the button template and to the command
        // parameter.
        ColumnsSource.Add(new ButtonColumnPropertyWrapper(LayerColumns.Color)
        {
            Binding = string.Empty,
            CommandParameterPath = string.Empty,
            CommandPath = Property.NameOf(() => dummyItem.ChangeColorCommand),
            ButtonTemplate = DataGridCellDataTemplateResource.TableItemLayerColorDataTemplate,
            CanBeNull = false,
            ColumnProperties =
            {
                IsAvailableInHeaderContextMenu = false,
                CanUserResize = false,
                TranslationToolTipKey = "ColorTooltipTables",
                Width = new DataGridLength(34),
            },
        });
        // The translation key is built from type and member names, for example
        // "Tables_Layers_Column_Name".
        ColumnsSource.Add(new TextColumnPropertyWrapper(LayerColumns.Name)
        {
            Binding = Property.NameOf(() => dummyItem.DisplayName),
            CellProperties = { CanUserEdit = false },
            ColumnProperties = { TranslationKey = $"{nameof(Tables)}_{nameof(Layer)}s_Column_{nameof(LayerColumns.Name)}" },
        });
    }

    /// <summary>
    /// Returns the entities of the given layer per block.
    /// </summary>
    /// <param name="layerToRemove">The layer to remove.</param>
    private List<(Eyeshot.Block Effected, List<Eyeshot.Entities.Entity> Entities)> GetEntitiesOfLayer(TableLayerItemViewModel layerToRemove)
    {
        // Every block receives an entry, and blocks with no entities on the layer get an empty
        // list, so the result has one entry per block.
        List<(Eyeshot.Block Effected, List<Eyeshot.Entities.Entity> Entities)> entitiesPerBlock = new List<(Eyeshot.Block Effected, List<Eyeshot.Entities.Entity> Entities)>();
        foreach (Eyeshot.Block block in DxfImportToolViewModel.Items)
        {
            entitiesPerBlock.Add((block, block.Entities.Where(e => e.LayerName == layerToRemove.Layer.Name).ToList()));
        }

        return entitiesPerBlock;
    }

    /// <summary>
    /// Removes the items and calls the rebuilding of layer in the eyeshot instance and the layers themselves.
    /// </summary>
    /// <param name="selectedItems">The items which should be removed from the layers collection.</param>
    private void RemoveItems(IReadOnlyList<TableLayerItemViewModel> selectedItems)
    {
        Dictionary<TableLayerItemViewModel, List<(Eyeshot.Block Effected, List<Eyeshot.Entities.Entity> Entities)>> itemsToRemovedLayers = new Dictionary<TableLayerItemViewModel, List<(Eyeshot.Block Effected, List<Eyeshot.Entities.Entity> Entities)>>();

        // Entities are collected before each row is removed, because removing the row fires
        // OnCollectionChanged, which deletes those entities from the blocks.
        foreach (TableLayerItemViewModel layerToRemove in selectedItems)
        {
            List<(Eyeshot.Block Effected, List<Eyeshot.Entities.Entity> Entities)> edgesToRemove = GetEntitiesOfLayer(layerToRemove);

            // Dictionary.Add throws if the same row appears twice in selectedItems.
            itemsToRemovedLayers.Add(layerToRemove, edgesToRemove);

            LayerItemCollection.Remove(layerToRemove);
        }

        // The event is raised only after all rows have been removed, with the entities that were
        // captured before deletion.
        DxfImportToolViewModel.ImportViewModel.FireRemoveLayerTableItemEvent(itemsToRemovedLayers);
    }

    #endregion

    #region Eventhandling Methods

    /// <summary>
    /// Adds or removes the layers in the model when layer items are added to or removed from the collection.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event data.</param>
    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (object newItem in e.NewItems)
                    {
                        TableLayerItemViewModel newlyAddedLayerItem = (TableLayerItemViewModel)newItem;
                        // The cast assumes that the collection holds only TableLayerItemViewModel
                        // rows.
                        DxfImportToolViewModel.DxfModel.Layers.Add(newlyAddedLayerItem.Layer);
                    }
                }

                DxfImportToolViewModel.ImportViewModel.CheckLayersAndUpdateVisibilityOfVertices();

                break;
            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null)
                {
                    foreach (object oldItem in e.OldItems)
                    {
                        TableLayerItemViewModel remmovedLayerItem = (TableLayerItemViewModel)oldItem;
                        DxfImportToolViewModel.DxfModel.Layers.Remove(remmovedLayerItem.Layer);
                        foreach (Eyeshot.Block block in DxfImportToolViewModel.Items)
                        {
                            // Entities are matched by layer name, so entities in every block that
                            // share the name are deleted, not only those on this layer object.
                            block.Entities.RemoveAll(x => x.LayerName == remmovedLayerItem.Layer.Name);
                        }
                    }
                }

                DxfImportToolViewModel.ImportViewModel.CheckLayersAndUpdateVisibilityOfVertices();

                // The model is redrawn and marked modified only on Remove; Add updates vertex
                // visibility but does neither.
                DxfImportToolViewModel.DxfModel.Invalidate();
                DxfImportToolViewModel.SetModified();

                break;
        }
    }

    #endregion

    #region Command Methods

    /// <summary>
    /// Removes a layer without a layer mapping for the selected layer.
    /// </summary>
    private void OnRemoveLayerCommandExecute()
    {
        // DataGridControl must already have been set through SetInitialDataGrid, or this line
        // throws.
        IReadOnlyList<TableLayerItemViewModel> selectedItems = DataGridControl.SelectedItems.OfType<TableLayerItemViewModel>().ToList();

        this.RemoveItems(selectedItems);
    }

    #endregion

    #endregion
}
