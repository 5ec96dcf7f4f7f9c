/*
 * Declares eight dialogs for replacing the start section, grouped by the target they take. Two
 * take a fabric piece table item, two take a single shape view model, and four take a single
 * pattern view model. Of those four, three return a bool from Init, so callers can see the setup
 * result.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.ReplaceStart
{
    /// <summary>
    /// The grading shape variants work on a fabric piece table item, in design and normal form.
    /// </summary>
    [Guid("F26A770F-582D-47EE-8AD0-B749CABABB88")]
    public interface IReplaceGradingShapeDesignStartDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel);
    }

    [Guid("9099A18F-E14C-44FE-6141-D9E3EAA71BFE")]
    public interface IReplaceGradingShapeStartDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(ITableItemFabricPieceViewModel tableItemFabricPieceViewModel);
    }

    /// <summary>
    /// The line shape variants work on a single shape view model, again in design and normal form.
    /// </summary>
    [Guid("20D0F2CE-E17B-4A6C-B341-24127F6D182A")]
    public interface IReplaceLineShapeDesignStartDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(ISingleShapeDataViewModel singleShapeDataViewModel);
    }

    [Guid("9099A18F-E14C-44FE-7141-D9E3EAA71BFE")]
    public interface IReplaceLineShapeStartDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(ISingleShapeDataViewModel singleShapeDataViewModel);
    }

    /// <summary>
    /// Replaces the pickup after press-off for a single pattern; its Init returns nothing.
    /// </summary>
    [Guid("9099A18F-E14C-44FE-5141-D9E3EAA71BFE")]
    public interface IReplacePickupAfterPressOffDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(ISinglePatternDataViewModel singlePatternDataViewModel);
    }

    [Guid("AE86D214-42ED-4922-A6E1-B9B140B81187")]
    public interface IReplaceSingleKwPatternStartDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// Returns a bool, unlike the shape variants, so callers can react to the setup result.
        /// </summary>
        bool Init(ISinglePatternDataViewModel singlePatternDataViewModel);
    }

    [Guid("2A0A6D12-1303-46FA-9BF9-30CE8B045821")]
    public interface IReplaceSinglePatternDesignStartDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        bool Init(ISinglePatternDataViewModel singlePatternDataViewModel);
    }

    [Guid("9099A18F-E14C-44FE-8141-D9E3EAA71BFE")]
    public interface IReplaceSinglePatternStartDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        bool Init(ISinglePatternDataViewModel singlePatternDataViewModel);
    }
}
