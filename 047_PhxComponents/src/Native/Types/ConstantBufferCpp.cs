using System.Linq;
using System.Runtime.InteropServices;
using System.Numerics;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
	/// <summary>
	/// Shader constant values. If you change this struct you need to change the MAXNUMZORDERANGLES definition so that the sum of the struct fulfils
	/// divideable by 4 * 16. 4 = number of bytes for an int1 and 16 = size of the minimum size of constant buffers.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
    public class ConstantBufferCpp : BindingBase
    {
        /// <summary>
        /// Gets or sets the c view projection.
        /// </summary>
        /// <value>
        /// The c view projection.
        /// </value>
        public Float16Cpp CViewProjection
        {
            // Although these properties come first, the nested Float16Cpp and Float8Cpp fields are
            // declared before all scalar fields. The field list, not this list, sets the buffer
            // order.
            get { return cViewProjection; }
            set
            {
                cViewProjection = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the c view projection normal.
        /// </summary>
        /// <value>
        /// The c view projection normal.
        /// </value>
        public Float16Cpp CViewProjectionNormal
        {
            get { return cViewProjectionNormal; }
            set
            {
                cViewProjectionNormal = value;
                OnAutoPropertyChanged();
            }
        }

        public Float16Cpp StitchGeometryFactorsLeft
        {
            get { return stitchGeometryFactorsLeft; }
            set
            {
                stitchGeometryFactorsLeft = value;
                OnAutoPropertyChanged();
            }
        }

        public Float16Cpp StitchGeometryFactorsRight
        {
            get { return stitchGeometryFactorsRight; }
            set
            {
                stitchGeometryFactorsRight = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// This density and CTessellationLineFactor are separate values. DisplayOptionsCpp has a
        /// switch named for exchanging the two, but nothing here swaps them.
        /// </summary>
        public float CTessellationLineDensity
        {
            get { return cTessellationLineDensity; }
            set
            {
                cTessellationLineDensity = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the c tessellation line factor.
        /// </summary>
        /// <value>
        /// The c tessellation line factor.
        /// </value>
        public float CTessellationLineFactor
        {
            get { return cTessellationLineFactor; }
            set
            {
                cTessellationLineFactor = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the c mip level.
        /// </summary>
        /// <value>
        /// The c mip level.
        /// </value>
        public float CMipLevel
        {
            get { return cMipLevel; }
            set
            {
                cMipLevel = value;
                OnAutoPropertyChanged();
            }
        }

        public float ViewScaleFactor
        {
            get { return viewScaleFactor; }
            set
            {
                viewScaleFactor = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The window sizes are unsigned. Negative sizes cannot be stored, and assigning a large
        /// unsigned value gives no range check.
        /// </summary>
        public uint WindowSizeXInPixels1
        {
            get { return windowSizeXInPixels1; }
            set
            {
                windowSizeXInPixels1 = value;
                OnAutoPropertyChanged();
            }
        }

        public uint WindowSizeYInPixels1
        {
            get { return windowSizeYInPixels1; }
            set
            {
                windowSizeYInPixels1 = value;
                OnAutoPropertyChanged();
            }
        }

        public uint BasePatchId
        {
            get { return basePatchId; }
            set
            {
                basePatchId = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// This is unsigned, so a sentinel such as -1 cannot be stored as such. Use the unsigned
        /// value that the reader expects.
        /// </summary>
        public uint KeIndexToBeHighLighted
        {
            get { return keIndexToBeHighLighted; }
            set
            {
                keIndexToBeHighLighted = value;
                OnAutoPropertyChanged();
            }
        }

        public float TextureScaleX
        {
            get { return textureScaleX; }
            set
            {
                textureScaleX = value;
                OnAutoPropertyChanged();
            }
        }

        public float TextureScaleY
        {
            get { return textureScaleY; }
            set
            {
                textureScaleY = value;
                OnAutoPropertyChanged();
            }
        }

        public float TextureScaleZ
        {
            get { return textureScaleZ; }
            set
            {
                textureScaleZ = value;
                OnAutoPropertyChanged();
            }
        }

        public float TextureScaleW
        {
            get { return textureScaleW; }
            set
            {
                textureScaleW = value;
                OnAutoPropertyChanged();
            }
        }

        public Vector4 LightVector
        {
            get { return lightVector; }
            set
            {
                lightVector = value;
                OnAutoPropertyChanged();
            }
        }

        public Vector4 AmbiantColor
        {
            get { return ambiantColor; }
            set
            {
                ambiantColor = value;
                OnAutoPropertyChanged();
            }
        }

        public Vector4 DiffuseColor
        {
            get { return diffuseColor; }
            set
            {
                diffuseColor = value;
                OnAutoPropertyChanged();
            }
        }

        public Vector4 SpecularColor
        {
            get { return specularColor; }
            set
            {
                specularColor = value;
                OnAutoPropertyChanged();
            }
        }

        public float Ka
        {
            get { return ka; }
            set
            {
                ka = value;
                OnAutoPropertyChanged();
            }
        }

        public float Kd
        {
            get { return kd; }
            set
            {
                kd = value;
                OnAutoPropertyChanged();
            }
        }

        public float Ks
        {
            get { return ks; }
            set
            {
                ks = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// UseClipping and UseLenghtRandomization are int flags rather than bool. This keeps each
        /// flag at four bytes in the buffer.
        /// </summary>
        public int UseClipping
        {
            get { return useClipping; }
            set
            {
                useClipping = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The meaning of M is not shown here. Keep its position in the field order unchanged.
        /// </summary>
        public int M
        {
            get { return m; }
            set
            {
                m = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The meaning of each mode value is listed on the renderMode field. Values outside 0 to 12
        /// are not rejected here.
        /// </summary>
        public int RenderMode
        {
            get { return renderMode; }
            set
            {
                renderMode = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// This value is stored, not computed, so changing YarnCarrierRenderingNumYarns or a
        /// texture scale does not update it. For example, 3 yarns with a scale of 0.5 should give
        /// 1.5, and the caller must set that.
        /// </summary>
        public float YarnCarrierRenderingNumYarnsTimesTextureScale
        {
            get { return yarnCarrierRenderingNumYarnsTimesTextureScale; }
            set
            {
                yarnCarrierRenderingNumYarnsTimesTextureScale = value;
                OnAutoPropertyChanged();
            }
        }

        public int YarnCarrierRenderingNumYarns
        {
            get { return yarnCarrierRenderingNumYarns; }
            set
            {
                yarnCarrierRenderingNumYarns = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The yarn offset, texture map and center tables are nested objects created with the
        /// class. Editing an element inside one notifies only on that nested object, not on this
        /// buffer.
        /// </summary>
        public Float8Cpp YarnCarrierRenderingYarnOffsets1
        {
            get { return yarnCarrierRenderingYarnOffsets1; }
            set
            {
                yarnCarrierRenderingYarnOffsets1 = value;
                OnAutoPropertyChanged();
            }
        }

        public Float8Cpp YarnCarrierRenderingYarnOffsets2
        {
            get { return yarnCarrierRenderingYarnOffsets2; }
            set
            {
                yarnCarrierRenderingYarnOffsets2 = value;
                OnAutoPropertyChanged();
            }
        }

        public Float8Cpp YarnCarrierRenderingYarnOffsetsX1
        {
            get { return yarnCarrierRenderingYarnOffsetsX1; }
            set
            {
                yarnCarrierRenderingYarnOffsetsX1 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the yarn carrier rendering yarn texture map.
        /// </summary>
        /// <value>
        /// The yarn carrier rendering yarn texture map.
        /// </value>
        public Int8Cpp YarnCarrierRenderingYarnTextureMap
        {
            get { return yarnCarrierRenderingYarnTextureMap; }
            set
            {
                yarnCarrierRenderingYarnTextureMap = value;
                OnAutoPropertyChanged();
            }
        }

        public Float8Cpp YarnCarrierRenderingYarnCentersY
        {
            get { return yarnCarrierRenderingYarnCentersY; }
            set
            {
                yarnCarrierRenderingYarnCentersY = value;
                OnAutoPropertyChanged();
            }
        }

        public Float8Cpp YarnCarrierRenderingYarnCentersZ
        {
            get { return yarnCarrierRenderingYarnCentersZ; }
            set
            {
                yarnCarrierRenderingYarnCentersZ = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// This is the only Int64Cpp member, which holds eight Int8Cpp rows. Its size is a large
        /// share of the buffer.
        /// </summary>
        public Int64Cpp YarnCarrierRenderingOrder
        {
            get { return yarnCarrierRenderingOrder; }
            set
            {
                yarnCarrierRenderingOrder = value;
                OnAutoPropertyChanged();
            }
        }

        public Float16Cpp TestValues
        {
            get { return testValues; }
            set
            {
                testValues = value;
                OnAutoPropertyChanged();
            }
        }

        public float YarnCarrierRenderingScaleFactor
        {
            get { return yarnCarrierRenderingScaleFactor; }
            set
            {
                yarnCarrierRenderingScaleFactor = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the maximum number z order angles.
        /// </summary>
        /// <value>
        /// The maximum number z order angles.
        /// </value>
        public int MaxNumZOrderAngles
        {
            // The class summary ties the buffer's total size to a multiple of 4 * 16. Changing
            // this count, or adding a field, must keep that rule.
            get { return maxNumZOrderAngles; }
            set
            {
                maxNumZOrderAngles = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// MinTensionValue and MaxTensionValue are stored as given. Nothing enforces min &lt;= max
        /// or keeps the pair in order.
        /// </summary>
        public float MinTensionValue
        {
            get { return minTensionValue; }
            set
            {
                minTensionValue = value;
                OnAutoPropertyChanged();
            }
        }

        public float MaxTensionValue
        {
            get { return maxTensionValue; }
            set
            {
                maxTensionValue = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the scale vector.
        /// </summary>
        /// <value>
        /// The scale vector.
        /// </value>
        public Vector4 ScaleVector
        {
            get { return scaleVector; }
            set
            {
                scaleVector = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the b1 factor.
        /// </summary>
        /// <value>
        /// The b1 factor.
        /// </value>
        public float B1Factor
        {
            get { return b1Factor; }
            set
            {
                b1Factor = value;
                OnAutoPropertyChanged();

            }
        }

        /// <summary>
        /// Gets or sets the b2 factor.
        /// </summary>
        /// <value>
        /// The b2 factor.
        /// </value>
        public float B2Factor
        {
            get { return b2Factor; }
            set
            {
                b2Factor = value;
                OnAutoPropertyChanged();

            }
        }

        /// <summary>
        /// Gets or sets the f16.
        /// </summary>
        /// <value>
        /// The f16.
        /// </value>
        public float F16
        {
            get { return f16; }
            set
            {
                f16 = value;
                OnAutoPropertyChanged();

            }
        }

        /// <summary>
        /// ClampMin and ClampMax are not checked against each other. Setting ClampMin above
        /// ClampMax is stored as is.
        /// </summary>
        public float ClampMin
        {
            get { return clampMin; }
            set
            {
                clampMin = value;
                OnAutoPropertyChanged();
            }
        }

        public float ClampMax
        {
            get { return clampMax; }
            set
            {
                clampMax = value;
                OnAutoPropertyChanged();
            }
        }

        public float TextureMinY
        {
            get { return textureMinY; }
            set
            {
                textureMinY = value;
                OnAutoPropertyChanged();
            }
        }

        public float TextureMaxY
        {
            get { return textureMaxY; }
            set
            {
                textureMaxY = value;
                OnAutoPropertyChanged();
            }
        }

        public float FlipBrightness
        {
            get { return flipBrightness; }
            set
            {
                flipBrightness = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// TextureHeight and TextureWidth here are floats, unlike the int sizes in BitmapCpp and
        /// DebugDataCpp. Convert when copying between them.
        /// </summary>
        public float TextureHeight
        {
            get { return textureHeight; }
            set
            {
                textureHeight = value;
                OnAutoPropertyChanged();
            }
        }

        public float TextureWidth
        {
            get { return textureWidth; }
            set
            {
                textureWidth = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the pixel shader mode.
        /// </summary>
        /// <value>
        /// The pixel shader mode.
        /// </value>
        public int PixelShaderMode
        {
            // The valid modes 0 to 6 are listed on the pixelShaderMode field. Other values are not
            // rejected here.
            get { return pixelShaderMode; }
            set
            {
                pixelShaderMode = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the length randomization flag.
        /// </summary>
        /// <value>
        /// The length randomization flag.
        /// </value>
        public int UseLenghtRandomization
        {
            get { return useLenghtRandomization; }
            set
            {
                useLenghtRandomization = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the zMin.
        /// </summary>
        /// <value>
        /// The zMin.
        /// </value>
        public float ZMin
        {
            get { return zMin; }
            set
            {
                zMin = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the zMax.
        /// </summary>
        /// <value>
        /// The zMax.
        /// </value>
        public float ZMax
        {
            get { return zMax; }
            set
            {
                zMax = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets 1 / (zMax - zMin).
        /// </summary>
        /// <value>
        /// 1 / (zMax - zMin).
        /// </value>
        public float OneOverzMaxMinuszMin
        {
            // This is not recomputed when ZMin or ZMax change, so it must be set again after
            // either one. For example, zMin 2 and zMax 6 give 1 / 4 = 0.25. Equal zMin and zMax
            // divide by zero.
            get { return oneOverzMaxMinuszMin; }
            set
            {
                oneOverzMaxMinuszMin = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the visible texture width over the texture height.
        /// </summary>
        /// <value>
        /// The visible texture width over the texture height.
        /// </value>
        public float VisibleTextureWidthOvertextureHeight
        {
            // This ratio is stored, not derived from TextureWidth or TextureHeight. It must be set
            // again after either one changes.
            get { return visibleTextureWidthOvertextureHeight; }
            set
            {
                visibleTextureWidthOvertextureHeight = value;
                OnAutoPropertyChanged();
            }
        }

        public float StitchDensityYScaleFactor
        {
            get { return stitchDensityYScaleFactor; }
            set
            {
                stitchDensityYScaleFactor = value;
                OnAutoPropertyChanged();
            }
        }

        public float YarnThickness
        {
            get { return yarnThickness; }
            set
            {
                yarnThickness = value;
                OnAutoPropertyChanged();
            }
        }
        /// <summary>
        /// EmptyParameter2 and EmptyParameter3 hold their places in the layout. Removing them
        /// shifts the fields that follow and changes the total size.
        /// </summary>
        public float EmptyParameter2
        {
            get { return emptyParameter2; }
            set
            {
                emptyParameter2 = value;
                OnAutoPropertyChanged();
            }
        }
        public float EmptyParameter3
        {
            get { return emptyParameter3; }
            set
            {
                emptyParameter3 = value;
                OnAutoPropertyChanged();
            }
        }



        // For the fields we want to keep the same memory layout with DX10 
        private Float16Cpp cViewProjection = new Float16Cpp();
        /// <summary>
        /// Every nested table is created here, so a fresh buffer has no null members. Assigning
        /// null through a property is still allowed.
        /// </summary>
        private Float16Cpp cViewProjectionNormal = new Float16Cpp();
        private Float16Cpp stitchGeometryFactorsLeft = new Float16Cpp();
        private Float16Cpp stitchGeometryFactorsRight = new Float16Cpp();
        private Float8Cpp yarnCarrierRenderingYarnOffsets1 = new Float8Cpp();
        private Float8Cpp yarnCarrierRenderingYarnOffsets2 = new Float8Cpp();
        private Float8Cpp yarnCarrierRenderingYarnOffsetsX1 = new Float8Cpp();
        private Int8Cpp yarnCarrierRenderingYarnTextureMap = new Int8Cpp();
        private Float8Cpp yarnCarrierRenderingYarnCentersY = new Float8Cpp();
        private Float8Cpp yarnCarrierRenderingYarnCentersZ = new Float8Cpp();
        private Int64Cpp yarnCarrierRenderingOrder = new Int64Cpp();
        private Float16Cpp testValues = new Float16Cpp();

        /// <summary>
        /// c TessellationLineDensity.
        /// </summary>
        private float cTessellationLineDensity;

        /// <summary>
        /// c TessellationLineFactor.
        /// </summary>
        private float cTessellationLineFactor;

        private float cMipLevel;

        private float viewScaleFactor;

        private uint windowSizeXInPixels1;

        private uint windowSizeYInPixels1;

        private uint basePatchId;

        private uint keIndexToBeHighLighted;

        private float textureScaleX;

        private float textureScaleY;

        private float textureScaleZ;

        private float textureScaleW;

        private Vector4 lightVector;

        private Vector4 ambiantColor;

        private Vector4 diffuseColor;

        private Vector4 specularColor;

        private float ka ;

        private float kd;

        private float ks;

        private int useClipping;

        /// <summary>
        /// The order of the scalar fields from here down is the buffer order. Match any reordering
        /// on the reading side.
        /// </summary>
        private int m;

        /// <summary>
        /// 0: Just default shading
        /// 1: Render Longs and Nodes (Color: Using Alpha value to store it)
        /// 2: Render Textures (Color: Texture)
        /// 3: Render Tensions (Color: Alpha value)
        /// 4: Render Normals (Color: Normal)
        /// 5: Render Heights Absolute (Color: Height)
        /// 6: Heights Relative (Color: Height)
        /// 7: Render Misstitches (Color: Misstitches)        
        /// 8: Render Directions (Color: Direction)        
        /// 9: Render Lighting (Color: Lighting)
        /// 10: Render Texture Coordinates (Color: Texture Coordinates)
        /// 11: RenderMode 11: Render using Yarn Carrier layers. This mode can cover different Yarn Carriers. (Color: Yarn Pattern)
        /// 12: Render ZOrder For GarmentBrowser
        /// </summary>
        private int renderMode;

        /// <summary>
        /// Gets or sets the rendering of yarn carriers times texture scale.
        /// </summary>
        /// <value>
        /// The rendering of yarn carriers times texture scale.
        /// </value>
        private float yarnCarrierRenderingNumYarnsTimesTextureScale;


        /// <summary>
        /// Gets or sets the rendering of yarn carriers.
        /// </summary>
        /// <value>
        /// The rendering of yarn carriers.
        /// </value>
        private int yarnCarrierRenderingNumYarns;

        /// <summary>
        /// Gets or sets the scale factor for rendering yarn carries. It is the yarn radius (in world space)
        /// divided by the courses length (also in world space).
        /// </summary>
        /// <value>
        /// The scale factor for rendering yarn carries.
        /// </value>
        private float yarnCarrierRenderingScaleFactor;

        /// <summary>
        /// This count enters the buffer size rule from the class summary, so change it only
        /// together with the matching size.
        /// </summary>
        private int maxNumZOrderAngles;

        private float minTensionValue;

        private float maxTensionValue;

        private Vector4 scaleVector;

        private float b1Factor;

        private float b2Factor;

        private float f16;

        private float clampMin;

        private float clampMax;

        private float textureMinY;

        private float textureMaxY;

        private float flipBrightness;

        private float textureHeight;

        private float textureWidth;

        /// <summary>
        /// Gets or sets the zMin.
        /// </summary>
        /// <value>
        /// The zMin.
        /// </value>
        private float zMin;

        /// <summary>
        /// Gets or sets the zMax.
        /// </summary>
        /// <value>
        /// The zMax.
        /// </value>
        private float zMax;

        /// <summary>
        /// Gets or sets 1 / (zMax - zMin).
        /// </summary>
        /// <value>
        /// 1 / (zMax - zMin).
        /// </value>
        private float oneOverzMaxMinuszMin;

        /// <summary>
        /// Gets or sets the visible texture width over the texture height.
        /// </summary>
        /// <value>
        /// The visible texture width over the texture height.
        /// </value>
        private float visibleTextureWidthOvertextureHeight;

        /// <summary>
        /// Gets the pixel shader mode. (For a list of modes see pixel_lighting_normal_sm5.hlsl)
        /// PixelShaderMode 0 : Real state. Texture is multiplied with brightness setting
        /// PixelShaderMode 1 : Real Texture plus cosinus shading with ambient, diffuse and specular light. Here the flip brightness factor is used.
        ///                 For the calculation of the normal the orig_p(0),orig_p(1) coordinates are used.
        /// PixelShaderMode 2 : Only texture. It is scaled with flip brighntess factor
        /// PixelShaderMode 3 : Flip texture looking. the texture is scaled with flip brighntess factor and texture color is negated based on the shade direction.
        /// Later on cosinus shading is added based on the real texture alpha channel. In this mode: master alpha channel replaced by texture alpha channel.
        /// PixelShaderMode 4 : Like PixelShaderMode 3 but here the alpha channel of the master texture is multiplied by 0.33
        /// PixelShaderMode 5 : Like PixelShaderMode 3 but here the alpha channel of the master texture is multiplied by 0.66
        /// PixelShaderMode 6 : Like PixelShaderMode 1, but shading from real texture
        /// </summary>
        /// <value>
        /// The pixel shader mode.
        /// </value>
        private int pixelShaderMode;

        /// <summary>
        /// Gets or sets the length randomization flag.
        /// </summary>
        /// <value>
        /// The length randomization flag.
        /// </value>
        private int useLenghtRandomization;

        /// <summary>
        /// These last four floats close the buffer. Any field added after them changes the total
        /// size, which must stay within the multiple rule.
        /// </summary>
        private float stitchDensityYScaleFactor;

        private float yarnThickness;

        private float emptyParameter2;

        private float emptyParameter3;
    }
}
