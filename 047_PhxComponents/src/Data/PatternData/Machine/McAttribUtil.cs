/*
 * Maps the text names and the numeric database ids of YcType found in machine data onto YcType
 * values; both lookups are pure and hold no state.
 */
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Machine;

internal static class McAttribUtil
{
    /// <summary>
    /// Matches the whole string exactly and case-sensitively, and several names share one result:
    /// "Int1_Var3" and "Int1_Coarse" both give Intarsia1, and "BMS_Normal_2" gives Normal. An
    /// unlisted name, and null, fall to Normal, so they cannot be told apart from a real Normal.
    /// </summary>
    public static YcType GetYcTypeID(string ycTypeName)
    {
        return ycTypeName switch
        {
            "Norm1" or "Norm1_Coarse" or "Norm1b_Coarse" => YcType.Normal,
            "Int1" or "Intarsia1" or "Int1_Var2" or "Int1_Var3" or "Int1_Var4" or "Int1_Coarse" => YcType.Intarsia1,
            "Int2" => YcType.Intarsia2,
            "PlatingDoubleArms" => YcType.PlatingDoubleArms,
            "PlatingDoubleEylet" => YcType.PlatingDoubleEylet,
            "PlatingDoubleEylet_Coarse" => YcType.PlatingDoubleEylet,
            "UPlusMinus_Coarse" or "UPlusMinus" => YcType.UPlusMinus,
            "Norm2" => YcType.Normal2,
            "Autarc" => YcType.Autarkic,
            "RNF" => YcType.RNF,
            "RIFX" => YcType.RIFX,
            "InlayThread_Q" => YcType.InlayThread,
            "RNFX" => YcType.RNFX,
            "RPF_55" => YcType.RPF_55,
            "RPF_70" => YcType.RPF_70,
            "RPFX" => YcType.RPFX,
            "Autarc_T" => YcType.AutarcTypT,
            "InlayThread_Qw" => YcType.InlayThreadQw,
            "InlayThread_Qt1" => YcType.InlayThreadQt1,
            "InlayThread_Qt2" => YcType.InlayThreadQt2,
            "InlayThread_Qt3" => YcType.InlayThreadQt3,
            "BMS_Normal" => YcType.Normal,
            "BMS_Normal_2" => YcType.Normal,
            "BMS_UPlusMinus" => YcType.BMSUPlusMinus,
            "Autarc_Warp_Hole" => YcType.AutarcWarpHole,
            "Autarc_Warp_1Inch" => YcType.AutarcWarp1Inch,
            "Autarc_Warp_2Inch" => YcType.AutarcWarp2Inch,
            _ => YcType.Normal,
        };
    }

    /// <summary>
    /// Ids must match exactly, and several share a result: 2000 to 2004 all give Intarsia1, and
    /// 19000 and 19001 give Normal. An unlisted id such as 17000 yields Automatic, unlike the
    /// Normal fallback of GetYcTypeID, so an unknown id is distinguishable from a known Normal one.
    /// </summary>
    public static YcType ConvertMcDbYcTypeId(int ycTypeId)
        => ycTypeId switch
        {
            1000 or 1001 or 1002 => YcType.Normal,
            2000 or 2001 or 2002 or 2003 or 2004 => YcType.Intarsia1,
            3000 => YcType.Intarsia2,
            4000 => YcType.PlatingDoubleArms,
            5000 or 5001 => YcType.PlatingDoubleEylet,
            6000 or 6001 => YcType.UPlusMinus,
            7000 => YcType.Normal2,
            8000 => YcType.Autarkic,
            11000 => YcType.InlayThread,
            18000 => YcType.InlayThreadQw,
            9000 => YcType.RNF,
            10000 => YcType.RIFX,
            12000 => YcType.RNFX,
            13000 => YcType.RPF_55,
            14000 => YcType.RPF_70,
            15000 => YcType.RPFX,
            16000 => YcType.AutarcTypT,
            19000 => YcType.Normal,
            19001 => YcType.Normal,
            20000 => YcType.BMSUPlusMinus,
            21000 => YcType.AutarcWarpHole,
            21001 => YcType.AutarcWarp1Inch,
            21002 => YcType.AutarcWarp2Inch,
            _ => YcType.Automatic,
        };
}
