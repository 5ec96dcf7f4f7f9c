using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Base ids of the business message kinds. Each id is the value of the <see cref="EvidenceMessageKind"/>
/// of the same three-letter prefix, so a message kind (base id plus offset) keeps its prefix's kind in
/// its upper bits and its offset in the low 12 bits.
/// </summary>
public static class ActionMessage
{
    public const int ACA_BaseId = (int)EvidenceMessageKind.ACA;

    public const int BIS_BaseId = (int)EvidenceMessageKind.BIS;

    public const int CJA_BaseId = (int)EvidenceMessageKind.CJA;

    public const int FAD_BaseId = (int)EvidenceMessageKind.FAD;

    public const int FOJ_BaseId = (int)EvidenceMessageKind.FOJ;

    public const int ISF_BaseId = (int)EvidenceMessageKind.ISF;

    public const int JBD_BaseId = (int)EvidenceMessageKind.JBD;

    public const int JTD_BaseId = (int)EvidenceMessageKind.JTD;

    public const int KWB_BaseId = (int)EvidenceMessageKind.KWB;

    public const int KWS_BaseId = (int)EvidenceMessageKind.KWS;

    public const int MCJ_BaseId = (int)EvidenceMessageKind.MCJ;

    public const int MDD_BaseId = (int)EvidenceMessageKind.MDD;

    public const int ORD_BaseId = (int)EvidenceMessageKind.ORD;

    public const int OXO_BaseId = (int)EvidenceMessageKind.OXO;

    public const int PBD_BaseId = (int)EvidenceMessageKind.PBD;

    public const int PER_BaseId = (int)EvidenceMessageKind.PER;

    /// <summary>
    /// The pending form updater has no kind of its own: its members carry the REZ prefix, so they
    /// count on the REZ kind.
    /// </summary>
    public const int PHR_BaseId = (int)EvidenceMessageKind.REZ;

    public const int RAZ_BaseId = (int)EvidenceMessageKind.RAZ;

    public const int RSF_BaseId = (int)EvidenceMessageKind.RSF;

    public const int RST_BaseId = (int)EvidenceMessageKind.RST;

    public const int SFP_BaseId = (int)EvidenceMessageKind.SFP;

    public const int SRF_BaseId = (int)EvidenceMessageKind.SRF;

    public const int SSE_BaseId = (int)EvidenceMessageKind.SSE;

    public const int URF_BaseId = (int)EvidenceMessageKind.URF;

    public const int YCD_BaseId = (int)EvidenceMessageKind.YCD;
}
