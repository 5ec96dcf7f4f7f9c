/*
 * Describes one row of a multi-system yarn carrier reference table for binding. A row holds a
 * display Color, a description and an ItemColor, one multi-system color key with its view model,
 * and six numbered yarn carrier color keys. Each key is settable and is paired with a read-only
 * color view model of the same number. YarnCarrierColors exposes a Key16 sequence, and ItemChanged
 * reports edits.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using JetBrains.Annotations;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef
{
    public interface ITableItemMultiSystemYarnCarrierViewModel : ITableItemRefBaseViewModel<ITableItemRefMultiSystemYarnCarrier>
    {
        /// <summary>
        /// Color is a System.Windows.Media.Color, distinct from ItemColor's DataColor, and both are
        /// settable.
        /// </summary>
        Color Color { get; set; }
        ITableItemColorViewModel TableItemColorViewModel { get; }

        [NotNull]
        string Description { get; set; }

        [NotNull]
        DataColor ItemColor { get; set; }

        Key16 MultiSystemColorKey { get; set; }

        ITableItemMultiSystemColorViewModel MultiSystemColorViewModel { get; }

        /// <summary>
        /// Slots 1 to 6 follow one pattern: a settable Key16 and an ITableItemColorViewModel of the
        /// same number. Slots 4 to 6 list their keys before their view models, but the pairing is
        /// still by number.
        /// </summary>
        Key16 YarnCarrierColor1Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor1ViewModel { get; }

        Key16 YarnCarrierColor2Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor2ViewModel { get; }

        Key16 YarnCarrierColor3Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor3ViewModel { get; }

        Key16 YarnCarrierColor4Key { get; set; }

        Key16 YarnCarrierColor5Key { get; set; }

        Key16 YarnCarrierColor6Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor4ViewModel { get; }

        ITableItemColorViewModel YarnCarrierColor5ViewModel { get; }

        ITableItemColorViewModel YarnCarrierColor6ViewModel { get; }

        IEnumerable<Key16> YarnCarrierColors { get; }

        /// <summary>
        /// Carries only the property value for this row. The table-level ItemChanged in
        /// ITableMultiSystemYarnCarrierViewModel also puts the row view model in its payload.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefMultiSystemYarnCarrierProperties>>? ItemChanged;
    }
}
