// Stand-in for the native fabric view engine (CFabricViewNative, C++ code that is in no file) as
// far as the yarn thumbnail generator (040 YarnThumbnailGenerator2Cli) drives it, with the
// engine's logging and the native types that wrapper names. It renders nothing: a render answers
// false and leaves the bitmap as it is, an edit session has no hue histogram, no hue ranges and
// no reference points other than the yarn's own, and a move or click in a bitmap hits nothing.
using System.Diagnostics;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Native;
using Phx.Components.Native.PatternData.Yarn;

internal struct CFabricViewNative
{
    internal static unsafe CFabricViewNative* Create() => (CFabricViewNative*)NativeModule.@new((ulong)sizeof(CFabricViewNative));

    internal static unsafe void Destroy(CFabricViewNative* fabricViewNative) => NativeModule.delete(fabricViewNative);

    /// <summary>
    /// Reads no engine file: there is no renderer to set up.
    /// </summary>
    internal static unsafe void InitEngineFromFile(CFabricViewNative* fabricViewNative, char* fileName)
    {
    }

    /// <summary>
    /// Renders nothing into the pixel buffer; false tells the caller that the buffer is unchanged.
    /// </summary>
    internal static unsafe bool RenderYarn(CFabricViewNative* fabricViewNative, YarnDbGuid* yarnDbGuid, int bitmapType, void* buffer, int width, int height, int stride) => false;

    internal static unsafe void FreeYarn(CFabricViewNative* fabricViewNative, YarnDbGuid* yarnDbGuid)
    {
    }

    /// <summary>
    /// The index of the edit session; there is one session at a time.
    /// </summary>
    internal static unsafe int StartEdit(CFabricViewNative* fabricViewNative, YarnDbGuid* yarnDbGuid) => 0;

    internal static unsafe void EndEdit(CFabricViewNative* fabricViewNative, int index)
    {
    }

    internal static unsafe void SetYarnIdToColorParameter(CFabricViewNative* fabricViewNative, YarnDbGuid* yarnDbGuid, uint argb)
    {
    }

    /// <summary>
    /// Holds no reference points other than the yarn's own, so the yarn keeps its values.
    /// </summary>
    internal static unsafe void ReadbackReferencePointValues(CFabricViewNative* fabricViewNative, YarnDbGuid* yarnDbGuid, IYarnBaseElementData yarnData)
    {
    }

    /// <summary>
    /// Nothing under the mouse: no bitmap needs an update.
    /// </summary>
    internal static unsafe bool MouseMoveInBitmap(CFabricViewNative* fabricViewNative, int bitmapType, int x, int y) => false;

    /// <summary>
    /// Nothing under the click: action 0 (nothing), no colour and point, no update.
    /// </summary>
    internal static unsafe bool BitmapMouseClick(CFabricViewNative* fabricViewNative, int bitmapType, int x, int y, int* action, uint* colorIndex, uint* pointIndex)
    {
        *action = 0;
        *colorIndex = 0;
        *pointIndex = 0;
        return false;
    }

    internal static unsafe void SetHueRangeEditState(CFabricViewNative* fabricViewNative, int index, YarnHighlightDirection highlightDirection)
    {
    }

    /// <summary>
    /// No histogram: the engine has no rendered texture to count hues in.
    /// </summary>
    internal static unsafe int GetHueHistogrammSize(CFabricViewNative* fabricViewNative, bool onlyIfNew) => 0;

    internal static unsafe void GetHueHistogramm(CFabricViewNative* fabricViewNative, float* histogram, int size)
    {
    }

    internal static unsafe int GetHueRangeReferenceCount(CFabricViewNative* fabricViewNative) => 0;

    internal static unsafe void GetHueRangeReferenceAngles(CFabricViewNative* fabricViewNative, float* angles, int count)
    {
    }

    internal static unsafe void GetHueRangeReferenceColors(CFabricViewNative* fabricViewNative, uint* colors, int count)
    {
    }
}

namespace Phx.Components.Native
{
    /// <summary>
    /// The engine's log: information goes to the trace, verbose entries to the debug output.
    /// </summary>
    internal static class FabricViewLogging
    {
        internal static void LogInfo(string message, string function, string file)
        {
            Trace.TraceInformation("{0}: {1}", function, message);
        }

        internal static void LogVerbose(string message, string function, string file)
        {
            Debug.WriteLine(function + ": " + message);
        }
    }

    /// <summary>
    /// What the hue slider of the yarn texture dialog marks (its HighlightAction, passed as int).
    /// </summary>
    internal enum YarnHighlightDirection
    {
        HighlightUp,
        HighlightDown,
        HighlightBoth,
        HighlightSaturation,
        HighlightSetHueRangeReferenceColors,
        HighlightSetHighlightIndex,
        HighlightFinished
    }
}

namespace Phx.Components.Native.PatternData.Yarn
{
    /// <summary>
    /// A yarn's identity as the engine keys it: the element's Guid, kind and colour variant.
    /// </summary>
    internal struct YarnDbGuid
    {
        public System.Guid Guid;
        public int Kind;
        public int ColorVariant;

        public YarnDbGuid(YarnId yarnId)
        {
            Guid = yarnId.Guid;
            Kind = (int)yarnId.Kind;
            ColorVariant = yarnId.ColorVariant;
        }
    }
}
