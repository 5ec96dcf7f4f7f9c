/*
 * Turns a collection of raster shape contour models into contour visuals and keeps all of them in
 * RenderedVisualCollection, while VisualCollection shows them only in edit mode, sorted by ZIndex.
 * Changing the models, the edit-mode flag or the cursor-key flag rebuilds or refreshes these
 * collections through dependency property callbacks. A selected-models property is mirrored onto
 * the visuals: visuals of models that left the selection are deselected before visuals of models
 * that joined it are selected. A right click builds the context menu either from the active
 * drawing tool or from the commands of a SingleShapeViewModel data context.
 */
namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
using System.Collections;
using ActiproSoftware.Windows.Extensions;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Infrastructure.Selectable;
using Phx.Extensions;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.RasterShapeVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.ViewModels.Models.RasterShapeModels;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Extensions.UI;
using ViewModels.ToolTips;
using Menu = ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu;

/// <summary>
/// Host for raster shape visuals (<see cref="DrawingVisual"/>s)
/// </summary>
public class RasterShapeVisualHost : VisualHostBase
{
    /// <summary>
    /// Model changes go to the generic ModelsPropertyChangedCallback, with RasterShapeContourVisual
    /// as its type argument.
    /// </summary>
    public static readonly DependencyProperty RasterShapeContourModelsProperty =
        DependencyProperty.Register(nameof(RasterShapeContourModels),
                                    typeof(IReadOnlyCollection<RasterShapeContourModel>),
                                    typeof(RasterShapeVisualHost),
                                    new FrameworkPropertyMetadata(default(IReadOnlyCollection<RasterShapeContourModel>),
                                                                  ModelsPropertyChangedCallback<RasterShapeContourVisual>));

    /// <summary>
    /// Builds the context menu for a visual under the mouse; while null, right clicks leave the
    /// menu empty. It has no change callback, so setting it never refreshes visuals.
    /// </summary>
    public static readonly DependencyProperty CurrentActiveDrawingToolNdAreaProperty =
        DependencyProperty.Register(nameof(CurrentActiveDrawingToolNdArea),
                                    typeof(DrawingToolNdAreaBase),
                                    typeof(RasterShapeVisualHost),
                                    new PropertyMetadata(default(DrawingToolNdAreaBase)));

    /// <summary>
    /// Toggling this rebuilds VisualCollection, which holds contour visuals only while the value is
    /// true.
    /// </summary>
    public static readonly DependencyProperty IsInRasterShapeEditModeProperty =
        DependencyProperty.Register(nameof(IsInRasterShapeEditMode),
                                    typeof(bool), typeof(RasterShapeVisualHost),
                                    new FrameworkPropertyMetadata(defaultValue: false,
                                                                  IsInRasterShapeEditModePropertyChangedCallback));

    /// <summary>
    /// Optional screen tip model; ResetHighLightingAndToolTip tolerates null here.
    /// </summary>
    public static readonly DependencyProperty DrawingVisualScreenTipViewModelProperty =
        DependencyProperty.Register(nameof(DrawingVisualScreenTipViewModel),
                                    typeof(DrawingVisualScreenTipViewModel),
                                    typeof(RasterShapeVisualHost),
                                    new PropertyMetadata(default(DrawingVisualScreenTipViewModel)));

    /// <summary>
    /// Its only effect shown here is that any change refreshes VisualCollection, just like the
    /// edit-mode flag.
    /// </summary>
    public static readonly DependencyProperty IsMoveShapeLinePointsViaCursorKeysProperty =
        DependencyProperty.Register(nameof(IsMoveShapeLinePointsViaCursorKeys),
                                    typeof(bool), typeof(RasterShapeVisualHost),
                                    new FrameworkPropertyMetadata(defaultValue: false,
                                                                  IsMoveShapeLinePointsViaCursorKeysPropertyChangedCallback));

