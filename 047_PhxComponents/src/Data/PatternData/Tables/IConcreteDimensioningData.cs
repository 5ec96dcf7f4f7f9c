/*
 * A dimension defined by start and end grading point keys, with a factor, an offset and a master
 * flag. Changed names the affected property, and CopyTo needs a target that is not null.
 */
using JetBrains.Annotations;
namespace Phx.Components.Data.PatternData.Tables;

public interface IConcreteDimensioningData :
    IDataContractRef,
    IDataContract
{
    event EventHandler<EventArgs<ConcreteDimensioningDataProperties>> Changed;

    void CopyTo([NotNull] IConcreteDimensioningData target);

    double Factor { get; set; }

    Key16 StartGradingPointKey { get; set; }

    Key16 EndGradingPointKey { get; set; }

    double Offset { get; set; }

    bool IsMasterDimension { get; set; }
}
