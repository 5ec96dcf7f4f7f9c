using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn.Common;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary> Collection element change description of <seealso cref="IYarnTextureData.ColorReferences"/>. </summary>
    public enum YarnTextureDataColorReferencesCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed
    }
    /// <summary> Describes the information of a texture element. </summary>
    [Guid("48FD0A69-AEDD-4C8D-8E34-944835B18613")]
    public interface IYarnTextureData : IYarnBaseElementData, IPhxCloneable<IYarnTextureData>
    {
        /// <summary> Fired after a property changes. </summary>
        event EventHandler<EventArgs<YarnTextureDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnTextureData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnTextureData target);

        /// <summary> Container for geometry information, see <see cref="IStitchGeometryData"/>. </summary>
        IStitchGeometryData StitchGeometryData { get; }

        /// <summary> Definitions of yarn colors. </summary>
        IYarnColorCollectionData YarnColorCollectionData { get; }

        // PROPERTIES per TEXTURE

        /// <summary> Selected quality unit. </summary>
        YarnQualityUnit WeightUnit { get; set; }

        /// <summary> Weight of the yarn in the chosen unit. </summary>
        double Weight { get; set; }

        /// <summary> Core radius of the yarn. </summary>
        float CoreRadius { get; set; }

        // CONSTRAINTS per TEXTURE

        /// <summary> Minimal brightness limit for fibers bleeding through with maximum intensity. </summary>
        float MaxBrightnessLimit { get; set; }

        /// <summary> Stitch length of a yarn (float, in mm). </summary>
        float StitchLength { get; set; }

        /// <summary> Yarn Width (float, in mm). </summary>
        float YarnWidth { get; set; }

        // PROPERTIES per COLOR

        /// <summary> Color-related properties. </summary>
        IReadOnlyList<IYarnTextureColorReferenceData> ColorReferences { get; }

        /// <summary> Indicated that something has changed in the children collection. </summary>
        event EventHandler<EventArgs<YarnTextureDataColorReferencesCollectionChangeType, IYarnTextureColorReferenceData>> ColorReferencesCollectionChanged;

        /// <summary> Original width (unpatched) of associated yarn bitmap in pixel (integer, positive). </summary>
        uint OriginalBitmapWidth { get; set; }

        /// <summary> Original height (unpatched) of associated yarn bitmap in pixel (integer, positive). </summary>
        uint OriginalBitmapHeight { get; set; }

        /// <summary> Viewport projection X-Factor when yarn was modified. This has impacts in the way, how repeating texture pattern are scaled to the virtual "knit space". Therefore, this value has impacts in all models using this yarn. </summary>
        float TextureScaleX { get; set; }

        /// <summary> Viewport projection Y-Factor when yarn was modified. This has impacts in the way, how repeating texture pattern are scaled to the virtual "knit space". Therefore, this value has impacts in all models using this yarn. </summary>
        float TextureScaleY { get; set; }

        /// <summary> Length of the yarn bitmap in centimeters. </summary>
        float YarnBitmapLenghtInCentimeter { get; set; }

        /// <summary> Yarn bitmap data as libz compressed (compFormat 1) byte array </summary>
        byte[] CompressedBitmap { get; set; }

        /// <summary> Minimal brightness limit for fibers bleeding through with maximum intensity. </summary>
        float BrightnessLimit { get; set; }

        /// <summary> Applies the yarn to the s2m geometry as an arrangement where the tuft faces are connected (0.0 value) on the one hand and the shorter fibers appear shifted upwards like columns. (1.0 value) </summary>
        float Smoothen { get; set; }

        /// <summary> Applies the yarn to the s2m geometry as an arrangement where the individual yarn tuft faces are not connected (1.0). </summary>
        float Straighten { get; set; }

        /// <summary> Removes the wind from the original s2m geometry and lifts the fibers according to this factor without changing the basic knit space envelope. With this, the yarn effect would be enhanced, otherwise the whole yarn gets deflated and results in a slimmer look. </summary>
        float Indentation { get; set; }

        /// <summary> Transparency property of the yarn (to let light or background color bleed through) </summary>
        float Transparency { get; set; }

        /// <summary> Inverts the image data when processing the texture data </summary>
        bool Invert { get; set; }

        /// <summary> Special value for prinitng specific YarnTypes </summary>
        bool SupressMoirePattern { get; set; }

        /// <summary> Special value for specific YarnTypes </summary>
        bool ColorAnalysis { get; set; }

        /// <summary> Defines whether colors of yarns can have multiple color values. </summary>
        ColorDefinitionMode ColorDefinitionMode { get; set; }

        /// <summary>Used for j-cot pin substitutions for denoising low-resolution images</summary>
        float Denoise { get; set; }

        /// <summary>
        /// Hue values for each sample. The setter takes an array, so callers and the element can
        /// end up sharing the same instance. YarnTextureDataProperties has no value for this
        /// member, so Changed cannot name it.
        /// </summary>
        float[] HueValues { get; set; }
        /// <summary>
        /// Saturation values, usually read together with HueValues. Its change also cannot be named
        /// through Changed.
        /// </summary>
        float[] SaturationValues { get; set; }
        /// <summary>
        /// Switch that is set and read like the other texture flags. It has no value in the
        /// properties enum.
        /// </summary>
        bool FindBackgroundColor { get; set; }
        /// <summary>
        /// An int rather than a bool. It has no value in the properties enum, so Changed listeners
        /// cannot see that it changed.
        /// </summary>
        int ForceUpdate { get; set; }
        /// <summary>
        /// Threshold used alongside Transparency. It has no value in YarnTextureDataProperties
        /// either.
        /// </summary>
        float TransparencyThreshold { get; set; }

        /// <summary> Method initializes the members not previously initialized. </summary>
        void InitDefaults();

        /// <summary> Method adds the provided <paramref name="newItem"/> to the <see cref="ColorReferences"/> collection and inits the object if necessary </summary>
        void AddYarnTextureColorReferenceData(IYarnTextureColorReferenceData newItem);

        /// <summary> Method removes the provided <paramref name="itemToRemove"/> from the <see cref="ColorReferences"/> collection </summary>
        void RemoveYarnTextureColorReferenceData(IYarnTextureColorReferenceData itemToRemove);

        /// <summary> Creates a new child item for the <see cref="ColorReferences"/> collection  </summary>
        /// <returns> Returns the created ColorReferenceData. </returns>
        IYarnTextureColorReferenceData CreateNewYarnTextureColorReferenceData();
    }
}
