/*
 * Builds small 16-by-16 icon brushes for color table entries by stacking vector DrawingGroups that
 * are looked up by name in the application resources. CreateBrush is the entry point: AddForm
 * picks the shape for the item's color type, and further helpers add outline, flag and sub-color
 * layers on top. SetFormColor is shared by every layer that needs a tint; it returns a recolored
 * copy, so the resource drawings are never changed. GetTwistedThreadBrush builds a separate
 * outline-plus-four-parts icon from the same resource lookup. The only shared state is one frozen
 * white brush, used to recolor outlines and flags of selected items.
 */
namespace Phx.Components.UI
{
    using System.Linq;
    using System.Windows.Media;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

    /// <summary>
    /// Helper class for creating color table brushes.
    /// </summary>
    public static class TableColorBrushCreator
    {
        /// <summary>
        /// White brush used to recolor outlines and flags when an item is selected, so they stay
        /// visible on a selection highlight. One instance is reused by every drawing built here.
        /// </summary>
        private static readonly SolidColorBrush WhiteOutline = new (Colors.White);

        /// <summary>
        /// Runs once before the first use of the class, so the shared brush is frozen before any
        /// drawing refers to it.
        /// </summary>
        static TableColorBrushCreator()
        {
            // A frozen Freezable can no longer be modified and can be used from any thread, which
            // makes it safe to embed in all the frozen brushes built below.
            WhiteOutline.Freeze();
        }

        /// <summary>
        /// Creates a brush for the given item.
        /// </summary>
        /// <param name="item">The item for which to create a the brush.</param>
        /// <param name="isSelected">Indicates whether the item is selected.</param>
        /// <param name="showUsedFlag">Indicates whether the usage flag should be displayed.</param>
        /// <param name="showContainsSubColors">Indicates whether the sub color flag shall be shown (only for main colors).</param>
        /// <param name="isGhostMode">Indicates the editor is in ghost mode.</param>
        /// <returns>A brush for the given item.</returns>
        public static Brush CreateBrush(ITableItemColorViewModel item, bool isSelected = false, bool showUsedFlag = true, bool showContainsSubColors = false, bool isGhostMode = false)
        {
            // Items with no color type get a fixed image from the image library instead of a
            // composed drawing; none of the flags or layers below are added for them.
            if (item.ColorType.Equals(TableColorTypes.None))
            {
                return Phx.ImageLibrary.LoadDrawingBrush("DeletePatternColor16", false);
            }

            // Children are drawn in the order they are added, so each helper below paints on top
            // of what earlier helpers added.
            DrawingGroup drawing = new ();

            // fillForm is always true from here, so the main shape is tinted with the item's color
            // unless ghost mode changes that inside AddForm.
            AddForm(ref drawing, item, isSelected, true, isGhostMode);

            if (showUsedFlag)
            {
                AddUsedFlag(ref drawing, item.IsUsed, isSelected);
            }

            // The sub-color marker is only drawn for main items, never for sub items, definition
            // colors or placeholder colors, and only when the caller asks for it.
            if (showContainsSubColors && !item.IsSubItem && item.ColorType != TableColorTypes.DefinitionColor && item.ColorType != TableColorTypes.PlaceHolderColor)
            {
                AddContainsSubColor(ref drawing, isSelected);
            }

            // The Viewbox maps the drawing area from (0,0) to (16,16) onto the whole brush; with
            // Absolute units these are drawing coordinates rather than fractions of the drawing
            // bounds. For example, a selected, used yarn color ends up with three layers in this
            // 16-by-16 box: the yarn form in the item color, the yarn outline in white and the
            // white used flag.
            DrawingBrush colorBrush = new (drawing)
            {
                Viewbox = new System.Windows.Rect(0, 0, 16, 16),
                ViewboxUnits = BrushMappingMode.Absolute
            };

            // Freezing makes the finished brush read-only and shareable across threads.
            colorBrush.Freeze();
            return colorBrush;
        }

