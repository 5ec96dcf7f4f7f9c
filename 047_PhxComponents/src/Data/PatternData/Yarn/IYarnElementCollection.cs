using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Yarn.Elements;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// Containter for all yarn elements used in a pattern.
    /// </summary>
    public interface IYarnElementCollection : IDataContractRef
    {
        /// <summary> Read-only pattern project data to access YarnTypes, etc. This is needed prior to completing IYarnElementCollection. </summary>
        [NotNull] IPatternProjectData PatternProject { get; }

        /// <summary> Enumerates all yarn carrier information in the pattern. </summary>
        [NotNull, ThreadSafe] IReadOnlyList<IYarnCarrierData> YarnCarriers { get; }

        /// <summary> Enumerates all yarn plating information in the pattern. </summary>
        [NotNull, ThreadSafe] IReadOnlyList<IYarnPlatingData> YarnPlatings { get; }

        /// <summary> Enumerates all yarn texture information  in the pattern. </summary>
        [NotNull, ThreadSafe] IReadOnlyList<IYarnTextureData> YarnTextures { get; }

        /// <summary> Enumerates all yarn type information in the pattern. </summary>
        [NotNull, ThreadSafe] IReadOnlyList<IYarnTypeData> YarnTypes { get; }

        /// <summary> Explicitly requested default <see cref="IYarnTypeData"/> for the local default yarn. Returns null if no default <see cref="IYarnTypeData"/> is available.</summary>
        IYarnTypeData GetLocalDefaultYarnType();

        /// <summary> Tries to get the source by the <paramref name="key"/> from native yarn database. Supports virtual yarns. </summary>
        IYarnTypeData GetYarnType(Key16 key);

        /// <summary> Tries to get the source by the <paramref name="guid"/> from native yarn database. Supports virtual yarns. </summary>
        IYarnTypeData GetYarnType(Guid guid);

        /// <summary> Tries to get the source by the <paramref name="key"/> from native yarn database. Supports virtual yarns. </summary>
        IYarnTextureData GetYarnTexture(Key16 key);

        /// <summary> Tries to get the source by the <paramref name="key"/> from native yarn database. Supports virtual yarns. </summary>
        IYarnCarrierData GetYarnCarrier(Key16 key);

        /// <summary> Tries to get the source by the <paramref name="key"/> from native yarn database. Supports virtual yarns. </summary>
        IYarnPlatingData GetYarnPlating(Key16 key);

        /// <summary> Creates a new <see cref="IYarnTypeData"/> instance. Choses the next free index in a suitable yarn input block. </summary>
        IYarnTypeData CreateNewYarnType();

        /// <summary> Creates a new <see cref="IYarnTextureData"/> instance. Choses the next free index in a suitable yarn input block. </summary>
        IYarnTextureData CreateNewYarnTexture();

        /// <summary> Creates a new <see cref="IYarnCarrierData"/> instance. Choses the next free index in a suitable yarn input block. </summary>
        IYarnCarrierData CreateNewYarnCarrier();

        /// <summary> Creates a new <see cref="IYarnPlatingData"/> instance. Choses the next free index in a suitable yarn input block. </summary>
        IYarnPlatingData CreateNewYarnPlating();

        /// <summary> Tries to get a <see cref="IYarnBaseElementData"/> children from either <see cref="YarnTypes"/>, <see cref="YarnCarriers"/> or <see cref="YarnPlatings"/> or <see cref="YarnTextures"/> by the provided <see cref="YarnKey"/></summary>
        /// <returns>If found it returns the entry otherwise NULL.</returns>
        IYarnBaseElementData GetElement(YarnKey yarnKey);

        /// <summary> Tries to get a <see cref="IYarnBaseElementData"/> children from either <see cref="YarnTypes"/>, <see cref="YarnCarriers"/> or <see cref="YarnPlatings"/> or <see cref="YarnTextures"/> by the provided <see cref="YarnId"/></summary>
        /// <returns>If found it returns the entry otherwise NULL.</returns>
        IYarnBaseElementData GetElement(YarnId yarnId);

        /// <summary> Tries to set children source to the provided <paramref name="yarnType"/> </summary>
        /// <param name="yarnType"> Children data to copy. </param>
        /// <returns>True on success; otherwise false.</returns>
        [ThreadSafe] bool AddYarnType(IYarnTypeData yarnType);

        /// <summary> Tries to set children source to the provided <paramref name="yarnTexture"/> </summary>
        /// <param name="yarnTexture"> Children data to copy. </param>
        /// <returns>True on success; otherwise false.</returns>
        [ThreadSafe] bool AddYarnTexture(IYarnTextureData yarnTexture);

        /// <summary>Tries to set children source to the provided <paramref name="yarnCarrier"/></summary>
        /// <param name="yarnCarrier"> Children data to copy. </param>
        /// <returns>True on success; otherwise false. </returns>
        bool AddYarnCarrier(IYarnCarrierData yarnCarrier);

        /// <summary> Tries to set children source to the provided <paramref name="yarnPlating"/></summary>
        /// <param name="yarnPlating"> Children data to copy. </param>
        /// <returns>True on success; otherwise false.</returns>
        bool AddYarnPlating(IYarnPlatingData yarnPlating);

        /// <summary> Indication for modified <see cref="IYarnCarrierCollection"/> </summary>
        event EventHandler<EventArgs<YarnCarrierCollectionChangeType, IYarnCarrierData>> YarnCarrierCollectionChanged;

        /// <summary> Indication for modified <see cref="IYarnPlatingCollection"/> </summary>
        event EventHandler<EventArgs<YarnPlatingCollectionChangeType, IYarnPlatingData>> YarnPlatingCollectionChanged;

        /// <summary> Indication for modified <see cref="IYarnTextureCollection"/> </summary>
        event EventHandler<EventArgs<YarnTextureCollectionChangeType, IYarnTextureData>> YarnTextureCollectionChanged;

        /// <summary> Indication for modified <see cref="IYarnTypeCollection"/> </summary>
        event EventHandler<EventArgs<YarnTypeCollectionChangeType, IYarnTypeData>> YarnTypeCollectionChanged;

        /// <summary> Removes children by provided <see cref="YarnKey"/>.</summary>
        /// <param name="element">Instance to remove.</param>
        /// <returns>Returns true if removed successfully; false otherwise..</returns>
        bool RemoveElement(IYarnBaseElementData element);

        /// <summary> Removes children by provided <see cref="YarnKey"/>.</summary>
        /// <param name="key">Key of the item to remove.</param>
        /// <returns>Returns true if removed successfully; false otherwise..</returns>
        bool RemoveElement(YarnKey key);

        /// <summary>
        /// Get the next free key for a specific <paramref name="yarnElementKind"/>. 
        /// Occupied keys are in the interval [0...32487].
        /// Unoccupied keys are in the interval [32488...65535].
        /// </summary>
        /// <param name="yarnElementKind"></param>
        /// <returns> Result of operation. </returns>
        /// <exception cref="ArgumentOutOfRangeException">Internal pool <paramref name="yarnElementKind"/> was exhausted => suggests internal error state.</exception>
        [Pure] Key16 GetNextFreeKey(YarnElementKind yarnElementKind);

        /// <summary> Tries to replace the current <see cref="IYarnTypeData"/> at the key of <paramref name="yarnTypeData"/>. Regular replace only if <paramref name="isUpdate"/>, otherwise dirty hack for default overriding regular stuff.</summary>
        /// <param name="yarnTypeData"> The replacement. </param>
        /// <param name="isUpdate">Use regular replace if true;  otherwise dirty hack for default overriding regular stuff.</param>
        /// <returns>True on success; otherwise false.</returns>
        [ThreadSafe] bool ReplaceYarnType([NotNull] IYarnTypeData yarnTypeData, bool isUpdate);

        /// <summary> Tries to replace the current <see cref="IYarnTextureData"/> at the key of <paramref name="yarnTextureData"/>. Regular replace only if <paramref name="isUpdate"/>, otherwise dirty hack for default overriding regular stuff.</summary>
        /// <param name="yarnTextureData"> The replacement. </param>
        /// <param name="isUpdate">Use regular replace if true;  otherwise dirty hack for default overriding regular stuff.</param>
        /// <returns>True on success; otherwise false.</returns>
        [ThreadSafe] bool ReplaceYarnTexture([NotNull] IYarnTextureData yarnTextureData, bool isUpdate);
    }

    /// <summary>
    /// Indicates changes within <seealso cref="IYarnElementCollection.YarnCarriers"/>.
    /// </summary>
    public enum YarnCarrierCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed,

        /// <summary> An item was exchanged at a particular position. </summary>
        Exchanged
    }

    /// <summary>
    /// Indicates changes within <seealso cref="IYarnElementCollection.YarnPlatings"/>.
    /// </summary>
    public enum YarnPlatingCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed,

        /// <summary> An item was exchanged at a particular position. </summary>
        Exchanged
    }

    /// <summary>
    /// Indicates changes within <seealso cref="IYarnElementCollection.YarnTextures"/>.
    /// </summary>
    public enum YarnTextureCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed,

        /// <summary> An item was exchanged at a particular position. </summary>
        Exchanged
    }

    /// <summary>
    /// Indicates changes within <seealso cref="IYarnElementCollection.YarnTypes"/>.
    /// </summary>
    public enum YarnTypeCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed,

        /// <summary> An item was exchanged at a particular position. </summary>
        Exchanged
    }
}
