/*
 * Recolor design state whose data is created from needle and row counts and whose Order is
 * annotated non-null.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.State;

public interface IRecolorDesignStateData : IStateDataBase
{
    void CreateStateData(int needleCount, int rowCount);
    [NotNull]
    IOrderData Order { get; }
}