        /// <summary>
        /// Creates a special brush for twisted thread colors of float design.
        /// </summary>
        /// <param name="dataColor">The float design color.</param>
        /// <returns>The color brush.</returns>
        public static DrawingBrush GetTwistedThreadBrush(DataColor dataColor)
        {
            // The icon is layered as one untinted outline followed by four parts tinted with the
            // thread color.
            DrawingGroup drawing = new ();
            DrawingGroup outlineGroup = GetResource("TwistedThreadOutLine");
            drawing.Children.Add(outlineGroup);
            // Runs for i = 1 to 4, which loads resources TwistedThreadPart1 through
            // TwistedThreadPart4.
            for (int i = 1; i < 5; i++)
            {
                DrawingGroup partGroup = GetResource("TwistedThreadPart" + i.ToString());
                partGroup = SetFormColor(partGroup, dataColor.Brush);
                drawing.Children.Add(partGroup);
            }

            // Only the drawing is frozen here; the returned DrawingBrush itself is not frozen,
            // unlike the result of CreateBrush.
            drawing.Freeze();
            DrawingBrush colorBrush = new (drawing)
            {
                Viewbox = new System.Windows.Rect(0, 0, 16, 16),
                ViewboxUnits = BrushMappingMode.Absolute
            };

            return colorBrush;
        }

        private static void AddContainsSubColor(ref DrawingGroup content, bool isSelected)
        {
            // Selection picks a separate white resource instead of recoloring the normal one
            // through SetFormColor.
            DrawingGroup formBrush = GetResource(isSelected ? "ContainsSubColorsWhite" : "ContainsSubColors");
            // The null check only covers a resource that exists but is not a DrawingGroup;
            // FindResource throws when the key is missing.
            if (formBrush != null)
            {
                content.Children.Add(formBrush);
            }
        }

        private static void AddForm(ref DrawingGroup content, ITableItemColorViewModel item, bool isSelected, bool fillForm, bool isGhostMode)
        {
            // Color types that match no case add no shape, but the sub-color overlay at the end of
            // this method can still be added for them.
            switch (item.ColorType)
            {
                case TableColorTypes.YarnColor:
                    GetBrushByResource(ref content, item, isSelected, "YarnForm", "YarnOutline", fillForm);
                    break;
                case TableColorTypes.MagazinColor:
                    GetMagazinBrush(ref content, item, isSelected, fillForm);
                    break;
                case TableColorTypes.TechnicColor:
                    GetTechnicBrush(ref content, item, isSelected, fillForm);
                    break;
                case TableColorTypes.YarnCarrierColor:
                    // In ghost mode the carrier form is drawn with fillForm false, so it keeps the
                    // resource colors instead of the item color. The outline variant then follows
                    // the theme, using the white outline on a dark theme.
                    if (!isGhostMode)
                    {
                        GetBrushByResource(ref content, item, isSelected, "YarnCarrierForm", "YarnCarrierOutline", fillForm);
                    }
                    else
                    {
                        if (ActiproSoftware.Windows.Themes.ThemeManager.IsDarkTheme(ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme))
                        {
                            GetBrushByResource(ref content, item, isSelected, "YarnCarrierForm", "YarnCarrierOutline_White", false);
                        }
                        else
                        {
                            GetBrushByResource(ref content, item, isSelected, "YarnCarrierForm", "YarnCarrierOutline", false);
                        }
                    }

                    // Carrier colors also get the unassigned flag, whether or not ghost mode is
                    // on.
                    AddUnassignedFlag(ref content, item, isSelected);
                    break;
                // Both plating color types share one form and one outline.
                case TableColorTypes.PlatingYcColor:
                case TableColorTypes.PlatingColor:
                    GetBrushByResource(ref content, item, isSelected, "PlatingForm", "PlatingOutline", fillForm);
                    break;
                case TableColorTypes.MultiSystemColor:
                    GetBrushByResource(ref content, item, isSelected, "MultiSystemForm", "MultiSystemOutline", fillForm);
                    // Only the non-YC multi-system color can show the optimized flag; the YC
                    // variant below draws the same shapes without it.
                    AddOptimalSystemProcess(ref content, item, isSelected);
                    break;
                case TableColorTypes.MultiSystemYcColor:
                    GetBrushByResource(ref content, item, isSelected, "MultiSystemForm", "MultiSystemOutline", fillForm);
                    break;
                case TableColorTypes.DefinitionColor:
                    GetDefinitionBrush(ref content, item, isSelected, fillForm);
                    // Definition and placeholder colors return here and so never receive the
                    // sub-color overlay below.
                    return;
                case TableColorTypes.PlaceHolderColor:
                    GetPlaceholderBrush(ref content, item, isSelected, fillForm);
                    return;
            }

            // Sub items get an extra layer tinted with their main item's color on top of their own
            // shape.
            if (item.IsSubItem)
            {
                AddSubColorForm(ref content, item, isSelected);
            }
        }

