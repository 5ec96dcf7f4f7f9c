namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    /// <summary>
    /// describes the ‚sections‘ of yc items
    /// </summary>
    [Flags]
    public enum YcUiSectionId : Int16
    { 
        /// <summary> yc color </summary>
        Color = 1,
        /// <summary> yc identifier </summary>
        Identifier = 2,
        /// <summary> swing yc </summary>
        Swing = 4,
        /// <summary> correction yc </summary>
        Correction = 8,
        /// <summary> home pos yc</summary>
        HomePos = 16,
        /// <summary> yd yc </summary>
        Yd = 32,
        /// <summary> border pos yc </summary>
        BorderPos = 64,
        /// <summary> clamp yc </summary>
        Clamp = 128,
        /// <summary> all </summary>
        All = 255
    }
}
