/*
 * Provides a Debug attached flag for inspecting data bindings. Setting it registers a
 * TraceListener on the WPF data-binding trace source, which passes each written line to LogAction.
 * For a FrameworkElement it also watches HorizontalContentAlignment changes and TargetUpdated. On
 * TargetUpdated the element's visual subtree is walked, and the bindings of its dependency and
 * attached properties are gathered through DependencyObjectHelper, which reads the properties from
 * the element's MarkupWriter markup object. Unloaded removes the TargetUpdated and Unloaded
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup.Primitives;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Behavior
{
    public static class DebugBindingBehavior
    {
        #region constants

        /// <summary>
        /// Any change of this flag, to true or to false, runs PropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty DebugProperty =
            DependencyProperty.RegisterAttached("Debug", typeof (bool), typeof (DebugBindingBehavior),
                                                new PropertyMetadata(false, PropertyChangedCallback));

        #endregion

        /// <summary>
        /// Only WriteLine forwards text; Write ignores its message, so only complete lines reach
        /// logAction.
        /// </summary>
        public class BindingErrorListener : TraceListener
        {
            private Action<string> logAction;

            public static void Listen(Action<string> logAction)
            {
                // Each call adds a separate listener to the process-wide DataBindingSource; after
                // two calls every binding message reaches logAction twice.
                PresentationTraceSources.DataBindingSource.Listeners.Add(new BindingErrorListener { logAction = logAction });
            }

            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
                logAction.Invoke(message);
            }
        }

        public static class DependencyObjectHelper
        {
            public static IEnumerable<DependencyProperty> GetAttachedProperties(object element)
            {
                var attachedProperties = new List<DependencyProperty>();
                // Properties come from the MarkupObject serialization view of the element; when no
                // markup object is returned, the result is empty.
                var markup = MarkupWriter.GetMarkupObjectFor(element);
                if (markup != null)
                {
                    // Keeps only attached properties, such as Grid.Row set on a child.
                    attachedProperties.AddRange(markup.Properties.Where(mp => mp.IsAttached).Select(mp => mp.DependencyProperty));
                }

                return attachedProperties;
            }

            public static IEnumerable<BindingBase> GetBindingObjects(object element)
            {
                var attachedProperties = new List<DependencyProperty>();
                // Attached properties also carry a DependencyProperty, so they are listed by both
                // calls and their bindings appear twice in the result.
                attachedProperties.AddRange(GetDependencyProperties(element));
                attachedProperties.AddRange(GetAttachedProperties(element));
                // Properties without a binding yield null and are filtered out; ToList evaluates
                // the query at once.
                return
                    attachedProperties.Select(
                                              dp => BindingOperations.GetBindingBase(element as DependencyObject, dp))
                                      .Where(b => b != null)
                                      .Select(b => b)
                                      .ToList();
            }

            public static IEnumerable<DependencyProperty> GetDependencyProperties(object element)
            {
                var dependencyProperties = new List<DependencyProperty>();
                var markup = MarkupWriter.GetMarkupObjectFor(element);
                if (markup != null)
                {
                    dependencyProperties.AddRange(
                                                  markup.Properties.Where(mp => mp.DependencyProperty != null)
                                                        .Select(mp => mp.DependencyProperty));
                }

                return dependencyProperties;
            }
        }

        public static bool GetDebug(DependencyObject obj)
        {
            return (bool) obj.GetValue(DebugProperty);
        }

        public static void SetDebug(DependencyObject obj, bool value)
        {
            obj.SetValue(DebugProperty, value);
        }

        /// <summary>
        /// Depth-first: the element's own bindings come first, then each visual child in index
        /// order, with bindingList accumulating over the whole subtree.
        /// </summary>
        private static void GetBindingsRecursive(DependencyObject dObj, List<BindingBase> bindingList)
        {
            bindingList.AddRange(DependencyObjectHelper.GetBindingObjects(dObj));
            var children = VisualTreeHelper.GetChildrenCount(dObj);
            if (children > 0)
            {
                for (var i = 0; i < children; i++)
                {
                    GetBindingsRecursive(VisualTreeHelper.GetChild(dObj, i), bindingList);
                }
            }
        }

        private static void Handler(object sender, EventArgs eventArgs)
        {
            if (sender is not ComboBoxItem element) return;
            var mp = element.GetBindingExpression(Control.HorizontalContentAlignmentProperty);
        }

        [DebuggerNonUserCode]
        private static void LogAction(string s)
        {
        }

        private static void PropertyChangedCallback(DependencyObject dependencyObject,
                                                    DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The trace listener is registered before the element type is checked, so it is added
            // for non-FrameworkElements too.
            BindingErrorListener.Listen(LogAction);
            if (dependencyObject is not FrameworkElement element) return;
            // AddValueChanged ties Handler to changes of HorizontalContentAlignment on this
            // particular element.
            DependencyPropertyDescriptor.FromProperty(Control.HorizontalContentAlignmentProperty, typeof (Control))
                                        .AddValueChanged(element, Handler);
            // TargetUpdated fires only for bindings with NotifyOnTargetUpdated set; the
            // remove-then-add pair keeps one subscription per element.
            element.TargetUpdated -= TestItemOnLoaded;
            element.TargetUpdated += TestItemOnLoaded;
            element.Unloaded -= TestItemOnUnloaded;
            element.Unloaded += TestItemOnUnloaded;
        }

        private static void TestItemOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (sender is not FrameworkElement element) return;
            var list = new List<BindingBase>();
            GetBindingsRecursive(element, list);
            list.Any();
        }

        private static void TestItemOnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (sender is not FrameworkElement element) return;

            element.TargetUpdated -= TestItemOnLoaded;
            element.Unloaded -= TestItemOnUnloaded;
        }
    }
}