        private static void AddOptimalSystemProcess(ref DrawingGroup content, ITableItemColorViewModel item, bool isSelected)
        {
            // The flag is only added when the multi-system view model exists and its knitting mode
            // is Optimized.
            if (item.TableItemMultiSystemColorViewModel != null && item.TableItemMultiSystemColorViewModel.MultiSystemKnitting == MultiSystem.Optimized)
            {
                DrawingGroup formBrush = GetResource("MultiSystemOptimalFlag");
                if (formBrush != null)
                {
                    if (isSelected)
                    {
                        formBrush = SetFormColor(formBrush, WhiteOutline);
                    }

                    content.Children.Add(formBrush);
                }
            }
        }

        private static void AddSubColorForm(ref DrawingGroup content, ITableItemColorViewModel item, bool isSelected)
        {
            DrawingGroup formBrush = GetResource("SubColorForm");
            if (formBrush != null)
            {
                if (item.TableColorViewModel != null)
                {
                    // The main item is the first entry in the same table that has the same
                    // MainIndex and is not itself a sub item.
                    ITableItemColorViewModel mainItem = item.TableColorViewModel.Items.FirstOrDefault(itm => itm.MainIndex == item.MainIndex && !itm.IsSubItem);
                    // When there is no table or no matching main item, the sub-color form is still
                    // added, but it keeps the colors of the resource.
                    if (mainItem != null)
                    {
                        formBrush = SetFormColor(formBrush, mainItem.ItemColor.Brush);
                    }
                }

                content.Children.Add(formBrush);

                DrawingGroup outlineBrush = GetResource("SubColorOutline");
                if (outlineBrush != null)
                {
                    if (isSelected)
                    {
                        outlineBrush = SetFormColor(outlineBrush, WhiteOutline);
                    }

                    content.Children.Add(outlineBrush);
                }
            }
        }

        private static void AddUnassignedFlag(ref DrawingGroup content, ITableItemColorViewModel item, bool isSelected)
        {
            // Only Design projects show this flag; for every other project kind nothing is added.
            if (item.TableColorViewModel.PatternProjectDataViewModel.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.Design) // other version: || ProjectKind == PatternProjectKind.Shape (no such kind here)
            {
                if (item.TableColorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null && item.TableColorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel != null)
                {
                    // The carrier item is matched by key to the yarn carrier table of the current
                    // single pattern's order data.
                    ITableItemYcViewModel yc = item.TableColorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.OrderDataViewModel.TableYcViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(item.Key));
                    if (yc != null)
                    {
                        // The flag marks a carrier entry that is not valid for the current
                        // machine; if no entry matches, no flag is drawn.
                        if (!yc.IsValidForCurrentMachine)
                        {
                            DrawingGroup unassignedFlag = GetResource("UnassingedFlag");
                            // A dark theme replaces the normal flag with its white variant; the
                            // first lookup is still made, and its result is discarded.
                            if (ActiproSoftware.Windows.Themes.ThemeManager.IsDarkTheme(ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme))
                            {
                                unassignedFlag = GetResource("UnassingedFlag_White");
                            }

                            if (unassignedFlag != null)
                            {
                                if (isSelected)
                                {
                                    unassignedFlag = SetFormColor(unassignedFlag, WhiteOutline);
                                }

                                content.Children.Add(unassignedFlag);
                            }
                        }
                    }
                }
            }
        }

        private static void AddUsedFlag(ref DrawingGroup content, bool isUsed, bool isSelected)
        {
            // Nothing is drawn for unused items, so the caller's showUsedFlag only enables the
            // check.
            if (isUsed)
            {
                DrawingGroup formBrush = GetResource(isSelected ? "UsedFlagWhite" : "UsedFlag");
                if (formBrush != null)
                {
                    content.Children.Add(formBrush);
                }
            }
        }

