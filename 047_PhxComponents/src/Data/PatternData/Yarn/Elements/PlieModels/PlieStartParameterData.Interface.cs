/*
 * Declares the plie start parameter contract: index, start angle and center distance, cloneable
 * and copyable. Its Changed event is typed by the enum below, which has one member per property.
 */
using System;

using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Yarn.Elements.PlieModels
{
  public enum PlieStartParameterDataProperties
  {
    Index,
    StartAngle,
    CenterDistance
  }


  public interface IPlieStartParameterData : IDataContractRef, IPhxCloneable<IPlieStartParameterData>
  {
    event EventHandler<EventArgs<PlieStartParameterDataProperties>> Changed;

    void CopyTo([NotNull] IPlieStartParameterData target);

    int Index { get; set; }

    float StartAngle { get; set; }

    float CenterDistance { get; set; }
  }
}
