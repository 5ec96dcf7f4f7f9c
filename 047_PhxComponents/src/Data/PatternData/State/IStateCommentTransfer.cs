/*
 * Copies comments from a design state into an expanded or technic state; every argument is
 * annotated non-null.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State;

[Guid("C3831135-DCC5-4DF7-8683-E0A8FB4D9197")]
public interface IStateCommentTransfer
{
    void CopyComments([NotNull]IDesignStateData designState, [NotNull] IExpandedStateData expandedState);
    void CopyComments([NotNull]IDesignStateData designState, [NotNull]ITechnicStateData technicState);
}
