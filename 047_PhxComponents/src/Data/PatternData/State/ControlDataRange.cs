using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// A row span tied to one control data item and its key.
    /// </summary>
    public sealed class ControlDataRange
    {
        public int FromRow { get; set; }

        public int ToRow { get; set; }

        /// <summary>
        /// Der Schlüssel für das ControlDataItem innerhalb seiner Collection
        /// </summary>
        public Key16 Key { get; set; }

        public IControlDataBase Obj { get; set; }
    }
}
