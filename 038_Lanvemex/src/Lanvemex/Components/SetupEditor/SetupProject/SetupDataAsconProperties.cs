namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Names the property of <see cref="SetupDataAscon"/> that a Changed event reports.
    /// </summary>
    public enum SetupDataAsconProperties
    {
        YlcWorkingMode,

        YlcWorkingModeDescription,

        YlcCorrectionOriginal,

        YlcCorrectionOriginalDescription,

        YlcMinDistanceOriginal,

        YlcMinDistanceOriginalChangedNeedles,

        YlcMinDistanceOriginalDescription,

        YlcCorrectionAllWheels,

        YlcCorrectionAllWheelsDescription,

        YlcMaxDeviationPerRow,

        YlcMaxDeviationPerRowDescription
    }
}