        /// <summary>
        /// Shared layering for shapes whose outline goes on top of the form: first the form, tinted
        /// with the item color when fillForm is set, then the outline, which is white when
        /// selected. If the form resource is not a DrawingGroup, neither layer is added.
        /// </summary>
        private static void GetBrushByResource(ref DrawingGroup content, ITableItemColorViewModel item, bool isSelected, string formResource, string outlineResource, bool fillForm)
        {
            DrawingGroup formBrush = GetResource(formResource);
            if (formBrush != null)
            {
                if (fillForm)
                {
                    formBrush = SetFormColor(formBrush, item.ItemColor.Brush);
                }

                content.Children.Add(formBrush);

                DrawingGroup outlineBrush = GetResource(outlineResource);
                if (outlineBrush != null)
                {
                    if (isSelected)
                    {
                        outlineBrush = SetFormColor(outlineBrush, WhiteOutline);
                    }

                    content.Children.Add(outlineBrush);
                }
            }
        }

        /// <summary>
        /// Unlike GetBrushByResource, the outline is added before the form, so the tinted form is
        /// painted over the outline.
        /// </summary>
        private static void GetDefinitionBrush(ref DrawingGroup content, ITableItemColorViewModel item, bool isSelected, bool fillForm)
        {
            DrawingGroup formBrush = GetResource("DefinitionForm");
            if (formBrush != null)
            {
                DrawingGroup outlineBrush = GetResource("DefinitionOutline");
                if (outlineBrush != null)
                {
                    if (isSelected)
                    {
                        outlineBrush = SetFormColor(outlineBrush, WhiteOutline);
                    }

                    content.Children.Add(outlineBrush);
                }

                if (fillForm)
                {
                    formBrush = SetFormColor(formBrush, item.ItemColor.Brush);
                }

                content.Children.Add(formBrush);
            }
        }

        /// <summary>
        /// Same layering as GetDefinitionBrush, with the outline below the form, using the magazine
        /// resources.
        /// </summary>
        private static void GetMagazinBrush(ref DrawingGroup content, ITableItemColorViewModel item, bool isSelected, bool fillForm)
        {
            DrawingGroup formBrush = GetResource("MagazinForm");
            if (formBrush != null)
            {
                DrawingGroup outlineBrush = GetResource("MagazinOutline");
                if (outlineBrush != null)
                {
                    if (isSelected)
                    {
                        outlineBrush = SetFormColor(outlineBrush, WhiteOutline);
                    }

                    content.Children.Add(outlineBrush);
                }

                if (fillForm)
                {
                    formBrush = SetFormColor(formBrush, item.ItemColor.Brush);
                }

                content.Children.Add(formBrush);
            }
        }

        /// <summary>
        /// Same layering as GetDefinitionBrush, with the outline below the form, using the
        /// placeholder resources.
        /// </summary>
        private static void GetPlaceholderBrush(ref DrawingGroup content, ITableItemColorViewModel item, bool isSelected, bool fillForm)
        {
            DrawingGroup formBrush = GetResource("PlaceholderForm");
            if (formBrush != null)
            {
                DrawingGroup outlineBrush = GetResource("PlaceholderOutline");
                if (outlineBrush != null)
                {
                    if (isSelected)
                    {
                        outlineBrush = SetFormColor(outlineBrush, WhiteOutline);
                    }

                    content.Children.Add(outlineBrush);
                }

                if (fillForm)
                {
                    formBrush = SetFormColor(formBrush, item.ItemColor.Brush);
                }

                content.Children.Add(formBrush);
            }
        }

        private static DrawingGroup GetResource(string resourceName)
        {
            // FindResource searches the application resources and throws if the key is missing;
            // the as cast returns null when the resource exists but is of another type.
            return System.Windows.Application.Current.FindResource(resourceName) as DrawingGroup;
        }

