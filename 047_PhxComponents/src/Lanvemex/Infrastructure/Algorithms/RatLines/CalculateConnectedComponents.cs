/*
 * Groups tagged segments, per tag, into connected components whose members share exact endpoint
 * coordinates. Each segment either starts a new component, extends the one holding one of its
 * ends, joins the two holding its ends, or is appended to the one holding both. Repeated segments
 * stay as separate members, and nothing is pruned after the scan.
 */
using Phx.Infrastructure.Graphics;

namespace Phx.Infrastructure.Algorithms.RatLines;

public static class CalculateConnectedComponents<T>
{
    public static void Run(IEnumerable<TaggedRatLineSegment2d<T>> segs, out Dictionary<T, List<ConnectetComponent>> components)
    {
        components = new Dictionary<T, List<ConnectetComponent>>();
        foreach (var seg in segs)
        {
            if (!components.ContainsKey(seg.Tag))
            {
                components.Add(seg.Tag, new List<ConnectetComponent>());
            }

            var componentsForTag = components[seg.Tag];

            int startComponent = -1;
            int endComponent = -1;
            // A vertex is never in two components of the same tag: ends are added only when no
            // component holds them, and merges drop the absorbed component. So at most one index
            // matches each end.
            for (int i = 0; i < componentsForTag.Count; i++)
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
                        // Both ends are already connected, so the segment only joins the segment
                        // list, even when it repeats one already there.
                        componentsForTag[startComponent].Segs.Add(seg);
                    }
                    else
                    {
                        // The end component's vertices and segments move into the start component;
                        // startComponent is not read after the removal.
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
                    // A zero-length segment also lands here, giving a component with one vertex.
                    var component = new ConnectetComponent();
                    component.Vectors.Add(seg.Start);
                    component.Vectors.Add(seg.End);
                    component.Segs.Add(seg);
                    componentsForTag.Add(component);
                }
            }
        }
    }

    public class ConnectetComponent
    {
        public HashSet<RatVector2d> Vectors;

        public List<TaggedRatLineSegment2d<T>> Segs;

        public ConnectetComponent()
        {
            Segs = new List<TaggedRatLineSegment2d<T>>();
            Vectors = new HashSet<RatVector2d>();
        }
    }
}
