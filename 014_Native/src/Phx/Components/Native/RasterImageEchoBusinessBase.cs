/*
 * Shared base for raster image echo calculation. It keeps the drawing attributes and needle bed
 * passed to SetDrawingAttributes, answers the delete questions from those attributes, and owns
 * native buffers and states that subclasses fill. Subclasses supply the drawing, the echo
 * calculation and the active state. All native memory is released once through Cleanup, reached
 * from Dispose() or else from the finalizer, which also writes a trace line. SetDrawingAttributes
 * must run before any of the Is... properties, because the constructor leaves the attribute
 * dictionary unset and each getter dereferences it.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native;

public abstract class RasterImageEchoBusinessBase : IRasterImageEchoBusinessBase
{
    /// <summary>
    /// Unset until SetDrawingAttributes, so the delete properties fail if they are read before that
    /// call.
    /// </summary>
    protected IDictionaryDrawingAttributes drawingAttributes;
    protected Stopwatch echoCreationMeasure;
    /// <summary>
    /// Native array paired with needleDataInfoCount; Cleanup frees it and resets the count to 0.
    /// </summary>
    protected unsafe NeedleDataInfo* needleDataInfos;
    protected int needleDataInfoCount;
    /// <summary>
    /// Native arrays paired with their counts, freed and reset to 0 together in Cleanup.
    /// </summary>
    protected unsafe CSMControlDataKind* controlDataInfos;
    protected int controlDataInfoCount;
    protected unsafe CSMControlDataKind* columnControlDataInfos;
    protected int columnControlDataInfoCount;
    protected CSMSelectionKindAdvanced Selection;
    protected bool isDisposed;
    /// <summary>
    /// Owned native control data of 904 bytes each; Cleanup destroys each one before deleting it.
    /// </summary>
    protected unsafe CControlData* controlDataInDrawingAttributes;
    protected unsafe CControlData* columnControlDataInDrawingAttributes;
    protected IPatternElementData? patternElementToLocalize;
    /// <summary>
    /// Owned native states of 120 bytes each, destroyed and deleted in Cleanup.
    /// </summary>
    protected unsafe CNativeState* patternElementState;
    protected ElementInsertFlags forcedInsertFlagsForPatternElement;
    protected IDrawingAttributeKnittingElement? drawingAttributeKnittingElementToLocalize;
    protected unsafe CNativeState* knittingElementState;
    protected IColorArrangementData? colorArrangeElementToLocalize;
    protected int indexOfColorArrangeElement;
    protected IModuleArrangementData? moduleArrangeElementToLocalize;
    protected int indexOfModuleArrangeElement;
    protected InsertNeedleBedType insertNeedleBed;
    protected IModuleData? shapeKnittingElementToLocalize;
    protected int indexOfShapeKnittingElement;
    protected IModuleData? jacquardKnittingElementToLocalize;
    protected int indexOfJacquardKnittingElement;
    protected CSMJacquardPictureSide jacquardPictureSide;
    /// <summary>
    /// Raised through raise_HitPointRasterCreated with a sender and an integer.
    /// </summary>
    public virtual event EventHandler<int>? HitPointRasterCreated;

    public virtual IDictionaryDrawingAttributes DrawingAttributes => drawingAttributes;

    public bool IsDeleteFormFlags
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // DrawingAttributeKind.ShapeAttribute holds the form needle data (other version: DeleteForm).
            if (drawingAttributes.ContainsKey(DrawingAttributeKind.ShapeAttribute) && drawingAttributes[DrawingAttributeKind.ShapeAttribute] is IDrawingAttributeFormNeedleData drawingAttributeFormNeedleData)
            {
                bool doDelete = drawingAttributeFormNeedleData.DoDelete;
                // KeepAlive keeps this object from being finalized, and its native data from being
                // freed, while the member still runs; the other members end with the same call for
                // that reason.
                GC.KeepAlive(this);
                return doDelete;
            }

            // A missing entry, or an entry of another type, counts as nothing to delete.
            GC.KeepAlive(this);
            return false;
        }
    }

    public bool IsDeleteSystemModification
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // other version: DrawingAttributeKind.SystemModificationNeedleData
            if (drawingAttributes.ContainsKey(DrawingAttributeKind.SystemModification) && drawingAttributes[DrawingAttributeKind.SystemModification] is IDrawingAttributeSystemModificationNeedleData drawingAttributeSystemModificationNeedleData)
            {
                bool doDelete = drawingAttributeSystemModificationNeedleData.DoDelete;
                GC.KeepAlive(this);
                return doDelete;
            }

            // With no system modification attribute of the expected type, nothing is deleted.
            GC.KeepAlive(this);
            return false;
        }
    }

    /// <summary>
    /// True only when deletion is requested and at least one of front or rear needle action is not
    /// Undefined (no action shown), so a delete with both hidden is not selective.
    /// </summary>
    public bool IsSelectiveDeleteNeedleAction
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            if (drawingAttributes.ContainsKey(DrawingAttributeKind.NeedleActions) && drawingAttributes[DrawingAttributeKind.NeedleActions] is IDrawingAttributeNeedleActions { DoDelete: true } drawingAttributeNeedleActions && (drawingAttributeNeedleActions.NeedleActionFront != NeedleActionId.Undefined || drawingAttributeNeedleActions.NeedleActionRear != NeedleActionId.Undefined)) // other version: NoDisplay
            {
                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }
    }

    /// <summary>
    /// Keeps the attributes and the needle bed that the next echo is calculated with.
    /// </summary>
    public virtual void SetDrawingAttributes(IDictionaryDrawingAttributes attributes, IDrawingAttributeInsertMode insertMode, InsertNeedleBedType needleBedType, IStateDataBase targetState)
    {
        // The dictionary is held by reference, so later changes to it show up in the delete
        // properties.
        drawingAttributes = attributes;
        insertNeedleBed = needleBedType;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Each subclass builds the proxy; the caller must dispose it to free the native insert
    /// information it carries.
    /// </summary>
    public abstract IRasterImageEchoProxy CalculateEchoForRasterImage(InsertExtensionMode insertExtensionMode, IDrawingAttributeInsertMode insertMode, int horizontalStateOffset);

    /// <summary>
    /// Frees each owned native block in turn. Every branch checks for null and nulls the pointer
    /// afterwards, so a second call does nothing and a partly filled object is handled.
    /// </summary>
    private unsafe void Cleanup()
    {
        if (patternElementState != null)
        {
            // The native destructor runs first, then the memory is returned with the struct size
            // of 120 bytes; in the reverse order the destructor would run on freed memory.
            NativeModule.DestroyNativeState(patternElementState);
            NativeModule.Delete(patternElementState, 120uL);

            patternElementState = null;
        }

        if (knittingElementState != null)
        {
            NativeModule.DestroyNativeState(knittingElementState);
            NativeModule.Delete(knittingElementState, 120uL);

            knittingElementState = null;
        }

        if (controlDataInDrawingAttributes != null)
        {
            NativeModule.DestroyControlData(controlDataInDrawingAttributes);
            NativeModule.Delete(controlDataInDrawingAttributes, 904uL);

            controlDataInDrawingAttributes = null;
        }

        if (columnControlDataInDrawingAttributes != null)
        {
            NativeModule.DestroyControlData(columnControlDataInDrawingAttributes);
            NativeModule.Delete(columnControlDataInDrawingAttributes, 904uL);

            columnControlDataInDrawingAttributes = null;
        }

        // Plain arrays are deleted without a destroy call, and the count goes back to 0 so pointer
        // and length stay in step.
        if (needleDataInfos != null)
        {
            NativeModule.Delete(needleDataInfos, 16uL);
            needleDataInfos = null;
            needleDataInfoCount = 0;
        }

        if (controlDataInfos != null)
        {
            NativeModule.Delete(controlDataInfos, 4uL);
            controlDataInfos = null;
            controlDataInfoCount = 0;
        }

        if (columnControlDataInfos != null)
        {
            NativeModule.Delete(columnControlDataInfos, 4uL);
            columnControlDataInfos = null;
            columnControlDataInfoCount = 0;
        }
    }

    /// <summary>
    /// Every native pointer starts null and every count 0, which Cleanup relies on;
    /// drawingAttributes is left unset here.
    /// </summary>
    public unsafe RasterImageEchoBusinessBase()
    {
        echoCreationMeasure = new Stopwatch();
        needleDataInfos = null;
        needleDataInfoCount = 0;
        controlDataInfos = null;
        controlDataInfoCount = 0;
        columnControlDataInfos = null;
        columnControlDataInfoCount = 0;
        Selection = default;
        isDisposed = false;
        controlDataInDrawingAttributes = null;
        columnControlDataInDrawingAttributes = null;
        patternElementToLocalize = null;
        patternElementState = null;
        forcedInsertFlagsForPatternElement = default;
        drawingAttributeKnittingElementToLocalize = null;
        knittingElementState = null;
        colorArrangeElementToLocalize = null;
        indexOfColorArrangeElement = 0;
        moduleArrangeElementToLocalize = null;
        indexOfModuleArrangeElement = 0;
        insertNeedleBed = default;
        shapeKnittingElementToLocalize = null;
        indexOfShapeKnittingElement = 0;
        jacquardKnittingElementToLocalize = null;
        indexOfJacquardKnittingElement = 0;
        jacquardPictureSide = default;
    }

    /// <summary>
    /// Runs only when Dispose() was never called, since Dispose() suppresses finalization.
    /// </summary>
    ~RasterImageEchoBusinessBase()
    {
        Dispose(false);
    }

    /// <summary>
    /// True (from Dispose()) runs Cleanup once, guarded by isDisposed. False (from the finalizer)
    /// traces the missing Dispose and then goes through Dispose(), so native data is still freed.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
        if (A_0)
        {
            if (!isDisposed)
            {
                Cleanup();
                isDisposed = true;
            }

            return;
        }

        if (!isDisposed)
        {
            string text = "::!RasterImageEchoBusinessBase without previous Dispose() !!!!!";
            // ToString() prefixes the message, which by default names the concrete subclass.
            Trace.WriteLine(ToString() + text);
        }

        // Re-enters with true, so Cleanup runs here as well; the extra SuppressFinalize during
        // finalization does no harm.
        Dispose();
        GC.KeepAlive(this);
    }

    public void Dispose()
    {
        Dispose(true);
        // SuppressFinalize stops the finalizer from running after the native data is already gone.
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// In the ND area subclass this is null when no drawing is attached.
    /// </summary>
    public abstract IStateDataBase? GetCurrentActiveState();

    [SpecialName]
    protected virtual void raise_HitPointRasterCreated(object obj, int i)
    {
        // The null-conditional invoke does nothing when there are no subscribers.
        this.HitPointRasterCreated?.Invoke(obj, i);
    }
}
