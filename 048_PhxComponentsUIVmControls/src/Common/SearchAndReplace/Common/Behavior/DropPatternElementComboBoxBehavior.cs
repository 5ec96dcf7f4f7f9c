/*
 * Attaches to a ComboBox so the user can pick a pattern element by dropping either a single .spef
 * file or a pattern project group descriptor. DragOver handles both preview drag enter and preview
 * drag over and sets Link or None as the drag feedback. OnDrop imports or localizes the element
 * through the application service and then selects the matching entry in the bound view model.
 * Both handlers do nothing until the ViewModel dependency property is set. OnAttached wires the
 * handlers, and OnDetaching removes them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Phx.Components.Business;
using Phx.Components.Business.DataObject.ExtensionMethods;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Xmp.Interfaces;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Behavior
{
    public class DropPatternElementComboBoxBehavior : Behavior<ComboBox>
    {
        #region Properties

        /// <summary>
        /// Bound from XAML; supplies the item list, the selected item and the parent project that
        /// imports go into.
        /// </summary>
        public SearchAndReplacePatternElementOptionViewModel ViewModel
        {
            get => (SearchAndReplacePatternElementOptionViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        #endregion //Properties

        #region Dependency Properties

        // Using a DependencyProperty as the backing store for ViewModel.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(SearchAndReplacePatternElementOptionViewModel), typeof(DropPatternElementComboBoxBehavior), new PropertyMetadata(null));

        #endregion //Dependency Properties

        #region Methods
        protected override void OnAttached()
        {
            base.OnAttached();

            // WPF raises drag events on the control only when AllowDrop is true; the tunnelling
            // preview events reach these handlers before the ComboBox's inner elements see them.
            AssociatedObject.AllowDrop = true;
            AssociatedObject.PreviewDragEnter += DragOver;
            AssociatedObject.PreviewDragOver += DragOver;
            AssociatedObject.PreviewDrop += OnDrop;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewDragEnter -= DragOver;
            AssociatedObject.PreviewDragOver -= DragOver;
            AssociatedObject.PreviewDrop -= OnDrop;
            base.OnDetaching();
        }

        /// <summary>
        /// Matches by Id within PatternElementItems; if nothing matches, the selection stays as it
        /// was but focus still moves. A null argument returns before any focus change.
        /// </summary>
        private void SelectPatternElement(IPatternElementData patternElementData)
        {
            if (patternElementData == null)
            {
                return;
            }

            var toBeSelected = ViewModel.PatternElementItems.FirstOrDefault(itm => itm.Id == patternElementData.Id);
            if (toBeSelected != null)
            {
                ViewModel.SelectedPatternElementLocalViewModel = toBeSelected;
                ViewModel.UpdateSearchAndReplaceBusiness();
            }

            FocusWindowAfterDrop();
        }

        /// <summary>
        /// Focuses the combo box, then its containing window if one is found in the visual tree.
        /// </summary>
        private void FocusWindowAfterDrop()
        {
            AssociatedObject.Focus();
            VisualHelperClass.FindParentControl<Window>(AssociatedObject)?.Focus();
        }
        #endregion //Methods

        #region Drop
        /// <summary>
        /// A item is dragged over our list.
        /// Determine if we support dropping, and show feedback.
        /// </summary>
        private void DragOver(object sender, DragEventArgs dragEventArgs)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Starts from None and marks the event handled, so the cursor shows no drop unless a
            // check below switches to Link. With no ViewModel the method returns earlier and
            // leaves the event untouched.
            dragEventArgs.Effects = DragDropEffects.None;
            dragEventArgs.Handled = true;

            var formats = dragEventArgs.Data.GetFormats();

            if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var stringArray = dragEventArgs.Data.GetData(DataFormats.FileDrop) as string[];
                if (stringArray == null)
                {
                    return;
                }

                // Only a drop of exactly one file is accepted; the extension test is
                // case-sensitive, so a name ending in .SPEF gets no Link effect.
                if (stringArray.Length != 1)
                {
                    return;
                }

                if (stringArray[0].EndsWith(".spef"))
                {
                    dragEventArgs.Effects = DragDropEffects.Link;
                }
            }
            else if (formats.Any(s => s.Equals("PatternProjectGroupDescriptor")))
            {
                var patterProjectGroupData = dragEventArgs.Data.GetPatterProjectGroupData(false);
                // Accepts only a descriptor group with exactly one entry whose repository item
                // type is PatternElement.
                if (patterProjectGroupData.Descriptors != null &&
                    patterProjectGroupData.Descriptors.Count() == 1 &&
                    patterProjectGroupData.Descriptors.First().RepositoryItemType == Phx.Components.Data.RepositoryItemType.PatternElement)
                {
                    dragEventArgs.Effects = DragDropEffects.Link;
                }
            }
        }

        /// <summary>
        /// A item is dropped onto our list.
        /// Import the pattern element and select it.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs dragEventArgs)
        {
            if (ViewModel == null)
            {
                return;
            }

            var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            string[] filePaths;

            // Every format on the data object is visited, so data carrying both formats runs both
            // branches; a bad file list returns and skips any later formats.
            foreach (var format in dragEventArgs.Data.GetFormats())
            {
                if (format == DataFormats.FileDrop && dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    filePaths = dragEventArgs.Data.GetData(DataFormats.FileDrop) as string[];
                    if (filePaths == null)
                    {
                        return;
                    }

                    if (filePaths.Length != 1)
                    {
                        return;
                    }

                    var filePath = filePaths[0];
                    if (filePath.EndsWith(".spef"))
                    {
                        // The file is imported into the current project's pattern element
                        // collection, and the returned element is then selected in the combo box.
                        var patternProject = ViewModel.ParentViewModel.PatternProjectDataViewModel.PatternProjectData;
                        var patternElementData = applicationService.PatternElementService.ImportPatternElementFile(filePath, patternProject.PatternElementCollection);
                        SelectPatternElement(patternElementData);
                    }
                }

                if (format == "PatternProjectGroupDescriptor")
                {
                    IPatternProjectGroupDescriptor patternProjectGroupDescriptor = dragEventArgs.Data.GetPatterProjectGroupData(true);
                    // Moves on to the next format instead of ending the drop.
                    if (patternProjectGroupDescriptor == null || !(patternProjectGroupDescriptor.Descriptors.Count() == 1))
                    {
                        continue;
                    }

                    // Import the pattern element
                    patternProjectGroupDescriptor.GetPatternElements(out var importedPatternElements);

                    // Each successful element is localized into the project's collection and
                    // selected in turn, so the last successful one ends up selected.
                    foreach (var importInfo in importedPatternElements)
                    {
                        var importedPatternElement = importInfo.PatternElement;
                        if (importedPatternElement == null)
                        {
                            if (importInfo.Errors != null)
                            {
                                // Only failures that carry errors are shown; a failure without
                                // errors is skipped silently.
                                DragDropUtils.ShowFileError(importInfo.Name, importInfo.Errors, true);
                            }

                            continue;
                        }

                        var localizedPatternElement = applicationService.PatternElementService.LocalizePatternElement(importedPatternElement, ViewModel.ParentViewModel.PatternProjectDataViewModel.PatternElementCollectionViewModel.PatternElementCollection);
                        SelectPatternElement(localizedPatternElement);
                    }
                }
            }
        }

        #endregion // Drop
    }
}
