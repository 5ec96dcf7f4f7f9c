using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Yarn.Common
{
    /// <summary> Properties of <seealso cref="IYarnColorCombinationData"/>. </summary>
    public enum YarnColorCombinationDataProperties
    {
        /// <summary><seealso cref="IYarnColorCombinationData.Name"/>.</summary>
        Name,

        /// <summary><seealso cref="IYarnColorCombinationData.Comment"/>.</summary>
        Comment,

        /// <summary><seealso cref="IYarnColorCombinationData.Index"/>.</summary>
        Index,

        /// <summary><seealso cref="IYarnColorCombinationData.SortIndex"/>.</summary>
        SortIndex
    }

    /// <summary> Collection element change description of <seealso cref="IYarnColorCombinationData.Colors"/>. </summary>
    public enum YarnColorCombinationDataColorsCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed
    }

    /// <summary> Contains a complete set of color parameters used by a particular colorer. </summary>
    public interface IYarnColorCombinationData : IDataContractRef, IPhxCloneable<IYarnColorCombinationData>
    {
        /// <summary> Fired after a Name property changes. </summary>
        event EventHandler<EventArgs<YarnColorCombinationDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnColorCombinationData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnColorCombinationData target);

        /// <summary> Name of the color variant. This value is displayed in the Cam.Desinger GUI. </summary>
        string Name { get; set; }

        /// <summary> Comment property. </summary>
        string Comment { get; set; }

        /// <summary> Returns a list of all color parameters of the color variant. This list should contain a color parameter record for each colorizer version ("Designer Desktop GUI 1.0.0", "Designer Desktop GUI 1.0.1"). </summary>
        IReadOnlyList<IYarnColorData> Colors { get; }

        /// <summary> Indicated that something has changed in the children collection. </summary>
        event EventHandler<EventArgs<YarnColorCombinationDataColorsCollectionChangeType, IYarnColorData>> ColorsCollectionChanged;

        /// <summary> Index of this variant within the collection. </summary>
        int Index { get; set; }

        /// <summary> SortIndex of this variant within sorted presentation. </summary>
        int SortIndex { get; set; }

        /// <summary> Creates a new child item for the <see cref="Colors"/> collection  </summary>
        /// <returns> Returns the created ColorParameter. </returns>
        IYarnColorData CreateNewYarnColorData();

        /// <summary> Method removes the provided <paramref name="itemToRemove"/> from the <see cref="Colors"/> collection </summary>
        void RemoveYarnColorData(IYarnColorData itemToRemove);

        /// <summary> Method adds the provided <paramref name="newItem"/> to the <see cref="Colors"/> collection and inits the object if necessary </summary>
        void AddYarnColorData(IYarnColorData newItem);
    }
}
