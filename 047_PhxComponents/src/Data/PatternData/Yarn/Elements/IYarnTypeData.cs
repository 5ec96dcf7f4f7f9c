using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn.Common;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary> Describes the information of a yarn type element. </summary>
    [Guid("4F3CB597-7C66-4053-B2C3-687FD0373217")]
    public interface IYarnTypeData : IYarnBaseElementData, IPhxCloneable<IYarnTypeData>
    {
        /// <summary> Fired after a property changes. </summary>
        event EventHandler<EventArgs<YarnTypeDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnTypeData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnTypeData target);

        /// <summary> Container for geometry information, see <see cref="IStitchGeometryData"/>. </summary>
        IStitchGeometryData StitchGeometryData { get; }

        /// <summary> Definitions of yarn colors. </summary>
        IYarnColorCollectionData YarnColorCollectionData { get; }

        /// <summary> Selected quality unit. </summary>
        YarnQualityUnit WeightUnit { get; set; }

        /// <summary> Weight of the yarn in the chosen unit. </summary>
        double Weight { get; set; }

        /// <summary> Core radius of the yarn. </summary>
        float CoreRadius { get; set; }

        /// <summary> Yarn Rotation. </summary>
        int YarnRotation { get; set; }

        /// <summary> Uses the preview color of the yarn within the material table. </summary>
        bool UsePreviewColorTable { get; set; }

        /// <summary> Yarn Rotation Model. </summary>
        YarnRotationModel YarnRotationModel { get; set; }

        /// <summary> Plie Order Model. </summary>
        PlieOrderModel PlieOrderModel { get; set; }

        /// <summary> Preview color of the yarn type (to be used within material table e.g. for color coded bars, etc.) </summary>
        DataColor PreviewColor { get; set; }

        /// <summary> Inverts rotation direction. Default: 'false'. </summary>
        bool InvertRotationDirection { get; set; }

        /// <summary> The <see cref="IYarnPlieData"/> where the yarn is composed / twisted of. Holds always a least one plie with count 1. </summary>
        IReadOnlyList<IYarnPlieData> Plies { get; }

        /// <summary> Indicated that something has changed in the children collection. </summary>
        event EventHandler<EventArgs<YarnTypeDataPliesCollectionChangeType, IYarnPlieData>> PliesCollectionChanged;

        /// <summary> Creates a new <see cref="IYarnPlieData"/> instance. </summary>
        IYarnPlieData CreateNewYarnPlie();

        /// <summary>  Method adds the provided <paramref name="newElement"/> to the <see cref="Plies"/> collection and inits the object if necessary </summary>
        void AddYarnPlie(IYarnPlieData newElement);

        /// <summary>  Method removes the provided <paramref name="elementToRemove"/> from the <see cref="Plies"/> collection </summary>
        void RemoveYarnPlie(IYarnPlieData elementToRemove);

        /// <summary> Initializes all values within this <see cref="IYarnTypeData"/> which are not previously initialized. </summary>
        void InitDefaults();
    }
}
