
namespace Phx.Components.Data.PatternData.Machine {
    /// <summary>Yarn carrier types.</summary>
    [M1PlusImport]
    public enum YcType {
        /// <summary>Automatic</summary>
        Automatic,

        /// <summary>Normal Yarn Carrier</summary>
        Normal,

        /// <summary>Addition yarn carrier No. 1 for plating with 3 yarn carriers</summary>
        Intarsia1,

        /// <summary>Addition yarn carrier No. 2 for plating with 3 yarn carriers</summary>
        Intarsia2,

        /// <summary>Exchangeable yarn carrier with double needle to form loops for plating with 2 yarn carriers</summary>
        PlatingDoubleArms,

        /// <summary>Exchangeable yarn carrier with double needle to form chains for plating with 2 yarn carriers</summary>
        PlatingDoubleEylet,

        /// <summary>Universal yarn carrier (exchangeable with intarsia)</summary>
        UPlusMinus,

        /// <summary>Alternative normal yarn carrier</summary>
        Normal2,

        /// <summary>Autarkic yarn carriers</summary>
        Autarkic,

        /// <summary>Exchangeable yarn carrier with high needle selection</summary>
        RNF,

        /// <summary>Exchangeable yarn carrier with high needle selection for split machines with fixed attitude</summary>
        RIFX,

        /// <summary>Inlay thread carrier</summary>
        InlayThread,

        /// <summary>Exchangeable yarn carrier with high needle selection and stationary attitude</summary>
        RNFX,

        /// <summary>Doctor blade arm for 5.5mm</summary>
        RPF_55,

        /// <summary>Doctor blade arm for 7.0mm</summary>
        RPF_70,

        /// <summary>Doctor blade arm for 5.5 and 7.0mm</summary>
        RPFX,


        /// <summary>Rotative - Yarn holding preparation for autarkic Unit</summary>
        AutarcTypT,

        /// <summary>
        /// Earlier members are numbered implicitly from 0 by position, so AutarcTypT is 16. The
        /// explicit 18 leaves 17 unused. Inserting a member above shifts every implicit value.
        /// </summary>
        InlayThreadQw = 18,

        /// <summary>Dalranix BMS_Normal (8252)</summary>
        BMSNormal = 19,

        /// <summary>Dalranix BMS_UPlusMinus (8252)</summary>
        BMSUPlusMinus = 20,

        /// <summary>Dalranix Autarc Warpholder (8252)</summary>
        AutarcWarpHole = 21,

        /// <summary>
        /// Not derivable from the JSON numbers. Autarc_Warp_1Inch is 21001 there but 22 here, so
        /// conversion needs an explicit mapping.
        /// </summary>
        AutarcWarp1Inch = 22,
        AutarcWarp2Inch = 23,
        /// <summary>
        /// BMS_Normal_2 is 19001 in the JSON enum but 24 here, out of sequence with BMSNormal = 19.
        /// </summary>
        BMSNormal_2 = 24,
        InlayThreadQt1 = 25,
        InlayThreadQt2 = 26,
        InlayThreadQt3 = 27
    }

    /// <summary>Drive type of intarsia yarn carrier.</summary>
    [M1PlusImport]
    public enum IntarsiaYarnCarrierDriveType {
        /// <summary>
        /// Values are implicit 0, 1, 2. Reordering changes the stored numbers, hence the comments.
        /// </summary>
        NoIntarsiaYarnCarrierDrive, // KEIN_INT_FUEHRER_ANTRIEB - do not change the order !
        IntarsiaYarnCarrierDriveType1,  // INT_FUEHRER_ANTRIEB_TYP1 - do not change the order !
        IntarsiaYarnCarrierDriveType2  // INT_FUEHRER_ANTRIEB_TYP2 - do not change the order !
    }

    /// <summary>The machine was changed.</summary>
    [M1PlusImport]
    public enum MachineDataChangeType {
        /// <summary>
        /// Single member, so handlers only learn that something changed, not what.
        /// </summary>
        Changed
    }


    /// <summary>Dalranix system function.</summary>
    [M1PlusImport]
    public enum SysFunction {
        /// <summary>
        /// Values are explicit, so gaps and retired entries never shift later numbers. 0 marks an
        /// invalid function.
        /// </summary>
        InvalidSystemFunction = 0,

