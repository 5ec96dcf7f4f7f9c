/*
 * Renders a state, with an optional filter, to a WriteableBitmap without a GUI. SetStateAndFilter
 * supplies the data, and a CreateThumbnail overload renders it either at a given pixel size or at
 * a zoom bounded by maximum extents.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native
{
    /// <summary>
    /// Non gui renderer. Methods may throw native exceptions.
    /// </summary>
    [Guid("C386CF62-E447-4616-9D7B-2AADA467D482")]
    public interface IRasterImageThumbnail : IDisposable
    {
        void SetStateAndFilter([NotNull] IStateDataBase state, [CanBeNull] IStateFilter optionalFilter);

        WriteableBitmap CreateThumbnail(int cx, int cy);
        WriteableBitmap CreateThumbnail(int zoom, int maxCx, int maxCy);
    }
}
