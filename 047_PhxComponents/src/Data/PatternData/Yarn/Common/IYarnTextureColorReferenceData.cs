using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Yarn.Common
{
    /// <summary> Properties of <seealso cref="IYarnTextureColorReferenceData"/>. </summary>
    public enum YarnTextureColorReferenceDataProperties
    {
        /// <summary><seealso cref="IYarnTextureColorReferenceData.ResultColor"/>.</summary>
        ResultColor,

        /// <summary><seealso cref="IYarnTextureColorReferenceData.ShowPins"/>.</summary>
        ShowPins,

        /// <summary><seealso cref="IYarnTextureColorReferenceData.IsAlphaColorReference"/>.</summary>
        IsAlphaColorReference
    }

    /// <summary> Collection element change description of <seealso cref="IYarnTextureColorReferenceData.ReferencePoints"/> </summary>
    public enum YarnTextureColorReferenceDataReferencePointsCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed
    }

    /// <summary> To a texture a colorization information is assigned. This allows to reproduce the desired colors. </summary>
    public interface IYarnTextureColorReferenceData : IDataContractRef, IPhxCloneable<IYarnTextureColorReferenceData>
    {
        /// <summary> Fired after a property changes. </summary>
        event EventHandler<EventArgs<YarnTextureColorReferenceDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnTextureColorReferenceData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnTextureColorReferenceData target);

        /// <summary> Defines the reference points in the original image. </summary>
        IReadOnlyList<IYarnTextureColorReferencePointData> ReferencePoints { get; }

        /// <summary> Indicated that something has changed in the children collection. </summary>
        event EventHandler<EventArgs<YarnTextureColorReferenceDataReferencePointsCollectionChangeType, IYarnTextureColorReferencePointData>> ReferencePointsCollectionChanged;

        /// <summary> Resulting color (RGB) of all color changes. </summary>
        DataColor ResultColor { get; set; }

        /// <summary> Show visual reference points in sample after editing. </summary>
        bool ShowPins { get; set; }

        /// <summary> Indicates if the texture color reference is an alpha color replacement one. </summary>
        bool IsAlphaColorReference { get; }

        /// <summary> Method adds the provided <paramref name="newItem"/> to the <see cref="ReferencePoints"/> collection and inits the object if necessary </summary>
        void AddYarnTextureColorReferencePointData(IYarnTextureColorReferencePointData newItem);

        /// <summary> Method removes the provided <paramref name="itemToRemove"/> from the <see cref="ReferencePoints"/> collection </summary>
        void RemoveYarnTextureColorReferencePointData(IYarnTextureColorReferencePointData itemToRemove);

        /// <summary> Creates a new child item for the <see cref="ReferencePoints"/> collection  </summary>
        /// <returns> Returns the created ColorReferencePoint. </returns>
        IYarnTextureColorReferencePointData CreateNewYarnTextureColorReferencePointData();
    }

    /// <summary> Properties of <seealso cref="IYarnTextureColorReferencePointData"/>. </summary>
    public enum YarnTextureColorReferencePointDataProperties
    {
        /// <summary><seealso cref="IYarnTextureColorReferencePointData.OriginalBitmapX"/>.</summary>
        OriginalBitmapX,

        /// <summary><seealso cref="IYarnTextureColorReferencePointData.OriginalBitmapY"/>.</summary>
        OriginalBitmapY,

        /// <summary><seealso cref="IYarnTextureColorReferencePointData.ModifiedBitmapX"/>.</summary>
        ModifiedBitmapX,

        /// <summary><seealso cref="IYarnTextureColorReferencePointData.ModifiedBitmapY"/>.</summary>
        ModifiedBitmapY,

        /// <summary><seealso cref="IYarnTextureColorReferencePointData.PointColor"/>.</summary>
        PointColor
    }

    /// <summary> References a location in a composite picture and reflect the color of the current place at the time of definition. </summary>
    public interface IYarnTextureColorReferencePointData : IDataContractRef, IPhxCloneable<IYarnTextureColorReferencePointData>
    {
        /// <summary> Fired after a property changes. </summary>
        event EventHandler<EventArgs<YarnTextureColorReferencePointDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnTextureColorReferencePointData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnTextureColorReferencePointData target);

        /// <summary> X pixel coordinate in original BitmapData. </summary>
        uint OriginalBitmapX { get; set; }

        /// <summary> Y pixel coordinate in original BitmapData. </summary>
        uint OriginalBitmapY { get; set; }

        /// <summary> X pixel coordinate in modified BitmapData. </summary>
        uint ModifiedBitmapX { get; set; }

        /// <summary> Y pixel coordinate in modified BitmapData. </summary>
        uint ModifiedBitmapY { get; set; }

        /// <summary> Color (RGB) of the current point. </summary>
        DataColor PointColor { get; set; }
    }
}
