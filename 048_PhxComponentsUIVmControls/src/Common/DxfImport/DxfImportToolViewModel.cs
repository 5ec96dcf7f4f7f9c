/*
 * Runs the viewer behind the DXF import tool. The constructor builds a DxfModel, hooks its
 * work-completed, work-failed and selection events, adds a translated navigation toolbar and
 * starts reading the work file in the background. When the read finishes, OnWorkCompleted adds the
 * content to the model, adjusts layer colors and line weights, hides text, re-decodes block names,
 * sets up a flat top view and raises LoadSuccessful. Edit commands (mirror, rotate, scale, point
 * reduction) work on the block references in SelectedItems, mark the model modified and refresh
 * the view. Saves run as write work units whose outcome comes back as SaveSuccessful or
 * SaveFailed. ImportViewModel must be assigned before a load completes, because the completion
 * handler reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using JetBrains.Annotations;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;
using Color = System.Drawing.Color;
using Point = devDept.Eyeshot.Entities.Point;

namespace Phx.Components.UI.VmControls.Common.DxfImport;

/// <summary>
/// Represents the view model of the dxf import tool control.
/// </summary>
public class DxfImportToolViewModel : ViewModelBase
{
    /// <summary>
    /// Storage for the three custom events below. Their add and remove accessors route
    /// subscriptions here, and the work-unit handlers fire them.
    /// </summary>
    private readonly UiWeakEvent loadSuccessfulWeakEvent = new("LoadSuccessful");
    private readonly UiWeakEvent saveSuccessfulWeakEvent = new("SaveSuccessful");
    private readonly UiWeakEvent saveFailedWeakEvent = new("saveFailed");
    /// <summary>
    /// Factors that multiply coordinates into millimetres: 1 cm is 10 mm and 1 inch is 25.4 mm, so
    /// a 2-inch-wide entity becomes 50.8 units wide.
    /// </summary>
    public const double SCALE_FACTOR_CM_TO_MM = 10d;
    public const double SCALE_FACTOR_INCH_TO_MM = 25.4;
    /// <summary>
    /// Holds only BlockReference instances, because OnSelectionChanged adds nothing else. Every
    /// selection-based edit command reads this collection.
    /// </summary>
    public ObservableCollection<Entity> SelectedItems { get; } = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="DxfImportToolViewModel" /> class.
    /// </summary>
    /// <param name="workFileName">Name of the work file.</param>
	public DxfImportToolViewModel(string workFileName)
	{
		// Assigned before InitModel because InitModel passes it to the read work unit it starts.
		this.WorkFileName = workFileName;
		this.InitModel();
	}

    /// <summary>
    /// Determines whether anyone item is selected.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if anyone item is selected; otherwise, <c>false</c>.
    /// </returns>
    public bool IsAnyItemSelected()
    {
        // With exactly one selected item the answer depends on that item's visibility, so a single
        // hidden block reference counts as no selection.
        if (SelectedItems.Any() && SelectedItems.Count == 1)
        {
            return SelectedItems.First().Visible;
        }

        // Reached with zero items, which gives false, or with two or more items, which gives true
        // whatever their visibility.
        return SelectedItems.Any();
    }

    /// <summary>
    /// Gets the dxf model.
    /// </summary>
    public DxfModel DxfModel { get; set; }

    /// <summary>
    /// Not set in this class. OnWorkCompleted, ReducePoints, UndoRedoReducePoints and
    /// SaveAlternative all read it, so the owner must assign it before any of them runs.
    /// </summary>
    public DxfImportViewModel ImportViewModel { get; set; }

    /// <summary>
    /// Gets the items collection.
    /// </summary>
    public BlockKeyedCollection Items => this.DxfModel.Blocks;

    /// <summary>
    /// Gets the layers collection.
    /// </summary>
    public LayerKeyedCollection Layers => this.DxfModel.Layers;

    /// <summary>
    /// Gets the name of the work file.
    /// </summary>
    public string WorkFileName { get; }

    /// <summary>
    /// Gets the import shape element.
    /// </summary>
    public Action<Tables.ShapeElement.TableShapeElementItemViewModel> ImportShapeElement { get; set; }

    /// <summary>
    /// Gets a value indicating whether is move shape mode.
    /// </summary>
    public bool IsMoveShapeMode => this.DxfModel.IsMoveShapeMode;

    /// <summary>
    /// Gets or sets the modified flag.
    /// </summary>
    public bool IsModified { get; set; }

    /// <summary>
    /// Custom accessors forward subscriptions to the weak event wrapper instead of a
    /// compiler-generated delegate field.
    /// </summary>
    public event EventHandler LoadSuccessful
    {
        add => this.loadSuccessfulWeakEvent.Add(value);
        remove => this.loadSuccessfulWeakEvent.Remove(value);
    }

    /// <summary>
    /// Fired from OnWorkCompleted with the finished write unit. IsModified is cleared only after
    /// the handlers have run, so they still see it as true.
    /// </summary>
    public event EventHandler<EventArgs<WriteAutodesk>> SaveSuccessful
    {
        add => this.saveSuccessfulWeakEvent.Add(value);
        remove => this.saveSuccessfulWeakEvent.Remove(value);
    }

    /// <summary>
    /// Fired only when a write work unit fails; a failed read shows a message box instead.
    /// </summary>
    public event EventHandler<EventArgs<WriteAutodesk>> SaveFailed
    {
        add => this.saveFailedWeakEvent.Add(value);
        remove => this.saveFailedWeakEvent.Remove(value);
    }

    /// <summary>
    /// Applies the block reference transformation to the entity transformation.
    /// </summary>
    /// <param name="shapeElements">The shape element block reference to apply the transformation to the entities of it.</param>
    public void ApplyBlockReferenceTransformationToEntitiesOfBlock([CanBeNull] IReadOnlyList<Tables.ShapeElement.TableShapeElementItemViewModel> shapeElements = null)
    {
        // Without an argument, every top-level BlockReferenceEx in the model is processed. With an
        // argument, only the references of the given shape elements are used, and null ones are
        // skipped below.
        var blockList = shapeElements?.Select(m => m.ShapeElementBlockReference) ?? this.DxfModel.Entities.OfType<BlockReferenceEx>();
        foreach (var block in blockList)
        {
            if (block is null)
            {
                continue;
            }

            // Bakes the reference's transformation into the entities of the block definition with
            // the same name. Every reference to that block therefore sees the moved geometry.
            foreach (var blockReferenceEntity in this.Items.Where(m => m.Name == block.BlockName)
                         .SelectMany(m => m.Entities))
            {
                blockReferenceEntity.TransformBy(block.Transformation);
            }

            // Resets the reference to identity after baking, so the transformation is not applied
            // a second time when the block is drawn through it.
            block.Transformation = Transformation.CreateIdentity();
        }

        // Refreshes without zoom fit so the current view framing is kept.
        this.UpdateDisplay(false);
    }

    /// <summary>
    /// Converts the entities.
    /// </summary>
    /// <param name="conversionUnit">The conversion unit.</param>
    public void ConvertToUnit(ShapeConversionUnit conversionUnit)
    {
        // Any unit other than the two listed leaves the entities unchanged.
        switch (conversionUnit)
        {
            case ShapeConversionUnit.CmToMm:
                this.ScaleAllEntities(SCALE_FACTOR_CM_TO_MM);
                break;
            case ShapeConversionUnit.InchToMm:
                this.ScaleAllEntities(SCALE_FACTOR_INCH_TO_MM);
                break;
        }
    }

    /// <summary>
    /// Does nothing when the selection is empty. Otherwise it delegates to the collection overload.
    /// </summary>
    public void MirrorOnHorizontalAxis()
    {
        if (!this.SelectedItems.Any())
        {
            return;
        }

        this.MirrorEntitiesOnHorizontalAxis(this.SelectedItems);
    }

    public void MirrorEntitiesOnHorizontalAxis(ObservableCollection<Entity> entities)
    {
        if (!entities.Any())
        {
            return;
        }

        foreach (var entity in entities)
        {
            // Reflects across the horizontal line through the middle of the entity's box, so it
            // flips in place. For example, an entity spanning Y 10 to 30 reflects about y = 20 and
            // keeps the 10 to 30 range.
            var centerY = (entity.BoxMin.Y + entity.BoxMax.Y) / 2;
            var transformation = Transformation.CreateReflection(new Plane(new Point3D(0, centerY, 0), Vector3D.AxisY));
            // Hidden entities are left untouched, yet the model is still marked modified and
            // refreshed below.
            if (entity.Visible)
            {
                entity.TransformBy(transformation);
            }
        }

        this.SetModified();
        this.UpdateDisplay(true);
    }

    public void MirrorOnVerticalAxis()
    {
        if (!this.SelectedItems.Any())
        {
            return;
        }

        this.MirrorEntitiesOnVerticalAxis(this.SelectedItems);
    }

    public void SetWorkingMode()
    {
        // Flips the model's mode flag. The notification is raised by hand because IsMoveShapeMode
        // only forwards to the model and has no setter to raise it.
        this.DxfModel.IsMoveShapeMode = !this.DxfModel.IsMoveShapeMode;
        this.OnPropertyChanged(() => this.IsMoveShapeMode);
    }

    public void MirrorEntitiesOnVerticalAxis(ObservableCollection<Entity> entities)
    {
        if (!entities.Any())
        {
            return;
        }

        foreach (var entity in entities)
        {
            // Reflects across the vertical line through the box's X center. For example, an entity
            // spanning X 0 to 40 flips about x = 20.
            var transformation = Transformation.CreateReflection(new Plane(new Point3D((entity.BoxMin.X + entity.BoxMax.X) / 2, 0, 0), Vector3D.AxisX));
            if (entity.Visible)
            {
                entity.TransformBy(transformation);
            }
        }

        this.SetModified();
        this.UpdateDisplay(true);
    }

    public void MirrorOnHorizontalAndVerticalAxis()
    {
        if (!this.SelectedItems.Any())
        {
            return;
        }

        this.MirrorEntitiesOnHorizontalAndVerticalAxis(this.SelectedItems);
    }

    public void RotateCounterClockwise()
    {
        // Positive angles turn counterclockwise about Z, so +90 turns left and -90 turns right.
        this.Rotate(90);
    }

    public void RotateClockwise()
    {
        this.Rotate(-90);
    }

    public void Rotate(double degree, bool isClockwise = false)
    {
        if (!this.SelectedItems.Any())
        {
            return;
        }

        // The remainder keeps the sign: -450 becomes -90. With isClockwise set, 90 becomes 360 -
        // 90 = 270, and a counterclockwise 270 equals a clockwise 90.
        degree %= 360;
        if (isClockwise)
        {
            degree = 360 - degree;
        }

        this.RotateEntities(degree, this.SelectedItems);
    }

    public void RotateEntities(double degree, ObservableCollection<Entity> entities)
    {
        if (!entities.Any())
        {
            return;
        }

        degree %= 360;
        // Converts degrees to radians: 90 gives π/2, about 1.5708.
        var rad = degree * (Math.PI / 180);
        foreach (var entity in entities.Where(entity => entity.Visible))
        {
            // Each visible entity turns about its own bounding-box center. Several selected
            // entities therefore each rotate in place rather than around a shared center.
            var origin = new Point3D((entity.BoxMin.X + entity.BoxMax.X) / 2, (entity.BoxMin.Y + entity.BoxMax.Y) / 2);
            entity.Rotate(rad, Vector3D.AxisZ, origin);
        }

        this.SetModified();
        this.UpdateDisplay();
    }

    public void MirrorEntitiesOnHorizontalAndVerticalAxis(ObservableCollection<Entity> entities)
    {
        if (!entities.Any())
        {
            return;
        }

        foreach (var entity in entities)
        {
            // Both center planes are taken from the original box before either reflection.
            // Applying both equals a 180° turn about the box center: in a box spanning 0..40 by
            // 0..20, the point (0, 0) ends up at (40, 20).
            var centerY = (entity.BoxMin.Y + entity.BoxMax.Y) / 2;
            var planeHorizontal = new Plane(new Point3D(0, centerY, 0), Vector3D.AxisY);

            var centerX = (entity.BoxMin.X + entity.BoxMax.X) / 2;
            var planeVertical = new Plane(new Point3D(centerX, 0, 0), Vector3D.AxisX);

            var transformationHorizontal = Transformation.CreateReflection(planeHorizontal);
            var transformationVertical = Transformation.CreateReflection(planeVertical);

            if (entity.Visible)
            {
                entity.TransformBy(transformationHorizontal);
                entity.TransformBy(transformationVertical);
            }
        }

        this.SetModified();
        this.UpdateDisplay();
    }

    /// <summary>
    /// Reduces the points of a block reference entity.
    /// </summary>
    /// <param name="epsilon">The tolerance (in millimetre) how close points must be to be considered as a straight line.</param>
    public Dictionary<BlockReference, List<(Entity entity, ChangeType type)>> ReducePoints(double epsilon)
    {
        // Maps each processed block reference to its ordered list of removed and added entities.
        // UndoRedoReducePoints replays these lists.
        Dictionary<BlockReference, List<(Entity entity, ChangeType type)>> changes = new();
        var importer = Phx.DependencyInjectionFactory.GetInstance<IImportDxf>();
        // Layer names are found through their assigned AAMA role in the layer table. Without a
        // boundary-lines layer the method returns an empty result, changes nothing and does not
        // mark the model modified.
        var boundaryLayerName = this.ImportViewModel.TableLayerViewModel.LayerItemCollection.FirstOrDefault(m
            => m.AamaLayer == DxfAamaLayer.BoundaryLines)?.Name;
        var turnPointsLayerName = this.ImportViewModel.TableLayerViewModel.LayerItemCollection.FirstOrDefault(m
            => m.AamaLayer == DxfAamaLayer.TurnPoints)?.Name;
        var curvePointsLayerName = this.ImportViewModel.TableLayerViewModel.LayerItemCollection.FirstOrDefault(m
            => m.AamaLayer == DxfAamaLayer.CurvePoints)?.Name;
        if (boundaryLayerName is null)
        {
            return changes;
        }

        // Only visible selected block references are reduced.
        foreach (var blockReferenceOfShapeElement in this.SelectedItems.OfType<BlockReference>())
        {
            if (!blockReferenceOfShapeElement.Visible)
            {
                continue;
            }

            List<(Entity oldEntity, Entity newEntity)> removedPointEntities = new();

            // The entities are gathered through the reference. Replacements are then made in the
            // block definition looked up by name, so they affect every reference to that block.
            var entities = blockReferenceOfShapeElement.GetEntities(this.Items, null);
            var block = this.Items.FirstOrDefault(b => b.GetKey() == blockReferenceOfShapeElement.BlockName);
            List<(Entity, ChangeType)> changesOfBlock = new();
            List<Point> removedPointMarkers = new();
            // Only linear paths and composite curves are reduced. A composite curve contributes
            // only the start point of each sub-curve, so its result is a straight-segment
            // LinearPath.
            foreach (var entity in entities.Where(e => e is CompositeCurve or LinearPath))
            {
                Layer layerOfEntity = this.Layers.FirstOrDefault(l => l.Name == entity.LayerName);
                Point3D[] points = null;
                if (entity is LinearPath linearPath)
                {
                    points = linearPath.Vertices;
                }
                else if (entity is CompositeCurve compositeCurve)
                {
                    points = compositeCurve.CurveList.Select(c => c.StartPoint).ToArray();
                }

                if (points is null)
                {
                    continue;
                }

                // Points are projected to XY for the reduction and rebuilt from X and Y only.
                var points2D = points.Select(p => new Position<double>(p.X, p.Y)).ToList();
                var points3DReduced = importer.DouglasPeuckerReduction(points2D, epsilon).Select(p => new Point3D(p.X, p.Y)).ToArray();

                // Removed vertices are found by set difference. This relies on the reduced points
                // comparing exactly equal to the original Point3D values.
                var removedPoints = points.Except(points3DReduced).ToList();

                // Every processed curve is replaced, even when no point was dropped. The
                // replacement takes the layer name and visibility of the original.
                LinearPath newLinearPath = new(points3DReduced)
                {
                    LayerName = entity.LayerName,
                    Visible = entity.Visible
                };

                if (layerOfEntity is not null)
                {
                    newLinearPath.Color = layerOfEntity.Color;
                    // The original also gets the layer color, so an undo puts it back in the same
                    // color as its replacement.
                    entity.Color = layerOfEntity.Color;
                }

                // Swaps are stored and applied after all curves of this reference have been
                // examined.
                removedPointEntities.Add((entity, newLinearPath));
                if (turnPointsLayerName is not null)
                {
                    // Turn-point and curve-point markers sitting exactly on a removed vertex are
                    // queued for removal. A marker off by any amount is kept.
                    var turnPoints = entities.Where(e => e.LayerName == turnPointsLayerName).OfType<Point>().Where(p
                        => removedPoints.Contains(p.Position))
                        .ToList();
                    removedPointMarkers.AddRange(turnPoints);
                }

                if (curvePointsLayerName is not null)
                {
                    var curvePoints = entities.Where(e => e.LayerName == curvePointsLayerName).OfType<Point>().Where(p
                        => removedPoints.Contains(p.Position))
                        .ToList();
                    removedPointMarkers.AddRange(curvePoints);
                }
            }

            // If no block definition matches the reference's name, nothing is changed or recorded
            // for it.
            if (!removedPointEntities.Any() || block is null)
            {
                continue;
            }

            foreach (var removedPointEntry in removedPointEntities)
            {
                // Each removal is logged before the matching addition. Undo walks the list in this
                // same order, re-adding removed entities and removing added ones.
                block.Entities.Remove(removedPointEntry.oldEntity);
                block.Entities.Add(removedPointEntry.newEntity, removedPointEntry.newEntity.LayerName,
                    removedPointEntry.newEntity.Color);
                changesOfBlock.Add((removedPointEntry.oldEntity, ChangeType.Remove));
                changesOfBlock.Add((removedPointEntry.newEntity, ChangeType.Add));
            }

            foreach (var removedPointMarker in removedPointMarkers)
            {
                block.Entities.Remove(removedPointMarker);
                changesOfBlock.Add((removedPointMarker, ChangeType.Remove));
            }

            // Each reference is a separate key, since OnSelectionChanged never adds duplicates to
            // SelectedItems and Add would throw on one.
            changes.Add(blockReferenceOfShapeElement, changesOfBlock);
        }

        // Refreshes and marks the model modified even when no reference produced changes.
        this.UpdateDisplay(false);
        this.SetModified();
        return changes;
    }

    public void UndoRedoReducePoints(Dictionary<BlockReference, List<(Entity entity, ChangeType changeType)>> changes,
        bool isUndo)
    {
        // Undo inverts each recorded change; redo applies it again. Both walk each list in stored
        // order and skip blocks whose name no longer matches a definition.
        if (isUndo)
        {
            foreach (var blockReference in changes.Keys)
            {
                var block = this.Items.FirstOrDefault(b => b.GetKey() == blockReference.BlockName);
                if (block is null)
                {
                    continue;
                }

                foreach (var change in changes[blockReference])
                {
                    if (change.changeType == ChangeType.Remove)
                    {
                        // Re-added with the entity's own layer and color, which ReducePoints set
                        // to the layer color.
                        block.Entities.Add(change.entity, change.entity.LayerName, change.entity.Color);
                    }
                    else if (change.changeType == ChangeType.Add)
                    {
                        block.Entities.Remove(change.entity);
                    }
                }
            }
        }
        else
        {
            foreach (var blockReference in changes.Keys)
            {
                var block = this.Items.FirstOrDefault(b => b.GetKey() == blockReference.BlockName);
                if (block is null)
                {
                    continue;
                }

                foreach (var change in changes[blockReference])
                {
                    if (change.changeType == ChangeType.Add)
                    {
                        block.Entities.Add(change.entity, change.entity.LayerName, change.entity.Color);
                    }
                    else if (change.changeType == ChangeType.Remove)
                    {
                        block.Entities.Remove(change.entity);
                    }
                }
            }
        }

        // Recomputes visibility after the swaps, so the current visibility settings also apply to
        // entities that were just put back.
        this.ImportViewModel.UpdateVisibilityOfAllEntities();
        this.UpdateDisplay(false);
    }

    /// <summary>
    /// Each top-level entity is scaled about its own box center, so the distances between entities
    /// do not scale. Two entities with centers 10 apart stay 10 apart while each grows by the
    /// factor.
    /// </summary>
    public void ScaleAllEntities(double scale)
    {
        foreach (var entity in this.DxfModel.Entities)
        {
            var anchor = new Point3D((entity.BoxMin.X + entity.BoxMax.X) / 2,
                (entity.BoxMin.Y + entity.BoxMax.Y) / 2);
            entity.Scale(anchor, scale);
        }

        this.SetModified();
        this.UpdateDisplay(false);
    }

    public void SetModified()
    {
        this.IsModified = true;
    }

    /// <summary>
    /// Writes the whole document in the background. OnWorkCompleted or OnWorkFailed later reports
    /// the outcome through SaveSuccessful or SaveFailed.
    /// </summary>
    public void Save(string fileName)
    {
#pragma warning disable CS0618 // ReadDxf/WriteDxf is deprecated, but will generate more robust code.
        var workUnit = new WriteAutodesk(new WriteAutodeskParams(this.DxfModel.Document) { Version = autodeskVersionType.AutoCAD2007 }, fileName);
#pragma warning restore CS0618
        this.DxfModel.StartWork(workUnit);
    }

    public void SaveAlternative(string fileName)
    {
        // Exports only what is visible: the block definitions of visible shape elements, with
        // their non-null references as the top-level entities, in millimetres.
        var blocks = this.ImportViewModel.TableShapeElementViewModel.VisibleShapeElements.ToList();
        var layers = this.ImportViewModel.TableLayerViewModel.VisibleLayers.ToList();
        var shapeElements = blocks.Select(m => m.ShapeElement).ToList();
        var blockReferences = blocks.Where(m => m.ShapeElementBlockReference is not null)
            .Select(m => m.ShapeElementBlockReference).ToList();
        BlockKeyedCollection blockCollection = new();
        blockCollection.AddRange(shapeElements);
        LayerKeyedCollection layerCollection = new();
        // Layers pass two filters: membership in the visible-layer list, then each layer's own
        // Visible flag.
        layerCollection.AddRange(layers.Where(m => m.Visible).Select(m => m.Layer));

#pragma warning disable CS0618 // ReadDxf/WriteDxf is deprecated, but will generate more robust code.
        // The constructor arguments are null placeholders. The initializer sets the real
        // collections and metadata.
        WriteAutodeskParams writeParams = new(entities: null, layers: null, blocks: null, materials: null,
            textStyles: null, lineTypes: null, linearUnits: linearUnitsType.Millimeters)
        {
            Blocks = blockCollection,
            Entities = blockReferences.Cast<Entity>().ToList(),
            Layers = layerCollection,
            Organization = "Example Organization",
            OriginatingSystem = "DXF-Import",
            Author = Environment.UserName,
            Units = linearUnitsType.Millimeters,
            AttributeReferenceVisibilityMode = attributeReferenceVisibilityType.SecondAttribute,
            Version = autodeskVersionType.AutoCAD2007
        };
#pragma warning restore CS0618

        WorkUnit workUnit = new WriteAutodesk(writeParams, fileName);
        this.DxfModel.StartWork(workUnit);
    }

    public void SetVisiblityOfLayerOfShapeElements(bool show, IReadOnlyList<Layer> layers)
    {
        // Visibility is set per entity inside every block definition, matched by layer name,
        // rather than on the layers themselves. Invalidate repaints without regen or zoom.
        var blocks = this.Items.Select(b => b).ToList();
        LayerKeyedCollection layersToChange = new();
        layersToChange.AddRange(layers);
        foreach (var block in blocks)
        {
            foreach (var entity in block.Entities.Where(_entity => layersToChange.Select(_layer => _layer.Name)
                         .Contains(_entity.LayerName)))
            {
                entity.Visible = show;
            }
        }
        this.DxfModel.Invalidate();
    }

    /// <summary>
    /// Updates the view.
    /// </summary>
    public void UpdateView()
    {
        this.UpdateDisplay();
    }

    /// <summary>
    /// Updates the display without zoom fit.
    /// </summary>
    public void UpdateDisplayWithoutZoomFit()
    {
        this.UpdateDisplay(false);
    }

    /// <summary>
    /// Cleanup.
    /// </summary>
    public override void Cleanup()
    {
        // Detaches the three handlers attached in InitModel, so the model no longer calls back
        // into this view model.
        this.DxfModel.WorkCompleted -= this.OnWorkCompleted;
        this.DxfModel.WorkFailed -= this.OnWorkFailed;
        this.DxfModel.SelectionChanged -= this.OnSelectionChanged;

        base.Cleanup();
    }

    /// <summary>
    /// Initializes the model.
    /// </summary>
    private void InitModel()
    {
        // Events are hooked before StartWork so the completion of the read cannot be missed.
        // Viewports and the control are created before the toolbar is added to the active
        // viewport.
        this.DxfModel = new DxfModel
        {
            Renderer = rendererType.OpenGL
        };

        this.DxfModel.WorkCompleted += this.OnWorkCompleted;
        this.DxfModel.WorkFailed += this.OnWorkFailed;
        this.DxfModel.SelectionChanged += this.OnSelectionChanged;
        this.DxfModel.InitializeViewports();
        this.DxfModel.CreateControl();

        // Each button gets a translated tooltip chosen by its type.
        var tools = new List<ToolBarButton>
        {
            new MagnifyingGlassToolBarButton(),
            new ZoomWindowToolBarButton(),
            new PanToolBarButton(),
            new ZoomFitToolBarButton()
        };

        foreach (var tool in tools)
        {
            if (tool is MagnifyingGlassToolBarButton)
            {
                tool.ToolTipText = Translation["DxfImport_Toolbar_Tooltip_MagnifyingGlass"].ToString();
            }

            if (tool is ZoomWindowToolBarButton)
            {
                tool.ToolTipText = Translation["DxfImport_Toolbar_Tooltip_ZoomWindow"].ToString();
            }

            if (tool is PanToolBarButton)
            {
                tool.ToolTipText = Translation["DxfImport_Toolbar_Tooltip_Pan"].ToString();
            }

            if (tool is ZoomFitToolBarButton)
            {
                tool.ToolTipText = Translation["DxfImport_Toolbar_Tooltip_ZoomFit"].ToString();
            }
        }

        // The toolbar sits at the bottom right. When the tool is not standalone, OnWorkCompleted
        // clears all toolbars after loading.
        this.DxfModel.ActiveViewport.ToolBars.Add(new ToolBar(ToolBar.positionType.BottomRight, isDefault: true,
            new ObservableCollection<ToolBarButton>(tools), 0, 0, Color.Transparent, 0, Color.Black, 0));

        // Turning off viewport rotation keeps the drawing in the top view that OnWorkCompleted
        // sets.
        this.DxfModel.ActiveViewport.Rotate.Enabled = false;

#pragma warning disable CS0618 // ReadDxf/WriteDxf is deprecated, but will generate more robust code.
        // The read runs in the background. Its result arrives in OnWorkCompleted, which tests for
        // ReadFileAsync, or in OnWorkFailed.
        ReadAutodesk workUnit = new(this.WorkFileName) { FixErrors = true };
#pragma warning restore CS0618
        this.DxfModel.StartWork(workUnit);
    }

    /// <summary>
    /// Handles the SelectionChanged event of the DxfModel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Copies the viewer's selection into SelectedItems, keeping only block references and
        // skipping ones already present. Other selected entity kinds are ignored, so commands act
        // on whole references.
        if (e.AddedItems.Any())
        {
            foreach (var item in e.AddedItems)
            {
                if (item.Item is BlockReference blockReference && !this.SelectedItems.Contains(blockReference))
                {
                    this.SelectedItems.Add(blockReference);
                }
            }
        }

        if (e.RemovedItems.Any())
        {
            foreach (var item in e.RemovedItems)
            {
                if (item.Item is BlockReference blockReference && this.SelectedItems.Contains(blockReference))
                {
                    this.SelectedItems.Remove(blockReference);
                }
            }
        }
    }

    /// <summary>
    /// Handles the <see cref="e:WorkFailed" /> event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="WorkFailedEventArgs" /> instance containing the event data.</param>
    private void OnWorkFailed(object sender, WorkFailedEventArgs e)
    {
        // For a failed write, two specific user names see a diagnostic dump, then SaveFailed
        // fires. Any other failed unit is treated as a failed read and shows a translated message.
        if (e.WorkUnit is WriteAutodesk writeWorkUnit)
        {
            if (Environment.UserName == "devuser1" || Environment.UserName == "devuser2")
            {
                StringBuilder sb = new();
                sb.AppendLine($"e.Error={e.Error}");
                sb.AppendLine($"e.Exception={e.Exception}");
                sb.AppendLine($"e.WorkUnit ={writeWorkUnit}");
                sb.AppendLine($"ExecutionTime={writeWorkUnit.ExecutionTime}");
                sb.AppendLine($"Log={writeWorkUnit.Log}");
                sb.AppendLine($"Status={writeWorkUnit.Status}");
                sb.AppendLine($"FilePath={writeWorkUnit.FilePath}");

                PhxMessageBox.Show(sb.ToString(), "OnWorkFailed() WriteAutodesk", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            this.saveFailedWeakEvent.FireEvent(this, new EventArgs<WriteAutodesk>(writeWorkUnit));
        }
        else
        {
            if (Environment.UserName == "devuser1" || Environment.UserName == "devuser2")
            {
                StringBuilder sb = new();
                sb.AppendLine($"e.Error={e.Error}");
                sb.AppendLine($"e.Exception={e.Exception}");
                sb.AppendLine($"e.WorkUnit={e.WorkUnit}");
                sb.AppendLine($"ExecutionTime={e.WorkUnit.ExecutionTime}");
                sb.AppendLine($"Log={e.WorkUnit.Log}");
                sb.AppendLine($"Status={e.WorkUnit.Status}");

                PhxMessageBox.Show(sb.ToString(), "OnWorkFailed", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            PhxMessageBox.Show(Translation["DxfImport_MessageBox_FileReadFailed"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// Handles the <see cref="e:WorkCompleted" /> event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="WorkCompletedEventArgs" /> instance containing the event data.</param>
    private void OnWorkCompleted(object sender, WorkCompletedEventArgs e)
    {
        // Handles the read path. A false Result shows the read-failure message and returns, so
        // LoadSuccessful is not raised.
        if (e.WorkUnit is ReadFileAsync readWorkUnit)
        {
            if (!readWorkUnit.Result)
            {
                ResourceString messageBoxContent = this.Translation["DxfImport_MessageBox_FileReadFailed"];
                PhxMessageBox.Show(messageBoxContent.ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (Environment.UserName == "devuser1" || Environment.UserName == "devuser2")
            {
                StringBuilder sb = new();
                sb.AppendLine($"e.WorkUnit={readWorkUnit}");
                sb.AppendLine($"ExecutionTime={readWorkUnit.ExecutionTime}");
                sb.AppendLine($"Status={readWorkUnit.Status}");
                sb.AppendLine($"FilePath={readWorkUnit.FilePath}");
                sb.AppendLine($"ReadingText={readWorkUnit.ReadingText}");

                PhxMessageBox.Show(sb.ToString(), "OnWorkCompleted() ReadFileAsync", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            // The loaded content is added to the model first, because the loops below read the
            // model's layers, entities and blocks.
            readWorkUnit.AddTo(this.DxfModel);

            // White layers are recolored from their AAMA role. Every layer gets line weight 1,
            // boundary and sew layers are set to 1 again, and curve-point and turn-point layers
            // get 6.
            Color white = Color.FromArgb(255, 255, 255);
            foreach (var layer in this.DxfModel.Layers)
            {
                layer.LineWeight = 1;
                if (layer.Color == white)
                {
                    layer.Color = TableLayerViewModel.GetAamaLayerColor(layer);
                }

                if (TableLayerViewModel.GetAamaLayer(layer) == DxfAamaLayer.BoundaryLines || TableLayerViewModel.GetAamaLayer(layer) == DxfAamaLayer.SewLine)
                {
                    layer.LineWeight = 1;
                }

                if (TableLayerViewModel.GetAamaLayer(layer) == DxfAamaLayer.CurvePoints || TableLayerViewModel.GetAamaLayer(layer) == DxfAamaLayer.TurnPoints)
                {
                    layer.LineWeight = 6;
                }
            }

            foreach (var entity in this.DxfModel.Entities)
            {
                if (entity is Text text)
                {
                    text.Visible = false;
                }
            }

            // The decoder throws on invalid bytes. Each non-root block name is re-encoded with
            // Encoding.Default and decoded as UTF-8. If those bytes are not valid UTF-8, the
            // exception is swallowed and the name stays as it was.
            UTF8Encoding encoding = new(true, true);
            foreach (var block in this.DxfModel.Blocks)
            {
                if (block.Name != this.DxfModel.RootBlock.Name)
                {
                    try
                    {
                        var temp2 = block.Name;

                        byte[] array = Encoding.Default.GetBytes(temp2);
                        block.Name = encoding.GetString(array);
                    }
                    catch
                    {
                        // if the block is a block reference the blockname is the name of the referenced block
                        // changing the blockname results in an exception.
                    }
                }
            }

            // Sets a flat orthographic top view, then zooms to fit, before LoadSuccessful is
            // raised.
            this.DxfModel.SetView(viewType.Top, withAnimation: true, isRotated: false);
            this.DxfModel.ActiveViewport.Camera.ProjectionMode = projectionType.Orthographic;
            this.DxfModel.RulerPlaneMode = DxfModel.RulerPlaneType.XY;
            this.DxfModel.ActiveViewport.DisplayMode = displayType.Shaded;
            this.DxfModel.ActiveViewport.ShowVertices = false;
            this.DxfModel.ActiveViewport.VertexSize = 6;
            this.DxfModel.ZoomFit();

            this.OnLoadSuccessful();
           
            // Embedded use removes every toolbar. Standalone use keeps the toolbar and gives it a
            // light gray background.
            if (!this.ImportViewModel.IsStandalone)
            {
                this.DxfModel.ActiveViewport.ToolBars.Clear();
            }
            else
            {
                this.DxfModel.ActiveViewport.ToolBar.BackgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 245, 245)); 
            }
          
            this.DxfModel.Focus();
        }

        // If "Save" or "Save As" was clicked
        if (e.WorkUnit is WriteAutodesk writeWorkUnit)
        {
            if (Environment.UserName == "devuser1" || Environment.UserName == "devuser2")
            {
                StringBuilder sb = new();
                sb.AppendLine($"e.WorkUnit={e.WorkUnit}");
                sb.AppendLine($"ExecutionTime={writeWorkUnit.ExecutionTime}");
                sb.AppendLine($"Status={writeWorkUnit.Status}");
                sb.AppendLine($"FilePath={writeWorkUnit.FilePath}");
                sb.AppendLine($"Writing={writeWorkUnit.WritingText}");

                PhxMessageBox.Show(sb.ToString(), "OnWorkCompleted() WriteAutodesk", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            // IsModified is cleared after subscribers have handled the successful save.
            this.saveSuccessfulWeakEvent.FireEvent(this, new EventArgs<WriteAutodesk>(writeWorkUnit));
            this.IsModified = false;
        }
    }

    /// <summary>
    /// Fires the LoadSuccessful event.
    /// </summary>
    private void OnLoadSuccessful()
    {
        this.loadSuccessfulWeakEvent.FireEvent(this, EventArgs.Empty);
    }

    /// <summary>
    /// Updates the view.
    /// </summary>
    private void UpdateDisplay(bool withZoomFit = true)
    {
        // Regen rebuilds entity graphics after geometry changes and Invalidate repaints. Zoom fit
        // is optional, so edits can keep the current framing.
        this.DxfModel.Entities.Regen();
        this.DxfModel.Invalidate();
        if (withZoomFit)
        {
            this.DxfModel.ZoomFit();
        }
    }
}