    /// <summary>
    /// Selection set shared with the view model; the callback compares old and new values to work
    /// out which visuals change their selection state.
    /// </summary>
    public static readonly DependencyProperty SelectedRasterShapeContourModelsProperty =
        DependencyProperty.Register(
            nameof(SelectedRasterShapeContourModels),
            typeof(IReadOnlyCollection<RasterShapePartModel>), typeof(RasterShapeVisualHost),
            new FrameworkPropertyMetadata(defaultValue: default(RasterShapePartModel),
                                          SelectedViewModelsChangedCallback));

    public RasterShapeVisualHost()
    {
        // A fresh, empty menu is needed because CreateContextMenu returns early when ContextMenu
        // is null.
        ContextMenu = new ContextMenu();
        // With zero maximum width and zero height the inherited tooltip takes no visible space;
        // screen tip content is carried by DrawingVisualScreenTipViewModel instead.
        DrawingVisualToolTip.MaxWidth = 0;
        DrawingVisualToolTip.Height = 0;
    }
    
    public DrawingVisualScreenTipViewModel DrawingVisualScreenTipViewModel
    {
        get => (DrawingVisualScreenTipViewModel)GetValue(DrawingVisualScreenTipViewModelProperty);
        set => SetValue(DrawingVisualScreenTipViewModelProperty, value);
    }
    
    /// <summary>
    /// Raster shape
    /// </summary>
    public IReadOnlyCollection<RasterShapeContourModel> RasterShapeContourModels
    {
        get => (IReadOnlyCollection<RasterShapeContourModel>)GetValue(RasterShapeContourModelsProperty);
        set => SetValue(RasterShapeContourModelsProperty, value);
    }

    public DrawingToolNdAreaBase CurrentActiveDrawingToolNdArea
    {
        get => (DrawingToolNdAreaBase)GetValue(CurrentActiveDrawingToolNdAreaProperty);
        set => SetValue(CurrentActiveDrawingToolNdAreaProperty, value);
    }

    public bool IsInRasterShapeEditMode
    {
        get => (bool)GetValue(IsInRasterShapeEditModeProperty);
        set => SetValue(IsInRasterShapeEditModeProperty, value);
    }

    public bool IsMoveShapeLinePointsViaCursorKeys
    {
        get => (bool)GetValue(IsMoveShapeLinePointsViaCursorKeysProperty);
        set => SetValue(IsMoveShapeLinePointsViaCursorKeysProperty, value);
    }

    /// <summary>
    /// Gets or sets and syncs the SelectedRasterShapeContourModels changes from view model to host view and back.
    /// </summary>
    public IReadOnlyCollection<RasterShapePartModel> SelectedRasterShapeContourModels
    {
        get => (IReadOnlyCollection<RasterShapePartModel>)GetValue(SelectedRasterShapeContourModelsProperty);
        set => SetValue(SelectedRasterShapeContourModelsProperty, value);
    }

    /// <summary>
    /// After the base class runs, rebuilds every contour visual from the current models and then
    /// rebuilds what is shown. Nothing is rebuilt before the control is initialized.
    /// </summary>
    public override void CreateAllVisuals()
    {
        base.CreateAllVisuals();
        if (!IsInitialized)
        {
            return;
        }

        CreateAllRenderedVisualItems();
        RefreshVisualCollection();
    }

    public override void OnPreviewMouseRightButtonUpFromHost(object sender, MouseButtonEventArgs mouseEventArgs)
        => CreateContextMenu(mouseEventArgs);

    /// <summary>
    /// Also clears the screen tip model, if one is set, along with the base highlighting and
    /// tooltip.
    /// </summary>
    public override void ResetHighLightingAndToolTip()
    {
        base.ResetHighLightingAndToolTip();
        DrawingVisualScreenTipViewModel?.Reset();
    }

