/*
 * Builds a lazily expanded tree of nodes that shows an object's public instance property values
 * and, for non-string enumerables, its first elements. Each node holds a name and a value, and
 * setting DataValue while collapsed keeps only a placeholder child. Expanding reads properties by
 * reflection through AddProperty and elements through AddEnumValue, and both set each child's
 * DataValue in turn. Setting DataValue on an expanded node rebuilds its children and re-expands
 * those that were open, so a refreshed value keeps the visible shape of the tree. Items exposes
 * the children for binding and is announced through OnPropertyChanged after each rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusMonitor
{
    public class GlobalStatusItem : BindingBase
    {
        readonly string name;
        object? dataValue;
        /// <summary>
        /// Replaced by a new list on every rebuild rather than cleared; while collapsed it holds at
        /// most the placeholder.
        /// </summary>
        List<GlobalStatusItem> children = new List<GlobalStatusItem>();
        bool isExpanded;


        public GlobalStatusItem(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }


        /// <summary>
        /// A string is a reference value, so a string node is expandable; null values and boxed
        /// value types are leaves.
        /// </summary>
        public bool HasItems
        {
            get { return (dataValue != null && !(dataValue is ValueType)); }
        }


        /// <summary>
        /// Only a change from false to true rebuilds children. Collapsing just clears the flag,
        /// keeps the children and raises no notification. Expanding needs a non-null DataValue,
        /// because the rebuild dereferences it.
        /// </summary>
        public bool IsExpanded
        {
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    if (isExpanded)
                    {
                        children = new List<GlobalStatusItem>();
                        foreach (PropertyInfo p in dataValue!.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                        {
                            AddProperty(p, dataValue);
                        }
                        if (!(dataValue is string) && dataValue is IEnumerable)
                        {
                            // If enumerable, add an item for each enum value
                            int i = 0;
                            foreach (object? o in (IEnumerable) dataValue)
                            {
                                AddEnumValue(String.Format("<Enum {0}>", i++), o);
                                // i is incremented after each add, so the marker follows the
                                // eleventh element, "<Enum 10>", and enumeration stops there.
                                if (i > 10)
                                {
                                    // Don't get carried away.  Add a '...' if too many items
                                    AddEnumValue("<Enum...>", "<too many entries>");
                                    break;
                                }
                            }
                        }

                        // Let the tree know that the Items property has been updated (because Expanded changed)
                        OnPropertyChanged(() => Items);
                        OnAutoPropertyChanged();
                    }
                }
            }
            get
            {
                return isExpanded;
            }
        }

        // handle updates when the tree is taking a peek...
        public object? DataValue
        {
            // When expanded, the node is rebuilt in place and its open children are re-expanded by
            // name; when collapsed, only a placeholder is kept.
            set
            {
                dataValue = value;
                if (IsExpanded)
                {
                    if (dataValue == null)
                    {
                        children = new List<GlobalStatusItem>();
                        // This only flips the flag, since the setter's rebuild runs only for true.
                        IsExpanded = false;
                        return;
                    }
                    // Keep track of expanded nodes
                    List<string> expandedNodes = new List<string>();
                    // Names are remembered rather than nodes, because every child is recreated
                    // below.
                    foreach (GlobalStatusItem child in children)
                    {
                        if (child.IsExpanded)
                        {
                            expandedNodes.Add(child.Name);
                        }
                    }

                    // Refresh list
                    children = new List<GlobalStatusItem>();
                    foreach (PropertyInfo p in dataValue.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        AddProperty(p, dataValue);
                    }
                    if (!(dataValue is string) && dataValue is IEnumerable)
                    {
                        // If enumerable, add an item for each enum value
                        int i = 0;
                        foreach (object? o in (IEnumerable) dataValue)
                        {
                            AddEnumValue(String.Format("<Enum {0}>", i++), o);
                            if (i > 10)
                            {
                                // Don't get carried away.  Add a '...' if too many items
                                AddEnumValue("<Enum...>", "<too many entries>");
                                break;
                            }
                        }
                    }
                    // Let the tree know that the Items property has been updated (not that Expanded changed)
                    OnPropertyChanged(() => Items);

                    // Restore expanded nodes
                    foreach (string expandedNode in expandedNodes)
                    {
                        GlobalStatusItem? child = GetChild(expandedNode);
                        if (child != null)
                        {
                            // Re-expanding needs a non-null reference value, so a child that has
                            // become a leaf stays collapsed even if it was open before.
                            if (child.HasItems)
                            {
                                child.IsExpanded = true;
                            }
                        }
                    }
                }
                else
                {
                    // Any earlier children, real or placeholder, are discarded here.
                    children = new List<GlobalStatusItem>();
                    if (HasItems)
                    {
                        // Add a dummy child so the expander shows up (even though we don't know what children we have until we're expanded)
                        children.Add(new GlobalStatusItem("dummy"));
                    }

                    // Let the tree know that the Items property has been updated
                    OnPropertyChanged(() => Items);
                }
            }

            get
            {
                return dataValue;
            }
        }


        public string Value
        {
            get
            {
                if (dataValue != null)
                {
                    return dataValue.ToString()!;
                }
                return "null";
            }
        }


        /// <summary>
        /// Linear search that returns the first child with that name, or null. AddProperty and
        /// AddEnumValue use it to reuse a node instead of adding a duplicate.
        /// </summary>
        public GlobalStatusItem? GetChild(string propertyName)
        {
            foreach (GlobalStatusItem child in children)
            {
                if (child.Name == propertyName)
                {
                    return child;
                }
            }
            return null;
        }


        public void AddProperty(PropertyInfo property, object? instance)
        {
            MethodInfo mi = property.GetGetMethod()!;
            // GetGetMethod() returns only a public getter, so properties without one are skipped;
            // indexers are skipped because their getters take parameters.
            if ((mi != null) && (mi.GetParameters().Length == 0))
            {
                GlobalStatusItem? child = GetChild(property.Name);
                if (child == null)
                {
                    child = new GlobalStatusItem(property.Name);
                    children.Add(child);
                }

                // if instance is null then it only makes sense to show static properties
                if (instance == null)
                {
                    child.DataValue = null;
                }
                else
                {
                    try
                    {
                        // Invoke wraps an exception thrown by the getter in
                        // TargetInvocationException, so the caught text includes the inner
                        // exception.
                        object? value = property.GetGetMethod()!.Invoke(instance, null);
                        child.DataValue = value;
                    }
                    catch (Exception ex)
                    {
                        // The error text becomes a string value, so the node displays it and is
                        // itself expandable.
                        child.DataValue = ex.ToString();
                    }
                }
            }
        }


        public void AddEnumValue(string elementName, object? instance)
        {
            GlobalStatusItem? child = GetChild(elementName);
            if (child == null)
            {
                child = new GlobalStatusItem(elementName);
                children.Add(child);
                // Items is announced only when a node is added; for an existing node only its
                // value is replaced.
                OnPropertyChanged(() => Items);
            }
            child.DataValue = instance;
        }


        public IEnumerable<GlobalStatusItem>? Items
        {
            // Returning null rather than an empty list shows the node as having no children.
            get { return children.Count > 0 ? children : null; }
        }
    }
}
