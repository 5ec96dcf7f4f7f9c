/*
 * Defines the metadata of a module arrangement: name, path, variant, sort index, color,
 * description and flags. It also exposes read-only thumbnail, validity and history members, plus a
 * Changed event typed with ModuleArrangementMetaDataProperties.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection
{
    public interface IModuleArrangementMetaDataViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// The new modifier hides the inherited Changed; handlers attached through this interface
        /// get ModuleArrangementMetaDataProperties, while those attached through
        /// IRepositoryBindingBase use the base member.
        /// </summary>
        new event EventHandler<EventArgs<ModuleArrangementMetaDataProperties>> Changed;

        string Name { get; set; }
        string FilePath { get; set; }
        bool IsOutOfDate { get; set; }
        /// <summary>
        /// IsKw and IsValid have no setter, so only the implementation determines their values.
        /// </summary>
        bool IsKw { get; }
        long Variant { get; set; }
        /// <summary>
        /// A ushort, ranging from 0 to 65535.
        /// </summary>
        ushort SortIndexForToolWindowsInProject { get; set; }
        /// <summary>
        /// Both thumbnail members are get-only and cannot be replaced through this interface.
        /// </summary>
        IThumbnail Thumbnail { get; }
        IThumbnailViewModel ThumbnailViewModel { get; }
        DataColor DataColor { get; set; }
        bool IsFirmware { get; set; }
        bool IsFromDb { get; set; }
        bool IsValid { get; }
        /// <summary>
        /// An array return; the signature does not say whether it is a copy, so treat it as
        /// read-only.
        /// </summary>
        IModificationHistoryItem[] ModificationHistory { get; }
        string Description { get; set; }
    }
}
