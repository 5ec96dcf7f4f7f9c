using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Phx.Extensions.UI
{
    /// <summary>
    /// Adds, inserts and removes several visuals of a visual host at once (the raster and GKS
    /// visual hosts, their drawing tools and move actions).
    /// </summary>
    public static class VisualCollectionExtension
    {
        public static void AddRange(this VisualCollection visualCollection, IEnumerable<Visual> visuals)
        {
            foreach (var visual in visuals.ToList())
            {
                visualCollection.Add(visual);
            }
        }

        /// <summary>
        /// Inserts the visuals at the index, in their order.
        /// </summary>
        public static void InsertRange(this VisualCollection visualCollection, int index, IEnumerable<Visual> visuals)
        {
            foreach (var visual in visuals.ToList())
            {
                visualCollection.Insert(index++, visual);
            }
        }

        /// <summary>
        /// Removes the visuals that the collection holds; others are skipped.
        /// </summary>
        public static void RemoveRange(this VisualCollection visualCollection, IEnumerable<Visual> visuals)
        {
            foreach (var visual in visuals.ToList())
            {
                visualCollection.Remove(visual);
            }
        }
    }
}
