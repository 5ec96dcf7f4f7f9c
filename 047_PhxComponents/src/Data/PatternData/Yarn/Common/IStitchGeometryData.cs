using JetBrains.Annotations;
using System;

namespace Phx.Components.Data.PatternData.Yarn.Common
{
    /// <summary>
    /// Properties of <seealso cref="IStitchGeometryData"/>
    /// </summary>
    public enum StitchGeometryDataProperties
    {
        // Original Parameters
        /// <summary><seealso cref="IStitchGeometryData.StitchFlankCenterOutside"/></summary>
        StitchFlankCenterOutside,
        /// <summary><seealso cref="IStitchGeometryData.StitchFlankCenterInside"/></summary>
        StitchFlankCenterInside,
        /// <summary><seealso cref="IStitchGeometryData.StitchHeadCenterOutside"/></summary>
        StitchHeadCenterOutside,
        /// <summary><seealso cref="IStitchGeometryData.StitchHeadCenterInside"/></summary>
        StitchHeadCenterInside,
        /// <summary><seealso cref="IStitchGeometryData.StitchTransitionFlankToHeadOutside"/></summary>
        StitchTransitionFlankToHeadOutside,
        /// <summary><seealso cref="IStitchGeometryData.StitchTransitionFlankToHeadInside"/></summary>
        StitchTransitionFlankToHeadInside,

        /// <summary><seealso cref="IStitchGeometryData.M1Like_Overall"/></summary>
        M1Like_Overall,
        /// <summary><seealso cref="IStitchGeometryData.Uniform"/></summary>
        Uniform,
        /// <summary><seealso cref="IStitchGeometryData.StitchGeometryModel"/></summary>
        StitchGeometryModel
    }

    /// <summary>
    /// Stitch geometry data for the Yarn
    /// </summary>
    public interface IStitchGeometryData : IDataContractRef, IPhxCloneable<IStitchGeometryData>
    {
        /// <summary> Changed event definition </summary>
        event EventHandler<EventArgs<StitchGeometryDataProperties>> Changed;

        /// <summary> Copies a instance of IStitchGeometryData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IStitchGeometryData target);

        // Original Parameters

        /// <summary> Gets the Property of StitchGeometryData.StitchFlankCenterOutside </summary>
        float StitchFlankCenterOutside { get; set; }

        /// <summary> Gets the Property of StitchGeometryData.StitchFlankCenterInside </summary>
        float StitchFlankCenterInside { get; set; }

        /// <summary> Gets the Property of StitchGeometryData.StitchHeadCenterOutside </summary>
        float StitchHeadCenterOutside { get; set; }

        /// <summary> Gets the Property of StitchGeometryData.StitchHeadCenterInside </summary>
        float StitchHeadCenterInside { get; set; }

        /// <summary> Gets the Property of StitchGeometryData.StitchTransitionFlankToHeadOutside </summary>
        float StitchTransitionFlankToHeadOutside { get; set; }

        /// <summary> Gets the Property of StitchGeometryData.StitchTransitionFlankToHeadInside </summary>
        float StitchTransitionFlankToHeadInside { get; set; }

        /// <summary><seealso cref="IStitchGeometryData.M1Like_Overall"/>.</summary>
        float M1Like_Overall { get; set; }

        /// <summary><seealso cref="IStitchGeometryData.Uniform"/>.</summary>
        bool Uniform { get; set; }

        /// <summary><seealso cref="IStitchGeometryData.StitchGeometryModel"/>.</summary>
        StitchGeometryType StitchGeometryModel { get; set; }
    }
}
