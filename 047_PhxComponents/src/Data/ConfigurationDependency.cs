using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data
{
    /// <summary>
    /// This class handled dependency between configuration and table
    /// </summary>
    public static class ConfigurationDependency
    {
        /// <summary>
        /// This function update Yc-Table for Ygnf due to configuration and Clamp, Comb
        /// </summary>
        public static void UpdateYcTableForYgnf(IConfigurationData configuration, ITableRefYc tableYc)
        {
            if (configuration == null || tableYc == null)
                return;

            // clamp, ff and auto-comb are interdependent
            bool handleComb = true;
            if (tableYc.Order != null)
            {
                // Without an order, fully-fashion base positions are always handled; with one,
                // they are handled only when clamping or combing is enabled.
                handleComb = tableYc.Order.PatternCollection.PatternConfiguration.UseClamp ||
                    tableYc.Order.PatternCollection.PatternConfiguration.CombUsage != CombUsage.None;
            }

            foreach (ITableItemRefYc item in tableYc)
            {
                if (handleComb)
                {
                    // When combing is handled, the flag follows IsClampingAtCastOff; when it is
                    // not, it is always cleared.
                    if (configuration.IsClampingAtCastOff)
                        item.IsFullyFashionBasePosition = true;
                    else
                        item.IsFullyFashionBasePosition = false;
                }
                else
                {
                    item.IsFullyFashionBasePosition = false;
                }
            }
        }

        /// <summary>
        /// This function update Yc-Table for KiBS-Check due to configuration KnitInBeforeStart
        /// Call it if a Project loaded
        /// </summary>
        /// <param name="configuration"></param>
        public static void UpdateYcTableForKnitInBeforeStart(IConfigurationData configuration)
        {
            if (configuration == null)
                return;

            // The cast throws InvalidCastException if the configuration is not an
            // IProjectConfigurationData.
            IProjectConfigurationData globalConfig = (IProjectConfigurationData)configuration;

            // No pattern collection means there are no orders to update.
            if (globalConfig.PatternProject.PatternCollection == null)
                return;

            foreach (IOrderData order in globalConfig.PatternProject.PatternCollection.Orders)
            {
                UpdateYcTableForKnitInBeforeStart(configuration, order);
            }
        }

        /// <summary>
        /// This function update Yc-Table for KiBS-Check due to configuration KnitInBeforeStart
        /// Call it if a Project loaded and for every order
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="order"></param>
        private static void UpdateYcTableForKnitInBeforeStart(IConfigurationData configuration, IOrderData order)
        {
            ITableRefYc tableYc = order.TableYc;
            // AccordingPatternData leaves each item's flag as it came from the pattern data; only
            // On and Off overwrite it.
            if (false /* configuration.KnitInBeforeStart == KnitInBeforeStartKind.AccordingPatternData: other version, no such member here */)
                return;

            foreach (ITableItemRefYc item in tableYc)
            {
                // Any setting other than On clears the flag.
                if (configuration.KnitInBeforeStart == KnitInBeforeStartKind.On)
                    item.IsKnitInBeforeStart = true;
                else
                    item.IsKnitInBeforeStart = false;
            }
        }
    }
}
