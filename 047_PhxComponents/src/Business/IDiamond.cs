/*
 * Edits a diamond pattern element that Init receives. Can... queries test, for a row and needle,
 * whether a fancy module swap or a fancy stitch deactivation is allowed. Colors are set per row
 * and needle and can be reset. The jacquard, color arrangement, colors and guid are written back
 * to a pattern element.
 */
namespace Phx.Components.Business
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Diamond;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Interface mandatory")]
    [Guid("2BE923A2-90AF-4DEC-AF98-937F6916AA6C")]
    public interface IDiamond
    {
        bool HasIgnoreUpDate { get; set; }
        ushort RepeatHeightInStitches { get; }

        /// <summary>
        /// Each Can... query takes the same row and needle as its action, so a caller can test
        /// before it changes any data.
        /// </summary>
        bool CanSwapFancyModule(IRowData row, int needleIndex, bool isCompleteHeight);
        bool CanDeactivateFancyStitch(IRowData row, int needleIndex);

        void Cleanup();
        void SwapFancyModule(IRowData row, int needleIndex, bool isCompleteHeight);
        void DeactivateFancyStitch(IRowData row, int needleIndex, bool isCompleteHeight);
        
        (int, int, DiamondDataArray) GetDiamondDataArrayValue(IRowData row, int needleIndex);

        void Init(IPatternElementData diamondPatternElement);
        void ResetColors();
        void SetColor(IRowData row, int needleIndex, Key16 color, bool isCompleteHeight);
        void WriteJacAndCAToPatternElement(IPatternElementData diamondPatternElement);
        void SaveColorAndGuidToDiamondOnClosing(IPatternElementData diamondPatternElement);
    }
}