        private static void GetTechnicBrush(ref DrawingGroup content, ITableItemColorViewModel item, bool isSelected, bool fillForm)
        {
            // Stays empty for any MainIndex outside the listed values, and in that case only the
            // form is drawn, with no outline.
            string technicOutlineResource = string.Empty;

            // Chooses one of five outline resources by MainIndex; for example, index 205 or 206
            // selects TechnicProtectOutline, and 209 or 212 selects TechnicElasticOutline.
            switch (item.MainIndex)
            {
                case 201:
                case 202:
                case 203:
                case 204:
                case 213:
                case 214:
                case 215:
                case 216:
                    technicOutlineResource = "TechnicRibOutline";
                    break;
                case 205:
                case 206:
                    technicOutlineResource = "TechnicProtectOutline";
                    break;
                case 207:
                case 210:
                    technicOutlineResource = "TechnicSeparateOutline";
                    break;
                case 208:
                case 211:
                    technicOutlineResource = "TechnicCombOutline";
                    break;
                case 209:
                case 212:
                    technicOutlineResource = "TechnicElasticOutline";
                    break;
            }

            DrawingGroup formBrush = GetResource("TechnicForm");
            if (formBrush != null)
            {
                if (fillForm)
                {
                    formBrush = SetFormColor(formBrush, item.ItemColor.Brush);
                }

                content.Children.Add(formBrush);

                // The empty check skips the lookup entirely, since FindResource cannot be given an
                // empty key here.
                DrawingGroup outlineBrush = string.IsNullOrEmpty(technicOutlineResource) ? null : GetResource(technicOutlineResource);
                if (outlineBrush != null)
                {
                    if (isSelected)
                    {
                        outlineBrush = SetFormColor(outlineBrush, WhiteOutline);
                    }

                    content.Children.Add(outlineBrush);
                }
            }
        }

        /// <summary>
        /// Returns a new tree shaped like refForm in which every geometry is painted with brush;
        /// refForm itself is left unchanged. Only GeometryDrawing and DrawingGroup children are
        /// copied, and nested groups are handled by recursion. Any other kind of drawing is left
        /// out of the copy.
        /// </summary>
        private static DrawingGroup SetFormColor(DrawingGroup refForm, SolidColorBrush brush)
        {
            // The group transform is carried over so the copy keeps the original placement and
            // scale.
            DrawingGroup result = new () { Transform = refForm.Transform };

            foreach (Drawing formDrawing in refForm.Children)
            {
                if (formDrawing is GeometryDrawing geometryDrawing)
                {
                    System.Windows.Media.Geometry geometryCopy = geometryDrawing.Geometry;

                    // geometry has to be copied separately, since pen is readonly property that doesn't support an assignment
                    if (geometryCopy is PathGeometry)
                    {
                        // The new PathGeometry takes over the fill rule, figures and transform of
                        // the original. The figures collection is reused, not cloned.
                        geometryCopy = new PathGeometry()
                        {
                            FillRule = ((PathGeometry)geometryDrawing.Geometry).FillRule,
                            Figures = ((PathGeometry)geometryDrawing.Geometry).Figures,
                            Transform = geometryDrawing.Geometry.Transform
                        };
                    }

                    // A drawing that had a pen is rebuilt as a stroke only, with the new brush on
                    // a pen that copies every stroke setting; any fill it had is dropped.
                    Pen copiedPen = null;
                    if (geometryDrawing.Pen != null)
                    {
                        copiedPen = new Pen()
                        {
                            Brush = brush,
                            DashCap = geometryDrawing.Pen.DashCap,
                            DashStyle = geometryDrawing.Pen.DashStyle,
                            EndLineCap = geometryDrawing.Pen.EndLineCap,
                            LineJoin = geometryDrawing.Pen.LineJoin,
                            MiterLimit = geometryDrawing.Pen.MiterLimit,
                            StartLineCap = geometryDrawing.Pen.StartLineCap,
                            Thickness = geometryDrawing.Pen.Thickness
                        };
                    }

                    // Drawings without a pen become fill only, in the new brush. For example, an
                    // outline path with a 1-unit pen comes back as a 1-unit stroke in white and no
                    // fill.
                    result.Children.Add(copiedPen != null ? new GeometryDrawing(null, copiedPen, geometryCopy) : new GeometryDrawing(brush, null, geometryCopy));
                }
                else if (formDrawing is DrawingGroup drawingGroup)
                {
                    // Nested groups are recolored recursively and keep their own transforms,
                    // because each recursive call copies the transform of its group.
                    DrawingGroup drawingCopy = SetFormColor(drawingGroup, brush);
                    result.Children.Add(drawingCopy);
                }
            }

            return result;
        }
    }
}