        Tuck = 1,
        GiveToFrontNeedleBed = 2,
        GiveToBackNeedleBed = 3,

        /// <summary>Give yarn through ADF1.</summary>
        GiveToAdditionalFrontNeedleBed = 4,

        /// <summary>Give yarn through ADF2.</summary>
        GiveToAdditionalBackNeedleBed = 5,

        ShortStich = 6,
        Stitch = 7,
        /// <summary>
        /// Obsolete1 and Obsolete2 keep 8 and 9 occupied, so 10 and above keep their meaning.
        /// </summary>
        Obsolete1 = 8,
        Obsolete2 = 9,

        GiveFromAdditionalFrontNeedleBed = 10,
        GiveFromAdditionalBackNeedleBed = 11,
        TakeSplitt_OnlyInGuiValid = 12,
        GiveSplitt = 13,
        LoopSinking = 14,
        ShortTuck = 15,
        NonLoopSunkenTuck = 16,
        DividedCam = 17,
        InlayThreadSlaving = 18,
        NonLoopSunkenStitch = 19,
    }


    /// <summary>Identification of array of presser foot definitions.</summary>
    [M1PlusImport]
    public enum PresserFootTypeId {
        /// <summary>
        /// Implicit values 0 to 7 line up with PresserFootTypesJson (None 0 to Type_10 7).
        /// Reordering breaks that correspondence.
        /// </summary>
        NoPresserFoot,              // KEIN_FB                  do not change the order !
        Type_FlacheNut,             // FB_FLACH_NUT             do not change the order !
        Type_UNut,                  // FB_U_NUT                 do not change the order !
        Type_AbweiserLinks,         // FB_ABWEISER_LINKS        do not change the order !
        Type_AbweiserRechts,        // FB_ABWEISER_RECHTS       do not change the order !
        Type_Ketteln,               // FB_KETTELN               do not change the order !
        Type_S,                     // FB_S                     do not change the order !
        Type10,                      // FB_TYP10                 do not change the order !
        None = NoPresserFoot,
    }

    /// <summary>Usage mask of presser foot definition.</summary>
    [Flags]
    public enum PresserFootUsableMask {
        /// <summary>
        /// One bit per Usable* property of IMcAttribPresserFootItem. For example, front-to-left
        /// plus weave-in is 1 | 16 = 17. Undefined (0) means no usage.
        /// </summary>
        Undefined = 0,
        UsableFrontToLeft = 1 << 0,
        UsableFrontToRight = 1 << 1,
        UsableRearToLeft = 1 << 2,
        UsableRearToRight = 1 << 3,
        UsableAsWeaveIn = 1 << 4,
        UsableAsKnittingIn = 1 << 5
    }

    /// <summary>Type of needle selection.</summary>
    public enum NeedleSelectionType {
        Default,
        WithPreSelection
    }

    /// <summary>Online channel type.</summary>
    [M1PlusImport]
    public enum OnlineType {
        /// <summary>
        /// Implicit values 0 to 3. The order is fixed, as the comments say.
        /// </summary>
        McOffline,              // OFFLINE                  - do not change the order !
        McSerial,               // SERIEllE_VERBINDUNG      - do not change the order !
        McEthernetSerial,       // ETHERNET_MIT_SERIE       - do not change the order !
        McEthernet              // ETHERNET_OHNE_SERIE      - do not change the order !
    }

    /// <summary>All possible Stixx types.</summary>
    public enum StixxExtensionType {
        /// <summary>
        /// Same member order as YarnMeasuringMountingType.
        /// </summary>
        McSTIXXUndefined,
        McSTIXXLeft,
        McSTIXXRight,
        McSTIXXLeftRight
    }

    /// <summary>Type of presser foot.</summary>
    [M1PlusImport]
    public enum PresserFootType {
        Undefined,
        TypeS,
        TypeW,
        TypeWK
    }

