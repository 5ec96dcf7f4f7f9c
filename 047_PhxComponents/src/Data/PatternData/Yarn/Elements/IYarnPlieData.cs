using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
    /// <summary> Properties of <seealso cref="IYarnPlieData"/>. </summary>
    public enum YarnPlieDataProperties
    {
        /// <summary><seealso cref="IYarnPlieData.Model"/>.</summary>
        Model,

        /// <summary><seealso cref="IYarnPlieData.StandardModelData"/>.</summary>
        StandardModelData,

        /// <summary><seealso cref="IYarnPlieData.RopeModelData"/>.</summary>
        RopeModelData
    }

    /// <summary> Collection element change description of <seealso cref="IYarnPlieData.Starts"/>.</summary>
    public enum YarnPlieDataStartsCollectionChangeType
    {
        /// <summary> New item was added to the collection. </summary>
        Added,

        /// <summary> An item was removed from the collection. </summary>
        Removed
    }

    /// <summary> Describes the twisting properties of a plie. </summary>
    public interface IYarnPlieData : IDataContractRef, IPhxCloneable<IYarnPlieData>
    {
        /// <summary> Fired after a property changes. </summary>
        event EventHandler<EventArgs<YarnPlieDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnPlieData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnPlieData target);

        /// <summary> Model used to sample the twisting of the plie. See <see cref="PlieModelKind"/> for more. </summary>
        PlieModelKind Model { get; set; }

        /// <summary> Standard model data. </summary>
        IYarnPlieModelStandardData StandardModelData { get; }

        /// <summary> Rope model data. </summary>
        IYarnPlieModelRopeData RopeModelData { get; }

        /// <summary> Contains the different starting requirements, including still color side, wind and influence on the color side. If 'Plie' has only a count than no entry is added. If 'Plie' comprise a count and a variant there is at least one plie start instance added. If the yarn has multiple variant for one count, than e.g. cores will have multiple starting parameters. </summary>
        IReadOnlyList<IPlieStartParameterData> Starts { get; }

        /// <summary> Indicated that something has changed in the children collection. </summary>
        event EventHandler<EventArgs<YarnPlieDataStartsCollectionChangeType, IPlieStartParameterData>> StartsCollectionChanged;

        /// <summary> Method initializes the members not previously initialized. </summary>
        void InitDefaults();

        /// <summary> Creates a new <see cref="IPlieStartParameterData"/> instance. </summary>
        IPlieStartParameterData CreateNewPlieStartParameter();

        /// <summary> Method adds the provided <paramref name="newElement"/> to the <see cref="Starts"/> collection and inits the object if necessary </summary>
        void AddPlieStartParameter(IPlieStartParameterData newElement);

        /// <summary> Method removes the provided <paramref name="elementToRemove"/> from the <see cref="Starts"/> collection </summary>
        void RemovePlieStartParameter(IPlieStartParameterData elementToRemove);
    }
}
