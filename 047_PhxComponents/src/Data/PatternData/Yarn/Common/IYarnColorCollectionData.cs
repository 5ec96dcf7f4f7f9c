using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Yarn.Common
{
    /// <summary> Properties of <seealso cref="IYarnColorCollectionData"/>. </summary>
    public enum YarnColorCollectionDataProperties
    {
        /// <summary><seealso cref="IYarnColorCollectionData.SelectedColorVariant"/>.</summary>
        SelectedColorVariant
    }

    /// <summary> Collection element change description of <seealso cref="IYarnColorCollectionData.ColorCombinations"/>. </summary>
    public enum YarnColorCollectionDataColorCombinationsCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed
    }

    /// <summary> Contains the variants for colors. </summary>
    public interface IYarnColorCollectionData : IDataContractRef, IPhxCloneable<IYarnColorCollectionData>
    {
        /// <summary> Fired after a SelectedColorVariant property changes. </summary>
        event EventHandler<EventArgs<YarnColorCollectionDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnColorCollectionData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnColorCollectionData target);

        /// <summary> Returns a list of all selectable colors of a fiber comprising a color variant name and the related color parameters. This list should at least contain one variant (e.g. the default variant). </summary>
        IReadOnlyList<IYarnColorCombinationData> ColorCombinations { get; }

        /// <summary> Indicated that something has changed in the children collection. </summary>
        event EventHandler<EventArgs<YarnColorCollectionDataColorCombinationsCollectionChangeType, IYarnColorCombinationData>> ColorCombinationsCollectionChanged;

        /// <summary> Returns the index of the current color parameters set being used. </summary>
        int SelectedColorVariant { get; set; }

        /// <summary> Method adds the provided <paramref name="newItem"/> to the <see cref="ColorCombinations"/> collection and inits the object if necessary </summary>
        void AddYarnColorCombinationData(IYarnColorCombinationData newItem);

        /// <summary> Method removes the provided <paramref name="itemToRemove"/> from the <see cref="ColorCombinations"/> collection </summary>
        void RemoveYarnColorCombinationData(IYarnColorCombinationData itemToRemove);

        /// <summary> Creates a new child item for the <see cref="ColorCombinations"/> collection  </summary>
        /// <returns> Returns the created IColorVariantParameter. </returns>
        IYarnColorCombinationData CreateNewYarnColorCombinationData();

        /// <summary> Reset the index of the current color parameters set being used. </summary>
        void ResetSelectedColorVariant();
    }
}
