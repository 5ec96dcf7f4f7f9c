/*
 * Carries distortion override settings as a bindable object: float lengths, spring constants, step
 * sizes and z limits, plus int switches and counts. Each property stores into its own backing
 * field and calls OnAutoPropertyChanged on every assignment. There is no equality check, range
 * check or rule linking one field to another. OverrideSettingsGlobalCpp holds an instance of this
 * type through its OverrideSettingsDistortion property.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types;

/// <summary>
/// With no constructor or field initialisers, every switch reads 0 and every length or constant
/// reads 0.0f until a caller assigns it.
/// </summary>
public class OverrideSettingsDistortionCpp : BindingBase
{
    /// <summary>
    /// Four per-kind lengths are set independently; nothing ties them to each other or to
    /// MinFloatLength and LongFloatLength.
    /// </summary>
    private float loopWithKullierenLength;
    private float loopLength;
    private float tuckLength;
    private float floatLength;
    private float requiredMaxForce;
    /// <summary>
    /// No rule keeps minStepSize at or below initialStepSize, and neither value is forced to be
    /// positive.
    /// </summary>
    private float initialStepSize;
    private float minStepSize;
    private float springConstantBending;
    /// <summary>
    /// The collision constant is stored whether or not forceCollisionAcvtive is nonzero; switches
    /// and constants never clear each other.
    /// </summary>
    private float sprintConstantCollision;
    private float springConstantPushing;
    private float springConstantPulling;
    private float longFloatLength;
    private float minPointLineDist;
    private float extraStitchLength;
    private float minFloatLength;
    private float maxFloatStealLength;
    /// <summary>
    /// Switch-like settings are ints, not bools, so any int value is accepted and passed on as
    /// given.
    /// </summary>
    private int readBack;
    private int stitchLengthEdgeExtent;
    private int stitchLengthTensionExtent;
    private int stitchLengthStealFloatLength;
    private int forceBendingActive;
    private int forceCollisionAcvtive;
    private int forcePushingActive;
    private int forcePullingActive;
    private int forcePullingFloatActive;
    private int adaptiveStepSizeActive;
    /// <summary>
    /// gPUInnerLoops is stored regardless of gPUCalculationActive, so turning the switch to 0
    /// leaves the loop count untouched.
    /// </summary>
    private int gPUCalculationActive;
    private int gPUInnerLoops;
    private float extraStitchLengthBedTransition;
    private int stitchLengthDistributeLoopCount;
    /// <summary>
    /// These three transfer settings are independent floats, and no ordering or range among them is
    /// enforced.
    /// </summary>
    private float stitchLengthDistributeMinForceDiffToTransfer;
    private float stitchLengthDistributeFactorToTransfer;
    private float stitchLengthDistributeMaxToTransferFactor;
    private int relaxRange;
    /// <summary>
    /// readBackZ, zLoopCount, caluculateZ and the z float limits are separate fields; setting
    /// caluculateZ to 0 neither clears nor locks the others.
    /// </summary>
    private int readBackZ;
    private int zLoopCount;
    private float zForceConstant;
    private float zStepSize;
    /// <summary>
    /// zDiffMax, zDiffMaxCrosses and zDiffMaxOverlaps have no enforced ordering between them.
    /// </summary>
    private float zDiffMax;
    private int caluculateZ;
    private float zDiffMaxCrosses;
    private float zDiffMaxOverlaps;
    private float zMinForce;

    /// <summary>
    /// Like every setter in this class, assigning the current value again still calls
    /// OnAutoPropertyChanged.
    /// </summary>
    public float LoopWithKullierenLength
    {
        get => loopWithKullierenLength;
        set
        {
            loopWithKullierenLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float LoopLength
    {
        get => loopLength;
        set
        {
            loopLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float TuckLength
    {
        get => tuckLength;
        set
        {
            tuckLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float FloatLength
    {
        get => floatLength;
        set
        {
            floatLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float RequiredMaxForce
    {
        get => requiredMaxForce;
        set
        {
            requiredMaxForce = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// InitialStepSize and MinStepSize can be set in either order, since neither setter reads the
    /// other.
    /// </summary>
    public float InitialStepSize
    {
        get => initialStepSize;
        set
        {
            initialStepSize = value;
            OnAutoPropertyChanged();
        }
    }

    public float MinStepSize
    {
        get => minStepSize;
        set
        {
            minStepSize = value;
            OnAutoPropertyChanged();
        }
    }

    public float SpringConstantBending
    {
        get => springConstantBending;
        set
        {
            springConstantBending = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// A binding path must use this exact property name, which differs from the Spring prefix of
    /// its sibling properties.
    /// </summary>
    public float SprintConstantCollision
    {
        get => sprintConstantCollision;
        set
        {
            sprintConstantCollision = value;
            OnAutoPropertyChanged();
        }
    }

    public float SpringConstantPushing
    {
        get => springConstantPushing;
        set
        {
            springConstantPushing = value;
            OnAutoPropertyChanged();
        }
    }

    public float SpringConstantPulling
    {
        get => springConstantPulling;
        set
        {
            springConstantPulling = value;
            OnAutoPropertyChanged();
        }
    }

    public float LongFloatLength
    {
        get => longFloatLength;
        set
        {
            longFloatLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float MinPointLineDist
    {
        get => minPointLineDist;
        set
        {
            minPointLineDist = value;
            OnAutoPropertyChanged();
        }
    }

    public float ExtraStitchLength
    {
        get => extraStitchLength;
        set
        {
            extraStitchLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float MinFloatLength
    {
        get => minFloatLength;
        set
        {
            minFloatLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float MaxFloatStealLength
    {
        get => maxFloatStealLength;
        set
        {
            maxFloatStealLength = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Stored as a plain int; the class does not restrict it to 0 or 1.
    /// </summary>
    public int ReadBack
    {
        get => readBack;
        set
        {
            readBack = value;
            OnAutoPropertyChanged();
        }
    }

    public int StitchLengthEdgeExtent
    {
        get => stitchLengthEdgeExtent;
        set
        {
            stitchLengthEdgeExtent = value;
            OnAutoPropertyChanged();
        }
    }

    public int StitchLengthTensionExtent
    {
        get => stitchLengthTensionExtent;
        set
        {
            stitchLengthTensionExtent = value;
            OnAutoPropertyChanged();
        }
    }

    public int StitchLengthStealFloatLength
    {
        get => stitchLengthStealFloatLength;
        set
        {
            stitchLengthStealFloatLength = value;
            OnAutoPropertyChanged();
        }
    }

    public int ForceBendingActive
    {
        get => forceBendingActive;
        set
        {
            forceBendingActive = value;
            OnAutoPropertyChanged();
        }
    }

    public int ForceCollisionAcvtive
    {
        get => forceCollisionAcvtive;
        set
        {
            forceCollisionAcvtive = value;
            OnAutoPropertyChanged();
        }
    }

    public int ForcePushingActive
    {
        get => forcePushingActive;
        set
        {
            forcePushingActive = value;
            OnAutoPropertyChanged();
        }
    }

    public int ForcePullingActive
    {
        get => forcePullingActive;
        set
        {
            forcePullingActive = value;
            OnAutoPropertyChanged();
        }
    }

    public int ForcePullingFloatActive
    {
        get => forcePullingFloatActive;
        set
        {
            forcePullingFloatActive = value;
            OnAutoPropertyChanged();
        }
    }

    public int AdaptiveStepSizeActive
    {
        get => adaptiveStepSizeActive;
        set
        {
            adaptiveStepSizeActive = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// The property name begins with GPU, while its backing field begins with gPU.
    /// </summary>
    public int GPUCalculationActive
    {
        get => gPUCalculationActive;
        set
        {
            gPUCalculationActive = value;
            OnAutoPropertyChanged();
        }
    }

    public int GPUInnerLoops
    {
        get => gPUInnerLoops;
        set
        {
            gPUInnerLoops = value;
            OnAutoPropertyChanged();
        }
    }

    public float ExtraStitchLengthBedTransition
    {
        get => extraStitchLengthBedTransition;
        set
        {
            extraStitchLengthBedTransition = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// A count held as a signed int, so negative values are accepted and stored.
    /// </summary>
    public int StitchLengthDistributeLoopCount
    {
        get => stitchLengthDistributeLoopCount;
        set
        {
            stitchLengthDistributeLoopCount = value;
            OnAutoPropertyChanged();
        }
    }

    public float StitchLengthDistributeMinForceDiffToTransfer
    {
        get => stitchLengthDistributeMinForceDiffToTransfer;
        set
        {
            stitchLengthDistributeMinForceDiffToTransfer = value;
            OnAutoPropertyChanged();
        }
    }

    public float StitchLengthDistributeFactorToTransfer
    {
        get => stitchLengthDistributeFactorToTransfer;
        set
        {
            stitchLengthDistributeFactorToTransfer = value;
            OnAutoPropertyChanged();
        }
    }

    public float StitchLengthDistributeMaxToTransferFactor
    {
        get => stitchLengthDistributeMaxToTransferFactor;
        set
        {
            stitchLengthDistributeMaxToTransferFactor = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Stored as a signed int with no lower bound, so zero and negative values are kept.
    /// </summary>
    public int RelaxRange
    {
        get => relaxRange;
        set
        {
            relaxRange = value;
            OnAutoPropertyChanged();
        }
    }

    public int ReadBackZ
    {
        get => readBackZ;
        set
        {
            readBackZ = value;
            OnAutoPropertyChanged();
        }
    }

    public int ZLoopCount
    {
        get => zLoopCount;
        set
        {
            zLoopCount = value;
            OnAutoPropertyChanged();
        }
    }

    public float ZForceConstant
    {
        get => zForceConstant;
        set
        {
            zForceConstant = value;
            OnAutoPropertyChanged();
        }
    }

    public float ZStepSize
    {
        get => zStepSize;
        set
        {
            zStepSize = value;
            OnAutoPropertyChanged();
        }
    }

    public float ZDiffMax
    {
        get => zDiffMax;
        set
        {
            zDiffMax = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// A binding must use this spelling of the name, and the value is stored as any int.
    /// </summary>
    public int CaluculateZ
    {
        get => caluculateZ;
        set
        {
            caluculateZ = value;
            OnAutoPropertyChanged();
        }
    }

    public float ZDiffMaxCrosses
    {
        get => zDiffMaxCrosses;
        set
        {
            zDiffMaxCrosses = value;
            OnAutoPropertyChanged();
        }
    }

    public float ZDiffMaxOverlaps
    {
        get => zDiffMaxOverlaps;
        set
        {
            zDiffMaxOverlaps = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// The last z setting; like the rest, it notifies on every assignment and is never validated.
    /// </summary>
    public float ZMinForce
    {
        get => zMinForce;
        set
        {
            zMinForce = value;
            OnAutoPropertyChanged();
        }
    }
}
