/*
 * Declares the standard plie model's data contract. It matches the rope model except that one
 * radius becomes RadiusMin, RadiusMax and Randomness. It is copyable, cloneable and resettable
 * with InitDefaults, and raises Changed with the enum below.
 */
using System;
using System.Runtime.CompilerServices;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Yarn.Elements.PlieModels
{
  public enum YarnPlieModelStandardDataProperties
  {
    FibreThickness = 0,
    CenterDistance,
    RadiusMin,
    RadiusMax,
    Randomness,
    FibreRotationPerTotalTexture,
    /// <summary>
    /// Here InvertRotationDirection is 6 and NumberOfLines 7, the reverse of their order in the
    /// rope enum, so the two enums' numbers don't match member for member.
    /// </summary>
    InvertRotationDirection,
    NumberOfLines
  }


  public interface IYarnPlieModelStandardData : IDataContractRef, IPhxCloneable<IYarnPlieModelStandardData>
  {
    /// <summary>
    /// Is triggered on property changes.
    /// </summary>
    event EventHandler<EventArgs<YarnPlieModelStandardDataProperties>> Changed;

    /// <summary>
    /// Copies the values to the target.
    /// </summary>
    void CopyTo([NotNull] IYarnPlieModelStandardData target);

    void InitDefaults();

    float FibreThickness { get; set; }

    float CenterDistance { get; set; }

    float RadiusMin { get; set; }

    float RadiusMax { get; set; }
    
    float Randomness { get; set; }

    int FibreRotationPerTotalTexture { get; set; }

    bool InvertRotationDirection { get; set; }

    ushort NumberOfLines { get; set; }
  }
}
