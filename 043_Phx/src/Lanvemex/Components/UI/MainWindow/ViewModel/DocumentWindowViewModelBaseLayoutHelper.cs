/*
 * Records how a document window was last shown so it can be reopened the same way: whether it
 * floated, and a comma-separated container record of seven fields (height, width, split
 * orientation, dock side, X offset, Y offset, second dock side). Each public method maps the
 * concrete type of the wrapped view model to its options view model and writes OpenFloating or
 * LastDisplayContainer there; the syntax editor's record goes to InterProcessData instead.
 * SetLastContainerLayout finds the docking window bound to the view model and classifies its
 * tabbed container. It uses the container's offset inside its parent and its size relative to the
 * virtual screen, then builds the record. For some positions it also rewrites the offsets stored
 * for the container's selected tab.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Primitives;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.LineShapeView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Extensions;
using DockStyle = System.Windows.Forms.DockStyle;

namespace Phx.Components.UI.MainWindow.ViewModel
{
    /// <summary>
    /// Helper class for layout/position management for <see cref="DocumentWindowViewModelBase"/>.
    /// </summary>
    public class DocumentWindowViewModelBaseLayoutHelper : BindingBase
    {
        /// <summary>
        /// Keeps the given view model for the life of the helper. With a null argument,
        /// SetLastActiveLayout matches no case and does nothing, while SetLastContainerLayout
        /// dereferences it at once.
        /// </summary>
        public DocumentWindowViewModelBaseLayoutHelper(DocumentWindowViewModelBase documentWindowViewModelBase)
        {
            DocumentWindowViewModelBase = documentWindowViewModelBase;
        }

        /// <summary>
        /// The view model whose window layout is read and saved; it is set only by the constructor.
        /// </summary>
        public DocumentWindowViewModelBase DocumentWindowViewModelBase { get; }

        /// <summary>
        /// Sets the last active layout for all DocumentWindowViewModels.
        /// </summary>
        public void SetLastActiveLayout()
        {
            // Only the listed view model types are handled; any other type falls through without a
            // change, since the switch has no default case. A missing options view model ends the
            // method quietly, except for the fabric, line shape and Yc types, whose options are
            // used without a check.
            switch (DocumentWindowViewModelBase)
            {
                case DocumentWindowDesignViewViewModel designViewViewModel:
                    if (designViewViewModel.VmfDesignViewOptionsViewModel == null)
                    {
                        return;
                    }
                    designViewViewModel.VmfDesignViewOptionsViewModel.OpenFloating = designViewViewModel.IsFloating;
                    break;
                case DocumentWindowExpandedViewViewModel expandedViewViewModel:
                    if (expandedViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    expandedViewViewModel.VmfRasterViewOptionsBaseViewModel.OpenFloating = expandedViewViewModel.IsFloating;
                    break;
                case DocumentWindowPartlyExpandedViewViewModel partlyExpandedViewViewModel:
                    if (partlyExpandedViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    partlyExpandedViewViewModel.VmfRasterViewOptionsBaseViewModel.OpenFloating = partlyExpandedViewViewModel.IsFloating;
                    break;
                case DocumentWindowTechnicViewViewModel technicViewViewModel:
                    if (technicViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    technicViewViewModel.VmfRasterViewOptionsBaseViewModel.OpenFloating = technicViewViewModel.IsFloating;
                    break;
                case DocumentWindowFabricView2ExpandedViewModel documentWindowFabricView2ExpandedViewModel:
                    documentWindowFabricView2ExpandedViewModel.FabricViewOptionViewModel.OpenFloating = documentWindowFabricView2ExpandedViewModel.IsFloating;
                    break;
                case DocumentWindowFabricView2TechnicViewModel documentWindowFabricView2TechnicViewModel:
                    documentWindowFabricView2TechnicViewModel.FabricViewOptionViewModel.OpenFloating = documentWindowFabricView2TechnicViewModel.IsFloating;
                    break;
                case DocumentWindowLineShapeViewViewModel lineShapeViewModel:
                    // In a single document application the floating state of the line shape view
                    // is not recorded, and the module, pattern element, Jacquard, Ca and Ma cases
                    // below follow the same rule.
                    if (lineShapeViewModel.MainWindowViewModel.IsSingleDocumentApplication)
                    {
                        return;
                    }

                    lineShapeViewModel.LineShapeViewOptionViewModel.OpenFloating = lineShapeViewModel.IsFloating;
                    break;
                case DocumentWindowModuleViewViewModel documentWindowModuleViewModel:
                    if (documentWindowModuleViewModel.MainWindowViewModel.IsSingleDocumentApplication
                        || documentWindowModuleViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    documentWindowModuleViewModel.VmfRasterViewOptionsBaseViewModel.OpenFloating = documentWindowModuleViewModel.IsFloating;
                    break;
                case DocumentWindowPatternElementViewViewModel documentWindowPatternElementViewModel:
                    if (documentWindowPatternElementViewModel.MainWindowViewModel.IsSingleDocumentApplication
                        || documentWindowPatternElementViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    documentWindowPatternElementViewModel.VmfRasterViewOptionsBaseViewModel.OpenFloating = documentWindowPatternElementViewModel.IsFloating;
                    break;
                case DocumentWindowJacquardViewViewModel documentWindowJacquardViewModel:
                    if (documentWindowJacquardViewModel.MainWindowViewModel.IsSingleDocumentApplication
                        || documentWindowJacquardViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    documentWindowJacquardViewModel.VmfRasterViewOptionsBaseViewModel.OpenFloating = documentWindowJacquardViewModel.IsFloating;
                    break;
                case DocumentWindowCaViewViewModel documentWindowCaViewModel:
                    if (documentWindowCaViewModel.MainWindowViewModel.IsSingleDocumentApplication
                        || documentWindowCaViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    documentWindowCaViewModel.VmfRasterViewOptionsBaseViewModel.OpenFloating = documentWindowCaViewModel.IsFloating;
                    break;
                case DocumentWindowMaViewViewModel documentWindowMaViewModel:
                    if (documentWindowMaViewModel.MainWindowViewModel.IsSingleDocumentApplication
                        || documentWindowMaViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    documentWindowMaViewModel.VmfRasterViewOptionsBaseViewModel.OpenFloating = documentWindowMaViewModel.IsFloating;
                    break;
                case DocumentWindowYcViewViewModel documentWindowYcViewModel:
                    documentWindowYcViewModel.VmfYcViewOptionsViewModel.OpenFloating = documentWindowYcViewModel.IsFloating;
                    break;
            }
        }

        public void SetLastContainerLayout()
        {
            // First throws InvalidOperationException when no docking window has this view model as
            // its DataContext, so the document must be open in the dock site. ReferenceEquals
            // matches this very instance rather than an equal one.
            var document = DocumentWindowViewModelBase.MainWindowViewModel.DockSiteControl.DocumentWindows.First(x => ReferenceEquals(x.DataContext, DocumentWindowViewModelBase));

            // Only documents hosted in a tabbed MDI container are recorded; a document in any
            // other container leaves the stored layout unchanged.
            if (document.ParentContainer is not TabbedMdiContainer tabbedMdiContainer)
            {
                return;
            }

            var lastDisplayString = string.Empty;
            // A container inside a split panel is classified by position, and a docked container
            // outside one gets a plain record. A floating document outside a split panel leaves
            // lastDisplayString empty, and nothing is saved.
            if (tabbedMdiContainer.Parent is SplitContainerPanel splitContainerPanel)
            {
                // While every move option is disabled the layout is in transition, so saving now
                // would record a container that is about to disappear; the previously stored
                // record is kept.
                if (IsDocumentMoving(document))
                {
                    return;
                }

                lastDisplayString = GetContainerLayoutString(tabbedMdiContainer, splitContainerPanel, document.CanMoveToPreviousContainer, document.CanMoveToNextContainer);
            }
            else if(document.IsFloating == false)
            {
                lastDisplayString = GetLastDisplayStringFromTabbedMdiContainer(tabbedMdiContainer);
            }

            if (lastDisplayString == string.Empty)
            {
                return;
            }

            // Mirrors the switch in SetLastActiveLayout, but here the single document application
            // check is absent and the syntax editor is included. Types that are not listed are not
            // saved.
            switch (DocumentWindowViewModelBase)
            {
                case DocumentWindowDesignViewViewModel designViewViewModel:
                    if (designViewViewModel.VmfDesignViewOptionsViewModel == null)
                    {
                        return;
                    }
                    designViewViewModel.VmfDesignViewOptionsViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowExpandedViewViewModel expandedViewViewModel:
                    if (expandedViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    expandedViewViewModel.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowPartlyExpandedViewViewModel partlyExpandedViewViewModel:
                    if (partlyExpandedViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    partlyExpandedViewViewModel.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowTechnicViewViewModel technicViewViewModel:
                    if (technicViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    technicViewViewModel.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowModuleViewViewModel moduleViewViewModel:
                    if (moduleViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    moduleViewViewModel.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowPatternElementViewViewModel patternElementViewViewModel:
                    if (patternElementViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    patternElementViewViewModel.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowJacquardViewViewModel jacquardViewViewModel:
                    if (jacquardViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    jacquardViewViewModel.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowCaViewViewModel caViewViewModel:
                    if (caViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    caViewViewModel.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowMaViewViewModel maViewViewModel:
                    if (maViewViewModel.VmfRasterViewOptionsBaseViewModel == null)
                    {
                        return;
                    }
                    maViewViewModel.VmfRasterViewOptionsBaseViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowFabricView2ExpandedViewModel documentWindowFabricView2ExpandedViewModel:
                    documentWindowFabricView2ExpandedViewModel.FabricViewOptionViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowFabricView2TechnicViewModel documentWindowFabricView2TechnicViewModel:
                    documentWindowFabricView2TechnicViewModel.FabricViewOptionViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowLineShapeViewViewModel lineShapeViewModel:
                    lineShapeViewModel.LineShapeViewOptionViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowYcViewViewModel ycViewModel:
                    ycViewModel.VmfYcViewOptionsViewModel.LastDisplayContainer = lastDisplayString;
                    break;
                case DocumentWindowSyntaxEditorViewModel _:
                    // last layout saving in DocumentWindowSyntaxEditorViewModel but not in the VmfOption
                    InterProcessData.SetLastDisplayContainerWindowSyntaxEditor(lastDisplayString);
                    break;
            }
        }

        /// <summary>
        /// Builds the record for a docked tabbed container that is not inside a split panel. It
        /// stores the container's size, a fixed Horizontal and Left, its offset from its visual
        /// parent, and None as the second dock side. Example: a container 700 high and 1200 wide at
        /// offset (0,0) gives "700,1200,Horizontal,Left,0,0,None".
        /// </summary>
        private static string GetLastDisplayStringFromTabbedMdiContainer(TabbedMdiContainer tabbedMdiContainer)
        {
            var offset = VisualTreeHelper.GetOffset(tabbedMdiContainer);
            return FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{Orientation.Horizontal},{System.Windows.Forms.DockStyle.Left},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.None}");
        }

        /// <summary>
        /// Returns true only when the document can move neither to a neighbouring container nor to
        /// a new one in either direction. The caller treats that state as temporary and skips
        /// saving.
        /// </summary>
        private bool IsDocumentMoving(ActiproSoftware.Windows.Controls.Docking.DocumentWindow document)
        {
            // if you remove a tab a new container will be created and can confuse the saving. (is only possible when the container are vertical orientated)
            if (document.CanMoveToNextContainer == false
                && document.CanMoveToPreviousContainer == false
                && document.CanMoveToNewHorizontalContainer == false
                && document.CanMoveToNewVerticalContainer == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the container's offset within its visual parent to a dock side name, comparing
        /// offsets exactly. Any X above zero with Y exactly zero is Right, and a positive Y with X
        /// zero is Bottom. At (0,0) a horizontal panel gives Left; otherwise the height share
        /// decides. For example, 500 of a 1080 virtual screen is about 0.46, below 0.7, so Top,
        /// while 900 of 1080 is about 0.83, so Right. Any other offset, such as both positive,
        /// yields an empty string.
        /// </summary>
        private string GetOrientationForContainer(TabbedMdiContainer tabbedMdiContainer, SplitContainerPanel splitContainerPanel)
        {
            var offset = VisualTreeHelper.GetOffset(tabbedMdiContainer);

            if (offset.X > 0 && offset.Y == 0)
            {
                return System.Windows.Forms.DockStyle.Right.ToString();
            }
            else if (offset.X == 0 && offset.Y == 0)
            {
                if (splitContainerPanel.Orientation == Orientation.Horizontal)
                {
                    return System.Windows.Forms.DockStyle.Left.ToString();
                }

                var screenHeight = SystemParameters.VirtualScreenHeight;
                if (tabbedMdiContainer.ActualHeight / screenHeight < 0.7)
                {
                    return System.Windows.Forms.DockStyle.Top.ToString();
                }
                return System.Windows.Forms.DockStyle.Right.ToString();
            }
            else if (offset.X == 0 && offset.Y > 0)
            {
                return System.Windows.Forms.DockStyle.Bottom.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Chooses the shape of the record from the dock side. Top and Bottom go to helpers that
        /// fill in the seventh field. Right records Horizontal and Right and refreshes the offsets
        /// stored for the container's selected tab. A Left or empty side falls to the last two
        /// branches.
        /// </summary>
        private string GetContainerLayoutString(TabbedMdiContainer tabbedMdiContainer, SplitContainerPanel splitContainerPanel, bool canMoveToPrevious, bool canMoveToNext)
        {
            var offset = VisualTreeHelper.GetOffset(tabbedMdiContainer);
            var orientation = GetOrientationForContainer(tabbedMdiContainer, splitContainerPanel);

            string lastDisplayString;
            // The side is compared by enum name, matching the strings GetOrientationForContainer
            // returns.
            if (orientation == System.Windows.Forms.DockStyle.Top.ToString())
            {
                lastDisplayString = GetContainerStringForTop(tabbedMdiContainer, splitContainerPanel, canMoveToPrevious, offset, orientation);
            }
            else if (orientation == System.Windows.Forms.DockStyle.Bottom.ToString())
            {
                lastDisplayString = GetContainerStringForBottom(tabbedMdiContainer, splitContainerPanel, canMoveToNext, offset, orientation);
            }
            else if (orientation == System.Windows.Forms.DockStyle.Right.ToString())
            {
                lastDisplayString = FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{Orientation.Horizontal},{orientation},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.None}");
                if (tabbedMdiContainer.SelectedWindow != null)
                {
                    // This runs before SetLastContainerLayout stores the current document's
                    // record, so if the selected tab is that same document, the record written
                    // afterwards replaces the offsets written here.
                    UpdateOffsetInformation(offset.X, offset.Y, tabbedMdiContainer.SelectedWindow, lastDisplayString);
                }
            }
            else if (canMoveToPrevious && canMoveToNext == false)
            {
                // A container that can move only to the previous container is saved as Right with
                // Horizontal, whatever side was computed. Example: a Left container with
                // canMoveToPrevious true and canMoveToNext false yields
                // "...,Horizontal,Right,...".
                lastDisplayString = FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{Orientation.Horizontal},{System.Windows.Forms.DockStyle.Right},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.None}");
            }
            else
            {
                // Here the side is Left or empty. An empty side leaves the fourth field blank, and
                // the record still has seven fields, as UpdateOffsetInformation requires.
                lastDisplayString = FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{splitContainerPanel.Orientation},{orientation},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.None}");
            }

            return lastDisplayString;
        }

        /// <summary>
        /// For a Top container under 70 percent of the virtual screen height, the seventh field is
        /// Right when the document can move to the previous container and Left otherwise; a taller
        /// container gets None. Example: height 400 on a 1080 screen is about 0.37, so with
        /// canMoveToPrevious true the record ends in ",Right".
        /// </summary>
        private string GetContainerStringForTop(TabbedMdiContainer tabbedMdiContainer, SplitContainerPanel splitContainerPanel, bool canMoveToPrevious, System.Windows.Vector offset, string orientation)
        {
            string lastDisplayString;
            var screenHeight = SystemParameters.VirtualScreenHeight;

            if (tabbedMdiContainer.ActualHeight / screenHeight < 0.7)
            {
                lastDisplayString = canMoveToPrevious
                    ? FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{splitContainerPanel.Orientation},{orientation},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.Right}")
                    : FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{splitContainerPanel.Orientation},{orientation},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.Left}");
            }
            else
            {
                lastDisplayString = FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{splitContainerPanel.Orientation},{orientation},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.None}");
            }
            return lastDisplayString;
        }

        /// <summary>
        /// Unlike the Top case, this test uses the split panel's width rather than the container's,
        /// compared with the virtual screen width. Below 70 percent the seventh field is Left when
        /// the document can move to the next container and Right otherwise, and the selected tab's
        /// offsets are refreshed. Otherwise the field is None. Example: a panel 1000 wide on a 1920
        /// screen is about 0.52, so the narrow branch applies.
        /// </summary>
        private string GetContainerStringForBottom(TabbedMdiContainer tabbedMdiContainer, SplitContainerPanel splitContainerPanel, bool canMoveToNext, System.Windows.Vector offset, string orientation)
        {
            string lastDisplayString;
            var screenWidth = SystemParameters.VirtualScreenWidth;
            if (splitContainerPanel.ActualWidth / screenWidth < 0.7)
            {
                lastDisplayString = canMoveToNext
                    ? FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{splitContainerPanel.Orientation},{orientation},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.Left}")
                    : FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{splitContainerPanel.Orientation},{orientation},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.Right}");
                if (tabbedMdiContainer.SelectedWindow != null)
                {
                    UpdateOffsetInformation(offset.X, offset.Y, tabbedMdiContainer.SelectedWindow, lastDisplayString);
                }
            }
            else
            {
                lastDisplayString = FormattableString.Invariant($"{tabbedMdiContainer.ActualHeight},{tabbedMdiContainer.ActualWidth},{splitContainerPanel.Orientation},{orientation},{offset.X},{offset.Y},{System.Windows.Forms.DockStyle.None}");
            }

            return lastDisplayString;
        }

        /// <summary>
        /// Rewrites only the X and Y offset fields of the record stored for the given window's view
        /// model and keeps the other five fields. The window is the container's selected tab, which
        /// need not be the document being saved. Data contexts with no options view model in the
        /// switch, such as the syntax editor or an unknown type, are ignored.
        /// </summary>
        private void UpdateOffsetInformation(double offsetX, double offsetY, DockingWindow window, string fallbackLayout)
        {
            var dataContext = window.DataContext;

            IViewOptionBaseViewModel viewOptionBaseViewModel = dataContext switch
            {
                DocumentWindowDesignViewViewModel designViewViewModel => designViewViewModel.VmfDesignViewOptionsViewModel,
                DocumentWindowExpandedViewViewModel expandedViewViewModel => expandedViewViewModel.VmfRasterViewOptionsBaseViewModel,
                DocumentWindowPartlyExpandedViewViewModel partlyExpandedViewViewModel => partlyExpandedViewViewModel.VmfRasterViewOptionsBaseViewModel,
                DocumentWindowTechnicViewViewModel technicViewViewModel => technicViewViewModel.VmfRasterViewOptionsBaseViewModel,
                DocumentWindowModuleViewViewModel moduleViewViewModel => moduleViewViewModel.VmfRasterViewOptionsBaseViewModel,
                DocumentWindowPatternElementViewViewModel patternElementViewViewModel => patternElementViewViewModel.VmfRasterViewOptionsBaseViewModel,
                DocumentWindowJacquardViewViewModel jacquardViewViewModel => jacquardViewViewModel.VmfRasterViewOptionsBaseViewModel,
                DocumentWindowCaViewViewModel caViewViewModel => caViewViewModel.VmfRasterViewOptionsBaseViewModel,
                DocumentWindowMaViewViewModel maViewViewModel => maViewViewModel.VmfRasterViewOptionsBaseViewModel,
                DocumentWindowFabricView2ExpandedViewModel fabricViewEx => fabricViewEx.FabricViewOptionViewModel,
                DocumentWindowFabricView2TechnicViewModel fabricViewTech => fabricViewTech.FabricViewOptionViewModel,
                DocumentWindowLineShapeViewViewModel lineShape => lineShape.LineShapeViewOptionViewModel,
                DocumentWindowYcViewViewModel ycViewModel => ycViewModel.VmfYcViewOptionsViewModel,
                _ => null
            };

            // A null here means the selected tab's type is not listed above, or its options view
            // model is itself null.
            if(viewOptionBaseViewModel == null)
            {
                return;
            }

            var lastDisplayContainer = viewOptionBaseViewModel.LastDisplayContainer;
            // With no stored record yet, the record just built for the document being saved serves
            // as the template, so the selected tab still receives a full seven-field record.
            if (lastDisplayContainer.IsNullOrEmpty())
            {
                lastDisplayContainer = fallbackLayout;
            }

            var settings = lastDisplayContainer.Split(',');
            // Fields are addressed by fixed position, so a record of any other length is left
            // unchanged rather than having the wrong fields overwritten.
            if (settings.Length != 7)
            {
                return;
            }
            // The offsets are written with the invariant culture, as are the height and width in
            // the records built above, so a culture whose decimal separator is a comma adds no
            // fields to the record.
            settings[4] = offsetX.ToString(CultureInfo.InvariantCulture);
            settings[5] = offsetY.ToString(CultureInfo.InvariantCulture);

            // Example: the stored record "400,600,Vertical,Bottom,0,300,Left" with offsets (0,
            // 350) becomes "400,600,Vertical,Bottom,0,350,Left".
            var result = string.Join(",", settings);

            // Writes the result back through the options view model, which is where
            // SetLastContainerLayout also stores records.
            viewOptionBaseViewModel.LastDisplayContainer = result;
        }
    }
}
