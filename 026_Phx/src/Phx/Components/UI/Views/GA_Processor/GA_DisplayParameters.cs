/*
 * Holds a view's display settings as public fields that callers read and write directly. Init
 * assigns the starting values; before it runs, each field keeps its type default (false, zero,
 * null, or the first enum member).
 */
namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_DisplayParameters
    {
        public enum RenderingTechnique
        {
            RenderStiches,
            RenderGrid
        }

        public bool ShowForces;
        public RenderingTechnique ActiveRenderingTechnique;
        public float LineWidth;
        public float BorderWidth;

        public float TextureScaleU;
        public float TextureScaleV;
        public int TextureMapIndex;
        public string TextureMapName;
        public string LastTextureMapName;
        public bool DoAntialiasing;
        public bool ShowIntersections;
        public bool ShowPolygonIntersections;
        public bool UseHighQualityRendering;
        public bool UseDX11;
        public float LoopWidth;
        public float LoopHeight;
        public bool DX11ReloadNecessary = false;
        public float tangentScaleFactor;
        public bool showDroppedStiches;
        public bool ShowYcColors;
        public bool ShowInverted;
        public bool ShowGrid;

        /// <summary>
        /// Sets every field except LastTextureMapName, which keeps whatever value it held before
        /// the call.
        /// </summary>
        public void Init()
        {
            ShowForces = false;
            // RenderStiches is the first enum member, so it is also the value the field has before
            // Init runs.
            ActiveRenderingTechnique = RenderingTechnique.RenderStiches;
            LineWidth = 0.12f;
            TextureScaleU = 1; 
            TextureScaleV = 1;
            TextureMapIndex = 0;
            TextureMapName = string.Empty;
            BorderWidth = 25;
            DoAntialiasing = false;
            ShowPolygonIntersections = false;
            ShowIntersections = false;
            UseHighQualityRendering = false;
            UseDX11 = true;
            LoopWidth = 1;
            LoopHeight = 1;
            // The reload flag is cleared here as well as in its field initializer, so calling Init
            // again leaves no reload pending.
            DX11ReloadNecessary = false;
            tangentScaleFactor = 1;
            showDroppedStiches = false;
            ShowYcColors = false;
            ShowInverted = false;
            ShowGrid = false;
        }
    }
}
