#region Using Directives

using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

#endregion

namespace Phx.Components.Data.PatternData.Diamond;

/// <summary>
/// The fixed GUID identifies this contract for COM interop, so it must stay the same for existing
/// consumers.
/// </summary>
[Guid("09C37288-0854-4473-ACA0-115F095090DD")]
public interface ISingleDiamondData : IDataContractRef
{
    /// <summary>
    /// The five plain colours cover the four diamond quarters and the centre; they pair with the Na
    /// properties below.
    /// </summary>
    Key16 ColorLeftUp { get; set; }
    Key16 ColorLeftDown { get; set; }
    Key16 ColorRightUp { get; set; }
    Key16 ColorRightDown { get; set; }
    Key16 ColorCenter { get; set; }
    /// <summary>
    /// Every needle action comes in a front and a Rear variant, one for each needle bed position of
    /// the same cell part.
    /// </summary>
    NeedleActionId NaLeftUp { get; set; }
    NeedleActionId NaLeftUpRear { get; set; }
    NeedleActionId NaLeftDown { get; set; }
    NeedleActionId NaLeftDownRear { get; set; }
    NeedleActionId NaRightUp { get; set; }
    NeedleActionId NaRightUpRear { get; set; }
    NeedleActionId NaRightDown { get; set; }
    NeedleActionId NaRightDownRear { get; set; }
    NeedleActionId NaCenter { get; set; }
    NeedleActionId NaCenterRear { get; set; }

    /// <summary>
    /// Gets or sets the left part of first fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdLeftUpperFirst { get; set; }

    /// <summary>
    /// Gets or sets the left part of second fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdLeftUpperSecond { get; set; }


    /// <summary>
    /// Gets or sets the left part of first color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorLeftUpperFirst { get; set; }

    /// <summary>
    /// Gets or sets the left part of second color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorLeftUpperSecond { get; set; }

    /// <summary>
    /// Gets or sets the left part of first NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaLeftUpperFirst { get; set; }

    /// <summary>
    /// Rear counterpart of NaLeftUpperFirst; set the two together when changing the front action.
    /// </summary>
    NeedleActionId NaLeftUpperFirstRear { get; set; }

    /// <summary>
    /// Gets or sets the left part of second NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaLeftUpperSecond { get; set; }

    /// <summary>
    /// Rear counterpart of NaLeftUpperSecond.
    /// </summary>
    NeedleActionId NaLeftUpperSecondRear { get; set; }


    /// <summary>
    /// Gets or sets the left part of first fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdLeftLowerFirst { get; set; }

    /// <summary>
    /// Gets or sets the left part of second fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdLeftLowerSecond { get; set; }


    /// <summary>
    /// Gets or sets the left part of first color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorLeftLowerFirst { get; set; }

    /// <summary>
    /// Gets or sets the left part of second color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorLeftLowerSecond { get; set; }

    /// <summary>
    /// Gets or sets the left part of first NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaLeftLowerFirst { get; set; }

    /// <summary>
    /// Rear counterpart of NaLeftLowerFirst.
    /// </summary>
    NeedleActionId NaLeftLowerFirstRear { get; set; }

    /// <summary>
    /// Gets or sets the left part of second NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaLeftLowerSecond { get; set; }

    /// <summary>
    /// Rear counterpart of NaLeftLowerSecond.
    /// </summary>
    NeedleActionId NaLeftLowerSecondRear { get; set; }



    /// <summary>
    /// Gets or sets the center part of first fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdCenterFirst { get; set; }

    /// <summary>
    /// Gets or sets the center part of second fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdCenterSecond { get; set; }


    /// <summary>
    /// Gets or sets the center part of first color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorCenterFirst { get; set; }

    /// <summary>
    /// Gets or sets the center part of second color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorCenterSecond { get; set; }


    /// <summary>
    /// Gets or sets the right part of first color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorCenterRightFirst { get; set; }

    /// <summary>
    /// Gets or sets the right part of second color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorCenterRightSecond { get; set; }


    /// <summary>
    /// Gets or sets the left part of first color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorCenterLeftFirst { get; set; }

    /// <summary>
    /// Gets or sets the left part of second color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorCenterLeftSecond { get; set; }



