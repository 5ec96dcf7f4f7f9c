using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary> Properties of <seealso cref="IYarnCarrierData"/>. </summary>
    public enum YarnCarrierDataProperties
    {
        /// <summary>
        /// Tells Changed listeners that the carrier's Key changed. Changes to YarnWithColorGuids
        /// have no value here; they arrive through YarnWithColorGuidsCollectionChanged instead.
        /// </summary>
        Key,
        /// <summary>
        /// Reported when the carrier's Id changes. Keep these names the same as in
        /// YarnBaseElementDataProperties, because handlers may match the enums by name.
        /// </summary>
        Id,
        /// <summary>
        /// Reported when the carrier's MetaData instance is exchanged.
        /// </summary>
        MetaData,
        /// <summary>
        /// Reported for the carrier's ElementKind.
        /// </summary>
        ElementKind,
    }

    /// <summary> Collection element change description of <seealso cref="IYarnCarrierData.YarnWithColorGuids"/>.</summary>
    public enum YarnCarrierDataYarnWithColorGuidsCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed
    }

    /// <summary> Describes the information of a carrier element. </summary>
    [Guid("663FE281-6D74-46BF-9170-751CD2FE9A09")]
    public interface IYarnCarrierData : IYarnBaseElementData, IPhxCloneable<IYarnCarrierData>
    {
        /// <summary> Fired after a property changes. </summary>
        event EventHandler<EventArgs<YarnCarrierDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnCarrierData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnCarrierData target);

        /// <summary> List of yarns with color of carrier, e.g. for carriers which merge together multible color coded plies etc. Optional. </summary>
        IReadOnlyList<Guid> YarnWithColorGuids { get; }

        /// <summary> Indicated that something has changed in the children collection. </summary>
        event EventHandler<EventArgs<YarnCarrierDataYarnWithColorGuidsCollectionChangeType, Guid>> YarnWithColorGuidsCollectionChanged;

        /// <summary> Method removes the provided <paramref name="itemToRemove"/> from the <see cref="YarnWithColorGuids"/> collection </summary>
        void RemoveGuid(Guid itemToRemove);

        /// <summary> Method adds the provided <paramref name="newItem"/> to the <see cref="YarnWithColorGuids"/> collection and inits the object if necessary </summary>
        void AddGuid(Guid newItem);
    }
}
