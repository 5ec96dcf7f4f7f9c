using Phx.Components.Data;
using JetBrains.Annotations;
using System;

namespace Phx.Components.Data.PatternData.Yarn.Common
{
    /// <summary> Properties of <seealso cref="IYarnColorData"/>. </summary>
    public enum YarnColorDataProperties
    {
        /// <summary><seealso cref="IYarnColorData.AmbientColor"/>.</summary>
        AmbientColor,

        /// <summary><seealso cref="IYarnColorData.DiffuseColor"/>.</summary>
        DiffuseColor,

        /// <summary><seealso cref="IYarnColorData.SpecularColor"/>.</summary>
        SpecularColor,

        /// <summary><seealso cref="IYarnColorData.Ka"/>.</summary>
        Ka,

        /// <summary><seealso cref="IYarnColorData.Kd"/>.</summary>
        Kd,

        /// <summary><seealso cref="IYarnColorData.Ks"/>.</summary>
        Ks,

        /// <summary><seealso cref="IYarnColorData.M"/>.</summary>
        M
    }

    /// <summary> Contains color information. </summary>
    public interface IYarnColorData : IDataContractRef, IPhxCloneable<IYarnColorData>
    {
        /// <summary> Fired after a property changes. </summary>
        event EventHandler<EventArgs<YarnColorDataProperties>> Changed;

        /// <summary> Copies a instance of IYarnColorData to another one </summary>
        /// <param name="target"> CopyTo@target is copied to CopyTo. </param>
        void CopyTo([NotNull] IYarnColorData target);

        /// <summary> Ambient color (RGB) of the highlighting property. </summary>
        DataColor AmbientColor { get; set; }

        /// <summary> Diffuse color (RGB) of the highlighting property. </summary>
        DataColor DiffuseColor { get; set; }

        /// <summary> Specular color (RGB) of the highlighting property. </summary>
        DataColor SpecularColor { get; set; }

        /// <summary> Ambient reflection coefficient (float) of the highlighting property. </summary>
        float Ka { get; set; }

        /// <summary> Diffuse reflection coefficient (float) of the highlighting property. </summary>
        float Kd { get; set; }

        /// <summary> Specular reflection coefficient (float) of the highlighting property. </summary>
        float Ks { get; set; }

        /// <summary> Mirror intensity (integer 0-65535) as the exponent of the active illumination in the specular reflection model. </summary>
        int M { get; set; }

        /// <summary> Initialize a new <see cref="IYarnColorData"/>. </summary>
        void InitDefaults();
    }
}