    /// <summary>
    /// Undefined is 0, the default of an unset field. IMcListItem exposes SetupTyp1 and SetupTyp2
    /// flags alongside this enum.
    /// </summary>
    public enum SetupType {
        Undefined,
        Setup1,
        Setup2,
        None = Undefined,
    }

    /// <summary>Defines which source system shall be taken to transfer needles to next system.</summary>
    public enum SystemToTansferRule {
        id0 = 0,
        id1 = 1,
        id2 = 2,
        id3 = 3
    }

    public enum TakeDownRollerType {
        id0 = 0,
        id1 = 1,
        id2 = 2,
        id3 = 3
    }


    /// <summary>
    /// Enum used as a holder for integer limits: up to 6 systems and 16 tracks. Reading a value
    /// needs a cast to int.
    /// </summary>
    public enum TecConst {
        MaxSysCount = 6,
        MaxTracks = 16
    }

    /// <summary>
    /// Three states, used by HasNoneLoopTuck and HasNoneLoopStitch. Optional is distinct from both
    /// Yes and No.
    /// </summary>
    public enum OptionalAttrib {
        No,
        Yes,
        Optional
    }

    public enum OnlineProperties {
        HasClientData,
        Type,
        NetworkName,
        IpAddr,
        SelanNumber
    }

    public enum SupportedYcProperties {
        HasClientData,
        IntarsiaYarnCarrierDriveType,
        PossibleYarnCarrierTypes
    }

    public enum TrackYcConfigProperties {
        HasClientData,
        UsedConfigId
    }

    public enum YarnMeasuringProperties {
        HasClientData,
        StixxOption,
        StixxTypeId,
        FournisseurTypeId,
        YarnMeasuringMountingTypeId
    }

    public enum YcStaggerProperties {
        HasClientData,
        YDF,
        YcStagger,
        YcStaggerClamp,
        YcStaggerKaw
    }

    public enum MemoryUpgradeProperties {
        HasClientData,
        UsedUpgradeId
    }

    public enum PresserFootProperties {
        HasClientData,
        MountedTypesFront,
        MountedTypesRear
    }

    public enum SetupProperties {
        HasClientData,
        Type
    }

    public enum PlushProperties {
        HasClientData,
        IsEnabled
    }

    public enum TandemProperties {
        HasClientData,
        IsEnabled,
        CouplingWidth,
        /// <summary>
        /// The member name is spelled IsAsychron. Renaming it changes the name that ToString and
        /// name-based serialization produce.
        /// </summary>
        IsAsychron
    }

    /// <summary>
    /// Explicit values 0 to 2, so member order does not affect stored numbers.
    /// </summary>
    public enum StrokeClampType {
        ClampNot = 0,
        ClampAdditionalStroke = 1,
        ClampKnitStroke = 2
    }

    /// <summary>
    /// Internal JSON counterpart of PresserFootTypeId, with the same numbers 0 to 7 in the same
    /// order.
    /// </summary>
    enum PresserFootTypesJson {
        None = 0,
        Flat_Nut = 1,
        U_Nut = 2,
        Deflecting_Left = 3,
        Deflecting_Right = 4,
        BindOff = 5,
        TCS = 6,
        Type_10 = 7,
    }

    /// <summary>
    /// Internal JSON counterpart of YcType_M1, with identical values.
    /// </summary>
    enum YcTypeJson {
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
        Autarc_Warp_2Inch = 21002,
    }

    /// <summary>
    /// Values 0 and 1 match NotCompatible and FullCompatible numerically. Value 2 is named
    /// Not_Same_Track here but MachineCompatible in YcCompatibility.
    /// </summary>
    enum YcCompatibleJson {
        Not_Compatible = 0,
        Compatible = 1,
        Not_Same_Track = 2
    }

    public enum YcCompatibility {
        NotCompatible = 0,
        FullCompatible = 1,
        MachineCompatible = 2,
        /// <summary>
        /// 254 lies outside the JSON range 0 to 2, so no JSON value maps to Unknown by number.
        /// </summary>
        Unknown = 254,

    }

    /// <summary>
    /// Internal, with implicit values 0 to 4 by position.
    /// </summary>
    enum MemoryUpgradeJson {
        None,
        T11,
        QCPU1,
        QCPU2,
        QCPU3
    }
}
