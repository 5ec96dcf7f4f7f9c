/*
 * Holds the spray-can drawing options and owns a natively allocated CNativeDrawingSprayCan. The
 * options are the two densities, the gradient mode, the thickness and how the selection is used.
 * The constructor allocates and constructs the native object, freeing it again if construction
 * throws. Dispose destructs and frees it on both the disposing and the finalizing path. Density
 * and thickness setters accept values only inside fixed ranges and otherwise keep the old value
 * silently. ResetAllGraspers flushes the native object before clearing the hit points and the base
 * graspers.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Business.Drawing;

namespace Phx.Components.Native.Drawing;
/// <summary>Calculates and draws a SprayCan.</summary>
public class Drawing2SprayCan
    : Drawing2, IDrawing2SprayCan
{
    #region Default values
    private bool Default_IsConsiderSelectionForUi = false;
    private ushort Default_Density1 = 50;
    private ushort Default_Density2 = 0;
    private GradientModeKind Default_GradientMode = GradientModeKind.RadialInwards;
    private SprayCanConsiderSelectionKind Default_ConsiderSelectionKindForCalculation /* other version: = SprayCanConsiderSelectionKind.Gradient */;
    private int Default_Thickness = 25;
    #endregion
    // Variables
    private bool isConsiderSelectionForUi;
    private ushort density1;
    private ushort density2;
    private GradientModeKind gradientMode;
    private SprayCanConsiderSelectionKind considerSelectionKindForCalculation;
    private int thickness;
    /// <summary>
    /// Native object owned by this instance. It is null before construction and after
    /// DestructAndDelete, which checks it, so a second call does nothing.
    /// </summary>
    private unsafe CNativeDrawingSprayCan* pNativeDrawingSprayCan = null;
    /// <summary>
    /// Accepted ranges are 1 to 999 for thickness and 0 to 100 for both densities; the defaults 25,
    /// 50 and 0 lie inside them.
    /// </summary>
    private int thicknessMin = 1,
        thicknessMax = 999,
        densityMin = 0,
        densityMax = 100;

    public Drawing2SprayCan()
        : base(DrawingToolKind.SprayCan)
    {
        isConsiderSelectionForUi = Default_IsConsiderSelectionForUi;
        density1 = Default_Density1;
        density2 = Default_Density2;
        gradientMode = Default_GradientMode;
        considerSelectionKindForCalculation = Default_ConsiderSelectionKindForCalculation;
        thickness = Default_Thickness;
        // Flag for the outer finally: if anything below throws, the base is disposed before the
        // exception leaves the constructor.
        var ilDidItHandleInit = false;
        try
        {
            unsafe
            {
                var nativeDrawingSprayCan = (CNativeDrawingSprayCan*)NativeMemory.Alloc(
                    (nuint)sizeof(CNativeDrawingSprayCan));
                var isConstructed = false;
                // If Construct throws, isConstructed stays false and the raw memory is freed, so
                // no half-built object is kept.
                try
                {
                    if (nativeDrawingSprayCan != null)
                        nativeDrawingSprayCan->Construct();
                    isConstructed = true;
                }
                finally
                {
                    if (!isConstructed)
                        NativeMemory.Free(nativeDrawingSprayCan);
                }
                // The pointer is stored only after construction has succeeded.
                pNativeDrawingSprayCan = nativeDrawingSprayCan;
            }
            ilDidItHandleInit = true;
        }
        finally
        {
            if (!ilDidItHandleInit)
                base.Dispose(true);
        }
    }
    /// <summary>Handles uninitializing of native C++ resources.</summary>
    private void DestructAndDelete()
    {
        unsafe
        {
            // Destructs before freeing, then clears the pointer so later calls skip it.
            var nativeDrawingSprayCan = pNativeDrawingSprayCan;
            if (nativeDrawingSprayCan != null)
            {
                nativeDrawingSprayCan->Destruct();
                NativeMemory.Free(nativeDrawingSprayCan);
                pNativeDrawingSprayCan = null;
            }
        }
    }
    /// <summary>
    /// Same steps as DestructAndDelete; this is the one Dispose calls when isDisposing is false.
    /// </summary>
    private void DestructAndDelete_Unmanaged()
    {
        unsafe
        {
            var nativeDrawingSprayCan = pNativeDrawingSprayCan;
            if (nativeDrawingSprayCan != null)
            {
                nativeDrawingSprayCan->Destruct();
                NativeMemory.Free(nativeDrawingSprayCan);
                pNativeDrawingSprayCan = null;
            }
        }
    }
    /***********************************************************************/
    #region Properties
    /***********************************************************************/
    /// <summary>Returns or sets whether the selection is considered in the user interface.</summary>
    public virtual bool IsConsiderSelectionForUi
    {
        // The MarshalAs attributes mark the bool as a one-byte value for interop.
        [return: MarshalAs(UnmanagedType.U1)]
        [System.Diagnostics.DebuggerStepThrough]
        get => isConsiderSelectionForUi;
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (isConsiderSelectionForUi != value)
            {
                isConsiderSelectionForUi = value;
                // Unlike the other spray-can options, this one also raises OnPropertyChanged.
                OnPropertyChanged(nameof(IsConsiderSelectionForUi));
                FireDrawingPropertyChanged(
                    Drawing2PropertyKind.SprayCan_IsConsiderSelectionForUi);
            }
        }
    }
    public virtual ushort Density1
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => density1;
        set
        {
            // Values above 100 are ignored without notice, e.g. 150 keeps the current density; a
            // ushort is never negative, so only the upper bound can reject.
            if (density1 != value
                && value >= densityMin && value <= densityMax)
            {
                density1 = value;
                FireDrawingPropertyChanged(
                    Drawing2PropertyKind.SprayCan_Density1);
            }
        }
    }
    public virtual ushort Density2
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => density2;
        set
        {
            // Same range rule as Density1.
            if (density2 != value
                && value >= densityMin && value <= densityMax)
            {
                density2 = value;
                FireDrawingPropertyChanged(
                    Drawing2PropertyKind.SprayCan_Density2);
            }
        }
    }
    public virtual GradientModeKind GradientMode
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => gradientMode;
        set
        {
            if (gradientMode != value)
            {
                gradientMode = value;
                FireDrawingPropertyChanged(
                   Drawing2PropertyKind.SprayCan_GradientMode);
            }
        }
    }
    public virtual SprayCanConsiderSelectionKind ConsiderSelectionKindForCalculation
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => considerSelectionKindForCalculation;
        set
        {
            if (considerSelectionKindForCalculation != value)
            {
                considerSelectionKindForCalculation = value;
                FireDrawingPropertyChanged(
                   Drawing2PropertyKind.SprayCan_ConsiderSelectionKindForCalculation);
            }
        }
    }
    public virtual int Thickness
    {
        [System.Diagnostics.DebuggerStepThrough]
        get => thickness;
        set
        {
            // Values outside 1 to 999 are ignored, e.g. 0 or 1000 keep the current thickness.
            if (thickness != value
                && value >= thicknessMin && value <= thicknessMax)
            {
                thickness = value;
                FireDrawingPropertyChanged(Drawing2PropertyKind.SprayCan_Thickness);
            }
        }
    }
    /***********************************************************************/
    #endregion
    /***********************************************************************/
    #region Methods
    /***********************************************************************/
    public override int MaxGraspers => Int32.MaxValue;

    public override bool HasFixedNumberOfGraspers => false;
    public override unsafe void ResetAllGraspers()
    {
        // The native object is flushed first, then the hit points are dropped and the base clears
        // the graspers.
        pNativeDrawingSprayCan->Flush();
        cloudOfPoints.HitPoints = null;
        base.ResetAllGraspers();
    }
    public override void ResetOptions()
    {
        // Restores all six options between BeginInit and EndInit; each setter fires only when its
        // value actually changes.
        BeginInit();
        IsConsiderSelectionForUi = Default_IsConsiderSelectionForUi;
        Density1 = Default_Density1;
        Density2 = Default_Density2;
        GradientMode = Default_GradientMode;
        Thickness = Default_Thickness;
        ConsiderSelectionKindForCalculation = Default_ConsiderSelectionKindForCalculation;
        EndInit();
    }
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool isDisposing)
    {
        // Both branches free the native object first and call the base Dispose in finally, so the
        // base runs even if destruction throws.
        if (isDisposing)
        {
            try
            {
                DestructAndDelete();
            } // End of try
            finally
            {
                base.Dispose(isDisposing);
            } // End of finally
        } // End of if (isDisposing)
        else
        {
            try
            { // NOTE: Only unmanaged resources here.
                DestructAndDelete_Unmanaged();
            } // End of try for unmanaged
            finally
            {
                base.Dispose(isDisposing);
            } // End of finally for unmanaged
        }
    }
    /***********************************************************************/
    #endregion
    /***********************************************************************/
} // End of class Drawing2SprayCan
