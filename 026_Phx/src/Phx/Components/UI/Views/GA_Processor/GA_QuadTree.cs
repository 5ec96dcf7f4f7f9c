#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;

#endregion

namespace Phx.Components.UI.Views.GA_Processor
{
    /// <summary>
    /// Represents a node within a tree that takes
    /// a bounding rectangle and has N child nodes.
    /// </summary>
    public class GA_QuadTreeNode<T>
        where T : IGA_SurroundingRectangleAccessor
    {
        private RectangleF bounds;

        /// <summary>
        /// The objects contained within thsi tree node.
        /// </summary>
        private List<T> contents = new List<T>();

        /// <summary>
        /// Child nodes.
        /// </summary>
        private List<GA_QuadTreeNode<T>> nodes = new List<GA_QuadTreeNode<T>>(4);

        public GA_QuadTreeNode(RectangleF bounds)
        {
            this.bounds = bounds;
        }

        /// <summary>
        /// Determines if this node is completely empty or not.
        /// </summary>
        public bool IsEmpty
        {
            // A node with children but no own items is not empty, even if all its children are.
            get { return contents.Count == 0 && nodes.Count == 0; }
        }

        /// <summary>
        /// The bounding rectangle represented by this tree node.
        /// </summary>
        public RectangleF Bounds
        {
            get { return bounds; }
        }


        /// <summary>
        /// Returns the total number of dish objects represented by
        /// this tree node, including those within child nodes.
        /// </summary>
        public int Count
        {
            // Recomputed by walking the whole subtree on every read.
            get
            {
                int count = 0;
                foreach (GA_QuadTreeNode<T> child in nodes)
                {
                    count += child.Count;
                }
                count += this.Contents.Count;
                return count;
            }
        }

        /// <summary>
        /// Returns all dish objects contained within this and all child nodes.
        /// </summary>
        public List<T> SubTreeContents
        {
            get
            {
                // Builds a new list on each read; changing it does not change the tree.
                List<T> list = new List<T>();
                foreach (GA_QuadTreeNode<T> child in nodes)
                {
                    list.AddRange(child.SubTreeContents);
                }
                list.AddRange(Contents);
                return list;
            }
        }

        /// <summary>
        /// Dish objects aggregated by this node alone.
        /// </summary>
        public List<T> Contents
        {
            get { return contents; }
        }

        /// <summary>
        /// Returns all dish objects within the quad tree that intersect
        /// with the specified bounding rectangle.
        /// </summary>
        public List<T> Query(RectangleF queryArea)
        {
            List<T> results = new List<T>();
            //// first add objects stored in this node that intersect the area.
            foreach (T obj in Contents)
            {
                if (queryArea.IntersectsWith(obj.GetSurroundingRectangle()))
                {
                    results.Add(obj);
                }
            }
            // query child nodes.
            foreach (GA_QuadTreeNode<T> child in nodes)
            {
                // Skips recursion into branches that hold nothing, including empty children left
                // after removals.
                if (child.IsEmpty)
                {
                    continue;
                }
                // node completely contains region*if we get here we'll stop because the 
                // query area can't be within another child node of this node*.
                if (child.Bounds.Contains(queryArea))
                {
                    results.AddRange(child.Query(queryArea));
                    break;
                }
                // query area contains node, so return all objects contained by it.
                if (queryArea.Contains(child.Bounds))
                {
                    results.AddRange(child.SubTreeContents);
                }
                    // this node isn't completely contained by the query area,
                    // do the standard intersection test and split for contained and intersected
                else if (child.Bounds.IntersectsWith(queryArea))
                {
                    results.AddRange(child.Query(queryArea));
                }
            }
            return results;
        }

        /// <summary>
        /// Insert a new dish object into this or one of the child nodes.
        /// </summary>
        public void Insert(T item)
        {
            // Items whose rectangle is not fully inside this node's bounds are ignored without
            // error, so anything outside the root rectangle is never stored.
            RectangleF oa = item.GetSurroundingRectangle();
            if (bounds.Contains(oa) == false)
            {
                return;
            }
            Insert(item, ref oa);
        }

        /// <summary>
        /// Removes the specified dish object from this or a child node.
        /// </summary>
        public void Remove(T item)
        {
            // Removal walks the same path as insertion, so the item's rectangle must be unchanged
            // since it was inserted or its node is not reached.
            RectangleF oa = item.GetSurroundingRectangle();
            if (bounds.Contains(oa) == false)
            {
                return;
            }
            Remove(item, ref oa);
        }

        /// <summary>
        /// Perform an action for each node in this arbor branch, including itself.
        /// </summary>
        /// <param name="action"></param>
        public void ForEach(GA_RectangleQuadTree<T>.QTAction action)
        {
            // Visits a node before its children, so the action sees parents first.
            action(this);
            foreach (GA_QuadTreeNode<T> node in nodes)
            {
                node.ForEach(action);
            }
        }

        #region RectangleF-based method overloads

        /// <summary>
        /// Insert a new dish object into this or one of the child nodes.
        /// </summary>
        protected void Insert(T item, ref RectangleF rect)
        {
            // Checked again on every level because the recursive call is also the entry point for
            // child nodes.
            if (bounds.Contains(rect) == false)
            {
                return;
            }
            // Children are created once, on the first insert reaching this node; items already in
            // Contents are not moved down into them.
            if (nodes.Count == 0)
            {
                CreateSubNodes();
            }
            // An item goes into the first child that wholly contains it; one straddling a child
            // border stays in this node.
            foreach (GA_QuadTreeNode<T> n in nodes)
            {
                if (n.Bounds.Contains(rect))
                {
                    n.Insert(item, ref rect);
                    return;
                }
            }
            // Reached also when the node is too small to split, so small nodes keep every item
            // themselves.
            Contents.Add(item);
            if (item is IGA_CanStoreTreeNode)
                ((IGA_CanStoreTreeNode)item).SetTreeNode(this);
        }

        /// <summary>
        /// Create four subnodes and distribute contents between them.
        /// </summary>
        private void CreateSubNodes()
        {
            // Nodes of area 10 or less are not split; a 3 by 3 node (area 9) keeps its items, a 4
            // by 3 node (area 12) splits.
            if ((bounds.Height * bounds.Width) <= 10.0)
            {
                return;
            }
            // Each child takes half the width and half the height; for bounds 100 by 40 at (0,0)
            // the children are 50 by 20 at (0,0), (0,20), (50,0) and (50,20).
            float halfHeight = bounds.Width/2.0f;
            float halfWidth = bounds.Height/2.0f;
            nodes.Add(new GA_QuadTreeNode<T>(new RectangleF(bounds.Location, new SizeF(halfHeight, halfWidth))));
            nodes.Add(new GA_QuadTreeNode<T>(new RectangleF(new PointF(bounds.Left, bounds.Top + halfWidth),
                new SizeF(halfHeight, halfWidth))));
            nodes.Add(new GA_QuadTreeNode<T>(new RectangleF(new PointF(bounds.Left + halfHeight, bounds.Top),
                new SizeF(halfHeight, halfWidth))));
            nodes.Add(new GA_QuadTreeNode<T>(new RectangleF(new PointF(bounds.Left + halfHeight, bounds.Top + halfWidth),
                new SizeF(halfHeight, halfWidth))));
        }

        #endregion

        /// <summary>
            /// Removes the specified dish object from this or a child node.
            /// </summary>
        private void Remove(T item, ref RectangleF rect)
        {
            if (bounds.Contains(rect) == false)
            {
                return;
            }
            // Searches children first, mirroring Insert, because an item that fits a child was
            // stored there and not here.
            if (nodes.Count != 0)
            {
                foreach (GA_QuadTreeNode<T> child in nodes)
                {
                    if (child.Bounds.Contains(rect))
                    {
                        child.Remove(item, ref rect);
                        return;
                    }
                }
            }
            // Returns without change when the item is not in this node's list.
            Contents.Remove(item);
            if (item is IGA_CanStoreTreeNode)
                ((IGA_CanStoreTreeNode)item).SetTreeNode(null);
        }
    }

