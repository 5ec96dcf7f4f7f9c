/*
 * Declares the rope plie model's data contract: fibre thickness, center distance, radius, rotation
 * per total texture, line count and rotation direction. It can be copied, cloned or reset with
 * InitDefaults, and raises Changed with the enum below.
 */
using System;
using System.Runtime.CompilerServices;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Yarn.Elements.PlieModels
{
  public enum YarnPlieModelRopeDataProperties
  {
    /// <summary>
    /// Later members count up from 0, so InvertRotationDirection is 5.
    /// </summary>
    FibreThickness = 0,
    CenterDistance,
    Radius,
    FibreRotationPerTotalTexture,
    NumberOfLines,
    InvertRotationDirection,
  }


  public interface IYarnPlieModelRopeData : IDataContractRef, IPhxCloneable<IYarnPlieModelRopeData>
  {
    event EventHandler<EventArgs<YarnPlieModelRopeDataProperties>> Changed;

    void CopyTo([NotNull] IYarnPlieModelRopeData target);

    void InitDefaults();

    float FibreThickness { get; set; }

    float CenterDistance { get; set; }

    float Radius { get; set; }

    int FibreRotationPerTotalTexture { get; set; }

    ushort NumberOfLines { get; set; }

    bool InvertRotationDirection { get; set; }
  }
}
