namespace Phx.Components.Data
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using JetBrains.Annotations;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// Defines the contract for the update methods of the parameter tables ya, yb, yw and yu to handle a change of the color table.
    /// </summary>
    [Guid("413C4825-6ABE-401F-864D-E900BC48E028")]
    public interface IUpdateColorParameterTable
    {
        /// <summary>
        /// Updates the parameter tables of all <see cref="ITableRefColorParameter"/> containers of the order data which needs an update after a changed of the color table.
        /// </summary>
        /// <param name="orderData">The order data.</param>
        void Update(IOrderData orderData);

        /// <summary>
        /// Removes the unused colors.
        /// </summary>
        /// <param name="colorTable">The color table.</param>
        /// <param name="colorParameterTable">The color parameter table.</param>
        void RemoveUnusedColors([NotNull] ITableRefColor colorTable, [NotNull] ITableRefColorParameter colorParameterTable, ITableRefYc ycTableRef);

        /// <summary>
        /// This method removes the specifed parameter table items from the container and removes them too from the color table.>
        /// </summary>
        /// <param name="colorParameterTable">The parameter table.</param>
        /// <param name="itemsToRemove">The items to remove.</param>
        void RemoveColors(ITableRefColorParameter colorParameterTable, IList<ITableItemRefColorParameter> itemsToRemove);
    }
}
