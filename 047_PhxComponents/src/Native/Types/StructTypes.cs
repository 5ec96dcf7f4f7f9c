/*
 * Plain value structs with public fields that carry display settings, pile and stitch geometry
 * parameters, and per-row or per-item input data for the fabric and yarn carrier views on the
 * native side. Being structs, they are copied by value on assignment, but their array fields stay
 * shared references, so a copy and its source point at the same arrays.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;

namespace Phx.Components.Native.Types
{
    /// <summary>Display parameters of the fabric view.</summary>
    public struct DisplayParameterCpp
    {
        /// <summary>
        /// Struct fields keep declaration order under sequential layout, the default for C#
        /// structs, so reordering or inserting fields here shifts any layout that marshaling relies
        /// on.
        /// </summary>
        public bool ShowYarnTexture;
        public bool ShowMultisampling;
        public StitchDisplayMode DisplayMode;
        public bool ShowLines;
        public bool ShowCrosses;
        public bool ShowStitches;
        public bool ShowDroppedStitches;
        public bool ShowYarnCarrierColors;
        public bool ShowForces;
        public bool ShowNormals;
        public bool ShowForcesPoint;
        public bool ShowForcesTorsion;
        public bool ShowForcesFloatLeft;
        public bool ShowForcesFloatRight;
        public bool ShowForcesLoopLower;
        public bool ShowForcesLoopUpper;
        public bool ShowStitchDistortion;
        public bool PullDrawThread;
        public bool ShowProtectionRows;
        public bool ShowKnitIn;
        public bool ShowKnitOut;
        public bool ShowDxfShape;
        public bool SwitchTessellationFactorAndDensity;
    }

    /// <summary>Input data for knit out.</summary>
    public struct KnitOutInputData
    {
        public uint RowIndex;
        /// <summary>
        /// Copying this struct copies only the array reference, so changes to its elements show
        /// through every copy.
        /// </summary>
        public KnitInAndOutInfo[] KnitInAndOutInfos;
    }

    /// <summary>Pile parameters.</summary>
    public struct PlieParameterCpp
    {
        public int PileRotation;
        public ushort NumberOfLines;
        public float FibreThickness;
        public float RadiusMin;
        public float RadiusMax;
        public float CenterDistance;
        public float Randomness;
        /// <summary>
        /// These are WPF Color values, each with alpha, red, green and blue channels.
        /// </summary>
        public Color AmbientColor;
        public Color DiffuseColor;
        public Color SpecularColor;
        public float Ka;
        public float Kd;
        public float Ks;
        public int M;
        public int TextureIndex;
    }

    /// <summary>Stitch geometry.</summary>
    public struct StitchGeometryCpp
    {
        public float MachenschenkelMitteAussen;
        public float MachenschenkelMitteInnen;
        public float KopfMitteAussen;
        public float KopfMitteInnen;
        public float UebergangSchenkelKopfAussen;
        public float UebergangSchenkelKopfInnen;
    }

    /// <summary>Display parameters of the yarn carrier debug view.</summary>
    public struct YcDebugViewDisplayParameterCpp
    {
        public bool ShowMultisampling;
        public ColorModeCpp ColorMode;
    }

    /// <summary>Display parameters of the yarn carrier view.</summary>
    public struct YcViewDisplayParameterCpp
    {
        public bool ShowYarnCarrierColors;
        public bool ShowKnitOuts;
    }

    /// <summary>Input data of the yarn carrier view.</summary>
    public struct YcViewInputData
    {
        public uint Id;
        public ushort ColorKey;
        public ushort[] YcOrMagazinKeys;
        /// <summary>
        /// Jagged array: each inner Point array is its own sequence and may differ in length from
        /// the others.
        /// </summary>
        public Point[][] PolygonPoints;
        public Rect[] Rects;
    }
}
