using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Tabelle Geschwindigkeiten (CarriageSpeedRef)</b>.
    /// </summary>
    public interface ITableItemCarriageSpeedViewModel : ITableItemRefParameterBaseViewModel<ITableItemRefCarriageSpeed, ITableItemNodeCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed>
    {
        /// <summary>
        /// Gets or sets the item type.
        /// </summary>
        /// <value>The item type.</value>
        TableItemCarriageSpeedType ItemType { get; set; }

        /// <summary>
        /// Indiziert die Eingabe in Millisekunden pro 10 cm.
        /// </summary>
        ushort? MsecIndex { get; set; }

        /// <summary>
        /// Input index in milliseconds per 3.94 inch.
        /// </summary>
        string MsecIndexEditable { get; set; }

        /// <summary>
        /// Index validation.
        /// </summary>
        Validator IndexValidation { get; }

        /// <summary>
        /// Occurs when [item changed].
        /// </summary>
        event EventHandler<EventArgs<TableItemRefCarriageSpeedProperties>> ItemChanged;

        /// <summary>
        /// Liefert das <see cref="ITableItemSinglePatternValueCarriageSpeedViewModel" />-Objekt
        /// für einen einzelnes Muster.
        /// </summary>
        /// <param name="singlePatternDataViewModel">Single pattern view model (muss nicht bekannt sein).</param>
        /// <returns><see cref="ITableItemSinglePatternValueCarriageSpeedViewModel" />.</returns>
        ITableItemSinglePatternValueCarriageSpeedViewModel GetSinglePatternValueCarriageSpeed(ISinglePatternDataViewModel? singlePatternDataViewModel);
    } // interface ITableItemCarriageSpeedViewModel
} // namespace
