/*
 * Holds the data for one knitting element as a bindable object. It covers int indices and offsets,
 * grid and row positions, int-valued flags, a 3D position, and distortion results such as desired
 * lengths, tensions and force vectors. Every scalar lives in a private backing field behind a
 * property whose setter stores the value and then calls OnAutoPropertyChanged from BindingBase.
 * Most setters do this on every assignment. The left/right head indices and the five loop/same-bed
 * booleans skip both the store and the call when the new value equals the current one. The four
 * Bezier flag objects and four force vectors are created with the instance and cannot be replaced.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types;

/// <summary>
/// There is no explicit constructor, so every int field starts at 0, every float at 0.0f and every
/// bool at false until assigned. A 0 read back cannot be told apart from an assigned 0.
/// </summary>
public class KnittingElementInformationCpp : BindingBase
{
    /// <summary>
    /// No field in this class is checked against another, so index-valued fields such as this one
    /// are stored exactly as the caller writes them, with no range or consistency check.
    /// </summary>
    private int keIndex;
    private int stitchGeometry;
    private int needleBed;
    private int positionNeedleBed;
    private int positionColumn;
    private int positionRow;
    private int positionVisualRow;
    /// <summary>
    /// These flags are ints rather than bools, so any int value, including negatives, is accepted
    /// and kept; nothing narrows them to 0 or 1.
    /// </summary>
    private int positionIsAdditional;
    private int positionIsDropped;
    /// <summary>
    /// Offsets are signed ints with no bound applied, so a negative or out-of-range offset is
    /// stored unchanged.
    /// </summary>
    private int knittingElementLeftNeighbourOffset;
    private int knittingElementRightNeighbourOffset;
    private int knittingElementTopIndex;
    private int knittingElementKullieren;
    private int knittingElementIsInFrontOfSomething;
    private int knittingElementIsInBehindSomething;
    private int knittingElementVerticalLeftRight;
    private int knittingElementIsLeft;
    private int knittingElementIsRight;
    private int knittingElementUpperNeighbourIndex;
    private int knittingElementLeftFloatIsSpecial;
    private int knittingElementConnectLeftKeWithFloatNot;
    private int knittingElementFirstLowerNeighbourIndex;
    private int knittingElementIsDropped;
    private int knittingElementEmptyFlag3;
    private int knittingElementLeftmostColumn;
    private int knittingElementEmptyFlag4;
    private int knittingElementColorIndex;
    private int knittingElementAction;
    private int knittingElementNumLowerNeighbours;
    private int distortionsStitchKeIndexFoot;
    private int distortionsStitchKeIndexHead;
    private int distortions_Stitch_keIndexLeftHead;
    private int distortions_Stitch_keIndexRightHead;
    /// <summary>
    /// These five bools and the two head index fields above are the only fields whose setters
    /// compare against the current value before storing.
    /// </summary>
    private bool distortions_Stitch_isLoop;
    private bool distortions_Stitch_isLeftLoop;
    private bool distortions_Stitch_isLeftSameBed;
    private bool distortions_Stitch_isRightLoop;
    private bool distortions_Stitch_isRightSameBed;
    private int distortionsStitchKeIndexLeftNeighbour;
    private int distortionsStitchKeIndexRightNeighbour;
    /// <summary>
    /// Desired lengths, tensions and norms are plain floats with no clamping, so zero, negative or
    /// non-finite values are stored as given.
    /// </summary>
    private float distortionsStitchDesiredLength;
    private float distortionsStitchDesiredLeftFloatLength;
    private float distortionsStitchDesiredRightFloatLength;
    private float distortionsStitchTension;
    private float distortionsMinTension;
    private float distortionsMaxTension;
    private float distortionsPointForceNorm;
    private float distortionsFootToHeadLength;
    private float positionX;
    private float positionY;
    private float positionZ;

    /// <summary>
    /// The setter has no equality check. Assigning KeIndex the value 5 twice calls
    /// OnAutoPropertyChanged twice, and listeners see a change both times.
    /// </summary>
    public int KeIndex
    {
        get => keIndex;
        set
        {
            keIndex = value;
            OnAutoPropertyChanged();
        }
    }

    public int StitchGeometry
    {
        get => stitchGeometry;
        set
        {
            stitchGeometry = value;
            OnAutoPropertyChanged();
        }
    }

    public int NeedleBed
    {
        get => needleBed;
        set
        {
            needleBed = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Stored independently of NeedleBed; setting one never updates the other.
    /// </summary>
    public int Position_NeedleBed
    {
        get => positionNeedleBed;
        set
        {
            positionNeedleBed = value;
            OnAutoPropertyChanged();
        }
    }

    public int Position_Column
    {
        get => positionColumn;
        set
        {
            positionColumn = value;
            OnAutoPropertyChanged();
        }
    }

    public int Position_Row
    {
        get => positionRow;
        set
        {
            positionRow = value;
            OnAutoPropertyChanged();
        }
    }

    public int Position_VisualRow
    {
        get => positionVisualRow;
        set
        {
            positionVisualRow = value;
            OnAutoPropertyChanged();
        }
    }

    public int Position_IsAdditional
    {
        get => positionIsAdditional;
        set
        {
            positionIsAdditional = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Independent of KnittingElement_isDropped; the two are never synchronised by this class.
    /// </summary>
    public int Position_IsDropped
    {
        get => positionIsDropped;
        set
        {
            positionIsDropped = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Position_X, Position_Y and Position_Z are separate properties, so moving a point takes three
    /// assignments and three notifications. A listener reacting to Position_X alone can see the new
    /// X with the old Y and Z.
    /// </summary>
    public float Position_X
    {
        get => positionX;
        set
        {
            positionX = value;
            OnAutoPropertyChanged();
        }
    }

    public float Position_Y
    {
        get => positionY;
        set
        {
            positionY = value;
            OnAutoPropertyChanged();
        }
    }

    public float Position_Z
    {
        get => positionZ;
        set
        {
            positionZ = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Left and right neighbour offsets are set one at a time, and neither setter reads or adjusts
    /// the other.
    /// </summary>
    public int KnittingElement_leftNeighbourOffset
    {
        get => knittingElementLeftNeighbourOffset;
        set
        {
            knittingElementLeftNeighbourOffset = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_rightNeighbourOffset
    {
        get => knittingElementRightNeighbourOffset;
        set
        {
            knittingElementRightNeighbourOffset = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_topIndex
    {
        get => knittingElementTopIndex;
        set
        {
            knittingElementTopIndex = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_kullieren
    {
        get => knittingElementKullieren;
        set
        {
            knittingElementKullieren = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_isInFrontOfSomething
    {
        get => knittingElementIsInFrontOfSomething;
        set
        {
            knittingElementIsInFrontOfSomething = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_isInBehindSomething
    {
        get => knittingElementIsInBehindSomething;
        set
        {
            knittingElementIsInBehindSomething = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_VerticalLeftRight
    {
        get => knittingElementVerticalLeftRight;
        set
        {
            knittingElementVerticalLeftRight = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_isLeft
    {
        get => knittingElementIsLeft;
        set
        {
            knittingElementIsLeft = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_isRight
    {
        get => knittingElementIsRight;
        set
        {
            knittingElementIsRight = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_upperNeighbourIndex
    {
        get => knittingElementUpperNeighbourIndex;
        set
        {
            knittingElementUpperNeighbourIndex = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_leftFloatIsSpecial
    {
        get => knittingElementLeftFloatIsSpecial;
        set
        {
            knittingElementLeftFloatIsSpecial = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_connectLeftKeWithFloatNot
    {
        get => knittingElementConnectLeftKeWithFloatNot;
        set
        {
            knittingElementConnectLeftKeWithFloatNot = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Stored separately from KnittingElement_numLowerNeighbours; a caller changing the count is
    /// responsible for keeping this index consistent with it.
    /// </summary>
    public int KnittingElement_firstLowerNeighbourIndex
    {
        get => knittingElementFirstLowerNeighbourIndex;
        set
        {
            knittingElementFirstLowerNeighbourIndex = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_isDropped
    {
        get => knittingElementIsDropped;
        set
        {
            knittingElementIsDropped = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_emptyFlag3
    {
        get => knittingElementEmptyFlag3;
        set
        {
            knittingElementEmptyFlag3 = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_leftmostColumn
    {
        get => knittingElementLeftmostColumn;
        set
        {
            knittingElementLeftmostColumn = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_emptyFlag4
    {
        get => knittingElementEmptyFlag4;
        set
        {
            knittingElementEmptyFlag4 = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_colorIndex
    {
        get => knittingElementColorIndex;
        set
        {
            knittingElementColorIndex = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_action
    {
        get => knittingElementAction;
        set
        {
            knittingElementAction = value;
            OnAutoPropertyChanged();
        }
    }

    public int KnittingElement_numLowerNeighbours
    {
        get => knittingElementNumLowerNeighbours;
        set
        {
            knittingElementNumLowerNeighbours = value;
            OnAutoPropertyChanged();
        }
    }

    public int Distortions_Stitch_keIndexFoot
    {
        get => distortionsStitchKeIndexFoot;
        set
        {
            distortionsStitchKeIndexFoot = value;
            OnAutoPropertyChanged();
        }
    }

    public int Distortions_Stitch_keIndexHead
    {
        get => distortionsStitchKeIndexHead;
        set
        {
            distortionsStitchKeIndexHead = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// The setter reads the current value through the getter and returns without storing or
    /// notifying when it equals value. For example, with a current value of 7, assigning 7 does
    /// nothing, while assigning 8 stores 8 and calls OnAutoPropertyChanged once.
    /// </summary>
    public int Distortions_Stitch_keIndexLeftHead
    {
        get => distortions_Stitch_keIndexLeftHead;
        set
        {
            if(Distortions_Stitch_keIndexLeftHead != value)
            {
                distortions_Stitch_keIndexLeftHead = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public int Distortions_Stitch_keIndexRightHead
    {
        get => distortions_Stitch_keIndexRightHead;
        set
        {
            if(Distortions_Stitch_keIndexRightHead != value)
            {
                distortions_Stitch_keIndexRightHead = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Uses the same compare-then-set pattern, so assigning false when the value is already false
    /// raises no notification.
    /// </summary>
    public bool Distortions_Stitch_isLoop
    {
        get => distortions_Stitch_isLoop;
        set
        {
            if(Distortions_Stitch_isLoop != value)
            {
                distortions_Stitch_isLoop = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool Distortions_Stitch_isLeftLoop
    {
        get => distortions_Stitch_isLeftLoop;
        set
        {
            if(Distortions_Stitch_isLeftLoop != value)
            {
                distortions_Stitch_isLeftLoop = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool Distortions_Stitch_isLeftSameBed
    {
        get => distortions_Stitch_isLeftSameBed;
        set
        {
            if(Distortions_Stitch_isLeftSameBed != value)
            {
                distortions_Stitch_isLeftSameBed = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool Distortions_Stitch_isRightLoop
    {
        get => distortions_Stitch_isRightLoop;
        set
        {
            if(Distortions_Stitch_isRightLoop != value)
            {
                distortions_Stitch_isRightLoop = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool Distortions_Stitch_isRightSameBed
    {
        get => distortions_Stitch_isRightSameBed;
        set
        {
            if(Distortions_Stitch_isRightSameBed != value)
            {
                distortions_Stitch_isRightSameBed = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Unlike the head indices just above, this setter and the ones after it notify on every
    /// assignment again, even when the value is unchanged.
    /// </summary>
    public int Distortions_Stitch_keIndexLeftNeighbour
    {
        get => distortionsStitchKeIndexLeftNeighbour;
        set
        {
            distortionsStitchKeIndexLeftNeighbour = value;
            OnAutoPropertyChanged();
        }
    }

    public int Distortions_Stitch_keIndexRightNeighbour
    {
        get => distortionsStitchKeIndexRightNeighbour;
        set
        {
            distortionsStitchKeIndexRightNeighbour = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// The desired-length floats are not compared before storing, so reassigning an identical float
    /// still notifies.
    /// </summary>
    public float Distortions_Stitch_desiredLength
    {
        get => distortionsStitchDesiredLength;
        set
        {
            distortionsStitchDesiredLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float Distortions_Stitch_desiredLeftFloatLength
    {
        get => distortionsStitchDesiredLeftFloatLength;
        set
        {
            distortionsStitchDesiredLeftFloatLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float Distortions_Stitch_desiredRightFloatLength
    {
        get => distortionsStitchDesiredRightFloatLength;
        set
        {
            distortionsStitchDesiredRightFloatLength = value;
            OnAutoPropertyChanged();
        }
    }

    public float Distortions_FootToHeadLength
    {
        get => distortionsFootToHeadLength;
        set
        {
            distortionsFootToHeadLength = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// These are get-only properties initialised once per instance, so the references never change
    /// and this class raises nothing for them. Edits made inside these objects do not pass through
    /// any setter of this class.
    /// </summary>
    public BezierPerPrimitiveDataCpp HeadFlags { get; } = new BezierPerPrimitiveDataCpp();
    public BezierPerPrimitiveDataCpp LeftFlags { get; } = new BezierPerPrimitiveDataCpp();
    public BezierPerPrimitiveDataCpp RightFlags { get; } = new BezierPerPrimitiveDataCpp();
    public BezierPerPrimitiveDataCpp FloatFlags { get; } = new BezierPerPrimitiveDataCpp();
    /// <summary>
    /// The force vectors are likewise fixed per instance; code that fills them writes into the
    /// existing objects rather than assigning new ones.
    /// </summary>
    public ExportVectorCpp Distortions_pointForce { get; } = new ExportVectorCpp();
    public ExportVectorCpp Distortions_headForce { get; } = new ExportVectorCpp();
    public ExportVectorCpp Distortions_leftForce { get; } = new ExportVectorCpp();
    public ExportVectorCpp Distortions_rightForce { get; } = new ExportVectorCpp();

    /// <summary>
    /// No relation is enforced among Distortions_stitchTension, Distortions_minTension and
    /// Distortions_maxTension. Min may exceed max, and the tension may lie outside both.
    /// </summary>
    public float Distortions_stitchTension
    {
        get => distortionsStitchTension;
        set
        {
            distortionsStitchTension = value;
            OnAutoPropertyChanged();
        }
    }

    public float Distortions_minTension
    {
        get => distortionsMinTension;
        set
        {
            distortionsMinTension = value;
            OnAutoPropertyChanged();
        }
    }

    public float Distortions_maxTension
    {
        get => distortionsMaxTension;
        set
        {
            distortionsMaxTension = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Stored apart from Distortions_pointForce, and nothing here recomputes it when that vector's
    /// contents change. The two agree only if the caller sets both.
    /// </summary>
    public float Distortions_pointForceNorm
    {
        get => distortionsPointForceNorm;
        set
        {
            distortionsPointForceNorm = value;
            OnAutoPropertyChanged();
        }
    }
}
