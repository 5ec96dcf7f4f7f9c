/*
 * Describes a cursor preview that Create binds to an IRasterImage, a set of drawing attributes and
 * an insert mode. It then exposes its own Nd, Nd bar and Cd bitmap layers, which mirror a subset
 * of the raster image's layers. Only the Nd background is annotated NotNull, so every other layer
 * may be null.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.Native
{

    [Guid("3649E648-F9CB-4BC4-B0C6-43B6F3D495D1")]
    public interface IRasterImageCursorEcho : IDisposable
    {
        void Create([NotNull] IRasterImage rasterImageInterface, [NotNull] IDictionaryDrawingAttributes drawingAttributes,
            [NotNull] IDrawingAttributeInsertMode insertMode);

        [NotNull]
        WriteableBitmap NdAreaBackgroundBitmap { get; }

        WriteableBitmap NdAreaSymbolsBitmap { get; }
        WriteableBitmap NdAreaSystemModificationBitmap { get; }
        WriteableBitmap NdAreaFormSymbolsBitmap { get; }
        WriteableBitmap NdAreaRasterFormSymbolsBitmap { get; }
        WriteableBitmap NdAreaFormOutsideBitmap { get; }
        WriteableBitmap NdAreaSelectionBitmap { get; }

        WriteableBitmap NdBarAreaBackgroundBitmap { get; }

        WriteableBitmap NdBarAreaSymbolsBitmap { get; }

        WriteableBitmap CdAreaBackgroundBitmap { get; }
        WriteableBitmap CdAreaSymbolsBitmap { get; }
    }
}
