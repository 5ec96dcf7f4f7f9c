using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Compares states.
    /// </summary>
    [Guid("F10683FB-B675-49D2-8F59-C529B5147E32")]
    public interface IStateComparer
    {
        /// <summary>
        /// Compares two states.
        /// </summary>
        bool Compare([NotNull] IStateDataBase firstState, [NotNull] IStateDataBase secondState);
    }
}
