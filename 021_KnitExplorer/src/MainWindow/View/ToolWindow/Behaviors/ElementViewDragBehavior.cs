/*
 * A repository list view uses this to start drag-and-drop of one or more items, and to resolve
 * what a left click on an existing multi-selection means. A press records where the pointer
 * started and decides whether dragging is possible. A later move past a small threshold builds a
 * data object and hands it to the view's DragAndDrop helper. The data object holds lazily filled
 * file descriptors and pattern-project descriptors plus repository ids. A release with no drag
 * turns a multi-selection press into a plain or Ctrl click and re-enables rubber-band selection.
 * The five fields carry this gesture state between the three mouse handlers, so they only make
 * sense in press, move, release order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Extensions;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

using KnitExplorer.RepositoryProviderViewModels.Items;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.Repository;

namespace KnitExplorer.MainWindow.View.ToolWindow.Behaviors
{
    public class ElementViewDragBehavior : Behavior<ToolWindowElementView>
    {
        /// <summary>
        /// Gates OnMouseMove. It is set on press when the item's parent directory exists and is not
        /// the recycle bin, withdrawn when an unselected item was pressed outside any text or
        /// image, and cleared on release.
        /// </summary>
        private bool canDrag;
        /// <summary>
        /// Press position relative to AssociatedObject. It is used both as the hit-test point on
        /// press and as the origin of the drag threshold on move.
        /// </summary>
        private Point startMousePosition;
        /// <summary>
        /// True when the press landed on an item that is already selected while at least one other
        /// item is selected too. The press was then swallowed, and the release decides the
        /// selection.
        /// </summary>
        private bool clickedOnMultiSelection;
        /// <summary>
        /// Set once a move passes the threshold over an item, so the release does not also treat
        /// the gesture as a click on the multi-selection.
        /// </summary>
        private bool hasMoved;
        /// <summary>
        /// Scratch slot filled by HitTestCallBack during the synchronous VisualTreeHelper.HitTest
        /// call in the press handler. It is nulled before and after, so no result outlives one
        /// press.
        /// </summary>
        private HitTestResult hitTestResultDraggable;

        /// <summary>
        /// Down and up use the Preview (tunnelling) events, so this behavior sees the click before
        /// the list item's own selection handling; MouseMove uses the bubbling event.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseLeftButtonDown += this.OnMouseLeftButtonDown;
            this.AssociatedObject.MouseMove += this.OnMouseMove;
            this.AssociatedObject.PreviewMouseLeftButtonUp += this.OnMouseLeftButtonUp;
        }

        /// <summary>
        /// Decides whether this press may start a drag and whether it hit an existing
        /// multi-selection. Items in a recycle bin, or presses outside any list item, leave canDrag
        /// false.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            startMousePosition = e.GetPosition(AssociatedObject);
            FrameworkElement currentSource = e.OriginalSource as FrameworkElement;
            // Finds the list item around whatever element was actually hit; a null here flows
            // through the null-conditional reads below and ends in canDrag = false.
            ListBoxItem currentListBoxItem = VisualHelperClass.FindVisualParent<ListBoxItem>(currentSource);

            var repositoryItemVm = currentListBoxItem?.DataContext as RepositoryItemBaseViewModel;
            RepositoryDirectoryViewModel parentVm = repositoryItemVm?.GetParentViewModel();
            // Both the null-parent case and the recycle-bin case disable dragging.
            if (parentVm != null && parentVm.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin)
            {
                canDrag = true;
                // Resets hasMoved for the new gesture even though the release handler also clears
                // it.
                hasMoved = false;

                // Example: items A and B selected, press on A gives true, so the drag carries
                // both. With only A selected, Any finds no other item and the press is handled
                // normally.
                if (repositoryItemVm.IsSelected && repositoryItemVm.ProviderViewModel.SelectedItems.Any(d => (object)d != repositoryItemVm))
                {
                    clickedOnMultiSelection = true;
                    // Marking the preview event handled keeps the list from collapsing the
                    // selection to the pressed item on press, which would lose the other items
                    // before a drag could begin.
                    e.Handled = true;
                }
            }
            else
            {
                canDrag = false;
            }

            // Applies only to a draggable, unselected item pressed without Ctrl in a non-Symbol
            // view. There the press must hit text or an image to count as a drag; elsewhere it is
            // left to rubber-band selection.
            if (canDrag && repositoryItemVm != null && !repositoryItemVm.IsSelected && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && repositoryItemVm.ProviderViewModel.DefaultView != ActiveViewType.Symbol)
            {
                // Rubber banding is switched off first so it cannot start while the hit test
                // decides; it is switched back on below if no draggable element is found.
                repositoryItemVm.ProviderViewModel.EnableRubberBandOnListBoxItem = false;
                this.hitTestResultDraggable = null;
                // Hit test at the press point. Only Image and TextBlock visuals reach the
                // callback, which stores the first one and stops the walk.
                VisualTreeHelper.HitTest(sender as Visual, HitTestFilter, HitTestCallBack, new PointHitTestParameters(startMousePosition));

                // Pressing an unselected item on empty space instead of its text or icon cancels
                // the drag and gives the gesture back to the list for rubber-band selection.
                if (this.hitTestResultDraggable == null)
                {
                    canDrag = false;
                    e.Handled = false;
                    repositoryItemVm.ProviderViewModel.EnableRubberBandOnListBoxItem = true;
                }

                this.hitTestResultDraggable = null;
            }
        }

        /// <summary>
        /// Runs on every move with the left button held. After the threshold it builds a fresh data
        /// object and starts the drag for the item under the pointer.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!canDrag)
                {
                    return;
                }

                // The threshold uses the squared distance from the press point. Example: an offset
                // of (1,1) gives 2 and is ignored, while (2,0) gives 4 and proceeds, so the
                // cut-off is a distance of about 1.73 units.
                var delta = e.GetPosition(AssociatedObject) - startMousePosition;
                var length = delta.LengthSquared;
                if (length > -3 && length < 3)
                {
                    return;
                }

                // The item is looked up again from the current event source, so a move that is not
                // over a list item starts nothing.
                FrameworkElement currentSource = e.OriginalSource as FrameworkElement;
                ListBoxItem currentListBoxItem = VisualHelperClass.FindVisualParent<ListBoxItem>(currentSource);
                var repositoryItemVm = currentListBoxItem?.DataContext as RepositoryItemBaseViewModel;
                if (repositoryItemVm != null)
                {
                    hasMoved = true;

                    // Only these item types get file and project descriptors; other types are
                    // dragged by id alone.
                    var allowedTypes = new List<RepositoryItemType>
                    {
                        RepositoryItemType.KnittingElement,
                        RepositoryItemType.PatternElement,
                        RepositoryItemType.ColorArrangement,
                        RepositoryItemType.ModuleArrangement,
                        RepositoryItemType.YarnType,
                        RepositoryItemType.YarnTexture,
                        RepositoryItemType.Machine,
                        RepositoryItemType.LineShape,
                        RepositoryItemType.GradingShape
                    };

                    // Multi-selection drag: all selected items travel together, not just the one
                    // under the pointer.
                    if (clickedOnMultiSelection)
                    {
                        List<Guid> draggedItemIds = new List<Guid>();
                        // The id collection takes every selected item, including types outside
                        // allowedTypes.
                        repositoryItemVm.ProviderViewModel.SelectedItems.ForEach(d => draggedItemIds.Add(d.ItemId));

                        var dataObject = DependencyInjectionFactory.GetInstance<IPhxDataObject>();

                        // All-or-nothing: if even one selected item has a type outside the list,
                        // neither descriptor group is added and receivers get only the id
                        // collection. The Where below filters nothing once All has passed.
                        if (repositoryItemVm.ProviderViewModel.SelectedItems.All(itm => allowedTypes.Contains(itm.RepositoryItemType)))
                        {
                            var groupDescriptor = DependencyInjectionFactory.GetInstance<IFileGroupDescriptor>();
                            // Each item is dispatched by its view model class to one of the
                            // file-descriptor builders; a class with no case adds nothing.
                            repositoryItemVm.ProviderViewModel.SelectedItems.Where(itm => allowedTypes.Contains(itm.RepositoryItemType)).ForEach(d => Add(d, groupDescriptor));
                            dataObject.SetData(groupDescriptor);

                            // A second representation of the same items as pattern projects,
                            // stamped with a fixed version string and a repository source, so
                            // receivers can take either form.
                            var projectGroupDescriptor = DependencyInjectionFactory.GetInstance<IPatternProjectGroupDescriptor>();
                            projectGroupDescriptor.Version = "2.11.3700.0";
                            projectGroupDescriptor.Source = ProjectSource.Repository;
                            repositoryItemVm.ProviderViewModel.SelectedItems.Where(itm => allowedTypes.Contains(itm.RepositoryItemType)).ForEach(d => Add(d, projectGroupDescriptor));
                            dataObject.SetData(projectGroupDescriptor);
                        }

                        // With a non-empty multi-selection this always holds; the guard only keeps
                        // an empty list out of the data object.
                        if (draggedItemIds.Count > 0)
                        {
                            dataObject.SetManagedData("RepositoryIdCollection", draggedItemIds);
                        }

                        AssociatedObject.DragAndDrop.DragAndDropData(dataObject);
                    }
                    else
                    {
                        // Single-item drag: only the item under the pointer is described.
                        var dataObject = DependencyInjectionFactory.GetInstance<IPhxDataObject>();

                        AssociatedObject.DragAndDrop.DragAndDropData(dataObject);

                        // A type outside allowedTypes still gets RepositoryId and RepositoryType
                        // below, just no file or project descriptors.
                        if (allowedTypes.Contains(repositoryItemVm.RepositoryItemType))
                        {
                            var groupDescriptor = DependencyInjectionFactory.GetInstance<IFileGroupDescriptor>();
                            this.Add(repositoryItemVm, groupDescriptor);
                            dataObject.SetData(groupDescriptor);

                            var projectGroupDescriptor = DependencyInjectionFactory.GetInstance<IPatternProjectGroupDescriptor>();
                            projectGroupDescriptor.Version = "2.11.3700.0";
                            projectGroupDescriptor.Source = ProjectSource.Repository;
                            this.Add(repositoryItemVm, projectGroupDescriptor);
                            dataObject.SetData(projectGroupDescriptor);
                        }
                        
                        // Unlike the multi branch, the id and type are set for every item; the
                        // single id is stored under a different key than the collection.
                        dataObject.SetManagedData("RepositoryId", repositoryItemVm.ItemId);
                        dataObject.SetManagedData("RepositoryType", repositoryItemVm.RepositoryItemType);

                    }

                    // Passes the list item as drag source and allows copy, move and link; the drop
                    // target picks the effect.
                    AssociatedObject.DragAndDrop.HandlePreviewMouseMove(currentListBoxItem, e, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
                }
            }
        }

        /// <summary>
        /// Records the first TextBlock or Image hit and stops, so hitTestResultDraggable being
        /// non-null means the press point is over one of them.
        /// </summary>
        public HitTestResultBehavior HitTestCallBack(HitTestResult result)
        {
            if (result.VisualHit is TextBlock || result.VisualHit is Image)
            {
                this.hitTestResultDraggable = result;
                return HitTestResultBehavior.Stop;
            }
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Compares exact runtime types, so subclasses of Image or TextBlock are skipped.
        /// ContinueSkipSelf still tests the children of every other visual, which lets the walk
        /// reach text and images nested inside containers.
        /// </summary>
        public HitTestFilterBehavior HitTestFilter(DependencyObject o)
        {
            if (o.GetType() != typeof(Image) && o.GetType() != typeof(TextBlock))
            {
                return HitTestFilterBehavior.ContinueSkipSelf;
            }
            return HitTestFilterBehavior.Continue;
        }

        /// <summary>
        /// Dispatches by runtime view model class to the matching file builder. Each builder adds
        /// one file named after the display name with a type-specific extension; unmatched classes
        /// are silently ignored.
        /// </summary>
        private void Add(RepositoryItemBaseViewModel repositoryItemVm, IFileGroupDescriptor groupDescriptor)
        {
            switch (repositoryItemVm)
            {
                case RepositoryKnittingElementViewModel repositoryKnittingElementVm:
                    this.AddKnittingElement(repositoryKnittingElementVm, groupDescriptor);
                    break;
                case RepositoryPatternElementViewModel repositoryPatternElementVm:
                    this.AddPatternElement(repositoryPatternElementVm, groupDescriptor);
                    break;
                case RepositoryColorArrangementViewModel repositoryColorArrangementViewModel:
                    this.AddColorArrangement(repositoryColorArrangementViewModel, groupDescriptor);
                    break;
                case RepositoryYarnTypeViewModel repositoryYarnTypeViewModel:
                    this.AddYarnType(repositoryYarnTypeViewModel, groupDescriptor);
                    break;
                case RepositoryYarnTextureViewModel repositoryYarnTextureViewModel:
                    this.AddYarnTexture(repositoryYarnTextureViewModel, groupDescriptor);
                    break;
                case RepositoryKnittingArrangeElementViewModel repositoryKnittingArrangeElementViewModel:
                    this.AddKnittingArrange(repositoryKnittingArrangeElementViewModel, groupDescriptor);
                    break;
                case RepositoryMachineViewModel repositoryMachineViewModel:
                    this.AddMachine(repositoryMachineViewModel, groupDescriptor);
                    break;
                case RepositoryLineShapeViewModel repositoryLineShapeViewModel:
                    this.AddLineShape(repositoryLineShapeViewModel, groupDescriptor);
                    break;
                case RepositoryGradingShapeViewModel repositoryGradingShapeViewModel:
                    this.AddGradingShape(repositoryGradingShapeViewModel, groupDescriptor);
                    break;
            }
        }

        /// <summary>
        /// Dispatches by runtime view model class to the matching pattern-project overload below;
        /// unmatched classes add no descriptor.
        /// </summary>
        private void Add(RepositoryItemBaseViewModel repositoryItemVm, IPatternProjectGroupDescriptor groupDescriptor)
        {
            switch (repositoryItemVm)
            {
                case RepositoryColorArrangementViewModel repositoryColorArrangementViewModel:
                    this.Add(repositoryColorArrangementViewModel, groupDescriptor);
                    break;
                case RepositoryKnittingArrangeElementViewModel repositoryKnittingArrangeElementViewModel:
                    this.Add(repositoryKnittingArrangeElementViewModel, groupDescriptor);
                    break;
                case RepositoryKnittingElementViewModel repositoryKnittingElementVm:
                    this.Add(repositoryKnittingElementVm, groupDescriptor);
                    break;
                case RepositoryPatternElementViewModel repositoryPatternElementVm:
                    this.Add(repositoryPatternElementVm, groupDescriptor);
                    break;
                case RepositoryYarnTextureViewModel repositoryYarnTextureViewModel:
                    this.Add(repositoryYarnTextureViewModel, groupDescriptor);
                    break;
                case RepositoryYarnTypeViewModel repositoryYarnTypeViewModel:
                    this.Add(repositoryYarnTypeViewModel, groupDescriptor);
                    break;
                case RepositoryMachineViewModel repositoryMachineViewModel:
                    this.Add(repositoryMachineViewModel, groupDescriptor);
                    break;
                case RepositoryLineShapeViewModel repositoryLineShapeViewModel:
                    this.Add(repositoryLineShapeViewModel, groupDescriptor);
                    break;
                case RepositoryGradingShapeViewModel repositoryGradingShapeViewModel:
                    this.Add(repositoryGradingShapeViewModel, groupDescriptor);
                    break;
            }
        }

        /// <summary>
        /// The yarn-type project gets no ProjectKind, so receivers must tell it apart by
        /// RepositoryItemType. Content is read only when ProjectContentAsByteArray is invoked.
        /// </summary>
        private void Add(RepositoryYarnTypeViewModel repositoryPatternElementVm, IPatternProjectGroupDescriptor groupDescriptor)
        {
            IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
            // other version: projectDescriptor.ProjectKind = PatternProjectKind.YarnType; (no project kind for yarns here: receivers take yarns by RepositoryItemType)
            projectDescriptor.RepositoryItemType = repositoryPatternElementVm.RepositoryItemType;
            projectDescriptor.NameOrIdentifier = repositoryPatternElementVm.DisplayName;
            projectDescriptor.ProjectContentAsByteArray = () =>
            {
                // The lambda captures the view model, so the bytes returned are read when the
                // receiver asks, not when the drag starts; a null result is passed through
                // unchanged.
                repositoryPatternElementVm.RepositoryYarnType.GetRawFileStream(out var bytes);
                return bytes;
            };
        }

        /// <summary>
        /// Same shape as the yarn-type project, reading the yarn texture's raw bytes and also
        /// leaving ProjectKind unset.
        /// </summary>
        private void Add(RepositoryYarnTextureViewModel repositoryPatternElementVm, IPatternProjectGroupDescriptor groupDescriptor)
        {
            IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
            // other version: projectDescriptor.ProjectKind = PatternProjectKind.YarnType; (no project kind for yarns here: receivers take yarns by RepositoryItemType)
            projectDescriptor.RepositoryItemType = repositoryPatternElementVm.RepositoryItemType;
            projectDescriptor.NameOrIdentifier = repositoryPatternElementVm.DisplayName;
            projectDescriptor.ProjectContentAsByteArray = () =>
            {
                repositoryPatternElementVm.RepositoryYarnTexture.GetRawFileStream(out var bytes);
                return bytes;
            };
        }

        /// <summary>
        /// Machine projects likewise carry no ProjectKind, only the repository item type and name.
        /// </summary>
        private void Add(RepositoryMachineViewModel repositoryMachineVm, IPatternProjectGroupDescriptor groupDescriptor)
        {
            IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
            // other version: projectDescriptor.ProjectKind = PatternProjectKind.Shape; (no project kind for machines here)
            projectDescriptor.RepositoryItemType = repositoryMachineVm.RepositoryItemType;
            projectDescriptor.NameOrIdentifier = repositoryMachineVm.DisplayName;
            projectDescriptor.ProjectContentAsByteArray = () =>
            {
                repositoryMachineVm.RepositoryMachine.GetRawFileStream(out var bytes);
                return bytes;
            };
        }

        /// <summary>
        /// Line shapes are the only shape project here tagged with the LineShapes kind; content is
        /// fetched lazily as raw bytes.
        /// </summary>
        private void Add(RepositoryLineShapeViewModel repositoryLineShapeVm, IPatternProjectGroupDescriptor groupDescriptor)
        {
            IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
            projectDescriptor.ProjectKind = PatternProjectKind.LineShapes;
            projectDescriptor.RepositoryItemType = repositoryLineShapeVm.RepositoryItemType;
            projectDescriptor.NameOrIdentifier = repositoryLineShapeVm.DisplayName;
            projectDescriptor.ProjectContentAsByteArray = () =>
            {
                repositoryLineShapeVm.RepositoryLineShape.GetRawFileStream(out var bytes);
                return bytes;
            };
        }

        /// <summary>
        /// Grading shapes are tagged GradingShapes; otherwise identical in shape to the line-shape
        /// project.
        /// </summary>
        private void Add(RepositoryGradingShapeViewModel repositoryGradingShapeVm, IPatternProjectGroupDescriptor groupDescriptor)
        {
            IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
            projectDescriptor.ProjectKind = PatternProjectKind.GradingShapes;
            projectDescriptor.RepositoryItemType = repositoryGradingShapeVm.RepositoryItemType;
            projectDescriptor.NameOrIdentifier = repositoryGradingShapeVm.DisplayName;
            projectDescriptor.ProjectContentAsByteArray = () =>
            {
                repositoryGradingShapeVm.RepositoryGradingShape.GetRawFileStream(out var bytes);
                return bytes;
            };
        }

        /// <summary>
        /// Adds one file named DisplayName plus ".smf". Example: "Cable" becomes "Cable.smf". The
        /// module's raw bytes are written only when the receiver asks for the stream.
        /// </summary>
        private void AddKnittingElement(RepositoryKnittingElementViewModel repositoryKnittingElementVm, IFileGroupDescriptor groupDescriptor)
        {
            var fileDescriptor = groupDescriptor.Create(true);
            fileDescriptor.Name = repositoryKnittingElementVm.DisplayName + ".smf";
            fileDescriptor.FileContentAsStream = (stream) =>
            {
                repositoryKnittingElementVm.RepositoryModule.GetRawFileStream(out var bytes);
                // When the repository returns no bytes, nothing is written and the receiver gets
                // an empty file rather than an exception.
                if (bytes != null)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            };
        }

        /// <summary>
        /// Same lazy pattern with the ".spef" extension for pattern elements.
        /// </summary>
        private void AddPatternElement(RepositoryPatternElementViewModel repositoryPatternElementVm, IFileGroupDescriptor groupDescriptor)
        {
            var fileDescriptor = groupDescriptor.Create(true);
            fileDescriptor.Name = repositoryPatternElementVm.DisplayName + ".spef";
            fileDescriptor.FileContentAsStream = (stream) =>
            {
                repositoryPatternElementVm.RepositoryPatternElement.GetRawFileStream(out var bytes);
                if (bytes != null)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            };
        }

        /// <summary>
        /// Color arrangements become ".scaf" files filled from the raw arrangement bytes.
        /// </summary>
        private void AddColorArrangement(RepositoryColorArrangementViewModel repositoryColorArrangementViewModel, IFileGroupDescriptor groupDescriptor)
        {
            var fileDescriptor = groupDescriptor.Create(true);
            fileDescriptor.Name = repositoryColorArrangementViewModel.DisplayName + ".scaf";
            fileDescriptor.FileContentAsStream = (stream) =>
            {
                repositoryColorArrangementViewModel.RepositoryColorArrangement.GetRawFileStream(out var bytes);
                if (bytes != null)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            };
        }

        /// <summary>
        /// Yarn types become ".syf" files.
        /// </summary>
        private void AddYarnType(RepositoryYarnTypeViewModel repositoryYarnTypeViewModel, IFileGroupDescriptor groupDescriptor)
        {
            var fileDescriptor = groupDescriptor.Create(true);
            fileDescriptor.Name = repositoryYarnTypeViewModel.DisplayName + ".syf";
            fileDescriptor.FileContentAsStream = (stream) =>
            {
                repositoryYarnTypeViewModel.RepositoryYarnType.GetRawFileStream(out var bytes);
                if (bytes != null)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            };
        }

        /// <summary>
        /// Yarn textures become ".sytf" files.
        /// </summary>
        private void AddYarnTexture(RepositoryYarnTextureViewModel repositoryYarnTextureViewModel, IFileGroupDescriptor groupDescriptor)
        {
            var fileDescriptor = groupDescriptor.Create(true);
            fileDescriptor.Name = repositoryYarnTextureViewModel.DisplayName + ".sytf";
            fileDescriptor.FileContentAsStream = (stream) =>
            {
                repositoryYarnTextureViewModel.RepositoryYarnTexture.GetRawFileStream(out var bytes);
                if (bytes != null)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            };
        }

        /// <summary>
        /// Machines become ".smd" files.
        /// </summary>
        private void AddMachine(RepositoryMachineViewModel repositoryMachineViewModel, IFileGroupDescriptor groupDescriptor)
        {
            var fileDescriptor = groupDescriptor.Create(true);
            fileDescriptor.Name = repositoryMachineViewModel.DisplayName + ".smd";
            fileDescriptor.FileContentAsStream = (stream) =>
            {
                repositoryMachineViewModel.RepositoryMachine.GetRawFileStream(out var bytes);
                if (bytes != null)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            };
        }

        /// <summary>
        /// Line shapes become ".slsf" files.
        /// </summary>
        private void AddLineShape(RepositoryLineShapeViewModel repositoryLineShapeViewModel, IFileGroupDescriptor groupDescriptor)
        {
            var fileDescriptor = groupDescriptor.Create(true);
            fileDescriptor.Name = repositoryLineShapeViewModel.DisplayName + ".slsf";
            fileDescriptor.FileContentAsStream = (stream) =>
            {
                repositoryLineShapeViewModel.RepositoryLineShape.GetRawFileStream(out var bytes);
                if (bytes != null)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            };
        }

        /// <summary>
        /// Grading shapes become ".sgsf" files.
        /// </summary>
        private void AddGradingShape(RepositoryGradingShapeViewModel repositoryGradingShapeViewModel, IFileGroupDescriptor groupDescriptor)
        {
            var fileDescriptor = groupDescriptor.Create(true);
            fileDescriptor.Name = repositoryGradingShapeViewModel.DisplayName + ".sgsf";
            fileDescriptor.FileContentAsStream = (stream) =>
            {
                repositoryGradingShapeViewModel.RepositoryGradingShape.GetRawFileStream(out var bytes);
                if (bytes != null)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            };
        }

        /// <summary>
        /// Knitting arrangements become ".smaf" files, read from the module arrangement.
        /// </summary>
        private void AddKnittingArrange(RepositoryKnittingArrangeElementViewModel repositoryKnittingArrangeElementViewModel, IFileGroupDescriptor groupDescriptor)
        {
            var fileDescriptor = groupDescriptor.Create(true);
            fileDescriptor.Name = repositoryKnittingArrangeElementViewModel.DisplayName + ".smaf";
            fileDescriptor.FileContentAsStream = (stream) =>
            {
                repositoryKnittingArrangeElementViewModel.RepositoryModuleArrangement.GetRawFileStream(out var bytes);
                if (bytes != null)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            };
        }

        /// <summary>
        /// Knitting-element project of kind KnittingElement, backed by the same module bytes as the
        /// ".smf" file.
        /// </summary>
        private void Add(RepositoryKnittingElementViewModel repositoryKnittingElementVm, IPatternProjectGroupDescriptor groupDescriptor)
        {
            IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
            projectDescriptor.ProjectKind = PatternProjectKind.KnittingElement;
            projectDescriptor.NameOrIdentifier = repositoryKnittingElementVm.DisplayName;
            projectDescriptor.RepositoryItemType = repositoryKnittingElementVm.RepositoryItemType;
            projectDescriptor.ProjectContentAsByteArray = () =>
            {
                repositoryKnittingElementVm.RepositoryModule.GetRawFileStream(out var bytes);
                return bytes;
            };
        }

        /// <summary>
        /// Pattern-element project of kind PatternElement, sharing its bytes with the ".spef" file.
        /// </summary>
        private void Add(RepositoryPatternElementViewModel repositoryPatternElementVm, IPatternProjectGroupDescriptor groupDescriptor)
        {
            IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
            projectDescriptor.ProjectKind = PatternProjectKind.PatternElement;
            projectDescriptor.NameOrIdentifier = repositoryPatternElementVm.DisplayName;
            projectDescriptor.RepositoryItemType = repositoryPatternElementVm.RepositoryItemType;
            projectDescriptor.ProjectContentAsByteArray = () =>
            {
                repositoryPatternElementVm.RepositoryPatternElement.GetRawFileStream(out var bytes);
                return bytes;
            };
        }

        /// <summary>
        /// Color-arrangement project of kind ColorArrangement.
        /// </summary>
        private void Add(RepositoryColorArrangementViewModel repositoryColorArrangementViewModel, IPatternProjectGroupDescriptor groupDescriptor)
        {
            IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
            projectDescriptor.ProjectKind = PatternProjectKind.ColorArrangement;
            projectDescriptor.NameOrIdentifier = repositoryColorArrangementViewModel.DisplayName;
            projectDescriptor.RepositoryItemType = repositoryColorArrangementViewModel.RepositoryItemType;
            projectDescriptor.ProjectContentAsByteArray = () =>
            {
                repositoryColorArrangementViewModel.RepositoryColorArrangement.GetRawFileStream(out var bytes);
                return bytes;
            };
        }

        /// <summary>
        /// Knitting-arrangement view models map to the ModuleArrangement project kind and read the
        /// module arrangement bytes.
        /// </summary>
        private void Add(RepositoryKnittingArrangeElementViewModel repositoryKnittingArrangeElementViewModel, IPatternProjectGroupDescriptor groupDescriptor)
        {
            IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
            projectDescriptor.ProjectKind = PatternProjectKind.ModuleArrangement;
            projectDescriptor.NameOrIdentifier = repositoryKnittingArrangeElementViewModel.DisplayName;
            projectDescriptor.RepositoryItemType = repositoryKnittingArrangeElementViewModel.RepositoryItemType;
            projectDescriptor.ProjectContentAsByteArray = () =>
            {
                repositoryKnittingArrangeElementViewModel.RepositoryModuleArrangement.GetRawFileStream(out var bytes);
                return bytes;
            };
        }

        /// <summary>
        /// Completes the gesture. A press on a multi-selection that never became a drag is replayed
        /// as a normal click, then gesture state is reset and rubber banding is restored.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement currentSource = e.OriginalSource as FrameworkElement;
            ListBoxItem currentListBoxItem = VisualHelperClass.FindVisualParent<ListBoxItem>(currentSource);

            // Applies only to a click with no drag, on a multi-selection, released over a list
            // item.
            if (!hasMoved && clickedOnMultiSelection && currentListBoxItem != null)
            {
                // A Ctrl click on a selected item deselects just that item and leaves the rest
                // selected.
                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && currentListBoxItem.IsSelected)
                {
                    currentListBoxItem.IsSelected = false;
                }
                else
                {
                    // A plain click clears the whole ListView selection and selects only the
                    // released item. If no ListView ancestor is found, only that item is marked
                    // selected.
                    var parentListBox = VisualHelperClass.FindVisualParent<ListView>(currentSource);
                    parentListBox?.SelectedItems.Clear();
                    currentListBoxItem.IsSelected = true;
                }
            }

            // Cleared before the canDrag check so they reset even for gestures that could never
            // drag.
            this.clickedOnMultiSelection = false;
            this.hasMoved = false;

            // Presses that were not draggable never turned rubber banding off here, so there is
            // nothing to restore.
            if (!canDrag)
            {
                return;
            }

            // The release can land on a different item than the press, and rubber banding is
            // switched back on for that item's provider.
            var repositoryItemVm = currentListBoxItem?.DataContext as RepositoryItemBaseViewModel;

            if (repositoryItemVm != null)
            {
                repositoryItemVm.ProviderViewModel.EnableRubberBandOnListBoxItem = true;
            }

            // Ends the gesture so a move without a new press cannot start a drag.
            canDrag = false;
        }

        /// <summary>
        /// Removes exactly the three handlers added in OnAttached so the detached view no longer
        /// drives this behavior.
        /// </summary>
        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewMouseLeftButtonDown -= this.OnMouseLeftButtonDown;
            this.AssociatedObject.MouseMove -= this.OnMouseMove;
            this.AssociatedObject.PreviewMouseLeftButtonUp -= this.OnMouseLeftButtonUp;
            base.OnDetaching();
        }
    }
}
