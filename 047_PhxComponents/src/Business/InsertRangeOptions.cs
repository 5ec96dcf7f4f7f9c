/*
 * Carries two settings that are fixed once the object is built: whether an insert is active, and
 * which state direction it uses.
 */
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    public class InsertRangeOptions
    {
        public InsertRangeOptions() 
        {
            // IsInsertActive keeps its default of false here, so a default instance describes no
            // active insert and direction None.
            this.Direction = StateDirection.None;
        }

        public InsertRangeOptions(bool isInsertActive, StateDirection direction)
        {
            this.IsInsertActive = isInsertActive;
            this.Direction = direction;
        }
        public bool IsInsertActive { get; private set; }

        public StateDirection Direction { get; private set; }
    }
}
