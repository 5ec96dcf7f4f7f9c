/*
 * Groups four control-data references: the rear racking type and value, and the additional front
 * and rear racking values.
 */
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public class SortRowsRackingData
    {
        public IControlDataRackingRearType cdRackingRearType;
        public IControlDataRackingRearValue cdRackingRearValue;
        public IControlDataRackingAdditionalFrontValue cdRackingAddFrontValue;
        public IControlDataRackingAdditionalRearValue cdRackingAddRearValue;
    }
}
