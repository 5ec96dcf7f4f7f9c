using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.NativeExtensions
{
    /// <summary>
    /// Creates thumbnails of states.
    /// </summary>
    [Singleton]
    [Guid("3FBA241F-F999-4A37-BB86-57B98807CCEC")]
    public interface IStateColorThumbnail
    {
        /// <summary>
        /// Creates a thumbnail of a design state.
        /// </summary>
        [CanBeNull]
        BitmapSource CreateDesignThumbnail(IDesignStateData designState, int cx, int cy);

        /// <summary>
        /// Creates a thumbnail of a state.
        /// </summary>
        [NotNull]
        BitmapSource CreateThumbnail(IStateDataBase state, int cx, int cy);
    }
}
