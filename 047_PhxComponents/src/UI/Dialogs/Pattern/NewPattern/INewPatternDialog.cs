/*
 * Declares three pattern-creation dialogs: design, KW and a general one. Each exposes its own kind
 * of result and shares the same pair of image-to-pattern members. A caller passes an element to
 * PrepareForImageToPattern and later reads one back from GetPatternElementForImageToPattern, which
 * may return null.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.NewPattern
{
    [Guid("4E7B7E4D-436C-40FD-99A7-577535B6E4B1")]
    public interface INewDesignPatternDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// The design variant yields a design pattern collection.
        /// </summary>
        IPatternCollectionDesign PatternCollectionDesign { get; }
        void PrepareForImageToPattern(IPatternElementData patternElementData);
        /// <summary>
        /// Nullable return: null means no element is available for image-to-pattern.
        /// </summary>
        IPatternElementData? GetPatternElementForImageToPattern();
    }

    [Guid("DE6C4969-B31C-4085-829C-ABCD30887B6C")]
    public interface INewKwPatternDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// The KW variant yields a KW pattern collection instead.
        /// </summary>
        IPatternCollectionKw PatternCollectionKw { get; }
        void PrepareForImageToPattern(IPatternElementData patternElementData);
        IPatternElementData? GetPatternElementForImageToPattern();
    }

    [Guid("D5BABAD5-6AFF-4BEE-AAC4-D9F7D061561B")]
    public interface INewPatternDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// The general variant yields a whole pattern project's data.
        /// </summary>
        IPatternProjectData PatternProjectData { get; }
        void PrepareForImageToPattern(IPatternElementData patternElementData);
        IPatternElementData? GetPatternElementForImageToPattern();
    }
}
