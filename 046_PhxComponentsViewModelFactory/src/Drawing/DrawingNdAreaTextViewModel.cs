/*
 * Adapts one text drawing tool to bindable WPF properties, ribbon commands and XML persistence.
 * Almost every property reads the drawing live and writes to it only on a real change. Changes
 * that start inside the drawing come back through OnDrawingPropertyChanged, which re-raises the
 * affected properties, including derived ones such as the alignment flags and the style, weight,
 * bold and italic views of one Typeface. Stitch-density choices are resolved against the project's
 * stitch-density table, which is reached through the project view model fetched in the
 * constructor. The commands rotate in 45-degree steps, add the text as a pattern element to the
 * project collection, copy the active pattern's stitch density and open or close a non-modal
 * preview dialog. Load and Save read and write a version-1 XML element whose names come from a
 * private enum.
 */
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.TextPreview;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    /// Binds one IDrawing2Text drawing, reached as Drawing, to the drawing-options UI. The class
    /// itself stores none of the drawing's values, so every adapter getter reads the drawing live
    /// and the drawing stays the single holder of the state.
    /// </summary>
    public class DrawingNdAreaTextViewModel : DrawingNdAreaBaseViewModel<IDrawing2Text>, IDrawingNdAreaTextViewModel
    {
        /// <summary>
        /// project view model
        /// </summary>
        private readonly IPatternProjectDataViewModel projectViewModel;
        /// <summary>
        /// Backing field for TextPreviewDialog. It is set when OpenTextPreviewCommand opens the
        /// preview and reset to null in TextPreviewDialog_Closed.
        /// </summary>
        private ITextPreviewDialog textPreviewDialog;
        /// <summary>
        /// The drawing is handed to the base constructor, which runs before this body, so the
        /// Drawing-backed properties used below can already read and write it.
        /// </summary>
        public DrawingNdAreaTextViewModel(IDrawing2Text drawing)
            : base(drawing)
        {
            // projectViewModel stays null when the global status or its project view model is
            // missing. StitchDensityItems returns null then, and the initial density
            // selection only runs when it is set.
            projectViewModel = DependencyInjectionFactory.GetInstance<IGlobalStatus>()?.PatternProjectDataViewModel;
            if (projectViewModel != null)
            {
                // Preselects the first row of the stitch-density table; through the
                // StitchDensityItem setter this writes the row's DataItem into the drawing. With
                // an empty table FirstOrDefault yields null, the getter also yields null, and
                // nothing is written.
                StitchDensityItem = StitchDensityItems?.FirstOrDefault();
            }


            // Adds the preview element, or a freshly created one, to the project's pattern element
            // collection; AddPatternElementToCollectionCommandExecute decides whether a copy is
            // needed.
            AddPatternElementToCollectionCommand = new ActionRibbonCommand(AddPatternElementToCollectionCommandExecute)
            {
                LabelTranslationKey = "DrawingOptionsControlText_Label_AddPatternElementToCollectionCommand",
                ScreenTipDescriptionTranslationKey = "DrawingOptionsControlText_TooltipDescription_AddPatternElementToCollectionCommand",
                ScreenTipHeaderTranslationKey = "DrawingOptionsControlText_TooltipHeader_AddPatternElementToCollectionCommand",
                ImageSourceSmallKey = "CreatePatternElementFromSelection16",
                ImageSourceLargeKey = "CreatePatternElementFromSelection16"
            };

            // Only this command gets a can-execute check: it needs an active pattern document
            // window and an existing stitch-density table.
            TakeStitchDensityFromCurrentActiveDocumentWindowCommand =
                new ActionRibbonCommand(TakeStitchDensityFromCurrentActiveDocumentWindowCommandExecute, TakeStitchDensityFromCurrentActiveDocumentWindowCommandCanExecute, true);

            // Both rotate commands step by 45 degrees with snapping on, so the angle lands on a
            // multiple of 45; Rotate does the arithmetic.
            RotateLeftCommand = new ActionRibbonCommand(() => Rotate(-45, true))
            {
                ScreenTipHeaderTranslationKey = "DrawingOptionsControlText_TooltipHeader_RotateLeftCommand",
                ScreenTipDescriptionTranslationKey = "DrawingOptionsControlText_TooltipDescription_RotateLeftCommand",
                ImageSourceSmallKey = "Rotate90Left16",
                ImageSourceLargeKey = "Rotate90Left16",
            };

            RotateRightCommand = new ActionRibbonCommand(() => Rotate(45, true))
            {
                ScreenTipHeaderTranslationKey = "DrawingOptionsControlText_TooltipHeader_RotateRightCommand",
                ScreenTipDescriptionTranslationKey = "DrawingOptionsControlText_TooltipDescription_RotateRightCommand",
                ImageSourceSmallKey = "Rotate90Right16",
                ImageSourceLargeKey = "Rotate90Right16",
            };

            // The label is set as a translated string rather than a translation key because it
            // switches between the show and close texts. OpenTextPreviewCommandExecute,
            // TextPreviewDialog_Closed and ChangeLanguage keep it in step with the dialog state.
            OpenTextPreviewCommand = new ActionRibbonCommand(OpenTextPreviewCommandExecute)
            {
                Label = Translation["DrawingOptionsControl_Button_ShowPreview"].ToString(),
                ImageSourceSmallKey = "ShowFabricPiece16",
                ImageSourceLargeKey = "ShowFabricPiece16",
            };
        }

        #region Adapter-Properties

        /// <summary>
        /// Gets or sets the offset. For further information see <see cref="IDrawingNdAreaTextViewModel.Offset"/>.
        /// </summary>
        public Dimension<int> Offset
        {
            get { return Drawing.Offset; }
            set
            {
                // Like most adapter properties here, the setter writes the drawing and raises
                // PropertyChanged only when the value actually differs, so assigning the current
                // value is silent.
                if (Drawing.Offset != value)
                {
                    Drawing.Offset = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset x. For further information see <see cref="IDrawingNdAreaTextViewModel.OffsetX"/>.
        /// </summary>
        public int OffsetX
        {
            get { return Drawing.Offset.Width; }
            set
            {
                if (Drawing.Offset.Width != value)
                {
                    // The Dimension is replaced as a whole and keeps the other axis; for example,
                    // Offset (5, 7) with OffsetX = 9 becomes (9, 7). Only OffsetX is raised here;
                    // Offset and OffsetY follow through the Text_Offset case when the drawing
                    // reports the change.
                    Drawing.Offset = new Dimension<int>(value, Drawing.Offset.Height);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset y. For further information see <see cref="IDrawingNdAreaTextViewModel.OffsetY"/>.
        /// </summary>
        public int OffsetY
        {
            get { return Drawing.Offset.Height; }
            set
            {
                if (Drawing.Offset.Height != value)
                {
                    // Mirrors OffsetX: the width is kept and only the height is replaced.
                    Drawing.Offset = new Dimension<int>(Drawing.Offset.Width, value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the font specification. For further information see <see cref="IDrawingNdAreaTextViewModel.FontSpecificationProp"/>.
        /// </summary>
        public FontSpecification FontSpecificationProp
        {
            get { return Drawing.FontSpecificationProp; }
            set
            {
                // Assigning the same object back raises nothing, so edits made inside the
                // FontSpecification object, as SelectedFontFamily does, are not announced by this
                // setter.
                if (Drawing.FontSpecificationProp != value)
                {
                    Drawing.FontSpecificationProp = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// This is the Typeface the drawing renders with. SelectedFontStyle, SelectedFontWeight,
        /// IsBold and IsItalic are all read from it, and each of their setters replaces it with a
        /// new Typeface.
        /// </summary>
        public Typeface FontTypeFace
        {
            get { return Drawing.FontTypeFace; }
            set
            {
                // The static Equals handles null on either side before it uses Typeface's own
                // equality.
                if (Equals(Drawing.FontTypeFace, value) == false)
                {
                    Drawing.FontTypeFace = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the font. For further information see <see cref="IDrawingNdAreaTextViewModel.FontSize"/>.
        /// </summary>
        public double FontSize
        {
            get { return Drawing.FontSize; }
            set
            {
                // double.Equals is used instead of !=, so NaN assigned over NaN counts as
                // unchanged.
                if (Drawing.FontSize.Equals(value) == false)
                {
                    Drawing.FontSize = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is font size enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is font size enabled; otherwise, <c>false</c>.
        /// As soon as two graspers are set or the optional width AND height are set, the font
        /// size can't be set manually and the increased font size will be calculated automatically.
        /// </value>
        public bool IsFontSizeEnabled => (File.Exists("_DrawingText_DoCalculationOfGreatestPossibleFontSize") == false) ||
                                         (Graspers.Count != 2 && !(UseDesiredWidth && UseDesiredHeight));

        /// <summary>
        /// Gets or sets the text alignment. For further information see <see cref="IDrawingNdAreaTextViewModel.HorizontalTextAlignment"/>.
        /// </summary>
        public TextAlignment HorizontalTextAlignment
        {
            get { return Drawing.HorizontalTextAlignment; }
            set
            {
                if (Drawing.HorizontalTextAlignment != value)
                {
                    Drawing.HorizontalTextAlignment = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is bold. For further information see <see cref="IDrawingNdAreaTextViewModel.IsBold"/>.
        /// </summary>
        public bool IsBold
        {
            // Reads true only for exactly Bold; other weights such as SemiBold read as false.
            get { return SelectedFontWeight == FontWeights.Bold; }
            set
            {
                // Writing false maps to Normal, not to the earlier weight, so a SemiBold face
                // becomes Normal after a true/false round trip. IsBold is raised even when nothing
                // changed, while FontTypeFace changes only when the new Typeface differs.
                SelectedFontWeight = value ? FontWeights.Bold : FontWeights.Normal;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether instance width has to be doubled.
        /// For further information see <see cref="IDrawingNdAreaTextViewModel.IsDoublingWidth"/>.
        /// </summary>
        public bool IsDoublingWidth
        {
            get { return Drawing.IsDoublingWidth; }
            set
            {
                // Check for unmodified
                if (Drawing.IsDoublingWidth != value)
                {
                    Drawing.IsDoublingWidth = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is italic.
        /// For further information see <see cref="IDrawingNdAreaTextViewModel.IsItalic"/>.
        /// </summary>
        public bool IsItalic
        {
            // Works like IsBold: only Italic reads true, so Oblique reads false, and writing false
            // gives Normal.
            get { return SelectedFontStyle == FontStyles.Italic; }
            set
            {
                SelectedFontStyle = value ? FontStyles.Italic : FontStyles.Normal;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is keep aspect ratio.
        /// For further information see <see cref="IDrawingNdAreaTextViewModel.IsKeepAspectRatio"/>.
        /// </summary>
        public bool IsKeepAspectRatio
        {
            get { return Drawing.IsKeepAspectRatio; }
            set
            {
                if (Drawing.IsKeepAspectRatio != value)
                {
                    Drawing.IsKeepAspectRatio = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Acts as a two-way switch over StartOn: any value other than Center reads false, and
        /// writing false stores Corner.
        /// </summary>
        public bool IsStartOnCenter
        {
            get { return StartOn == StartpointType.Center; }
            set
            {
                // Because the check uses the getter, writing false while StartOn already holds any
                // non-Center value leaves it untouched.
                if (IsStartOnCenter != value)
                {
                    // Writes the drawing directly and skips the StartOn setter, so only
                    // IsStartOnCenter is raised here.
                    Drawing.StartOn = value ? StartpointType.Center : StartpointType.Corner;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsTextAlignmentCenter
        {
            get { return HorizontalTextAlignment == TextAlignment.Center; }
            set
            {
                // The three alignment flags behave like radio buttons. Writing true selects that
                // alignment and writing false is ignored, because a flag turns false on its own
                // once another alignment is chosen.
                if (value)
                {
                    HorizontalTextAlignment = TextAlignment.Center;
                }
            }
        }

        public bool IsTextAlignmentLeft
        {
            get { return HorizontalTextAlignment == TextAlignment.Left; }
            set
            {
                if (value)
                {
                    HorizontalTextAlignment = TextAlignment.Left;
                }
            }
        }

        public bool IsTextAlignmentRight
        {
            get { return HorizontalTextAlignment == TextAlignment.Right; }
            set
            {
                if (value)
                {
                    HorizontalTextAlignment = TextAlignment.Right;
                }
            }
        }

        public FontFamily SelectedFontFamily
        {
            // Falls back to a new Arial family when no font specification is set; this fallback is
            // not written back to the drawing.
            get { return FontSpecificationProp?.Font ?? new FontFamily("Arial"); }
            set
            {
                // The new family is stored on the existing FontSpecification object and then built
                // into a fresh Typeface that keeps the current style and weight, so the rendered
                // face follows the family change.
                if (Equals(FontSpecificationProp.Font, value) == false)
                {
                    FontSpecificationProp.Font = value;
                    FontTypeFace = new Typeface(value, SelectedFontStyle, SelectedFontWeight, FontStretches.Normal);
                }

                // Raised whether or not the family changed.
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the font style selected.
        /// </summary>
        public FontStyle SelectedFontStyle
        {
            // Style comes from the current Typeface, with Normal when none is set.
            get { return FontTypeFace?.Style ?? FontStyles.Normal; }
            set
            {
                // Rebuilds the whole Typeface from the current family and weight plus the new
                // style. Stretch is always reset to Normal, so a condensed or expanded stretch is
                // not carried over.
                FontTypeFace = new Typeface(SelectedFontFamily, value, SelectedFontWeight, FontStretches.Normal);
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the weight of the font selected.
        /// </summary>
        public FontWeight SelectedFontWeight
        {
            get { return FontTypeFace.Weight; }
            set
            {
                // Same rebuild as SelectedFontStyle but with the new weight; the stretch again
                // becomes Normal.
                FontTypeFace = new Typeface(SelectedFontFamily, SelectedFontStyle, value, FontStretches.Normal);

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the start on. For further Information <see cref="IDrawingNdAreaTextViewModel.StartOn"/>.
        /// </summary>
        public StartpointType StartOn
        {
            get { return Drawing.StartOn; }
            set
            {
                if (Drawing.StartOn != value)
                {
                    Drawing.StartOn = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text. For further information see <see cref="IDrawingNdAreaTextViewModel.Text"/>.
        /// </summary>
        public string Text
        {
            get { return Drawing.Text; }
            set
            {
                if (Drawing.Text != value)
                {
                    Drawing.Text = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool UseDesiredWidth
        {
            get { return Drawing.UseDesiredWidth; }
            set
            {
                if (Drawing.UseDesiredWidth != value)
                {
                    Drawing.UseDesiredWidth = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool UseDesiredHeight
        {
            get { return Drawing.UseDesiredHeight; }
            set
            {
                if (Drawing.UseDesiredHeight != value)
                {
                    Drawing.UseDesiredHeight = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ushort DesiredWidth
        {
            get
            {
                return Drawing.DesiredWidth;
            }
            set
            {
                if (Drawing.DesiredWidth != value)
                {
                    Drawing.DesiredWidth = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ushort DesiredHeight
        {
            get
            {
                return Drawing.DesiredHeight;
            }
            set
            {
                if (Drawing.DesiredHeight != value)
                {
                    Drawing.DesiredHeight = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The result sizes are computed inside the drawing and are read-only here. They are
        /// refreshed through the matching Text_Result cases of OnDrawingPropertyChanged.
        /// </summary>
        public ushort ResultWidth => Drawing.ResultWidth;

        public ushort ResultHeight => Drawing.ResultHeight;

        public ushort ResultWidthWithoutRotation => Drawing.ResultWidthWithoutRotation;

        public ushort ResultHeightWithoutRotation => Drawing.ResultHeightWithoutRotation;

        public int Angle
        {
            get
            {
                return Drawing.Angle;
            }
            set
            {
                // Stores any int without folding it into a range: Rotate keeps values within 0 to
                // 359, but Load passes the saved value straight through.
                if (Drawing.Angle != value)
                {
                    Drawing.Angle = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsPreviewMode => Drawing.IsPreviewMode;

        public bool IsRenderMode2
        {
            // Any render mode of 2 or higher reads as true, while writing stores exactly 2 or 1.
            // For example, RenderMode 3 reads true, setting true changes nothing, and setting
            // false stores 1.
            get => Drawing.RenderMode >= 2;
            set
            {
                if (IsRenderMode2 != value)
                {
                    Drawing.RenderMode = value ? 2 : 1;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public IPatternElementData PreviewPatternElement
        {
            get { return Drawing.PreviewPatternElement; }
            set
            {
                if (Drawing.PreviewPatternElement != value)
                {
                    Drawing.PreviewPatternElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc />
        public double ScaleFactorY
        {
            get { return Drawing.ScaleFactorY; }
            // Only code in the same assembly can change the vertical scale factor.
            internal set
            {
                if (!Drawing.ScaleFactorY.Equals(value))
                {
                    Drawing.ScaleFactorY = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <inheritdoc />
        public bool IsConsiderStitchDensity
        {
            get { return Drawing.IsConsiderStitchDensity; }
            set
            {
                if (this.IsConsiderStitchDensity != value)
                {
                    this.Drawing.IsConsiderStitchDensity = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        [CanBeNull]
        public ITableItemStitchDensityViewModel StitchDensityItem
        {
            get
            {
                // Resolved on each read by finding the table row whose DataItem is the drawing's
                // stored item, so the selection follows the drawing. It is null when there is no
                // table or when the stored item has no row.
                var items = StitchDensityItems;

                return items?.FirstOrDefault(m => m.DataItem == Drawing.StitchDensityItem);
            }
            set
            {
                if (StitchDensityItem != value)
                {
                    // Null clears the drawing's stitch density. Because the comparison uses the
                    // resolved getter value, choosing the row that is already resolved raises
                    // nothing.
                    Drawing.StitchDensityItem = value?.DataItem;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Derived from the dialog field, so it is raised by the TextPreviewDialog setter.
        /// </summary>
        public bool IsPreviewDialogOpen => TextPreviewDialog != null;

        /// <summary>
        /// Walks from the project view model to the stitch-density table. It is null when there is
        /// no project view model or no shape collection view model.
        /// </summary>
        [CanBeNull]
        public ReadOnlyObservableCollection<ITableItemStitchDensityViewModel> StitchDensityItems =>
            projectViewModel?.ShapeCollectionViewModel?.GradingDataViewModel.TableStitchDensityViewModel.Items;

        public ITextPreviewDialog TextPreviewDialog
        {
            get => textPreviewDialog;
            set
            {
                if (TextPreviewDialog != value)
                {
                    textPreviewDialog = value;
                    OnAutoPropertyChanged();
                    // Raises the derived IsPreviewDialogOpen together with the dialog itself, so
                    // bindings on either stay current.
                    OnPropertyChanged(() => IsPreviewDialogOpen);
                }
            }
        }

        #endregion

        public IPatternElementData CreatePatternElement()
        {
            // Delegates to the drawing; the add-to-collection command falls back to this when no
            // preview element exists.
            return Drawing.CreatePatternElement();
        }

        /// <summary>
        /// Actions from beyond which which we could not be informed after <see cref="IViewModelBase.Cleanup"/> anyway -
        /// for instance user interface event handlering - must removed at this point.
        /// </summary>
        public override void Cleanup()
        {
        }

        /// <inheritdoc />
        public override void ChangeLanguage()
        {
            // Base language handling runs first. The preview label was set as a plain string, so
            // it is translated again here, using the close text while a dialog is open.
            base.ChangeLanguage();

            OpenTextPreviewCommand.Label = TextPreviewDialog == null
                ? Translation["DrawingOptionsControl_Button_ShowPreview"].ToString()
                : Translation["DrawingOptionsControl_Button_ClosePreview"].ToString();
        }

        /// <summary>
        /// Called when a property of the drawing tool has been changed.
        /// </summary>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            // Turns change notices from the drawing into PropertyChanged for the adapter
            // properties, so changes that start inside the drawing reach bound controls. One kind
            // can map to several properties when they are read from the same value, and kinds not
            // handled here go to the base class.
            switch (e)
            {
                // A font specification change fans out to every font property, because family,
                // typeface, style, weight, bold and italic are all read from the specification or
                // its typeface.
                case Drawing2PropertyKind.Text_FontSpecification:
                // case Drawing2PropertyKind.CurrentFontSpecification: (other version)
                    {
                        OnPropertyChanged(() => FontSpecificationProp);
                        OnPropertyChanged(() => FontTypeFace);
                        OnPropertyChanged(() => SelectedFontFamily);
                        OnPropertyChanged(() => IsBold);
                        OnPropertyChanged(() => IsItalic);
                        OnPropertyChanged(() => SelectedFontWeight);
                        OnPropertyChanged(() => SelectedFontStyle);
                        break;
                    }

                // The three alignment flags come from HorizontalTextAlignment, so all of them are
                // raised together, which also clears the flag that was true before.
                case Drawing2PropertyKind.Text_HorizontalTextAlignment:
                    {
                        OnPropertyChanged(() => HorizontalTextAlignment);
                        OnPropertyChanged(() => IsTextAlignmentCenter);
                        OnPropertyChanged(() => IsTextAlignmentLeft);
                        OnPropertyChanged(() => IsTextAlignmentRight);
                        break;
                    }

                case Drawing2PropertyKind.Text_IsDoublingWidth:
                    {
                        OnPropertyChanged(() => IsDoublingWidth);
                        break;
                    }

                case Drawing2PropertyKind.Text_IsKeepAspectRatio:
                    {
                        OnPropertyChanged(() => IsKeepAspectRatio);
                        break;
                    }

                case Drawing2PropertyKind.Text_Offset:
                    {
                        OnPropertyChanged(() => Offset);
                        OnPropertyChanged(() => OffsetX);
                        OnPropertyChanged(() => OffsetY);
                        break;
                    }

                case Drawing2PropertyKind.Text_StartOn:
                    {
                        OnPropertyChanged(() => StartOn);
                        break;
                    }

                case Drawing2PropertyKind.Text_Text:
                    {
                        OnPropertyChanged(() => Text);
                        break;
                    }

                case Drawing2PropertyKind.Text_FontSize:
                    {
                        OnPropertyChanged(() => FontSize);
                        break;
                    }

                // IsFontSizeEnabled is true when no file with the name checked there exists in the
                // working directory, or when the grasper count is not 2 and the desired width and
                // height are not both used. Because it depends on the desired-size flags, it is
                // raised again after either one changes. For example, with that file present, one
                // grasper and only a desired width leaves the font size enabled, while two
                // graspers disable it.
                case Drawing2PropertyKind.Text_UseDesiredHeight:
                    {
                        OnPropertyChanged(() => UseDesiredHeight);
                        OnPropertyChanged(() => IsFontSizeEnabled);
                        break;
                    }

                case Drawing2PropertyKind.Text_UseDesiredWidth:
                    {
                        OnPropertyChanged(() => UseDesiredWidth);
                        OnPropertyChanged(() => IsFontSizeEnabled);
                        break;
                    }

                case Drawing2PropertyKind.Text_DesiredHeight:
                    {
                        OnPropertyChanged(() => DesiredHeight);
                        break;
                    }

                case Drawing2PropertyKind.Text_DesiredWidth:
                    {
                        OnPropertyChanged(() => DesiredWidth);
                        break;
                    }

                case Drawing2PropertyKind.Text_ResultHeight:
                    {
                        OnPropertyChanged(() => ResultHeight);
                        break;
                    }

                case Drawing2PropertyKind.Text_ResultWidth:
                    {
                        OnPropertyChanged(() => ResultWidth);
                        break;
                    }

                case Drawing2PropertyKind.Text_ResultHeightWithoutRotation:
                    {
                        OnPropertyChanged(() => ResultHeightWithoutRotation);
                        break;
                    }

                case Drawing2PropertyKind.Text_ResultWidthWithoutRotation:
                    {
                        OnPropertyChanged(() => ResultWidthWithoutRotation);
                        break;
                    }

                case Drawing2PropertyKind.Text_IsConsiderStitchDensity:
                    {
                        OnPropertyChanged(() => IsConsiderStitchDensity);
                        break;
                    }

                case Drawing2PropertyKind.Text_StitchDensityItem:
                    {
                        OnPropertyChanged(() => StitchDensityItem);
                        break;
                    }

                case Drawing2PropertyKind.Text_Angle:
                    {
                        OnPropertyChanged(() => Angle);
                        break;
                    }


                // RenderMode has no adapter of its own; only the IsRenderMode2 flag read from it
                // is raised.
                case Drawing2PropertyKind.Text_RenderMode:
                    {
                        OnPropertyChanged(() => IsRenderMode2);
                        break;
                    }

                // case Drawing2PropertyKind.Type: (other version)
                    // {
                        // OnPropertyChanged(() => IsFontSizeEnabled);
                        // OnPropertyChanged(() => IsPreviewMode);
                        // OnPropertyChanged(() => IsFontSizeEnabled);
                        // break;
                    // }

                case Drawing2PropertyKind.Text_PreviewPatternElement:
                    {
                        OnPropertyChanged(() => PreviewPatternElement);
                        // An open preview dialog is initialised again with the new element so it
                        // shows the current text; with no dialog, the null-conditional call is
                        // skipped.
                        TextPreviewDialog?.Init(PreviewPatternElement);
                        break;
                    }

                // Kinds that are not text-specific are handled by the base class.
                default:
                    {
                        base.OnDrawingPropertyChanged(e);
                        break;
                    }
            }
        }

        /// <summary>
        /// Rotates the Element by particular angle.
        /// </summary>
        /// <param name="angleInDegree">The angle in degree.</param>
        /// <param name="isSnappingToAngle">if set to <c>true</c> [is snapping to angle].</param>
        private void Rotate(int angleInDegree, bool isSnappingToAngle = false)
        {
            // Adds the step to the current angle, optionally snaps to a multiple of the step, then
            // folds the result into 0 to 359 when the current angle starts in that range. For
            // example, 30 rotated right gives 75, and 75 % 45 = 30 snaps it to 45. In the same
            // way, 350 rotated right gives 395, which snaps to 360 and then folds to 0.
            int newAngle = Drawing.Angle + angleInDegree;

            // snapping to next angle
            if (isSnappingToAngle)
            {
                // C# % keeps the sign of the dividend, which makes snapping work for negative sums
                // too. For example, 30 rotated left gives -15, and -15 % -45 = -15 snaps it to 0,
                // while 0 rotated left gives -45, which stays -45.
                newAngle -= newAngle % angleInDegree;
            }

            // One addition of 360 is enough because a single 45-degree step from 0 to 359 can go
            // no lower than -45; for example, -45 becomes 315.
            if (newAngle < 0)
            {
                newAngle += 360;
            }
            newAngle = newAngle % 360;

            // Goes through the Angle setter, so nothing is raised when the snapped angle equals
            // the current one.
            Angle = newAngle;
        }

        #region Commands

        /// <summary>
        /// All commands are created once in the constructor and exposed get-only for binding.
        /// </summary>
        public ActionRibbonCommand AddPatternElementToCollectionCommand { get; }

        public ActionRibbonCommand TakeStitchDensityFromCurrentActiveDocumentWindowCommand { get; }

        public ActionRibbonCommand RotateLeftCommand { get; }

        public ActionRibbonCommand RotateRightCommand { get; }

        public ActionRibbonCommand OpenTextPreviewCommand { get; }

        private void AddPatternElementToCollectionCommandExecute()
        {
            // Uses the element already built for the preview first, and asks the drawing to build
            // one only when there is none.
            var patternElement = PreviewPatternElement ?? CreatePatternElement();

            // A null result means the drawing produced no element, and the command then does
            // nothing.
            if (patternElement != null)
            {
                // Reads the global status and its project view model without null checks, unlike
                // the constructor, so both must exist when the command runs.
                var pec = DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel
                    .PatternProjectData.PatternElementCollection;

                // An element that is already in the collection is cloned, and the clone gets the
                // next free key and a duplicate name; with next free key 7 it is named
                // "Text_Duplicate 7".
                if (pec.PatternElements.Contains(patternElement))
                {
                    // Make a copy
                    var copy = patternElement.PhxClone();
                    copy.Key = pec.GetNextFreeKey();

                    copy.MetaData.Name = "Text_Duplicate " + copy.Key.Key;
                    pec.AddPatternElement(copy);
                }
                else
                {
                    // A new element is keyed and named in place, for example "Text 7", and added.
                    // If the same preview element is added again, it is found in the collection
                    // and cloned by the branch above.
                    patternElement.Key = (pec.GetNextFreeKey());
                    patternElement.MetaData.Name = "Text " + patternElement.Key.Key;
                    pec.AddPatternElement(patternElement);
                }
            }
        }

        private bool TakeStitchDensityFromCurrentActiveDocumentWindowCommandCanExecute(object obj)
        {
            var viewService = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService;


            // Checked against whichever view is active at that moment; any other view type, or a
            // missing stitch-density table, disables the command.
            return viewService.GetActiveView() is IDocumentWindowPatternViewViewModelBase
                   && StitchDensityItems != null;
        }

        private void TakeStitchDensityFromCurrentActiveDocumentWindowCommandExecute()
        {
            var viewService = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService;

            var vm = viewService.GetActiveView();

            var activeView = vm as IDocumentWindowPatternViewViewModelBase;

            // Repeats the can-execute conditions, because the active view may have changed since
            // the last check.
            if (activeView != null && StitchDensityItems != null)
            {
                // Rows are matched on the inner Key of their key against the active pattern's
                // stitch-density key. When no row matches, the current selection is kept.
                var foundViewModel = StitchDensityItems.FirstOrDefault(
                    vm1 => vm1.Key.Key == activeView.SinglePatternDataViewModel.StitchDensityKey.Key);

                if (foundViewModel != null)
                {
                    StitchDensityItem = foundViewModel;
                }
            }
        }

        private void OpenTextPreviewCommandExecute()
        {
            // Works as a toggle: a missing dialog is created and shown, and an open one is asked
            // to close.
            if (TextPreviewDialog == null)
            {
                // Assigned through the property so IsPreviewDialogOpen is raised. Init and the
                // Closed subscription both happen before the non-modal show, so the dialog opens
                // with the current preview element.
                TextPreviewDialog = DependencyInjectionFactory.GetInstance<ITextPreviewDialog>();
                TextPreviewDialog.Init(PreviewPatternElement);
                TextPreviewDialog.Closed += TextPreviewDialog_Closed;
                TextPreviewDialog.DoNonModal(Application.Current.MainWindow, false);
                OpenTextPreviewCommand.Label = Translation["DrawingOptionsControl_Button_ClosePreview"].ToString();
            }
            else
            {
                // Clearing the field, the handler and the label is left to
                // TextPreviewDialog_Closed instead of being done here.
                TextPreviewDialog.Close();
            }
        }

        private void TextPreviewDialog_Closed(object sender, EventArgs e)
        {
            // Unsubscribes before dropping the reference so the closed dialog keeps no link back
            // to this view model. Setting the property to null raises IsPreviewDialogOpen and lets
            // the next command call create a new dialog.
            TextPreviewDialog.Closed -= TextPreviewDialog_Closed;
            TextPreviewDialog = null;
            OpenTextPreviewCommand.Label = Translation["DrawingOptionsControl_Button_ShowPreview"].ToString();
        }

        #endregion Commands

        #region IObjectSerialization implementation

        /// <summary>
        /// The member names double as XML element and attribute names through nameof and ToString.
        /// Renaming a member changes the stored format, and Load would then no longer find
        /// attributes written under the old name.
        /// </summary>
        private enum XAttributeNames
        {
            DrawingTextViewModel,
            v,
            IsKeepAspectRatio,
            IsDoublingWidth,
            HorizontalTextAlignment,
            IsBold,
            IsItalic,
            Text,
            KwLayerMode,
            FontSize,
            Angle,
        }

        /// <inheritdoc />
        protected override bool Load(XElement node)
        {
            // Accepts only an element with this name and an integer v attribute; anything else
            // returns false before the drawing is touched.
            string cDrawingTextViewModel = nameof(XAttributeNames.DrawingTextViewModel);

            if (node.Name != cDrawingTextViewModel)
            {
                return false;
            }

            XAttribute vAttribute = node.Attribute(XAttributeNames.v.ToString());

            if (vAttribute == null)
            {
                return false;
            }

            if (!int.TryParse(vAttribute.Value, out int version))
            {
                return false;
            }

            // Only version 1 is read; any other integer version returns true with nothing applied.
            if (version == 1)
            {
                // Each attribute is required and is applied through its property setter as soon as
                // it parses. The first missing or unparsable attribute returns AddError's result
                // and leaves the earlier values applied.
                var name = XAttributeNames.IsKeepAspectRatio;

                XAttribute attribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());

                if (attribute != null)
                {
                    // bool.TryParse ignores case, so the "True" and "False" written by Save parse
                    // back.
                    if (bool.TryParse(attribute.Value, out bool value))
                    {
                        IsKeepAspectRatio = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), ErrorType.InvalidValue);
                    }
                }
                else
                {
                    return AddError(name.ToString(), ErrorType.AttributeMissing);
                }

                name = XAttributeNames.IsDoublingWidth;
                attribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());

                if (attribute != null)
                {
                    if (bool.TryParse(attribute.Value, out bool value))
                    {
                        IsDoublingWidth = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), ErrorType.InvalidValue);
                    }
                }
                else
                {
                    return AddError(name.ToString(), ErrorType.AttributeMissing);
                }

                name = XAttributeNames.HorizontalTextAlignment;
                attribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());

                if (attribute != null)
                {
                    // Enum.TryParse reads the member name that Save writes; numeric strings also
                    // parse, including values outside the defined members.
                    if (Enum.TryParse(attribute.Value, out TextAlignment value))
                    {
                        HorizontalTextAlignment = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), ErrorType.InvalidValue);
                    }
                }
                else
                {
                    return AddError(name.ToString(), ErrorType.AttributeMissing);
                }

                name = XAttributeNames.IsBold;
                attribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());

                if (attribute != null)
                {
                    if (bool.TryParse(attribute.Value, out bool value))
                    {
                        // IsBold and IsItalic go through the Typeface rebuild, so the loaded face
                        // keeps the current family and gets Normal stretch.
                        IsBold = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), ErrorType.InvalidValue);
                    }
                }
                else
                {
                    return AddError(name.ToString(), ErrorType.AttributeMissing);
                }

                name = XAttributeNames.IsItalic;
                attribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());

                if (attribute != null)
                {
                    if (bool.TryParse(attribute.Value, out bool value))
                    {
                        IsItalic = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), ErrorType.InvalidValue);
                    }
                }
                else
                {
                    return AddError(name.ToString(), ErrorType.AttributeMissing);
                }

                name = XAttributeNames.Text;
                attribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());

                if (attribute != null)
                {
                    // The text is taken as it stands; an empty attribute gives empty text, not an
                    // error.
                    Text = attribute.Value;
                }
                else
                {
                    return AddError(name.ToString(), ErrorType.AttributeMissing);
                }

                // KwLayerMode is expected only for PatternKw projects, the same condition Save
                // uses, so files from other project kinds load without it.
                if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind ==
                    PatternProjectKind.PatternKw)
                {
                    name = XAttributeNames.KwLayerMode;
                    attribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());

                    if (attribute != null)
                    {
                        if (Enum.TryParse(attribute.Value, out KwLayer value))
                        {
                            KwLayerMode = value;
                        }
                        else
                        {
                            return AddError(name.ToString(), ErrorType.InvalidValue);
                        }
                    }
                    else
                    {
                        return AddError(name.ToString(), ErrorType.AttributeMissing);
                    }
                }

                name = XAttributeNames.FontSize;
                attribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());

                if (attribute != null)
                {
                    // double.TryParse without a culture uses the current culture, the same one
                    // Save formats FontSize with.
                    if (double.TryParse(attribute.Value, out double value))
                    {
                        FontSize = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), ErrorType.InvalidValue);
                    }
                }
                else
                {
                    return AddError(name.ToString(), ErrorType.AttributeMissing);
                }

                name = XAttributeNames.Angle;
                attribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());

                if (attribute != null)
                {
                    if (int.TryParse(attribute.Value, out int value))
                    {
                        // Stored as read, without the folding into 0 to 359 that Rotate does.
                        Angle = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), ErrorType.InvalidValue);
                    }
                }
                else
                {
                    return AddError(name.ToString(), ErrorType.AttributeMissing);
                }
            }

            // Reached both after a complete version-1 read and for versions that are not read.
            return true;
        }

        /// <inheritdoc />
        protected override XElement Save(Data.PatternData.IStorageSchema schema)
        {
            var node = new XElement(nameof(XAttributeNames.DrawingTextViewModel));

            // Writes format version 1 with every attribute Load reads for that version; v uses the
            // invariant culture, and booleans and enums are written as their names.
            node.SetAttributeValue(XAttributeNames.v.ToString(), 1.ToString(CultureInfo.InvariantCulture));
            node.SetAttributeValue(XAttributeNames.IsKeepAspectRatio.ToString(), IsKeepAspectRatio.ToString());
            node.SetAttributeValue(XAttributeNames.IsDoublingWidth.ToString(), IsDoublingWidth.ToString());
            node.SetAttributeValue(XAttributeNames.HorizontalTextAlignment.ToString(), HorizontalTextAlignment.ToString());
            node.SetAttributeValue(XAttributeNames.IsBold.ToString(), IsBold.ToString());
            node.SetAttributeValue(XAttributeNames.IsItalic.ToString(), IsItalic.ToString());
            node.SetAttributeValue(XAttributeNames.Text.ToString(), Text);

            if (DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectDataViewModel.ProjectKind ==
                PatternProjectKind.PatternKw)
            {
                // Written only for PatternKw projects, the same condition Load checks before it
                // reads the attribute.
                node.SetAttributeValue(XAttributeNames.KwLayerMode.ToString(), KwLayerMode.ToString());
            }

            // Uses the current culture, matching the culture-less parse in Load.
            node.SetAttributeValue(XAttributeNames.FontSize.ToString(), FontSize.ToString(CultureInfo.CurrentCulture));
            node.SetAttributeValue(XAttributeNames.Angle.ToString(), Angle.ToString());

            return node;
        }

        /// <inheritdoc />
        protected override XElement OptionSerialize
        {
            // Option settings are read and written through InterProcessData's V2 text-drawing
            // option instead of this element.
            get { return InterProcessData.GetDrawingTextOptionV2(); }
            set { InterProcessData.SetDrawingTextOptionV2(value); }
        }

        #endregion IObjectSerialization implementation
    }
}
