/*
 * Copies a tooltip and a header content template from each MyGridViewColumn onto the header the
 * base presenter generated for that column. The base class's non-public InternalChildren and
 * ActualColumnHeaders are reached by reflection. Replacing the Columns collection, or changing its
 * contents, detaches and reattaches value-changed handlers for HeaderToolTip on every column. A
 * HeaderToolTip change then reapplies both properties to that column's header. The first Loaded
 * event applies them to every column once.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Phx.Components.UI.BasicControls.Helpers;
namespace Phx.Components.UI.VmControls.Common.StatisticsTool
{
    public class MyGridViewHeaderRowPresenter : GridViewHeaderRowPresenter
    {
        /// <summary>
        /// Columns that currently carry a HeaderToolTip handler. RemovePropertyHandler detaches
        /// from this list rather than from Columns, so it still reaches columns that have since
        /// left the collection.
        /// </summary>
        private readonly List<GridViewColumn> attachedHandlers = new List<GridViewColumn>();
        /// <summary>
        /// Takes ownership of the base Columns property so that swapping the whole collection
        /// reaches this callback. The old collection is unhooked before the new one is hooked.
        /// </summary>
        private static readonly DependencyProperty MyColumnProperty =
            GridViewRowPresenterBase.ColumnsProperty.AddOwner(
                typeof(MyGridViewHeaderRowPresenter),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = null,
                    PropertyChangedCallback = (d, e) =>
                    {
                        var presenter = (MyGridViewHeaderRowPresenter)d;

                        if (e.OldValue is GridViewColumnCollection oldValue)
                        {
                            oldValue.CollectionChanged -= presenter.OnColumnCollectionChanged;
                            presenter.RemovePropertyHandler();
                        }

                        if (e.NewValue is GridViewColumnCollection newValue)
                        {
                            newValue.CollectionChanged += presenter.OnColumnCollectionChanged;
                            presenter.AddPropertyHandler();
                        }
                    }
                });

        public MyGridViewHeaderRowPresenter()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            foreach (GridViewColumn column in Columns)
            {
                ApplyGridViewColumnProperties(column as MyGridViewColumn);
            }
            // Unsubscribing here means later Loaded events on the same instance do not reapply the
            // properties.
            Loaded -= OnLoaded;

        }

        private void RemovePropertyHandler()
        {
            foreach (var handler in attachedHandlers)
            {
                var dependencyDescriptor = DependencyPropertyDescriptor.FromProperty(MyGridViewColumn.HeaderToolTipProperty,
                                                                                     typeof(MyGridViewColumn));
                dependencyDescriptor.RemoveValueChanged(handler, OnColumnPropertyChanged);
            }

            attachedHandlers.Clear();
        }

        private void OnColumnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removing every handler before adding again keeps one handler per column, with none
            // left on removed columns.
            RemovePropertyHandler();
            AddPropertyHandler();
            
            InvalidateVisual();
        }

        private void OnColumnPropertyChanged(object sender, EventArgs e)
        {
            ApplyGridViewColumnProperties(sender as MyGridViewColumn);
        }

        private void AddPropertyHandler()
        {
            foreach (GridViewColumn column in Columns)
            {
                var dependencyDescriptor = DependencyPropertyDescriptor.FromProperty(MyGridViewColumn.HeaderToolTipProperty,
                                                                                     typeof(MyGridViewColumn));
                dependencyDescriptor.AddValueChanged(column, OnColumnPropertyChanged);
                attachedHandlers.Add(column);
            }
        }

        private void ApplyGridViewColumnProperties(MyGridViewColumn column)
        {
            // A plain GridViewColumn arrives as null from the "as" cast and is skipped.
            if (column == null)
            {
                return;
            }

            // Before the base presenter has generated header children, there is nothing to apply
            // to.
            if (GetInternalChildren().Count <= 0)
            {
                return;
            }

            var headers = GetActualColumnHeaders();
            if (headers == null)
            {
                return;
            }

            // The value returned by GetIndex is used directly as a position in the actual header
            // list, so the header order must match the column order.
            var header = headers[column.GetIndex()];
            // A null HeaderToolTip leaves whatever tooltip the header already has; it does not
            // clear it.
            if (column.HeaderToolTip != null)
            {
                header.ToolTip = column.HeaderToolTip;
            }

            if (column.ColumnHeaderTemplate != null)
            {
                var presenter = header.FindChild<ContentPresenter>("", null);
                if (presenter == null)
                {
                    // The tooltip has already been applied at this point, so only the template is
                    // skipped.
                    return;
                }

                presenter.ContentTemplate = column.ColumnHeaderTemplate;
            }
        }

        private UIElementCollection GetInternalChildren()
        {
            var internalChildrenPropertyInfo = GetPropertyInfo(typeof(GridViewHeaderRowPresenter), "InternalChildren");
            var internalChildren = internalChildrenPropertyInfo.GetValue(this, null) as UIElementCollection;
            return internalChildren;
        }

        private List<GridViewColumnHeader> GetActualColumnHeaders()
        {
            var propertyInfo = GetPropertyInfo(typeof(GridViewHeaderRowPresenter), "ActualColumnHeaders");
            return propertyInfo.GetValue(this, null) as List<GridViewColumnHeader>;
        }

        /// <summary>
        /// The search covers public, non-public, instance and static members, including inherited
        /// ones. It returns the first property whose name matches exactly, or null if none does.
        /// </summary>
        private static PropertyInfo GetPropertyInfo(IReflect type, String propertyName)
        {
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                      BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .FirstOrDefault(prop => prop.Name == propertyName);
        }
    }
}
