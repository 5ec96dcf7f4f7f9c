using System;

namespace Phx.Components.Data
{
    public static class GuidExtensions
    {
        /// <summary>
        /// The colour an element gets from its id (a new element or one whose id was renewed):
        /// one of the key colours (Key16.ToColor), picked by the id, so the same id always gives
        /// the same colour.
        /// </summary>
        public static DataColor ToColor(this Guid id) => new DataColor(Key16.keyColors[(uint)id.GetHashCode() % (uint)Key16.keyColors.Length]);
    }
}
