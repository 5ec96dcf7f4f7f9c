
/*
 * Enums name the base machine properties, the mounting sides of yarn measuring (Undefined, Left,
 * Right, LeftRight, implicitly 0 to 3) and the numbered yarn carrier types. YcType_M1 has the same
 * member names and numbers as YcTypeJson in McEnums.cs.
 */
namespace Phx.Components.Data.PatternData.Machine {
    public enum McBaseProperties {
        IsClientMachine,
        HasClientData,
        TypeName,
        FileName,
        ClientMcId,
        TableYc,
        McOsVersion,
        NameServerId,
        FileNameConfigurationTemplate,
        FileNameKwConfigurationTemplate

    }

    public enum YarnMeasuringMountingType {
        Undefined,
        Left,
        Right,
        LeftRight
    }

    /// <summary>Yarn carrier types.</summary>
    public enum YcType_M1 {
        /// <summary>
        /// Each carrier family starts at a multiple of 1000, and its variants take the next
        /// numbers. For example, Intarsia1 is 2000 and its variants run from Int1_Var2 = 2001 to
        /// Int1_Coarse = 2004.
        /// </summary>
        Norm1 = 1000,
        Norm1_Coarse = 1001,
        Norm1b_Coarse = 1002,
        Intarsia1 = 2000,
        Int1_Var2 = 2001,
        Int1_Var3 = 2002,
        Int1_Var4 = 2003,
        Int1_Coarse = 2004,
        Int2 = 3000,
        PlatingDoubleArms = 4000,
        PlatingDoubleEylet = 5000,
        PlatingDoubleEylet_Coarse = 5001,
        UPlusMinus = 6000,
        UPlusMinus_Coarse = 6001,
        Norm2 = 7000,
        Autarc = 8000,
        RNF = 9000,
        RIFX = 10000,
        InlayThread_Q = 11000,
        RNFX = 12000,
        RPF_55 = 13000,
        RPF_70 = 14000,
        RPFX = 15000,
        Autarc_T = 16000,
        Autarc_L = 17000,
        InlayThread_Qw = 18000,
        BMS_Normal = 19000,
        BMS_Normal_2 = 19001,
        BMS_UPlusMinus = 20000,
        Autarc_Warp_Hole = 21000,
        Autarc_Warp_1Inch = 21001,
        Autarc_Warp_2Inch = 21002
    }
}
