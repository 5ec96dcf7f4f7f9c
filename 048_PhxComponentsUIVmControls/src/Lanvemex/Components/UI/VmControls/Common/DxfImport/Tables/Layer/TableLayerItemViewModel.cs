/*
 * Wraps one Eyeshot layer as a row of the DXF import layer table and exposes its name, derived
 * Aama layer, index, visibility and color for binding. Color reads and writes go straight to the
 * layer, and each write marks the import tool modified and redraws the model. Changing visibility
 * passes this row and the currently visible shape element rows to the import view model, which
 * applies the change. All access to the tool and import view models goes through the parent table
 * view model.
 */
using JetBrains.Annotations;

using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.CommonDialogs.UserDialogs;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.ShapeElement;
using System.Drawing;
using System.Windows.Media;
using Lanvemex;

namespace Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;

[UsedImplicitly]
[PublicAPI]
public class TableLayerItemViewModel : ViewModelBase
{
    #region fields

    /// <summary>
    /// Rows start visible, and the Visible setter compares against this field so that only real
    /// changes propagate.
    /// </summary>
    private bool isVisible = true;

    #endregion

    #region constructors and destructors

    public TableLayerItemViewModel([NotNull] global::devDept.Eyeshot.Layer layer, [NotNull] TableLayerViewModel parentViewModel, int index)
    {
        ParentViewModel = parentViewModel;
        Layer = layer;
        Index = index;
        // The Aama layer and its text are computed once here, and DisplayName reuses this text
        // instead of recomputing it.
        AamaLayer = TableLayerViewModel.GetAamaLayer(Layer);
        AamaLayerDescription = AamaLayer.ToString();

        ChangeColorCommand = new ActionRibbonCommand(OnChangeColorCommandExecute);
    }

    #endregion

    #region properties

    public TableLayerViewModel ParentViewModel { get;}

    public string AamaLayerDescription { get; }

    public DxfAamaLayer AamaLayer { get; }

    [NotNull]
    public global::devDept.Eyeshot.Layer Layer { get; }

    [NotNull]
    public ActionRibbonCommand ChangeColorCommand { get; }

    #region Properties Layout

    [NotNull]
    public string DisplayName => Name + " - " + AamaLayerDescription;

    [NotNull]
    public int Index { get; }

    [NotNull]
    public string Name => Layer.Name;

    [NotNull]
    public string RowHeader => $"{Index,2}";

    public bool Visible
    {
        get => isVisible;

        set
        {
            if (Visible != value)
            {
                isVisible = value;

                // Filtering by reference gives a list holding just this row if it is in the import
                // table's layer collection, or an empty list otherwise.
                List<TableLayerItemViewModel>
                    tableLayerItems = ParentViewModel.DxfImportToolViewModel.ImportViewModel.TableLayerViewModel.LayerItemCollection.Where(m => m == this)
                                                     .ToList();
                // Only shape element rows that are currently visible take part in the visibility
                // change.
                List<TableShapeElementItemViewModel> tableShapeElementItems = ParentViewModel.DxfImportToolViewModel.ImportViewModel.TableShapeElementViewModel.ShapeElementItemCollection.Where(m => m.Visible)
                                                                                             .ToList();
                ParentViewModel.DxfImportToolViewModel.ImportViewModel.SetVisiblityOfLayersOfShapeElements(isVisible, tableShapeElementItems, tableLayerItems);

                OnAutoPropertyChanged();
            }
        }
    }

    public System.Drawing.Color Color
    {
        get => Layer.Color;

        set
        {
            // Writes straight to the Eyeshot layer, then flags unsaved changes and invalidates the
            // model so the viewport redraws.
            if (Color != value)
            {
                Layer.Color = value;

                ParentViewModel.DxfImportToolViewModel.SetModified();
                ParentViewModel.DxfImportToolViewModel.DxfModel.Invalidate();

                OnAutoPropertyChanged();
            }
        }
    }

    public System.Windows.Media.Brush ColorBrush
    {
        // Each read builds a new brush from the layer color's ARGB channels, and bindings pick it
        // up through the ColorBrush notification.
        get => new SolidColorBrush(System.Windows.Media.Color.FromArgb(Color.A, Color.R, Color.G, Color.B));
        set
        {
            if (ColorBrush != value)
            {
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Appends each tuple's entities to its block and invalidates the model once after all blocks.
    /// The tuple layout matches the per-row lists that RemoveItems builds in the shape element
    /// table.
    /// </summary>
    public void AddEntitesToLayer(List<(global::devDept.Eyeshot.Block shapeElement, List<global::devDept.Eyeshot.Entities.Entity> entities)> blockList)
    {
        foreach (var blocks in blockList)
        {
            var block = blocks.shapeElement;
            var entities = blocks.entities;

            block.Entities.AddRange(entities);
        }
        
        ParentViewModel.DxfImportToolViewModel.DxfModel.Invalidate();
    }
    #endregion
    #endregion

    #region Methods

    private void OnChangeColorCommandExecute()
    {
        IColorSelectionDialog colorSelectionDialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
        // System.Drawing and WPF colors are converted channel by channel in both directions.
        colorSelectionDialog.SelectedColor = System.Windows.Media.Color.FromArgb(Color.A, Color.R, Color.G, Color.B);
        colorSelectionDialog.DoModal(System.Windows.Application.Current.MainWindow);
        // A cancelled dialog leaves the layer color untouched.
        if (colorSelectionDialog.ExitState == DialogExitState.OK)
        {
            Color = System.Drawing.Color.FromArgb(colorSelectionDialog.SelectedColor.A, 
                                                  colorSelectionDialog.SelectedColor.R,
                                                  colorSelectionDialog.SelectedColor.G, 
                                                  colorSelectionDialog.SelectedColor.B);
                     
            // ColorBrush is derived from Color, so its change has to be raised explicitly.
            OnPropertyChanged(() => ColorBrush);
        }

       
    }

    #endregion
}
