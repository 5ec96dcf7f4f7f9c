/*
 * Keeps one lazily built view model per drawing tool and hands the same instance to every caller.
 * Each tool property checks a dictionary keyed by DrawingToolKind. On first use it resolves the
 * matching IDrawing2 drawing from DependencyInjectionFactory, wraps it in its view model and
 * caches it, so later reads return the cached object. The lookup methods search that cache by
 * generic drawing type, by a drawing's ToolKind or by tool kind. The bulk methods for stitch
 * density, option saving and language change act on cached entries, and the stitch density method
 * first creates the rectangle, circle and text view models itself; nothing is ever removed from
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Extensions;


namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// The cache belongs to the instance, so two instances of this class each build and hold their own
/// separate set of tool view models and drawings.
/// </summary>
public class DrawingBusinessRepositoryViewModel : RepositoryBindingBase, IDrawingBusinessRepositoryViewModel
{
    /// <summary>
    /// A key is present only after its property has been read at least once.
    /// GetDrawingViewModel(DrawingToolKind), GetDrawingViewModelOfNdAreaIDrawingType,
    /// SaveAllOptions and ChangeLanguage see only the keys present at call time. Each key is
    /// written by exactly one property, and values are stored as IDrawingBaseViewModel and cast
    /// back on return.
    /// </summary>
    private readonly Dictionary<DrawingToolKind, IDrawingBaseViewModel> drawingViewModels = new();

    #region NdArea
    /// <summary>
    /// Circle tool view model, created on first read and cached under DrawingToolKind.Circle.
    /// </summary>
    public IDrawingNdAreaCircleViewModel DrawingNdAreaCircleViewModel
    {
        get
        {
            // Example: the first read finds no Circle key, resolves an IDrawing2Circle, stores a
            // new DrawingNdAreaCircleViewModel and returns it. A second read skips this block and
            // returns that same object, so state set on it by one caller is seen by all others.
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Circle))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Circle>();
                this.drawingViewModels[DrawingToolKind.Circle] = new DrawingNdAreaCircleViewModel(drawing);
            }

            // The as cast yields null only if something other than this property had stored a
            // different type under Circle; only this property writes that key.
            return this.drawingViewModels[DrawingToolKind.Circle] as IDrawingNdAreaCircleViewModel;
        }
    }

    /// <summary>
    /// The cache key is DrawingToolKind.DeleteColumns, not a needle-named kind, so
    /// GetDrawingViewModel(DrawingToolKind.DeleteColumns) finds this view model once it exists.
    /// </summary>
    public IDrawingNdAreaDeleteNeedlesViewModel DrawingNdAreaDeleteNeedlesViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.DeleteColumns))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2DeleteNeedles>();
                this.drawingViewModels[DrawingToolKind.DeleteColumns] = new DrawingNdAreaDeleteNeedlesViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.DeleteColumns] as IDrawingNdAreaDeleteNeedlesViewModel;
        }
    }

    /// <summary>
    /// Row-deletion tool view model, cached under DrawingToolKind.DeleteRows; it is returned
    /// through a cast to the concrete class rather than to the interface.
    /// </summary>
    public IDrawingNdAreaDeleteRowsViewModel DrawingNdAreaDeleteRowsViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.DeleteRows))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2DeleteRows>();
                this.drawingViewModels[DrawingToolKind.DeleteRows] = new DrawingNdAreaDeleteRowsViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.DeleteRows] as DrawingNdAreaDeleteRowsViewModel;
        }
    }

    /// <summary>
    /// The four filling tools that follow each keep their own cache entry and their own resolved
    /// drawing, so options set on one filling view model do not affect the others.
    /// </summary>
    public IDrawingNdAreaFillingViewModel DrawingNdAreaFillingViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Filling))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Filling>();
                this.drawingViewModels[DrawingToolKind.Filling] = new DrawingNdAreaFillingViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Filling] as DrawingNdAreaFillingViewModel;
        }
    }

    public IDrawingNdAreaFillingLineViewModel DrawingNdAreaFillingLineViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.FillingLine))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2FillingLine>();
                this.drawingViewModels[DrawingToolKind.FillingLine] = new DrawingNdAreaFillingLineViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.FillingLine] as DrawingNdAreaFillingLineViewModel;
        }
    }

    public IDrawingNdAreaFillingManualViewModel DrawingNdAreaFillingManualViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.FillingManual))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2FillingManual>();
                this.drawingViewModels[DrawingToolKind.FillingManual] = new DrawingNdAreaFillingManualViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.FillingManual] as DrawingNdAreaFillingManualViewModel;
        }
    }

    public IDrawingNdAreaFillingSelectionViewModel DrawingNdAreaFillingSelectionViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.FillingSelection))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2FillingSelection>();
                this.drawingViewModels[DrawingToolKind.FillingSelection] = new DrawingNdAreaFillingSelectionViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.FillingSelection] as DrawingNdAreaFillingSelectionViewModel;
        }
    }

    /// <summary>
    /// Cached under DrawingToolKind.InsertColumns, mirroring the DeleteColumns key used by the
    /// needle deletion tool.
    /// </summary>
    public IDrawingNdAreaInsertNeedlesViewModel DrawingNdAreaInsertNeedlesViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.InsertColumns))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2InsertNeedles>();
                this.drawingViewModels[DrawingToolKind.InsertColumns] = new DrawingNdAreaInsertNeedlesViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.InsertColumns] as DrawingNdAreaInsertNeedlesViewModel;
        }
    }

    /// <summary>
    /// The generic GetDrawingViewModel&lt;T&gt; has no case for IDrawing2InsertModuleInMa, so this
    /// view model is reachable only through this property or, once created, through the tool-kind
    /// lookups.
    /// </summary>
    public IDrawingNdAreaInsertModuleInMaViewModel DrawingNdAreaInsertModuleInMaViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.InsertModuleInMa))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2InsertModuleInMa>();
                this.drawingViewModels[DrawingToolKind.InsertModuleInMa] = new DrawingNdAreaInsertModuleInMaViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.InsertModuleInMa] as DrawingNdAreaInsertModuleInMaViewModel;
        }
    }

    public IDrawingNdAreaInsertRowsViewModel DrawingNdAreaInsertRowsViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.InsertRows))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2InsertRows>();
                this.drawingViewModels[DrawingToolKind.InsertRows] = new DrawingNdAreaInsertRowsViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.InsertRows] as DrawingNdAreaInsertRowsViewModel;
        }
    }

    /// <summary>
    /// The line, move, copy, pencil and shape tools below follow the same create-on-first-read
    /// pattern, each with its own DrawingToolKind key.
    /// </summary>
    public IDrawingNdAreaLineViewModel DrawingNdAreaLineViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Line))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Line>();
                this.drawingViewModels[DrawingToolKind.Line] = new DrawingNdAreaLineViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Line] as DrawingNdAreaLineViewModel;
        }
    }

    public IDrawingNdAreaMoveShapeViewModel DrawingNdAreaMoveShapeViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.MoveShape))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2MoveShape>();
                this.drawingViewModels[DrawingToolKind.MoveShape] = new DrawingNdAreaMoveShapeViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.MoveShape] as DrawingNdAreaMoveShapeViewModel;
        }
    }

    public IDrawingNdAreaMoveViewModel DrawingNdAreaMoveViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Move))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Move>();
                this.drawingViewModels[DrawingToolKind.Move] = new DrawingNdAreaMoveViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Move] as DrawingNdAreaMoveViewModel;
        }
    }

    public IDrawingNdAreaMultiCopyViewModel DrawingNdAreaMultiCopyViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.MultiCopy))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2MultiCopy>();
                this.drawingViewModels[DrawingToolKind.MultiCopy] = new DrawingNdAreaMultiCopyViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.MultiCopy] as DrawingNdAreaMultiCopyViewModel;
        }
    }

    /// <summary>
    /// Stored under DrawingToolKind.Pen, although the drawing interface resolved for it is
    /// IDrawing2Pencil.
    /// </summary>
    public IDrawingNdAreaPencilViewModel DrawingNdAreaPencilViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Pen))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Pencil>();
                this.drawingViewModels[DrawingToolKind.Pen] = new DrawingNdAreaPencilViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Pen] as DrawingNdAreaPencilViewModel;
        }
    }

    public IDrawingNdAreaPolygonViewModel DrawingNdAreaPolygonViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Polygon))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Polygon>();
                this.drawingViewModels[DrawingToolKind.Polygon] = new DrawingNdAreaPolygonViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Polygon] as DrawingNdAreaPolygonViewModel;
        }
    }

    /// <summary>
    /// The rectangle view model is also the fallback result of both obsolete lookup methods, so
    /// reading them can create it even if the rectangle tool itself is never used.
    /// </summary>
    public IDrawingNdAreaRectangleViewModel DrawingNdAreaRectangleViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Rectangle))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Rectangle>();
                this.drawingViewModels[DrawingToolKind.Rectangle] = new DrawingNdAreaRectangleViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Rectangle] as DrawingNdAreaRectangleViewModel;
        }
    }

    public IDrawingNdAreaRotateViewModel DrawingNdAreaRotateViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Rotate))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Rotate>();
                this.drawingViewModels[DrawingToolKind.Rotate] = new DrawingNdAreaRotateViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Rotate] as DrawingNdAreaRotateViewModel;
        }
    }

    public IDrawingNdAreaRotateSelectionViewModel DrawingNdAreaRotateSelectionViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.RotateSelection))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2RotateSelection>();
                this.drawingViewModels[DrawingToolKind.RotateSelection] = new DrawingNdAreaRotateSelectionViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.RotateSelection] as DrawingNdAreaRotateSelectionViewModel;
        }
    }

    public IDrawingNdAreaScaleViewModel DrawingNdAreaScaleViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Scale))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Scale>();
                this.drawingViewModels[DrawingToolKind.Scale] = new DrawingNdAreaScaleViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Scale] as DrawingNdAreaScaleViewModel;
        }
    }

    public IDrawingNdAreaScaleSelectionViewModel DrawingNdAreaScaleSelectionViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.ScaleSelection))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2ScaleSelection>();
                this.drawingViewModels[DrawingToolKind.ScaleSelection] = new DrawingNdAreaScaleSelectionViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.ScaleSelection] as DrawingNdAreaScaleSelectionViewModel;
        }
    }

    public IDrawingNdAreaSplineViewModel DrawingNdAreaSplineViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Spline))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Spline>();
                this.drawingViewModels[DrawingToolKind.Spline] = new DrawingNdAreaSplineViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Spline] as DrawingNdAreaSplineViewModel;
        }
    }

    public IDrawingNdAreaSprayCanViewModel DrawingNdAreaSprayCanViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.SprayCan))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2SprayCan>();
                this.drawingViewModels[DrawingToolKind.SprayCan] = new DrawingNdAreaSprayCanViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.SprayCan] as DrawingNdAreaSprayCanViewModel;
        }
    }

    /// <summary>
    /// The text view model is also created and updated by
    /// SetStitchDensityOfAllSupportingDrawingViewModels, which sets its ScaleFactorY and stitch
    /// density selection.
    /// </summary>
    public IDrawingNdAreaTextViewModel DrawingNdAreaTextViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.Text))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2Text>();
                this.drawingViewModels[DrawingToolKind.Text] = new DrawingNdAreaTextViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.Text] as DrawingNdAreaTextViewModel;
        }
    }

    /// <summary>
    /// Last of the NdArea tools; it is cached under DrawingToolKind.SuspendInsert and handled like
    /// the others by SaveAllOptions and ChangeLanguage once created.
    /// </summary>
    public IDrawingNdAreaSuspendInsertViewModel DrawingNdAreaSuspendInsertViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.SuspendInsert))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2SuspendInsert>();
                this.drawingViewModels[DrawingToolKind.SuspendInsert] = new DrawingNdAreaSuspendInsertViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.SuspendInsert] as DrawingNdAreaSuspendInsertViewModel;
        }
    }

    #endregion

    /// <summary>
    /// Maps a drawing interface type to its view model by reading the matching property, so a call
    /// can create that view model as a side effect.
    /// </summary>
    [Obsolete]
    public IDrawingNdAreaBaseViewModel<T> GetDrawingViewModel<T>() where T : IDrawing2
    {
        // The comparisons test type equality only. A T that merely derives from or implements one
        // of the listed interfaces matches no case and drops to the default branch.
        var type = typeof(T);
        switch (type)
        {
            case var _ when type == typeof(IDrawing2Circle):
                // The result is cast through object before the generic interface cast. That cast
                // throws InvalidCastException at run time if the view model does not implement
                // IDrawingNdAreaBaseViewModel<T> for this T.
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaCircleViewModel;
            case var _ when type == typeof(IDrawing2DeleteNeedles):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaDeleteNeedlesViewModel;
            case var _ when type == typeof(IDrawing2DeleteRows):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaDeleteRowsViewModel;
            case var _ when type == typeof(IDrawing2Filling):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaFillingViewModel;
            case var _ when type == typeof(IDrawing2FillingLine):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaFillingLineViewModel;
            case var _ when type == typeof(IDrawing2FillingManual):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaFillingManualViewModel;
            case var _ when type == typeof(IDrawing2FillingSelection):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaFillingSelectionViewModel;
            case var _ when type == typeof(IDrawing2InsertNeedles):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaInsertNeedlesViewModel;
            case var _ when type == typeof(IDrawing2InsertRows):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaInsertRowsViewModel;
            case var _ when type == typeof(IDrawing2Line):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaLineViewModel;
            case var _ when type == typeof(IDrawing2Move):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaMoveViewModel;
            case var _ when type == typeof(IDrawing2MoveShape):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaMoveShapeViewModel;
            case var _ when type == typeof(IDrawing2MultiCopy):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaMultiCopyViewModel;
            case var _ when type == typeof(IDrawing2Pencil):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaPencilViewModel;
            case var _ when type == typeof(IDrawing2Polygon):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaPolygonViewModel;
            case var _ when type == typeof(IDrawing2Rectangle):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaRectangleViewModel;
            case var _ when type == typeof(IDrawing2Rotate):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaRotateViewModel;
            case var _ when type == typeof(IDrawing2RotateSelection):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaRotateSelectionViewModel;
            case var _ when type == typeof(IDrawing2Scale):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaScaleViewModel;
            case var _ when type == typeof(IDrawing2ScaleSelection):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaScaleSelectionViewModel;
            case var _ when type == typeof(IDrawing2Spline):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaSplineViewModel;
            case var _ when type == typeof(IDrawing2SprayCan):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaSprayCanViewModel;
            case var _ when type == typeof(IDrawing2Text):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaTextViewModel;
            case var _ when type == typeof(IDrawing2SuspendInsert):
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaSuspendInsertViewModel;
            // Any unlisted T, for example IDrawing2InsertModuleInMa or the CdArea and NdBarArea
            // drawings, gets the rectangle view model. The cast to IDrawingNdAreaBaseViewModel<T>
            // then succeeds only if the rectangle view model implements it for that T.
            default:
                return (IDrawingNdAreaBaseViewModel<T>)(object)this.DrawingNdAreaRectangleViewModel;
        }
    }


    /// <summary>
    /// Finds a cached NdArea view model whose ToolKind equals the drawing's, and never creates the
    /// matching one.
    /// </summary>
    [Obsolete]
    public IDrawingNdAreaBaseViewModel GetDrawingViewModelOfNdAreaIDrawingType(IDrawing2 drawing)
    {
        // ToArray takes a snapshot of the matching values before the search, and FirstOrDefault
        // returns the first match or null when no cached view model has that ToolKind.
        var drawingViewModel = this.drawingViewModels.Values
            .OfType<IDrawingNdAreaBaseViewModel>().ToArray()
            .FirstOrDefault(m => m.ToolKind == drawing.ToolKind);

        // If the tool's view model has not been read yet, or the cache holds nothing matching, the
        // rectangle view model is returned, and is created if needed.
        return drawingViewModel ?? this.DrawingNdAreaRectangleViewModel;
    }

    /// <summary>
    /// Pure cache lookup by tool kind with no creation, unlike the properties.
    /// </summary>
    public IDrawingBaseViewModel GetDrawingViewModel(DrawingToolKind drawingToolKind)
    {
        if (this.drawingViewModels.ContainsKey(drawingToolKind))
        {
            return this.drawingViewModels[drawingToolKind];
        }

        // Null means the matching property has not been read yet, so callers that need a
        // guaranteed instance must use the property instead.
        return null;
    }

    /// <summary>
    /// Reading the three properties below creates the rectangle, circle and text view models if
    /// they are missing, so this method always leaves those three in the cache. The hard casts to
    /// concrete classes throw InvalidCastException if a property ever returns a different
    /// implementation.
    /// </summary>
    public void SetStitchDensityOfAllSupportingDrawingViewModels(double drawingScaleFactorY, ITableItemRefStitchDensity stitchDensityItem)
    {
        // Set ScaleFactorY for all updatable viewmodels
        ((DrawingNdAreaRectangleViewModel)this.DrawingNdAreaRectangleViewModel).ScaleFactorY = drawingScaleFactorY;
        ((DrawingNdAreaCircleViewModel)this.DrawingNdAreaCircleViewModel).ScaleFactorY = drawingScaleFactorY;
        ((DrawingNdAreaTextViewModel)this.DrawingNdAreaTextViewModel).ScaleFactorY = drawingScaleFactorY;

        // set current stitch density item in Text Drawing as well
        if (((DrawingNdAreaTextViewModel)this.DrawingNdAreaTextViewModel).StitchDensityItems != null)
        {
            // Picks the wrapper whose DataItem is the given item; == on these interface-typed
            // values compares references. If none matches, StitchDensityItem is set to null. If
            // StitchDensityItems is null, the current selection is left unchanged.
            var item = ((DrawingNdAreaTextViewModel)this.DrawingNdAreaTextViewModel).StitchDensityItems
                ?.FirstOrDefault(m => m.DataItem == stitchDensityItem);
            ((DrawingNdAreaTextViewModel)this.DrawingNdAreaTextViewModel).StitchDensityItem = item;
        }
    }

    /// <summary>
    /// Saves options only for view models already created that implement
    /// IDrawingNdAreaBaseViewModel; tools never opened are skipped, and other cached view models
    /// are included only if they implement that interface.
    /// </summary>
    public void SaveAllOptions()
    {
        this.drawingViewModels.Values.OfType<IDrawingNdAreaBaseViewModel>().ForEach(m => m.SaveOptions());
    }

    /// <summary>
    /// The override does nothing: cached view models and their drawings stay in the dictionary and
    /// are not cleaned up here.
    /// </summary>
    public override void Cleanup()
    {
    }

    public override void ChangeLanguage()
    {
        // Passes the language change on to each cached view model derived from
        // RepositoryBindingBase; view models created later are not covered by this call.
        this.drawingViewModels.Values.OfType<RepositoryBindingBase>().ForEach(x => x.ChangeLanguage());
    }

    #region CdArea

    /// <summary>
    /// CdArea click-click tool view model, cached under its own DrawingToolKind like the NdArea
    /// tools. It is reachable through GetDrawingViewModel(DrawingToolKind) once created, but not
    /// through the generic lookup.
    /// </summary>
    public IDrawingCdAreaClickClickViewModel DrawingCdAreaClickClickViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.CdAreaClickClick))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2CdAreaClickClick>();
                this.drawingViewModels[DrawingToolKind.CdAreaClickClick] = new DrawingCdAreaClickClickViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.CdAreaClickClick] as DrawingCdAreaClickClickViewModel;
        }
    }


    /// <summary>
    /// Click-move counterpart in the CdArea. It resolves IDrawing2CdAreaClickMove on first read and
    /// returns the cached instance afterwards.
    /// </summary>
    public IDrawingCdAreaClickMoveViewModel DrawingCdAreaClickMoveViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.CdAreaClickMove))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2CdAreaClickMove>();
                this.drawingViewModels[DrawingToolKind.CdAreaClickMove] = new DrawingCdAreaClickMoveViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.CdAreaClickMove] as DrawingCdAreaClickMoveViewModel;
        }
    }

    #endregion

    #region NdBarArea

    /// <summary>
    /// NdBarArea click-click tool view model. It uses the same lazy create-then-cache steps, keyed
    /// by DrawingToolKind.NdBarAreaClickClick.
    /// </summary>
    public IDrawingNdBarAreaClickClickViewModel DrawingNdBarAreaClickClickViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.NdBarAreaClickClick))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2NdBarAreaClickClick>();
                this.drawingViewModels[DrawingToolKind.NdBarAreaClickClick] = new DrawingNdBarAreaClickClickViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.NdBarAreaClickClick] as DrawingNdBarAreaClickClickViewModel;
        }
    }


    /// <summary>
    /// Click-move tool for the NdBar area, cached under NdBarAreaClickMove. Like the other
    /// non-NdArea tools, it falls to the rectangle default in GetDrawingViewModel&lt;T&gt;.
    /// </summary>
    public IDrawingNdBarAreaClickMoveViewModel DrawingNdBarAreaClickMoveViewModel
    {
        get
        {
            if (!this.drawingViewModels.ContainsKey(DrawingToolKind.NdBarAreaClickMove))
            {
                var drawing = DependencyInjectionFactory.GetInstance<IDrawing2NdBarAreaClickMove>();
                this.drawingViewModels[DrawingToolKind.NdBarAreaClickMove] = new DrawingNdBarAreaClickMoveViewModel(drawing);
            }

            return this.drawingViewModels[DrawingToolKind.NdBarAreaClickMove] as DrawingNdBarAreaClickMoveViewModel;
        }
    }

    #endregion
}
