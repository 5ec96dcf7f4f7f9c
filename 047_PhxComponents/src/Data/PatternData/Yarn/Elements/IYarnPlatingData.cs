using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary> Properties of <seealso cref="IYarnPlatingData"/>. </summary>
    public enum YarnPlatingDataProperties
    {
        /// <summary>
        /// Tells Changed listeners that the plating's Key changed. Changes to YarnCarrierGuids have
        /// no value here; they arrive through YarnCarrierGuidsCollectionChanged instead.
        /// </summary>
        Key,
        /// <summary>
        /// Reported when the plating's Id changes. Keep these names the same as in
        /// YarnBaseElementDataProperties, because handlers may match the enums by name.
        /// </summary>
        Id,
        /// <summary>
        /// Reported when the plating's MetaData instance is exchanged.
        /// </summary>
        MetaData,
        /// <summary>
        /// Reported for the plating's ElementKind.
        /// </summary>
        ElementKind,
    }

    /// <summary> Collection element change description of <seealso cref="IYarnPlatingData.YarnCarrierGuids"/>.</summary>
    public enum YarnPlatingDataYarnCarrierGuidsCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed
    }

    /// <summary> Describes the information of a plating element. </summary>
    [Guid("D1A7C2F0-9D77-4A46-8874-D145F8857E32")]
    public interface IYarnPlatingData : IYarnBaseElementData, IPhxCloneable<IYarnPlatingData>
    {
        /// <summary> Fired after a property changes. </summary>
        event EventHandler<EventArgs<YarnPlatingDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnPlatingData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnPlatingData target);

        /// <summary> List of carrier, e.g. for plating machines where all mono filaments of a ply with different colors are thrown on a single carrier spool. </summary>
        IReadOnlyList<Guid> YarnCarrierGuids { get; }

        /// <summary> Indicated that something has changed in the children collection. </summary>
        event EventHandler<EventArgs<YarnPlatingDataYarnCarrierGuidsCollectionChangeType, Guid>> YarnCarrierGuidsCollectionChanged;

        /// <summary> Method removes the provided <paramref name="itemToRemove"/> from the <see cref="YarnCarrierGuids"/> collection </summary>
        void RemoveGuid(Guid itemToRemove);

        /// <summary> Method adds the provided <paramref name="newItem"/> to the <see cref="YarnCarrierGuids"/> collection and inits the object if necessary </summary>
        void AddGuid(Guid newItem);
    }
}
