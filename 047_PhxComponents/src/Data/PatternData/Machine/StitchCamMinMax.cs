namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// StitchCam 
/// </summary>
public struct StitchCamItem
{
    /// <summary>
    /// Number of needles
    /// </summary>
    public ushort NP { get; set; }
    
    /// <summary>
    /// Distance in mm
    /// </summary>
    public ushort MM { get; set; }
}

/// <summary>
/// StitchCam minimum and maximum
/// </summary>
public struct StitchCamMinMax
{
    /// <summary>
    /// minimum
    /// </summary>
    public StitchCamItem Min { get; set; }

    /// <summary>
    /// maximum
    /// </summary>
    public StitchCamItem Max { get; set; }
}
