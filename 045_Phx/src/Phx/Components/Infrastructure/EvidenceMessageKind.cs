namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// Values are multiples of 0x1000 starting at 0x10000, which leaves the low 12 bits free within
    /// each kind. Some multiples are unused, for example 0x14000 and 0x1A000. A new kind needs an
    /// unused multiple so that kinds stay distinct.
    /// </summary>
    public enum EvidenceMessageKind
    {
        PRE = 0x10000,

        BIO = 0x11000,

        ATC = 0x12000,

        CAD = 0x13000,

        CLP = 0x15000,

        COC = 0x16000,

        CCT = 0x17000,

        CTH = 0x18000,

        RAZ = 0x19000,

        ESV = 0x1B000,

        KED = 0x1C000,

        YCT = 0x1D000,

        ECA = 0x1E000,

        EKA = 0x1F000,

        ENA = 0x20000,

        ITC = 0x21000,

        IYC = 0x22000,

        IBO = 0x23000,

        KIS = 0x25000,

        KOS = 0x26000,

        MST = 0x27000,

        OYD = 0x28000,

        OVR = 0x29000,

        CHK = 0x2A000,

        PRR = 0x2B000,

        ROT = 0x2C000,

        SNC = 0x2E000,

        SRG = 0x2F000,

        SRT = 0x30000,

        YGH = 0x31000,

        YCC = 0x33000,

        YCA = 0x34000,

        TDN = 0x35000,

        KEC = 0x36000,

        COP = 0x37000,

        RSF = 0x38000,

        RDS = 0x39000,

        CTA = 0x3A000,

        FID = 0x3B000,

        FIO = 0x3C000,

        CPS = 0x3D000,

        BIS = 0x3E000,

        RST = 0x3F000,

        OXO = 0x40000,

        REZ = 0x41000,

        EJA = 0x42000,

        CJA = 0x43000,

        ISF = 0x44000,

        TFJ = 0x45000,

        IJT = 0x46000,

        JTD = 0x47000,

        KIO = 0x48000,

        SOR = 0x49000,

        ALI = 0x4A000,

        DBG = 0x4B000,

        /// <summary>
        /// The sequence jumps here from 0x4B000 to 0x50000, and again to 0x60000 at STP and 0x70000
        /// at EPC.
        /// </summary>
        STG = 0x50000,

        CYC = 0x51000,

        PER = 0x52000,

        IPT = 0x53000,

        MDD = 0x54000,

        YCD = 0x55000,

        JBD = 0x56000,

        PBD = 0x57000,

        RTC = 0x58000,

        STP = 0x60000,

        SEP = 0x61000,

        EXE = 0x62000,

        SHA = 0x63000,

        SSE = 0x64000,

        FIX = 0x65000,

        USS = 0x66000,

        SCF = 0x67000,

        ASL = 0x68000,

        HWY = 0x69000,

        EPC = 0x70000,

        RTR = 0x71000,

        KAF = 0x72000,

        WYF = 0x73000,

        DPC = 0x74000,

        SOD = 0x75000,

        CAC = 0x76000,

        MAC = 0x77000,

        FOJ = 0x78000,

        ASF = 0x79000,

        SAT = 0x7A000,

        ACA = 0x7B000,

        CUT = 0x7C000,

        FAD = 0x7D000,

        SRF = 0x7E000,

        URF = 0x7F000,

        MCJ = 0x80000,

        CTR = 0x81000,

        AKZ = 0x82000,

        KWB = 0x83000,

        BTR = 0x84000,

        OUT = 0x85000,

        ORD = 0x86000,

        BIM = 0x87000,

        SFP = 0x88000,

        KWS = 0x89000,

        WSU = 0x8A000,

        DAT = 0x8B000,

        /// <summary>
        /// The Sintral check's messages on a technic state (an error at a program line); a new check
        /// removes the earlier ones.
        /// </summary>
        Event = 0x8C000,
        /// <summary>
        /// The Kw form symbol move unit (ProcessUnitMoveSymbols) names itself by this kind; it
        /// raises no messages of its own.
        /// </summary>
        KW_MoveFormSymbols = 0x8D000,
        /// <summary>
        /// The stroke value equalization unit (ProcessUnitEqualizeStrokeValues) names itself by this
        /// kind; it raises no messages of its own.
        /// </summary>
        UnitArtificialDenseOutputAreaSpeed = 0x8E000,
    }
}
