/*
 * Wraps a native fabric view engine so that yarn thumbnails are rendered straight into WPF
 * WriteableBitmaps, and runs one interactive yarn edit session at a time. The generator creates
 * the engine lazily and sends each element to an injected yarn cache before rendering it. It keeps
 * Preview bitmaps in a dictionary keyed by yarn id and colour variant so they can be reused and
 * re-rendered in place. StartEdit opens a native session and returns a YarnEditToken that holds
 * the session index and that session's texture and colour-analysis bitmaps. The token forwards
 * mouse, hue-range and readback calls to the generator, which passes them on to the engine, and
 * Dispose destroys the engine and drops the cache and the token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Native
{
    //////////////////
    // YarnEditToken
    public class YarnEditToken : IYarnEditToken
    {
        /// <summary>
        /// The generator that created this token; every interactive call is forwarded to it, so the
        /// token acts on the generator's engine and its current session.
        /// </summary>
        private YarnThumbnailGenerator2Cli parent;
        /// <summary>
        /// Session index returned by the native StartEdit; the generator's EndEdit passes it back
        /// to close this session.
        /// </summary>
        private int index;
        /// <summary>
        /// -1 means no colour reference is being edited.
        /// </summary>
        private int colorReferenceIndexInEdit;
        /// <summary>
        /// Id built without a colour variant; it keys the session's renders and the readback.
        /// </summary>
        private YarnId yarnId;
        /// <summary>
        /// Element passed to StartEdit; ReadbackReferencePointValues has the engine write into this
        /// object.
        /// </summary>
        private IYarnBaseElementData yarnData;

        /// <summary>
        /// Set by GetOrCreateBitmap for YarnTextureUi renders and reused while its size, DPI and
        /// format still match; null until the first such render.
        /// </summary>
        public WriteableBitmap YarnBitmap;
        public WriteableBitmap ColorAnalysisBitmap;

        public YarnEditToken(YarnThumbnailGenerator2Cli parent, int index, YarnId yarnId, IYarnBaseElementData yarnElement)
        {
            this.parent = parent;
            this.index = index;
            this.yarnId = yarnId;
            // Starts with no reference in edit.
            colorReferenceIndexInEdit = -1;
            yarnData = yarnElement;
            YarnBitmap = null;
            ColorAnalysisBitmap = null;
        }

        public virtual int ColorReferenceIndexInEdit
        {
            get
            {
                return colorReferenceIndexInEdit;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        public YarnId Id
        {
            get
            {
                return yarnId;
            }
        }

        public virtual void SetColorReferenceInEdit(int index)
        {
            colorReferenceIndexInEdit = index;
        }

        /// <summary>
        /// Clears only when the index matches the current one, so ending a reference that was
        /// already superseded keeps the newer one. Example: set 2, set 3, end 2 leaves 3 in edit.
        /// </summary>
        public virtual void EndEditColorReference(int index)
        {
            if (index == colorReferenceIndexInEdit)
                colorReferenceIndexInEdit = -1;
        }

        public virtual void ReadbackReferencePointValues()
        {
            // The engine fills the reference point values of the element stored at StartEdit,
            // looked up under this token's id.
            YarnId tmpYarnId = this.yarnId;
            this.parent.ReadbackReferencePointValues(tmpYarnId, yarnData);
        }

        // MouseMoveInBitmap
        public virtual bool MouseMoveInBitmap(YarnThumbnailBitmapType bitmapType, System.Windows.Point bitmapCoordinate)
        {
            // Coordinates go through unchanged; the generator truncates them to whole pixels.
            return parent.MouseMoveInBitmap(bitmapType, bitmapCoordinate);
        }

        // mouseClickInBitmap
        public virtual Types.ReferencePointClickResultCpp BitmapMouseClick(YarnThumbnailBitmapType bitmapType, System.Windows.Point bitmapCoordinate)
        {
            return parent.BitmapMouseClick(bitmapType, bitmapCoordinate);
        }

        // SetHueRangeEditState
        public virtual void SetHueRangeEditState(int index, int HighlightDirection)
        {
            // The int is cast to YarnHighlightDirection without a range check, so any value
            // reaches the engine.
            parent.SetHueRangeEditState(index, (YarnHighlightDirection)HighlightDirection);
        }

        // GetHueHistogramm
        public virtual float[] GetHueHistogramm(bool onlyIfNew)
        {
            return parent.GetHueHistogramm(onlyIfNew);
        }

        // GetHueRangeReferenceAngles
        public virtual float[] GetHueRangeReferenceAngles()
        {
            return parent.GetHueRangeReferenceAngles();
        }

        // GetHueRangeReferenceColors
        public virtual uint[] GetHueRangeReferenceColors()
        {
            return parent.GetHueRangeReferenceColors();
        }
    }

    public partial class YarnThumbnailGenerator2Cli : IYarnThumbnailGenerator2, IDisposable
    {
        private bool isDisposed;
        private bool isEngineStarted;

        // native object
        private unsafe CFabricViewNative* fabricViewNative;

        /// <summary>
        /// A cache of bitmaps, and their native data.
        /// Used to avoid the need to regenerate the same bitmaps. 
        /// </summary>
        private IYarnNativeCache yarnCache;
        /// <summary>
        /// Preview bitmaps keyed by yarn id including colour variant. FreeResource leaves a key
        /// with a null value instead of removing it, so every lookup treats null as absent.
        /// </summary>
        private Dictionary<YarnId, WriteableBitmap> bitmapCache;
        /// <summary>
        /// The one active edit session, or null; StartEdit overwrites it.
        /// </summary>
        private YarnEditToken yarnEditToken;

        public unsafe YarnThumbnailGenerator2Cli()
        {
            isDisposed = false;
            isEngineStarted = false;
            fabricViewNative = null;
            yarnEditToken = null;

            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::YarnThumbnailGenerator2Cli", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            yarnCache = DependencyInjectionFactory.GetInstance<IYarnNativeCache>();

            bitmapCache = new Dictionary<YarnId, WriteableBitmap>();
        }

        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~YarnThumbnailGenerator2Cli()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// True when called from Dispose(), false from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                OnDispose();
            else
                OnFinalize();
        }

        private void OnFinalize()
        {
            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::!YarnThumbnailGenerator2Cli", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // On the finalizer path the public Dispose is called, so OnDispose still destroys the
            // native engine.
            if (!isDisposed)
            {
                System.Diagnostics.Trace.TraceError("!!!! FabricViewCpp::Finalizer() without previous Dispose() !!!!!");
                Dispose();
            }
        }

        public virtual BitmapSource CreateBitmapSource(IYarnBaseElementData yarnBaseElement, int colorVariant)
        {
            FabricViewLogging.LogInfo(String.Format("Yarn:{0} ColorVariant:{1}", yarnBaseElement.MetaData.Name, colorVariant), "Phx::Components::Native::YarnThumbnailGenerator2Cli::CreateBitmapSource", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // Thumbnails from this overload are square at the large size.
            int width = YarnThumbnailGeneratorStatics.BitmapSizeLarge;
            int height = YarnThumbnailGeneratorStatics.BitmapSizeLarge;
            return CreateBitmapSource(width, height, yarnBaseElement, colorVariant);
        }

        /// <summary>
        /// Fetch existing or create new writeable bitmap based on it's unique Id, fixed width, height and bitmap type.
        /// </summary>
        private WriteableBitmap GetOrCreateBitmap(YarnId yarnId, int width, int height, YarnThumbnailBitmapType bitmapType)
        {
            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::GetOrCreateBitmap", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // GetBitmap returns null both when nothing is stored and when the stored bitmap no
            // longer fits, so in either case a new bitmap is allocated below.
            WriteableBitmap tmpBitmap = GetBitmap(yarnId, width, height, bitmapType);

            if (tmpBitmap == null)
            {
                // Pbgra32 gives 4 bytes per pixel, premultiplied; it must match the check in
                // GetBitmap and the buffer layout RenderBitmap hands to the engine.
                tmpBitmap = new WriteableBitmap(
                    width,
                    height,
                    ScreenInformation.RawDpiX,
                    ScreenInformation.RawDpiY,
                    PixelFormats.Pbgra32,
                    null);

                FabricViewLogging.LogVerbose("Create new Bitmap", "Phx::Components::Native::YarnThumbnailGenerator2Cli::GetOrCreateBitmap", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

                // Only Preview bitmaps are kept per yarn. YarnTextureUi and ColorAnalysis bitmaps live on the
                // current edit token, so they are dropped when the token is replaced.
                switch (bitmapType)
                {
                    case YarnThumbnailBitmapType.Preview:
                        bitmapCache[yarnId] = tmpBitmap;
                        break;
                    case YarnThumbnailBitmapType.YarnTextureUi:
                        // With no active edit token, a YarnTextureUi or ColorAnalysis bitmap is still returned
                        // but is not stored, so the next call allocates again.
                        if (yarnEditToken != null)
                            yarnEditToken.YarnBitmap = tmpBitmap;
                        break;
                    case YarnThumbnailBitmapType.ColorAnalysis:
                        if (yarnEditToken != null)
                            yarnEditToken.ColorAnalysisBitmap = tmpBitmap;
                        break;
                }
            }
            return tmpBitmap;
        }

        /// <summary>
        /// Get existing bitmap, but don't create one if it doesn't exist yet.
        /// </summary>
        private WriteableBitmap GetBitmap(YarnId yarnId, int width, int height, YarnThumbnailBitmapType bitmapType)
        {
            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::GetBitmap", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            WriteableBitmap bitmap = null;
            switch (bitmapType)
            {
                case YarnThumbnailBitmapType.Preview:
                    if (bitmapCache.ContainsKey(yarnId))
                        bitmap = bitmapCache[yarnId];
                    break;
                case YarnThumbnailBitmapType.YarnTextureUi:
                    // YarnTextureUi and ColorAnalysis bitmaps exist only during an edit session, so there is
                    // nothing to look up without a token.
                    if (yarnEditToken == null)
                        return null;
                    bitmap = yarnEditToken.YarnBitmap;
                    break;
                case YarnThumbnailBitmapType.ColorAnalysis:
                    if (yarnEditToken == null)
                        return null;
                    bitmap = yarnEditToken.ColorAnalysisBitmap;
                    break;
            }

            if (bitmap == null)
                return null;

            // Any mismatch discards the bitmap, for example a cached 128×128 when 256×256 is
            // asked. DPI is compared with the current screen values, so a changed raw DPI also
            // forces a new bitmap.
            if (
                bitmap.PixelWidth != width ||
                bitmap.PixelHeight != height ||
                bitmap.DpiX != ScreenInformation.RawDpiX ||
                bitmap.DpiY != ScreenInformation.RawDpiY ||
                bitmap.Format != PixelFormats.Pbgra32 ||
                bitmap.Palette != null)
            {
                // not usable -> Freeze -> will be overwritten/replaced in GetOrCreateBitmap
                bitmap.Freeze();
                bitmap = null;
            }

            return bitmap;
        }

        /// <summary>
        /// Freezes the cached bitmap of the given YarnId and removes it from use.
        /// </summary>
        private void FreeResource(YarnId yarnId)
        {
            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::FreeResource", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // The key stays with a null value; GetOrCreateBitmap later allocates and replaces it,
            // and UpdateBitmap skips it.
            if (bitmapCache.ContainsKey(yarnId))
            {
                WriteableBitmap bitmap = bitmapCache[yarnId];
                if (bitmap != null)
                {
                    // Freezing makes the bitmap read-only, so holders of the old reference keep
                    // its last image but it is never rendered into again.
                    bitmap.Freeze();
                    bitmapCache[yarnId] = null;
                }
            }
        }

        // SetYarnIdToColorParameter
        private void SetYarnIdToColorParameter(Phx.Components.Native.PatternData.Yarn.YarnDbGuid yarnDbGuid)
        {
            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::SetYarnIdToColorParameter", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // Colors.Black is opaque, so the packed value is 0xFF000000.
            Color blackColor = Colors.Black;
            SetYarnIdToColorParameter(yarnDbGuid, blackColor);
        }    // setYarnIdToColorParameter

        // SetYarnIdToColorParameter
        private unsafe void SetYarnIdToColorParameter(Phx.Components.Native.PatternData.Yarn.YarnDbGuid yarnDbGuid, Color color)
        {
            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::SetYarnIdToColorParameter", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // The engine must exist before its pointer is passed to the native call.
            StartEngine();
            // Packs ARGB with alpha in the top byte: A=255, R=0x12, G=0x34, B=0x56 gives
            // 0xFF123456.
            uint argb = ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
            CFabricViewNative.SetYarnIdToColorParameter(fabricViewNative, &yarnDbGuid, argb);
        }

        /// <summary>
        /// Creates the native fabric view on first use; every render goes through it.
        /// </summary>
        private unsafe void StartEngine()
        {
            // Repeat calls do nothing; OnDispose clears the flag, so a later call after Dispose
            // creates a fresh engine.
            if (isEngineStarted)
                return;

            fabricViewNative = CFabricViewNative.Create();
            isEngineStarted = true;
        }

        private unsafe void OnDispose()
        {
            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::~YarnThumbnailGenerator2Cli", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            if (fabricViewNative != null)
            {
                CFabricViewNative.Destroy(fabricViewNative);
                fabricViewNative = null;
            }
            isEngineStarted = false;
            yarnEditToken = null;
            bitmapCache.Clear();
            isDisposed = true;
        }

        public virtual unsafe void InitEngineFromFile(string fileName)
        {
            FabricViewLogging.LogInfo(fileName, "Phx::Components::Native::YarnThumbnailGenerator2Cli::InitEngineFromFile", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            StartEngine();
            // fixed pins the string so the engine gets a UTF-16 char pointer, valid only inside
            // this block.
            fixed (char* pFileName = fileName)
            {
                CFabricViewNative.InitEngineFromFile(fabricViewNative, pFileName);
            }
        }

        /// <summary>
        /// Renders the yarn into its bitmap; false when the engine rendered nothing and the bitmap
        /// is unchanged.
        /// </summary>
        private unsafe bool RenderBitmap(YarnId yarnId, WriteableBitmap bitmap, YarnThumbnailBitmapType bitmapType)
        {
            StartEngine();
            // The guid lives on the stack and its address is passed to the engine.
            Phx.Components.Native.PatternData.Yarn.YarnDbGuid yarnDbGuid = new Phx.Components.Native.PatternData.Yarn.YarnDbGuid(yarnId);
            bool isRendered;
            // Lock lets native code write BackBuffer while WPF does not read it; the finally
            // ensures Unlock even when the native call throws.
            bitmap.Lock();
            try
            {
                // The engine writes directly into the back buffer, using the stride as row length;
                // the bitmap type, cast to int, selects which view it draws.
                isRendered = CFabricViewNative.RenderYarn(fabricViewNative, &yarnDbGuid, (int)bitmapType, (void*)bitmap.BackBuffer, bitmap.PixelWidth, bitmap.PixelHeight, bitmap.BackBufferStride);
                // Marks the whole bitmap dirty so WPF redraws it after Unlock; when nothing
                // rendered no redraw happens.
                if (isRendered)
                    bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
            }
            finally
            {
                bitmap.Unlock();
            }
            return isRendered;
        }

        /// <summary>
        /// Null when the engine rendered nothing, so the caller keeps the bitmap it had.
        /// </summary>
        public virtual BitmapSource CreateBitmapSource(int width, int height, IYarnBaseElementData yarnBaseElement, int colorVariant)
        {
            FabricViewLogging.LogInfo(String.Format("Yarn:{0} ColorVariant:{1} Size:{2}x{3}", yarnBaseElement.MetaData.Name, colorVariant, width, height), "Phx::Components::Native::YarnThumbnailGenerator2Cli::CreateBitmapSource", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // The key includes the colour variant, so each variant of one element gets its own
            // cached Preview bitmap.
            YarnId yarnId = new YarnId(yarnBaseElement.Id, yarnBaseElement.ElementKind, colorVariant);
            // The engine renders from the yarn cache, so it gets the element's current data.
            yarnCache.AddOrUpdateElement(yarnBaseElement);
            // A bitmap already returned for this id and size is reused and rendered over in place,
            // so earlier callers see the new image.
            WriteableBitmap bitmap = GetOrCreateBitmap(yarnId, width, height, YarnThumbnailBitmapType.Preview);
            return RenderBitmap(yarnId, bitmap, YarnThumbnailBitmapType.Preview) ? bitmap : null;
        }

        public virtual BitmapSource CreateBitmapSource(IYarnEditToken yarnEditToken, int width, int height, IYarnBaseElementData yarnBaseElement, YarnThumbnailBitmapType yarnThumbnailBitmapType)
        {
            FabricViewLogging.LogInfo(String.Format("Yarn:{0} BitmapType:{1}", yarnBaseElement.MetaData.Name, yarnThumbnailBitmapType), "Phx::Components::Native::YarnThumbnailGenerator2Cli::CreateBitmapSource", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // The token must be the YarnEditToken from StartEdit; any other implementation makes
            // this cast throw InvalidCastException. Its id, not one built from yarnBaseElement,
            // selects what is rendered.
            YarnId yarnId = ((YarnEditToken)yarnEditToken).Id;
            yarnCache.AddOrUpdateElement(yarnBaseElement);
            WriteableBitmap bitmap = GetOrCreateBitmap(yarnId, width, height, yarnThumbnailBitmapType);
            return RenderBitmap(yarnId, bitmap, yarnThumbnailBitmapType) ? bitmap : null;
        }

        /// <summary>
        /// Renders every cached colour variant of the element again from its changed data.
        /// </summary>
        public virtual void UpdateBitmap(IYarnBaseElementData dbElement)
        {
            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::UpdateBitmap", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            yarnCache.AddOrUpdateElement(dbElement);
            // Matches on Guid and Kind and ignores the variant, so every cached variant is
            // re-rendered; entries nulled by FreeResource are skipped. ToList snapshots the
            // entries before rendering, and each render's result is ignored.
            foreach (KeyValuePair<YarnId, WriteableBitmap> cacheEntry in bitmapCache.Where(entry => entry.Key.Guid == dbElement.Id && entry.Key.Kind == dbElement.ElementKind && entry.Value != null).ToList())
                RenderBitmap(cacheEntry.Key, cacheEntry.Value, YarnThumbnailBitmapType.Preview);
        }

        /// <summary>
        /// Frees the bitmaps of every colour variant of the element and its native texture data.
        /// </summary>
        public virtual unsafe void FreeResources(IYarnBaseElementData yarnBaseElement)
        {
            FabricViewLogging.LogVerbose("", "Phx::Components::Native::YarnThumbnailGenerator2Cli::FreeResources", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // Same match on Guid and Kind; ToList snapshots the keys because FreeResource writes
            // into the dictionary.
            foreach (YarnId yarnId in bitmapCache.Keys.Where(id => id.Guid == yarnBaseElement.Id && id.Kind == yarnBaseElement.ElementKind).ToList())
                FreeResource(yarnId);

            // Native data is freed only when an engine exists, under the id without a colour
            // variant.
            if (fabricViewNative != null)
            {
                Phx.Components.Native.PatternData.Yarn.YarnDbGuid yarnDbGuid = new Phx.Components.Native.PatternData.Yarn.YarnDbGuid(new YarnId(yarnBaseElement.Id, yarnBaseElement.ElementKind));
                CFabricViewNative.FreeYarn(fabricViewNative, &yarnDbGuid);
            }
        }

        public virtual unsafe IYarnEditToken StartEdit(IYarnBaseElementData yarnElement)
        {
            FabricViewLogging.LogInfo(yarnElement.MetaData.Name, "Phx::Components::Native::YarnThumbnailGenerator2Cli::StartEdit", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            StartEngine();
            yarnCache.AddOrUpdateElement(yarnElement);
            YarnId yarnId = new YarnId(yarnElement.Id, yarnElement.ElementKind);
            Phx.Components.Native.PatternData.Yarn.YarnDbGuid yarnDbGuid = new Phx.Components.Native.PatternData.Yarn.YarnDbGuid(yarnId);
            // The returned session index is kept in the token for EndEdit.
            int index = CFabricViewNative.StartEdit(fabricViewNative, &yarnDbGuid);
            // The token holds the session's data and analysis bitmaps.
            yarnEditToken = new YarnEditToken(this, index, yarnId, yarnElement);
            return yarnEditToken;
        }

        public virtual unsafe void EndEdit(IYarnBaseElementData yarnElement)
        {
            FabricViewLogging.LogInfo(yarnElement.MetaData.Name, "Phx::Components::Native::YarnThumbnailGenerator2Cli::EndEdit", "C:\\accurev\\RELEASE_2.11.X\\Components\\Native\\FabricViewCpp\\Implementation\\YarnThumbnailGenerator2Cli.cpp");

            // Without an active session nothing happens. The element is only logged; the session
            // ended is the one held in yarnEditToken.
            if (yarnEditToken == null)
                return;

            CFabricViewNative.EndEdit(fabricViewNative, yarnEditToken.Index);
            // Dropping the token also drops its YarnTextureUi and ColorAnalysis bitmaps.
            yarnEditToken = null;
        }

        // ReadbackReferencePointValues
        internal unsafe void ReadbackReferencePointValues(YarnId yarnId, IYarnBaseElementData yarnData)
        {
            // No StartEngine here; these members are reached through a token, and tokens are
            // created by StartEdit, which starts the engine first.
            Phx.Components.Native.PatternData.Yarn.YarnDbGuid yarnDbGuid = new Phx.Components.Native.PatternData.Yarn.YarnDbGuid(yarnId);
            CFabricViewNative.ReadbackReferencePointValues(fabricViewNative, &yarnDbGuid, yarnData);
        }

        // MouseMoveInBitmap
        internal unsafe bool MouseMoveInBitmap(YarnThumbnailBitmapType bitmapType, System.Windows.Point bitmapCoordinate)
        {
            // Coordinates are truncated toward zero, so 12.7 becomes pixel 12.
            return CFabricViewNative.MouseMoveInBitmap(fabricViewNative, (int)bitmapType, (int)bitmapCoordinate.X, (int)bitmapCoordinate.Y);
        }

        // mouseClickInBitmap
        internal unsafe Types.ReferencePointClickResultCpp BitmapMouseClick(YarnThumbnailBitmapType bitmapType, System.Windows.Point bitmapCoordinate)
        {
            int action;
            uint colorIndex;
            uint pointIndex;
            // The engine writes action, colour index and point index through pointers to these
            // locals; action is then cast to ReferencePointActionCpp unchecked.
            bool shouldUpdate = CFabricViewNative.BitmapMouseClick(fabricViewNative, (int)bitmapType, (int)bitmapCoordinate.X, (int)bitmapCoordinate.Y, &action, &colorIndex, &pointIndex);
            Types.ReferencePointClickResultCpp result = new Types.ReferencePointClickResultCpp();
            result.ShouldUpdate = shouldUpdate;
            result.Action = (Types.ReferencePointActionCpp)action;
            result.ColorIndex = colorIndex;
            result.PointIndex = pointIndex;
            return result;
        }

        // SetHueRangeEditState
        internal unsafe void SetHueRangeEditState(int index, YarnHighlightDirection highlightDirection)
        {
            CFabricViewNative.SetHueRangeEditState(fabricViewNative, index, highlightDirection);
        }

        /// <summary>
        /// Null when the engine has no histogram, or with onlyIfNew none that changed.
        /// </summary>
        internal unsafe float[] GetHueHistogramm(bool onlyIfNew)
        {
            int size = CFabricViewNative.GetHueHistogrammSize(fabricViewNative, onlyIfNew);
            // A size of 0 returns null without asking the engine for data.
            if (size == 0)
                return null;

            float[] histogram = new float[size];
            // The array is pinned so the engine can fill it; size is passed as its capacity.
            fixed (float* pHistogram = histogram)
            {
                CFabricViewNative.GetHueHistogramm(fabricViewNative, pHistogram, size);
            }
            return histogram;
        }

        // GetHueRangeReferenceAngles
        internal unsafe float[] GetHueRangeReferenceAngles()
        {
            // Length comes from the engine's reference count; a count of 0 gives an empty array,
            // not null as with the histogram.
            float[] angles = new float[CFabricViewNative.GetHueRangeReferenceCount(fabricViewNative)];
            fixed (float* pAngles = angles)
            {
                CFabricViewNative.GetHueRangeReferenceAngles(fabricViewNative, pAngles, angles.Length);
            }
            return angles;
        }

        // GetHueRangeReferenceColors
        internal unsafe uint[] GetHueRangeReferenceColors()
        {
            // Sized from the same reference count query as the angles, holding packed uint colours
            // filled by the engine.
            uint[] colors = new uint[CFabricViewNative.GetHueRangeReferenceCount(fabricViewNative)];
            fixed (uint* pColors = colors)
            {
                CFabricViewNative.GetHueRangeReferenceColors(fabricViewNative, pColors, colors.Length);
            }
            return colors;
        }
    }
}
