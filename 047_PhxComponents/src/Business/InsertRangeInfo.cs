/*
 * Mutable value type with a start position, length, left-border flag and remainder. Being a
 * struct, it is copied on assignment.
 */
namespace Phx.Components.Business
{
    internal struct InsertRangeInfo
    {
        public int FromPosKe
        {
            get;
            set;
        }

        public int Length
        {
            get;
            set;
        }

        public bool IsToLeftBorder
        {
            get;
            set;
        }

        public int Remain
        {
            get;
            set;
        }
    }
}
