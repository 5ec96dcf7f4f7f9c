namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Markers (but also the stitches) can be assigned to different groups here, e.g. Which are then only visible in the Grading view.
/// It is assigned in the K-Attributes (SA_STI_ATT, SA_ROW_ATT) in the transmission module (SA_TRA_NCV).
/// </summary>
public enum AttribGroup
{ 
    /// <summary>
    /// Zero means no group is assigned. Group1 and Group2 keep explicit values because their
    /// numbers are stored in the K-Attributes.
    /// </summary>
    Undefined=0,
    /// <summary>
    /// Group 1
    /// </summary>
    Group1=1,
    /// <summary>
    /// Group 2
    /// </summary>
    Group2=2
}
