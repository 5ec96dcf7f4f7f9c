/*
 * Gives read access to the TableYc and TableTechnicColor references, both annotated as never null.
 */
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Contracts;

using Tables;

public interface ITableYcAndTechnicPresenter
{
    [NotNull]
    ITableRefYc TableYc { get; }

    [NotNull]
    ITableRefTechnicColor TableTechnicColor { get; }
}
