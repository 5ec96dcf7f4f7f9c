/*
 * Declares memberless interfaces that give each process unit a type of its own to be requested by,
 * with a fixed Guid attribute on each that Type.GUID reports at run time. Nothing is implemented
 * here; each interface only names the base contracts it extends. Most extend
 * IProcessUnitTechnicBase and a few extend only IProcessUnitBase. IProcessUnitExpandCa,
 * IProcessUnitExpandNeedleActions and IProcessUnitSortRowsCpsDesign go through
 * IProcessUnitExpandBase instead.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Technic
{
    // The contracts of the process units that no file declares. Each one carries the id under which
    // DependencyInjectionFactory binds its class, and only the base contract of that class: Init
    // (IProcessUnitBase) and Start (IProcessUnitTechnicBase) are all the callers use through them.

    public interface IProcessUnitExpandBase : IProcessUnitBase
    {
    }

    /// <summary>
    /// IProcessUnitExpandBase carries no Guid of its own, so it serves only as the common base type
    /// of the expand units and is not one of the ids; ExpandCa is the first unit built on it.
    /// </summary>
    [Guid("8D897CB8-D458-49FF-A38A-7ACF5AC1AF8F")]
    public interface IProcessUnitExpandCa : IProcessUnitExpandBase, IProcessUnitBase
    {
    }

    /// <summary>
    /// Listing IProcessUnitBase next to IProcessUnitTechnicBase makes both contracts reachable
    /// through this one type without adding a member, so the declaration only fixes the id and the
    /// type.
    /// </summary>
    [Guid("90823CAB-BF2C-4291-9EC7-F7282D7B9F21")]
    public interface IProcessUnitKnitInOut : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("194206E7-0260-4D4E-9C5D-2916580A3756")]
    public interface IProcessUnitIntarsiaBorder : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("95E54ADB-64D3-4AAC-BBB4-343A56267F84")]
    public interface IProcessUnitBindingOff : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("990C0BDE-796F-4BE4-9FD5-1C4B9029D642")]
    public interface IProcessUnitKnitInBeforeStart : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("B8665E8B-0340-48AE-B698-29446A6E98A3")]
    public interface IProcessUnitClamp : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("F1FE6333-75C4-4BA5-A128-0943D85259D6")]
    public interface IProcessUnitInsertYarnCarrier : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("9805DD72-960D-48B0-ADD8-C618AC1D6823")]
    public interface IProcessUnitInsertJacquardTransition : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("A8D742DD-FFCC-44D5-99F8-BA8B9DBC1EE3")]
    public interface IProcessUnitAutomaticTransferCalculation : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("71364CB4-E424-4292-ACCE-4AC5F70EB1FD")]
    public interface IProcessUnitStrokeNumberCalculation : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    /// <summary>
    /// Like ExpandCa, this unit extends the expand base rather than the technic base.
    /// </summary>
    [Guid("8441CDE4-93ED-4370-8704-788C5FBA31AB")]
    public interface IProcessUnitExpandNeedleActions : IProcessUnitExpandBase, IProcessUnitBase
    {
    }

    [Guid("BBBA0E65-8865-4DA1-B2A8-EB166C14DC6A")]
    public interface IProcessUnitYGHome : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("90834E1E-3840-4FA2-A6D7-710DECCA7824")]
    public interface IProcessUnitWeftYarnFixation : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("026F164C-F440-42B3-8B44-4F53EF8C5ACC")]
    public interface IProcessUnitWarpSupport : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("1A081C73-1783-4307-94DC-C4897145DFEE")]
    public interface IProcessUnitTuckToFloatJacquard : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("EC3AC466-B1D2-43C7-A2A7-612B8E64C4BF")]
    public interface IProcessUnitStrokePreProcess : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    /// <summary>
    /// SortRowsCpsDesign extends the expand base, while SortRows just below extends the technic
    /// base, so the two sorting units are reached through different base contracts despite the
    /// shared name.
    /// </summary>
    [Guid("0E1F12F6-79CA-4963-8E5C-3C3361511756")]
    public interface IProcessUnitSortRowsCpsDesign : IProcessUnitExpandBase, IProcessUnitBase
    {
    }

    [Guid("436E0E1D-B1AD-4043-A6DD-AB8E373A2D24")]
    public interface IProcessUnitSortRows : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    /// <summary>
    /// Extends IProcessUnitBase alone, so this contract reaches none of the members of
    /// IProcessUnitTechnicBase; the same holds for ProtectionRows, CombineTransferRows,
    /// CheckYarnCarrierTrackAssignment, BorderTracking, BorderImprovement, AnalyzeSinFunctions and
    /// AdjustStitchLengths.
    /// </summary>
    [Guid("1894CBBF-6F41-427C-8193-C509FB4B1E55")]
    public interface IProcessUnitSortAdditionalTransfer : IProcessUnitBase
    {
    }

    [Guid("CF2E248F-3656-4C22-AD96-59BD4BB7EC1A")]
    public interface IProcessUnitProtectionRows : IProcessUnitBase
    {
    }

    [Guid("9657AF97-0204-4DFC-8A1F-2C4F69E5B8FA")]
    public interface IProcessUnitKnitToOppositeSide : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("E0260D2B-43ED-4FA1-B847-0EFEEDDF8476")]
    public interface IProcessUnitInitParameterTables : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("F46538C6-9DCE-4FF8-A6E1-88EB6661F694")]
    public interface IProcessUnitHandleWeftYarn : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("EE4BD6ED-7FD7-406E-BA3F-0D23794277DD")]
    public interface IProcessUnitEvaluateYcType : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("11591029-567D-491F-90EB-F97A22BA0E04")]
    public interface IProcessUnitEvaluateKeData : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("A7ED8516-15CB-412D-8608-5544CD4014B8")]
    public interface IProcessUnitEqualizeStrokeValues : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("2B0E767F-3B57-4185-BA32-AAE536151D5F")]
    public interface IProcessUnitCombineTransferRows : IProcessUnitBase
    {
    }

    [Guid("5126DB43-58FC-4DB8-B5F1-767B96F30D6E")]
    public interface IProcessUnitCombineCastOffAndTransfer : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("972C5113-2098-4089-ADB2-0287C856AF9B")]
    public interface IProcessUnitCombThread : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    /// <summary>
    /// CollisionCheck and the units above it keep the technic base, but the two border units that
    /// follow drop it.
    /// </summary>
    [Guid("4375A71D-9534-4894-AE98-579B66D02CD7")]
    public interface IProcessUnitCollisionCheck : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("924F04EF-0468-4A56-9194-94331647053D")]
    public interface IProcessUnitCheckYarnCarrierTrackAssignment : IProcessUnitBase
    {
    }

    [Guid("EB60363C-68D9-43E2-BB1C-C89311F379A6")]
    public interface IProcessUnitBorderTracking : IProcessUnitBase
    {
    }

    [Guid("110DE190-5D92-4389-97FC-8501247B9135")]
    public interface IProcessUnitBorderImprovement : IProcessUnitBase
    {
    }

    /// <summary>
    /// BorderFixation is the one border unit built on IProcessUnitTechnicBase; BorderTracking and
    /// BorderImprovement above extend only IProcessUnitBase.
    /// </summary>
    [Guid("C52CF048-C66C-442A-A5DE-6C2670891E9D")]
    public interface IProcessUnitBorderFixation : IProcessUnitTechnicBase, IProcessUnitBase
    {
    }

    [Guid("CBE34FC2-2744-4549-AB26-3AD0F22FD664")]
    public interface IProcessUnitAnalyzeSinFunctions : IProcessUnitBase
    {
    }

    [Guid("95AEC0FF-2D7C-4177-BE23-CC73B905639A")]
    public interface IProcessUnitAdjustStitchLengths : IProcessUnitBase
    {
    }
}
