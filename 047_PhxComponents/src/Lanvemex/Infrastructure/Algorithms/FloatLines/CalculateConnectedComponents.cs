/*
 * Groups tagged segments, per tag, into connected components whose members share exact endpoint
 * coordinates. Each segment is matched against the endpoint sets of its tag's components, and then
 * either starts a component, extends one, joins two or toggles within one. A segment equal to one
 * already in its component, in either direction, cancels that segment instead of being added, so
 * the pair disappears. After all segments are read, empty components and tags are dropped, and the
 * endpoint sets of components that lost segments are rebuilt.
 */
using Phx.Infrastructure.Graphics;

namespace Phx.Infrastructure.Algorithms.FloatLines;

public static class CalculateConnectedComponents<T>
{
    #region ..Functions

    public static void Run(IEnumerable<TaggedFloatLineSegment2d<T>> segs, out Dictionary<T, List<ConnectetComponent>> components)
    {
        components = new Dictionary<T, List<ConnectetComponent>>();

        foreach (var seg in segs)
        {
            // Zero-length segments are ignored and create no tag entry.
            if (seg.Start == seg.End)
                continue;

            if (!components.ContainsKey(seg.Tag))
            {
                components.Add(seg.Tag, new List<ConnectetComponent>());
            }

            var componentsForTag = components[seg.Tag];

            var startComponent = -1;
            var endComponent = -1;
            // A vertex is never in two components of the same tag: ends are added only when no
            // component holds them, and merges drop the absorbed component. So at most one index
            // matches each endpoint.
            for (var i = 0; i < componentsForTag.Count; i++)
            {
                var component = componentsForTag[i];
                if (component.Vectors.Contains(seg.Start))
                {
                    startComponent = i;
                }

                if (component.Vectors.Contains(seg.End))
                {
                    endComponent = i;
                }
            }

            if (startComponent >= 0)
            {
                if (endComponent >= 0)
                {
                    if (startComponent == endComponent)
                    {
                        // Example: after a-b and b-c, a later b-a finds a-b here and removes it,
                        // leaving only b-c; the set still holds a until the rebuild below.
                        var removed = false;
                        foreach (var i in componentsForTag[startComponent].Segs)
                        {
                            if ((i.Start == seg.Start && i.End == seg.End)
                                || (i.Start == seg.End && i.End == seg.Start))
                            {
                                removed = true;
                                componentsForTag[startComponent].SegRemoved = true;
                                componentsForTag[startComponent].Segs.Remove(i);
                                break;
                            }
                        }

                        if (!removed)
                            componentsForTag[startComponent].Segs.Add(seg);
                    }
                    else
                    {
                        // Moves the end component's vertices and segments into the start
                        // component. startComponent is not read after the removal, so the shifted
                        // indices do not matter.
                        componentsForTag[startComponent].Vectors.UnionWith(componentsForTag[endComponent].Vectors);
                        componentsForTag[startComponent].Segs.AddRange(componentsForTag[endComponent].Segs);
                        componentsForTag[startComponent].Segs.Add(seg);
                        componentsForTag.RemoveAt(endComponent);
                    }
                }
                else
                {
                    componentsForTag[startComponent].Vectors.Add(seg.End);
                    componentsForTag[startComponent].Segs.Add(seg);
                }
            }
            else
            {
                if (endComponent >= 0)
                {
                    componentsForTag[endComponent].Vectors.Add(seg.Start);
                    componentsForTag[endComponent].Segs.Add(seg);
                }
                else
                {
                    var component = new ConnectetComponent();
                    component.Vectors.Add(seg.Start);
                    component.Vectors.Add(seg.End);
                    component.Segs.Add(seg);
                    componentsForTag.Add(component);
                }
            }
        }

        foreach (var dicEntry in components)
        {
            var idx = 0;

            while (idx < dicEntry.Value.Count)
            {
                var c = dicEntry.Value[idx];

                if (c.Segs.Count == 0)
                {
                    dicEntry.Value.RemoveAt(idx);
                    continue;
                }

                // Rebuilds the endpoint set from the remaining segments, so a vertex that only a
                // cancelled segment touched no longer belongs to the component.
                if (c.SegRemoved)
                {
                    c.Vectors.Clear();
                    foreach (var s in c.Segs)
                    {
                        if (!c.Vectors.Contains(s.Start))
                            c.Vectors.Add(s.Start);
                        if (!c.Vectors.Contains(s.End))
                            c.Vectors.Add(s.End);
                    }
                }

                idx++;
            }
        }

        var iEntry = 0;

        // Tags are removed by position with ElementAt rather than inside a foreach, because a
        // dictionary cannot be modified while it is enumerated; the index advances only when
        // nothing was removed.
        while (iEntry < components.Count)
        {
            var dicEntry = components.ElementAt(iEntry);

            if (dicEntry.Value.Count == 0)
            {
                components.Remove(dicEntry.Key);
                continue;
            }

            iEntry++;
        }
    }

    #endregion

    #region ..Types

    public class ConnectetComponent
    {
        #region ..Fields

        /// <summary>
        /// Set when a duplicate cancelled a segment; it makes the final pass rebuild Vectors.
        /// </summary>
        public bool SegRemoved;

        public List<TaggedFloatLineSegment2d<T>> Segs;

        /// <summary>
        /// Endpoints of the component's segments, used for the hash lookups that decide which
        /// component a new segment touches.
        /// </summary>
        public HashSet<FloatVector2d> Vectors;

        #endregion

        #region ..Constructors

        public ConnectetComponent()
        {
            Segs = new List<TaggedFloatLineSegment2d<T>>();
            Vectors = new HashSet<FloatVector2d>();
            SegRemoved = false;
        }

        #endregion
    }

    #endregion
}