    /// <summary>
    /// For the contour visual type, appends new visuals for the current models without clearing the
    /// rendered collection first, then re-sorts the shown parts.
    /// </summary>
    protected override void CreateAndAddVisualsToVisualCollections(Type type)
    {
        base.CreateAndAddVisualsToVisualCollections(type);
        if (type == typeof(RasterShapeContourVisual))
        {
            RenderedVisualCollection.AddRange(CreateRasterShapeElementVisuals(RasterShapeContourModels));

            ShowAdditionalShapeElements();
        }
    }

    /// <summary>
    /// Empties VisualCollection first, so outside edit mode nothing stays shown; in edit mode the
    /// contour visuals are added back.
    /// </summary>
    protected void RefreshVisualCollection()
    {
        VisualCollection.Clear();
        if (IsInRasterShapeEditMode)
        {
            ShowZIndexedShapeParts();
        }
    }

    /// <summary>
    /// Removing the shown contour visuals first keeps the re-add from duplicating them. Sorting by
    /// ZIndex puts higher values later in the collection, so they are drawn on top: ZIndex 3, 1, 2
    /// is added as 1, 2, 3.
    /// </summary>
    protected void ShowZIndexedShapeParts()
    {
        if (!IsInRasterShapeEditMode)
        {
            return;
        }

        // ToList takes a snapshot, so the collection is not changed while it is being enumerated.
        var shownContourVisuals = VisualCollection.OfType<RasterShapeContourVisual>().ToList();
        VisualCollection.RemoveRange(shownContourVisuals);

        IEnumerable<IZIndexed> zIndexedVisuals = RenderedVisualCollection.OfType<RasterShapeContourVisual>();
        VisualCollection.AddRange(zIndexedVisuals.OrderBy(d => d.ZIndex)
                                                 .OfType<DrawingVisualBase>()
                                                 .ToList());
    }

    private static void IsInRasterShapeEditModePropertyChangedCallback(DependencyObject d,
                                                                       DependencyPropertyChangedEventArgs e)
    {
        if (d is not RasterShapeVisualHost rasterShapeVisualHost)
        {
            return;
        }
        rasterShapeVisualHost.RefreshVisualCollection();
    }

    private static void IsMoveShapeLinePointsViaCursorKeysPropertyChangedCallback(DependencyObject d,
                                                                                  DependencyPropertyChangedEventArgs e)
    {
        if (d is not RasterShapeVisualHost rasterShapeVisualHost)
        {
            return;
        }
        rasterShapeVisualHost.RefreshVisualCollection();
    }


    /// <summary>
    /// OldValue and NewValue become null when they are not model collections; all rendered
    /// selectable visuals, shown or not, are passed on for matching.
    /// </summary>
    protected static void SelectedViewModelsChangedCallback(DependencyObject dependencyObject,
                                                            DependencyPropertyChangedEventArgs eventArgs)
    {
        if (dependencyObject is not RasterShapeVisualHost rasterShapeVisualHost)
        {
            return;
        }

        var previousSelectedViewModels = eventArgs.OldValue as IReadOnlyCollection<RasterShapePartModel>;
        var currentSelectedViewModels = eventArgs.NewValue as IReadOnlyCollection<RasterShapePartModel>;
        var allSelectableVisuals = rasterShapeVisualHost.RenderedVisualCollection.OfType<ISelectable>().ToList();
        SynchronizeSelectionBetweenViewModelsAndVisuals(previousSelectedViewModels,
                                                        currentSelectedViewModels,
                                                        allSelectableVisuals,
                                                        rasterShapeVisualHost);
    }

