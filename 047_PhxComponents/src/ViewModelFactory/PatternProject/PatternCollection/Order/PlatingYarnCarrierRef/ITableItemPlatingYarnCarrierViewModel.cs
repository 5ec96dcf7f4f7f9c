/*
 * Describes one row of a plating yarn carrier reference table for binding. A row holds display and
 * item colors, a description, a plating color key with its view model, and eight numbered yarn
 * carrier color slots. Each slot is a settable Key16 with a read-only color view model. The keys
 * are also exposed as an array, as a sequence, and as color and ypi key pairs, and ItemChanged
 * reports edits.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using JetBrains.Annotations;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef
{
    public interface ITableItemPlatingYarnCarrierViewModel : ITableItemRefBaseViewModel<ITableItemRefPlatingYarnCarrier>
    {
        /// <summary>
        /// This row differs from the multi-system row in two ways: it has eight slots instead of
        /// six, and a plating color key in place of the multi-system one.
        /// </summary>
        Color Color { get; set; }
        ITableItemColorViewModel TableItemColorViewModel { get; }
        [NotNull]
        string Description { get; set; }

        [NotNull]
        DataColor ItemColor { get; set; }

        /// <summary>
        /// Getter-only array; the numbered slot setters below are the settable path for each key.
        /// </summary>
        Key16[] YarnCarrierColorKeys { get; }
        Key16 PlatingColorKey { get; set; }

        ITableItemPlatingColorViewModel PlatingColorViewModel { get; }

        /// <summary>
        /// Slot n pairs YarnCarrierColornKey with YarnCarrierColornViewModel, for n from 1 to 8.
        /// </summary>
        Key16 YarnCarrierColor1Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor1ViewModel { get; }

        Key16 YarnCarrierColor2Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor2ViewModel { get; }

        Key16 YarnCarrierColor3Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor3ViewModel { get; }

        Key16 YarnCarrierColor4Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor4ViewModel { get; }

        Key16 YarnCarrierColor5Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor5ViewModel { get; }

        Key16 YarnCarrierColor6Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor6ViewModel { get; }

        Key16 YarnCarrierColor7Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor7ViewModel { get; }

        Key16 YarnCarrierColor8Key { get; set; }

        ITableItemColorViewModel YarnCarrierColor8ViewModel { get; }

        IEnumerable<Key16> YarnCarrierColors { get; }

        /// <summary>
        /// NotNull sequence of tuples, each pairing a color key with a ypi key. With no pairs, an
        /// empty sequence is expected rather than null.
        /// </summary>
        [NotNull]
        IEnumerable<(Key16 colorKey, Key16 ypiKey)> ColorAndYpiKeys { get; }

        /// <summary>
        /// Only the property value is sent. The table-level event in
        /// ITablePlatingYarnCarrierViewModel adds the row view model to its payload.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefPlatingYarnCarrierProperties>>? ItemChanged;
    }
}
