/*
 * Exposes an object's used-information record, marked never null.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.UsedFlags;

namespace Phx.Components.Data.PatternData;

public interface IUsedInformationPresenter
{
    [NotNull]
    IUsedInformation UsedInformation { get; }
}