    /// <summary>
    /// Matches models by Contains. When there was no earlier selection, every visual whose model is
    /// now selected is marked. Otherwise it marks the visuals of newly added models plus any
    /// still-selected model's visual whose IsSelected is false. Example: previous {A, B}, current
    /// {B, C} marks C's visual and also B's if it reads unselected. A visual listed twice is just
    /// set to true twice.
    /// </summary>
    private static void SelectVisuals(RasterShapeVisualHost RasterShapeVisualHostBase,
                                      RasterShapePartModel[] previousSelectedViewModels,
                                      RasterShapePartModel[] currentSelectedViewModels,
                                      List<RasterShapeVisualBase> drawingVisualModeled)
    {
        IList<RasterShapeVisualBase> toSelectVisuals;
        if (previousSelectedViewModels == null)
        {
            toSelectVisuals = drawingVisualModeled.Where(d => currentSelectedViewModels.Contains(d.RasterShapePartModel))
                                                  .ToList();
        }
        else
        {
            var toAdditionalSelectViewModels =
                currentSelectedViewModels.Where(currentSelected => !previousSelectedViewModels.Contains(currentSelected));
            toSelectVisuals = drawingVisualModeled.Where(d => toAdditionalSelectViewModels.Contains(d.RasterShapePartModel))
                                                  .ToList();
            var notYetSelectedVisuals = drawingVisualModeled
                                       .Where(d => currentSelectedViewModels.Contains(d.RasterShapePartModel))
                                       .ToList()
                                       .OfType<ISelectable>()
                                       .Where(d => !d.IsSelected);
            toSelectVisuals.AddRange(notYetSelectedVisuals.OfType<RasterShapeVisualBase>());
        }
        toSelectVisuals.ForEach(d => d.DrawingVisualState.IsSelected = true);
    }

    /// <summary>
    /// When the new selection is null, every visual whose state is selected is cleared. Otherwise
    /// only visuals of models present before and missing now are cleared. With previous {A, B} and
    /// current {B, C}, only A's visual is deselected.
    /// </summary>
    private static void DeselectVisuals(RasterShapePartModel[] previousSelectedViewModelsArray,
                                        RasterShapePartModel[] currentSelectedViewModelsArray,
                                        List<RasterShapeVisualBase> itemsToSelect)
    {
        var toDeselectVisuals =
            (currentSelectedViewModelsArray == null ? itemsToSelect.Where(d => d.DrawingVisualState.IsSelected).ToList()
                 : previousSelectedViewModelsArray.Where(previousSelectedItem =>
                                                             !currentSelectedViewModelsArray.Contains(
                                                                 previousSelectedItem))
                                                  .Pipe(toDeselectSingleShapePartViewModels =>
                                                            itemsToSelect
                                                               .Where(d => toDeselectSingleShapePartViewModels.Contains(
                                                                          d.RasterShapePartModel))
                                                               .ToList()));
        toDeselectVisuals.ForEach(d => d.DrawingVisualState.IsSelected = false);
    }

    /// <summary>
    /// Copying both collections to arrays gives stable snapshots for the repeated Contains checks.
    /// Only RasterShapeVisualBase visuals take part.
    /// </summary>
    private static void SynchronizeSelectionBetweenViewModelsAndVisuals(
        IReadOnlyCollection<RasterShapePartModel> previousSelectedViewModels,
        IReadOnlyCollection<RasterShapePartModel> currentSelectedViewModels,
        List<ISelectable> allSelectableVisuals,
        RasterShapeVisualHost rasterShapeVisualHost)
    {
        RasterShapePartModel[] previousSelectedViewModelsArray = null;
        if (previousSelectedViewModels != null)
        {
            previousSelectedViewModelsArray = previousSelectedViewModels.ToArray();
        }
        RasterShapePartModel[] currentSelectedViewModelsArray = null;
        if (currentSelectedViewModels != null)
        {
            currentSelectedViewModelsArray = currentSelectedViewModels.ToArray();
        }

        var rasterShapeVisuals = allSelectableVisuals.OfType<RasterShapeVisualBase>().ToList();

        // Deselection runs only if something was selected before; it must come before selection so
        // that a model kept in both sets ends up selected.
        if (previousSelectedViewModelsArray != null &&
            previousSelectedViewModelsArray.Any())
        {
            DeselectVisuals(previousSelectedViewModelsArray,
                            currentSelectedViewModelsArray,
                            rasterShapeVisuals);
        }

        // A null or empty new selection stops here, after any deselection, so nothing new is
        // selected.
        if (currentSelectedViewModelsArray == null ||
            !currentSelectedViewModelsArray.Any())
        {
            return;
        }

        SelectVisuals(rasterShapeVisualHost,
                      previousSelectedViewModelsArray,
                      currentSelectedViewModelsArray,
                      rasterShapeVisuals);
    }

