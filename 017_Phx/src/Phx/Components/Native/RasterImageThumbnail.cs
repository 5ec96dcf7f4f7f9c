/*
 * Renders a thumbnail of a pattern state, optionally narrowed by a filter, through a native raster
 * service that this object owns. The constructor creates that service and prepares RasterImage's
 * shared caches. SetStateAndFilter must run next to fix the rows and the cell dimensions;
 * CreateThumbnail then sizes a bitmap and asks the service to render those dimensions. Dispose
 * releases the cached palette mappers and the native service. A finalizer that runs without a
 * prior Dispose traces a warning and then releases them the same way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Vectors;
using Phx.Components.Data.Filters;
using System.Diagnostics;

namespace Phx.Components.Native
{
    public sealed class RasterImageThumbnail : IRasterImageThumbnail
    {
        private WriteableBitmap backgroundBitmap;
        private WriteableBitmap symbolsBitmap;
        private WriteableBitmap formSymbolsBitmap;

        private Dictionary<TableKind, TablePaletteMapper> tablePaletteMapperCache;
        private ModulePaletteMapper ModulePaletteMapperCache;

        private unsafe CRasterService* rasterService;

        private IKnitVectorCache2 knitVectorCache;

        #region Filter
        private IStateDataBase sourceState;
        private IStateFilter currentFilter;
        private List<(int, IRowData)> rowsOfFilteredState = null;
        private bool[] filteredColumns = null;
        private bool[] filteredRows = null;
        private VectorVariants vectorVariant; // = VectorVariants.QualityDisplay (other version: no such variant here)
        #endregion

        /// <summary>
        /// Both stay -1 until CreateThumbnail records the last requested pixel size.
        /// </summary>
        private int width = -1;
        private int height = -1;
        /// <summary>
        /// Cell counts across and down; both stay zero until SetStateAndFilter sets them.
        /// </summary>
        private int dimX = 0;
        private int dimY = 0;


        public unsafe RasterImageThumbnail()
        {
            knitVectorCache = DependencyInjectionFactory.GetInstance<IKnitVectorCache2>();

            // The native block is 560 bytes, and the same size is passed back when it is freed
            // here and in ReleaseResources.
            CRasterService* service = (CRasterService*)Module1.@new(560uL);
            bool constructed = false;
            try
            {
                if (service != null)
                {
                    rasterService = Module1.cnw(service);
                }
                else
                {
                    rasterService = null;
                }
                constructed = true;
            }
            finally
            {
                // This is true only if an exception left the try block before the flag was set.
                // The raw block is then freed so it does not leak, and the exception keeps
                // propagating.
                if (!constructed)
                {
                    Module1.delete(service, 560uL);
                }
            }

            RasterImage.InitNumericCache();
            RasterImage.InitImageCache();
        }

        /// <summary>
        /// The thumbnail shows the rows and columns the filter lets through (all without one).
        /// </summary>
        public void SetStateAndFilter(IStateDataBase state, IStateFilter optionalFilter)
        {
            sourceState = state;
            currentFilter = optionalFilter;
            // Without a filter, both masks are null.
            filteredRows = optionalFilter?.CompleteRowFilterInfo;
            filteredColumns = optionalFilter?.CompleteColumnFilterInfo;
            IReadOnlyList<IRowData> rows = (optionalFilter != null) ? optionalFilter.GetFilteredRows() : state.Rows;
            rowsOfFilteredState = new List<(int, IRowData)>(rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                // Each row is paired with its position in the filtered list, not in the full
                // state: if a filter passes 3 of 10 rows, they are numbered 0, 1 and 2.
                rowsOfFilteredState.Add((i, rows[i]));
            }
            // Without a filter, dimX counts every needle of the state; dimY is the number of rows
            // kept.
            dimX = (optionalFilter != null) ? optionalFilter.GetFilteredColumns().Count : state.NrOfNeedles;
            dimY = rowsOfFilteredState.Count;
        }

        /// <summary>
        /// The engine renders the state into a bitmap of the given size in pixels.
        /// </summary>
        public unsafe WriteableBitmap CreateThumbnail(int cx, int cy)
        {
            width = cx;
            height = cy;
            // The bitmap uses premultiplied BGRA at 96 dpi and is stored in the field before
            // Render runs.
            backgroundBitmap = new WriteableBitmap(cx, cy, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);
            Module1.CRasterService.Render(rasterService, dimX, dimY);
            return backgroundBitmap;
        }

        /// <summary>
        /// A cell is zoom pixels wide and high; the bitmap is cut to maxCx by maxCy and has at least
        /// one pixel.
        /// </summary>
        public WriteableBitmap CreateThumbnail(int zoom, int maxCx, int maxCy)
        {
            // For example, dimX 200 at zoom 3 wants 600 pixels, but maxCx 400 caps it at 400. With
            // no rows, dimY times zoom is 0, and Math.Max raises it to 1.
            return CreateThumbnail(Math.Max(1, Math.Min(dimX * zoom, maxCx)), Math.Max(1, Math.Min(dimY * zoom, maxCy)));
        }

        ~RasterImageThumbnail()
        {
            Dispose(false);
        }

        private unsafe void ReleaseResources()
        {
            if (tablePaletteMapperCache != null)
            {
                foreach (var pair in tablePaletteMapperCache)
                {
                    pair.Value?.Dispose();
                }
            }

            ModulePaletteMapperCache?.Dispose();

            if (rasterService != null)
            {
                Module1.cnv(rasterService);
                Module1.delete(rasterService, 560uL);
            }
            // Nulling the pointer makes a second release skip the native calls.
            rasterService = null;
        }

        private void ReportMissingDispose()
        {
            Trace.WriteLine("RasterImageThumbnail::Finalizer() without previous Dispose() !!!!!");
            // Dispose() takes the disposing path, so resources are still released when the owner
            // skipped Dispose, and further finalization is suppressed.
            Dispose();
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
            else
            {
                ReportMissingDispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