    /// <summary>
    /// Represents a rectangle-based quad tree type. Good for collision detection.
    /// </summary>
    /// <typeparam name="T">Type of dish object to build the tree out of.</typeparam>
    public class GA_RectangleQuadTree<T>
        where T : IGA_SurroundingRectangleAccessor
    {
        #region QTAction Delegates

        public delegate void QTAction(GA_QuadTreeNode<T> obj);

        #endregion

        private GA_QuadTreeNode<T> root;
        private RectangleF rectangle;

        /// <summary>
        /// The rectangle is fixed for the tree's lifetime; Clear rebuilds the root with the same
        /// bounds.
        /// </summary>
        public GA_RectangleQuadTree(RectangleF rectangle)
        {
            this.rectangle = rectangle;
            root = new GA_QuadTreeNode<T>(this.rectangle);
        }


        /// <summary>
        /// Wipe the tree clean.
        /// </summary>
        public void Clear()
        {
            // Replaces the root rather than emptying nodes, so stored tree nodes still referenced
            // by items keep their old contents.
            root = new GA_QuadTreeNode<T>(rectangle);
        }

        /// <summary>
        /// Returns the total number of dish objects contained within this tree.
        /// </summary>
        public int Count
        {
            get { return root.Count; }
        }

        /// <summary>
        /// Inserts a new Item into the quad tree.
        /// </summary>
        public void Insert(T item)
        {
            root.Insert(item);
        }

        /// <summary>
        /// Returns all dish objects within the quad tree that intersect
        /// with the specified bounding rectangle.
        /// </summary>
        public List<T> Query(RectangleF area)
        {
            return root.Query(area);
        }

        /// <summary>
        /// Performs the specified QT action delegate for each node within the quadtree.
        /// </summary>
        public void ForEach(QTAction action)
        {
            root.ForEach(action);
        }

        /// <summary>
        /// Remove the specified dish object from the dish tree.
        /// </summary>
        public void Remove(T item)
        {
            root.Remove(item);
        }
    }
}