    /// <summary>
    /// Gets or sets the center part of first NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaCenterFirst { get; set; }

    /// <summary>
    /// Rear counterpart of NaCenterFirst.
    /// </summary>
    NeedleActionId NaCenterFirstRear { get; set; }

    /// <summary>
    /// Gets or sets the center part of second NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaCenterSecond { get; set; }

    /// <summary>
    /// Rear counterpart of NaCenterSecond.
    /// </summary>
    NeedleActionId NaCenterSecondRear { get; set; }




    /// <summary>
    /// Gets or sets the right part of first fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdRightUpperFirst { get; set; }

    /// <summary>
    /// Gets or sets the right part of second fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdRightUpperSecond { get; set; }


    /// <summary>
    /// Gets or sets the right part of first color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorRightUpperFirst { get; set; }

    /// <summary>
    /// Gets or sets the right part of second color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorRightUpperSecond { get; set; }

    /// <summary>
    /// Gets or sets the right part of first NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaRightUpperFirst { get; set; }

    /// <summary>
    /// Rear counterpart of NaRightUpperFirst.
    /// </summary>
    NeedleActionId NaRightUpperFirstRear { get; set; }

    /// <summary>
    /// Gets or sets the right part of second NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaRightUpperSecond { get; set; }

    /// <summary>
    /// Rear counterpart of NaRightUpperSecond.
    /// </summary>
    NeedleActionId NaRightUpperSecondRear { get; set; }


    /// <summary>
    /// Gets or sets the right part of first fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdRightLowerFirst { get; set; }

    /// <summary>
    /// Gets or sets the right part of second fancy stitch for "Fancy Fair Isle" technics.
    /// </summary>
    UnionKeKeyOrId FancyStitchIdRightLowerSecond { get; set; }


    /// <summary>
    /// Gets or sets the right part of first color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorRightLowerFirst { get; set; }

    /// <summary>
    /// Gets or sets the right part of second color for "Fancy Fair Isle" technics.
    /// </summary>
    Key16 ColorRightLowerSecond { get; set; }

    /// <summary>
    /// Gets or sets the right part of first NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaRightLowerFirst { get; set; }

    /// <summary>
    /// Rear counterpart of NaRightLowerFirst.
    /// </summary>
    NeedleActionId NaRightLowerFirstRear { get; set; }

    /// <summary>
    /// Gets or sets the right part of second NeedleActionIdForFancyFairIsle for "Fancy Fair Isle" technics.
    /// </summary>
    NeedleActionId NaRightLowerSecond { get; set; }

    /// <summary>
    /// Rear counterpart of NaRightLowerSecond.
    /// </summary>
    NeedleActionId NaRightLowerSecondRear { get; set; }

    /// <summary>
    /// Gets or sets the center part of any fancy stitch for "Fancy Fair Isle" technics (right-side).
    /// </summary>
    UnionKeKeyOrId FancyStitchBreak { get; set; }





    /// <summary>
    /// Takes its colours from a whole IDiamondData; SetColorToIDiamondData writes them in the
    /// opposite direction.
    /// </summary>
    void SetColor(IDiamondData srcDiamondData);
    /// <summary>
    /// Sets the one colour slot selected by the DiamondDataArray value, leaving the other slots
    /// alone.
    /// </summary>
    void SetColor(DiamondDataArray eDiamondData, Key16 color);
    /// <summary>
    /// Compares stored values rather than references, so two separate instances with the same
    /// content count as equal.
    /// </summary>
    bool AreValueEqual(ISingleDiamondData other);
    /// <summary>
    /// Copies this cell's values into target; the direction is source to target, not the reverse.
    /// </summary>
    void CopyTo(ISingleDiamondData target);
    void Init();
    void Set(IDiamondData diamondData);
    void UpdateDiamondData(ISingleDiamondData srcSingleDiamondData);
    /// <summary>
    /// Takes over only the colours related to yarn carriers, unlike UpdateDiamondData, which takes
    /// over the whole cell.
    /// </summary>
    void UpdateDiamondDataYarnCarrierColors(ISingleDiamondData srcSingleDiamondData);
    void SetColorToIDiamondData(IDiamondData targetDiamondData);
}