    private void ShowAdditionalShapeElements()
    {
        ShowZIndexedShapeParts();
    }

    /// <summary>
    /// Clears before refilling, so the rendered collection holds exactly one visual per current
    /// model.
    /// </summary>
    private void CreateAllRenderedVisualItems()
    {
        RenderedVisualCollection.Clear();
        var rasterShapeVisualShape = CreateRasterShapeElementVisuals(RasterShapeContourModels);
        RenderedVisualCollection.AddRange(rasterShapeVisualShape.ToList());
    }

    /// <summary>
    /// The tooltip is closed and the old items cleared on every right click; the menu opens only if
    /// something added items to it.
    /// </summary>
    private void CreateContextMenu(MouseButtonEventArgs mouseButtonEventArgs)
    {
        DrawingVisualToolTip.IsOpen = false;

        var contextMenu = ContextMenu;
        if (contextMenu == null)
        {
            return;
        }

        contextMenu.Items.Clear();

        // Without an active drawing tool the menu stays empty and is never opened, even over empty
        // space.
        if (CurrentActiveDrawingToolNdArea == null)
        {
            return;
        }

        // Over empty space or over a body contour the menu comes from the single-shape commands;
        // any other visual lets the active tool build its own menu.
        if (DrawingVisualUnderMouse == null || DrawingVisualUnderMouse is BodyContourVisual)
        {
            CreateSingleShapedContextMenu(this);
        }
        else
        {
            CurrentActiveDrawingToolNdArea.CreateContextMenu(ContextMenu as ContextMenu, DrawingVisualUnderMouse);
        }

        if (contextMenu.HasItems)
        {
            contextMenu.IsOpen = true;
        }
    }

    /// <summary>
    /// Lazy iterator: it yields one contour visual per model, using the zoom value in effect when
    /// it is enumerated. A null collection yields nothing.
    /// </summary>
    private IEnumerable<DrawingVisualBase> CreateRasterShapeElementVisuals(IReadOnlyCollection<RasterShapeContourModel> rasterShapeContourModels)
    {
        if (rasterShapeContourModels == null)
        {
            yield break;
        }

        foreach (var model in rasterShapeContourModels)
        {
            yield return
                new RasterShapeContourVisual(this,
                                             ZoomValue,
                                             model);
        }
    }
    
    /// <summary>
    /// Needs a SingleShapeViewModel data context and an existing ContextMenu, otherwise it returns
    /// leaving the menu empty. It puts a single Menu into the context menu and adds each command to
    /// it.
    /// </summary>
    private void CreateSingleShapedContextMenu(RasterShapeVisualHost RasterShapeVisualHost)
    {
        var singleShapeVm = RasterShapeVisualHost.DataContext as SingleShapeViewModel;
        if (singleShapeVm == null)
        {
            return;
        }

        if (RasterShapeVisualHost.ContextMenu == null)
        {
            return;
        }

        RasterShapeVisualHost.ContextMenu.Items.Clear();
        var menu = new Menu();
        RasterShapeVisualHost.ContextMenu.Items.Add(menu);
        // The foreach casts each entry to ActionRibbonCommand<object>, so an entry of any other
        // type throws InvalidCastException.
        foreach (ActionRibbonCommand<object> rasterShapeVisualHostActionRibbonCommand in singleShapeVm.ActionRibbonCommands)
        {
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, rasterShapeVisualHostActionRibbonCommand, null);
        }
    }
}
}
