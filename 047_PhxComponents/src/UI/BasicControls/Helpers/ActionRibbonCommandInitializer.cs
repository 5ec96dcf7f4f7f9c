/*
 * Fills in how ribbon commands look: each public static method takes a command the caller has
 * already built, either ActionRibbonCommand or its generic form, and assigns a label or label
 * translation key, screen-tip keys, small and large images and sometimes a hotkey. Images arrive
 * in one of two ways: as resource keys in ImageSourceSmallKey and ImageSourceLargeKey, or as
 * bitmaps rendered on the spot through ImageLibrary.LoadDrawingBrush and CreateBitmap. Hotkeys
 * come from HotkeyConfiguration.GetHotKeyForCommand, looked up by a HotkeyActions value and an
 * interface type. The class holds no state. A property that a method does not assign keeps the
 * value the command already had.
 */
using System.Diagnostics.CodeAnalysis;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Extensions;

namespace Phx.Components.UI.BasicControls.Helpers;

/// <summary>
/// Static class that helps to initialize action ribbon commands.
/// </summary>
public static class ActionRibbonCommandInitializer
{
   /// <summary>
   /// Sets only the label translation key. The image, screen-tip and hotkey properties stay as the
   /// caller's command already holds them, so calling a second initializer on the same command
   /// overwrites only what that second method assigns.
   /// </summary>
   public static void InitAsCombineFabricPieceCommand(ActionRibbonCommand command)
   {
      // A null command makes this property assignment throw NullReferenceException. No method in
      // this class checks its argument first, so the same holds for every initializer below.
      command.LabelTranslationKey = "SingleShapeViewModel_CombineShape";
   }

   /// <summary>
   /// Follows the full drawing-tool pattern: one icon key serves both sizes, and the screen-tip
   /// header, the description and the label each get a key. The header and the label use the same
   /// translation key, so the tip heading repeats the button text.
   /// </summary>
   public static void InitAsCombineFabricPiecesDrawingToolCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "FabricPiecePuzzle16";
      // Copies the small key into the large slot, so this line has to stay after the small-key
      // assignment. If it moved above it, the large key would pick up whatever small key the
      // command held before this call.
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolCombineFabricPieces_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolCombineFabricPieces_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolCombineFabricPieces_Label";
   }

   /// <summary>
   /// Uses the same five-property pattern for the copy-dimension tool: a shared icon key, one
   /// translation key for both header and label, and a separate tooltip key for the description.
   /// </summary>
   public static void InitAsCopyDimensionCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolCopyDimensioning16";
      // Depends on the order of these lines, like the other copies of the small key into the large
      // key. Both sizes end up naming the same resource key.
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolCopyDimension_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolCopyDimension_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolCopyDimension_Label";
   }

   /// <summary>
   /// Configures the copy-properties tool with the shared-icon pattern. The header and the label
   /// again share one translation key, and the description has its own key.
   /// </summary>
   public static void InitAsCopyPropertiesCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolCopyProperties16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingMoveProperties_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingMoveProperties_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingMoveProperties_Label";
   }

   /// <summary>
   /// Sets only the label key; the area variant and the colour variant below differ in nothing but
   /// that key.
   /// </summary>
   public static void InitAsCreateShapeElementOfAreaUnderMousePositionCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeBox_NewVectorizedShapeElementOfRangeUnderMousePosition";
   }

   /// <summary>
   /// Sets only the label key. Its translation key differs from the area variant's just above, and
   /// no image or hotkey is assigned.
   /// </summary>
   public static void InitAsCreateShapeElementOfColorUnderMousePositionCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeBox_NewVectorizedShapeElement";
   }

   /// <summary>
   /// T has no constraint, so this accepts ActionRibbonCommand&lt;T&gt; for any payload type. The
   /// generic parameter changes only which command type is accepted; the body touches just
   /// LabelTranslationKey, as the non-generic label-only initializers do.
   /// </summary>
   public static void InitAsCreateVectorizedFabricPieceCommand<T>(ActionRibbonCommand<T> command)
   {
      command.LabelTranslationKey = "SingleShapeBox_NewVectorizedFabricPiece";
   }

   /// <summary>
   /// Generic label-only initializer, like the non-mirrored one above. Only the translation key
   /// differs.
   /// </summary>
   public static void InitAsCreateVectorizedMirroredFabricPieceCommand<T>(ActionRibbonCommand<T> command)
   {
      command.LabelTranslationKey = "SingleShapeBox_NewVectorizedMirroredFabricPiece";
   }

   /// <summary>
   /// Builds image objects at once instead of storing keys. Each call runs LoadDrawingBrush twice
   /// on the same "Delete16" brush and renders it with CreateBitmap at 16 by 16 for the small image
   /// and at 32 by 32 for the large one. The large image is that same brush rendered bigger, not a
   /// separate resource.
   /// </summary>
   public static void InitAsDeleteBackgroundImageCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeBox_DeleteBackgroundImage";
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(32, 32);
   }

   /// <summary>
   /// Pairs the rendered delete bitmaps with a label key and a hotkey. No screen-tip key is set.
   /// </summary>
   public static void InitAsDeleteFabricPieceCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(32, 32);
      command.LabelTranslationKey = "SingleShapeViewModel_RemoveShape";
      // The hotkey is looked up once, when this method runs, from the action and the interface
      // type, and the command keeps the returned value. InitAsDeleteLineCommand,
      // InitAsDeleteReferenceImageCommand, InitAsEraserCommand and InitAsRemoveShapeElementCommand
      // ask for the same action and type, so all five make the same lookup.
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Remove, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Uses the same description and label keys as InitAsEraserCommand. It differs from it by
   /// rendering bitmaps instead of storing icon keys and by setting no screen-tip header.
   /// </summary>
   public static void InitAsDeleteLineCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(32, 32);
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolEraser_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolEraser_Label";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Remove, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Assigns the same images, label key and hotkey lookup as InitAsDeleteFabricPieceCommand, so
   /// the two commands end up configured alike.
   /// </summary>
   public static void InitAsDeleteReferenceImageCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(32, 32);
      command.LabelTranslationKey = "SingleShapeViewModel_RemoveShape";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Remove, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Generic initializer for the size-list row menu. It sets the label key and the rendered delete
   /// bitmaps but no hotkey, unlike the other delete initializers.
   /// </summary>
   public static void InitAsDeleteShapeSizeCommand<T>(ActionRibbonCommand<T> deleteShapeSizeCommand)
   {
      deleteShapeSizeCommand.LabelTranslationKey = "Tables_ShapeSizeListControl_RowContextMenu_RemoveSize";
      deleteShapeSizeCommand.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(16, 16);
      deleteShapeSizeCommand.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(32, 32);
   }

   /// <summary>
   /// Plural counterpart of InitAsDeleteShapeSizeCommand. The only difference is the label
   /// translation key; the images are rendered the same way at both sizes.
   /// </summary>
   public static void InitAsDeleteShapeSizesCommand<T>(ActionRibbonCommand<T> deleteShapeSizeCommand)
   {
      deleteShapeSizeCommand.LabelTranslationKey = "Tables_ShapeSizeListControl_RowContextMenu_RemoveSizes";
      deleteShapeSizeCommand.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(16, 16);
      deleteShapeSizeCommand.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(32, 32);
   }

   /// <summary>
   /// Sets only the label key. Divide, duplicate and the mirrored-duplicate commands below all set
   /// nothing but this.
   /// </summary>
   public static void InitAsDivideFabricPieceCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeViewModel_DivideShape";
   }

   /// <summary>
   /// Sets only the label key for duplicating a fabric piece.
   /// </summary>
   public static void InitAsDuplicateFabricPieceCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeBox_DuplicateFabricPiece";
   }

   /// <summary>
   /// Sets only the label key for duplicating a shape element.
   /// </summary>
   public static void InitAsDuplicateShapeElementCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeBox_DuplicateShapeElement";
   }

   /// <summary>
   /// Sets only the label key for the mirrored-mode duplicate.
   /// </summary>
   public static void InitAsDuplicateMirroredModeShapeElementCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeBox_DuplicateMirroredModeShapeElement";
   }

   /// <summary>
   /// Assigns separate literals to the small and large keys, "Copy16" and "Copy32". Unlike the
   /// drawing tools, which copy the small key into the large slot, these two lines can go in either
   /// order.
   /// </summary>
   public static void InitAsCopyShapeElementCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "Copy";
      command.ImageSourceSmallKey = "Copy16";
      command.ImageSourceLargeKey = "Copy32";
   }

   /// <summary>
   /// Same shape as the copy command, with paste keys at each size.
   /// </summary>
   public static void InitAsPasteShapeElementCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "Paste";
      command.ImageSourceSmallKey = "Paste16";
      command.ImageSourceLargeKey = "Paste32";
   }

   /// <summary>
   /// Loads two different brushes, "Pencil16" for the small bitmap and "Pencil32" for the large
   /// one, instead of rendering one brush at both sizes.
   /// </summary>
   public static void InitAsEditCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("Pencil16").CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("Pencil32").CreateBitmap(32, 32);
      command.LabelTranslationKey = "GksView2_EditCommand";
   }

   /// <summary>
   /// Sets only the label key for adjusting the background image offset.
   /// </summary>
   public static void InitAsEditImageOffsetCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeTypeViewModel_BackgroundImage_AdjustOffsetCommand";
   }

   /// <summary>
   /// Names the "Delete16" resource as an icon key, while the delete initializers above render that
   /// brush into bitmaps. How ImageSourceSmallKey and ImageSourceSmall combine is up to
   /// ActionRibbonCommand.
   /// </summary>
   public static void InitAsEraserCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "Delete16";
      // Copies the small key and so must stay after the line above it.
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolEraser_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolEraser_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolEraser_Label";
      // Asks for the same Remove action under the same interface type as the delete and remove
      // initializers.
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Remove, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Produces only a small image, "MinimizeWindow16_White" rendered at 16 by 16. ImageSourceLarge
   /// keeps whatever the command held before.
   /// </summary>
   public static void InitAsHideFabricPieceCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("MinimizeWindow16_White").CreateBitmap(16, 16);
      command.LabelTranslationKey = "GksView_FabricPiece_Hide";
   }

   /// <summary>
   /// Generic label-only initializer for inserting a size after the current row.
   /// </summary>
   public static void InitAsInsertNewShapeSizeAfterCommand<T>(ActionRibbonCommand<T> insertNewShapeSizeAfterCommand)
   {
      insertNewShapeSizeAfterCommand.LabelTranslationKey = "Tables_ShapeSizeListControl_RowContextMenu_InsertNewSizeAfter";
   }

   /// <summary>
   /// Generic label-only initializer for inserting a size before the current row. It differs from
   /// the one above only in the translation key.
   /// </summary>
   public static void InitAsInsertNewShapeSizeBeforesCommand<T>(ActionRibbonCommand<T> insertNewShapeSizeBeforesCommand)
   {
      insertNewShapeSizeBeforesCommand.LabelTranslationKey = "Tables_ShapeSizeListControl_RowContextMenu_InsertNewSizeBefore";
   }

   /// <summary>
   /// Sets a description key, a label key and a hotkey looked up by the InsertShapeLine action. No
   /// image or screen-tip header is set.
   /// </summary>
   public static void InitAsInsertShapeLineCommand(ActionRibbonCommand command)
   {
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolInsertShapeLine_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolInsertShapeLine";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.InsertShapeLine, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Sets the same description-and-label pair as InitAsInsertShapeLineCommand but assigns no
   /// hotkey.
   /// </summary>
   public static void InitAsCombineShapeLinesCommand(ActionRibbonCommand command)
   {
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolCombineShapeLines_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolCombineShapeLines";
   }

   /// <summary>
   /// Label-only, but unlike the other size-row initializers it takes the non-generic
   /// ActionRibbonCommand.
   /// </summary>
   public static void InitAsInsertShapeSizesCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "Tables_ShapeSizeListControl_RowContextMenu_InsertNewSizes";
   }

   /// <summary>
   /// Passes true as a second argument to LoadDrawingBrush for both sizes, which the delete
   /// initializers do not; what that argument does is decided inside ImageLibrary. The one brush is
   /// rendered at 16 and at 32.
   /// </summary>
   public static void InitAsIsLockedShapeElementCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("LockedElement16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("LockedElement16", true).CreateBitmap(32, 32);
      command.LabelTranslationKey = "SingleShapeBox_ShapeElementIsLocked";
   }

   /// <summary>
   /// Uses three distinct translation keys for header, tooltip and label, where the creation tools
   /// share one key between header and label.
   /// </summary>
   public static void InitAsJoinPointsHorizontalCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolJoinOfPointsHorizontal16";
      // Copying the small key here relies on the line above having run first.
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolFixPointsHorizontal_Header";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolFixPointsHorizontal_Tooltip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolFixPointsHorizontal_Label";
   }

   /// <summary>
   /// Vertical twin of the horizontal join; it uses its own icon key and its own three translation
   /// keys.
   /// </summary>
   public static void InitAsJoinPointsVerticalCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolJoinPointsVertical16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolFixPointsVertical_Header";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolFixPointsVertical_Tooltip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolFixPointsVertical_Label";
   }

   /// <summary>
   /// Renders one brush at both sizes with the true argument. The description and the label read
   /// the same translation key, so the tip text matches the button text.
   /// </summary>
   public static void InitAsLineShapeCurveParameterPopupCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("CurveTypeShapeLine16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("CurveTypeShapeLine16", true).CreateBitmap(32, 32);
      command.ScreenTipDescriptionTranslationKey = "LineShapeView_Line_ChangeCurveType_Label";
      command.LabelTranslationKey = "LineShapeView_Line_ChangeCurveType_Label";
   }

   /// <summary>
   /// Loads separate 16 and 32 brushes, both with the true argument. ToolWindowShapeLineAttributes
   /// serves as both description and label key.
   /// </summary>
   public static void InitAsLineShapeEnironmentShapeLineAttributesCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("ShapeLineProperties16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("ShapeLineProperties32", true).CreateBitmap(32, 32);
      command.ScreenTipDescriptionTranslationKey = "ToolWindowShapeLineAttributes";
      command.LabelTranslationKey = "ToolWindowShapeLineAttributes";
   }

   /// <summary>
   /// Uses the same brush names as the attributes command above but calls LoadDrawingBrush without
   /// the second argument.
   /// </summary>
   public static void InitAsLineShapeEnironmentShapeLinePropertiesCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("ShapeLineProperties16").CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("ShapeLineProperties32").CreateBitmap(32, 32);
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolEraser_ToolTip";
      command.LabelTranslationKey = "SingleShapeBox_OpenLineProperties";
   }

   /// <summary>
   /// Sets only the label key for loading a background image.
   /// </summary>
   public static void InitAsLoadBackgroundImageCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeTypeViewModel_LoadBackgroundImage";
   }

   /// <summary>
   /// Sets only the label key for the reference-image load command.
   /// </summary>
   public static void InitAsLoadReferenceImageCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeTypeViewModel_InsertBackgroundImage";
   }

   /// <summary>
   /// Sets the symmetry tool with the shared-icon pattern, one key for header and label and a
   /// separate tooltip key.
   /// </summary>
   public static void InitAsMakeSymmetricalCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolSetMirroring16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolCreateSymmetry_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolCreateSymmetry_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolCreateSymmetry_Label";
   }

   /// <summary>
   /// Same pattern for point-to-point symmetry, with its own icon key.
   /// </summary>
   public static void InitAsMakeTwoGradingPointsSymmetricalCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolSetUserdefinedMirroring16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolSymmetryPointToPoint_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolSymmetryPointToPoint_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolSymmetryPointToPoint_Label";
   }

   /// <summary>
   /// Horizontal mirror on an axis, with distinct header, tooltip and label keys.
   /// </summary>
   public static void InitAsMakeTwoPointsHorizontalSymmytricalOnPointAxis(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolMirrorPointsHorizontalOnAxis16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolMakeTwoPointsHorizontalSymmetricalOnPointAxis_Header";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolMakeTwoPointsHorizontalSymmetricalOnPointAxis_Tooltip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolMakeTwoPointsHorizontalSymmetricalOnPointAxis_Label";
   }

   /// <summary>
   /// Vertical counterpart of the horizontal axis mirror. Only the icon and translation keys
   /// change.
   /// </summary>
   public static void InitAsMakeTwoPointsVerticalSymmytricalOnPointAxis(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolMirrorPointsVerticalOnAxis16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolMakeTwoPointsVerticalSymmetricalOnPointAxis_Header";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolMakeTwoPointsVerticalSymmetricalOnPointAxis_Tooltip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolMakeTwoPointsVerticalSymmetricalOnPointAxis_Label";
   }

   /// <summary>
   /// Renders "DrawingToolFlipVertical16" with the true argument at both sizes.
   /// InitAsMirrorShapeElementVerticalCommand renders the same brush the same way, so the two
   /// differ only in their label keys.
   /// </summary>
   public static void InitAsMirrorFabricPieceVerticalCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("DrawingToolFlipVertical16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("DrawingToolFlipVertical16", true).CreateBitmap(32, 32);
      command.LabelTranslationKey = "SingleShapeViewModel_MirrorShapeVertically";
   }

   /// <summary>
   /// Uses the horizontal flip brush at both sizes and sets a label key for shape elements.
   /// </summary>
   public static void InitAsMirrorShapeElementHorizontalCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("DrawingToolFlipHorizontal16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("DrawingToolFlipHorizontal16", true).CreateBitmap(32, 32);
      command.LabelTranslationKey = "SingleShapeBox_MirrorShapeElementHorizontal";
   }

   /// <summary>
   /// Uses the same vertical flip rendering as the fabric-piece mirror above, with a shape-element
   /// label key.
   /// </summary>
   public static void InitAsMirrorShapeElementVerticalCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("DrawingToolFlipVertical16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("DrawingToolFlipVertical16", true).CreateBitmap(32, 32);
      command.LabelTranslationKey = "SingleShapeBox_MirrorShapeElementVertical";
   }

   /// <summary>
   /// Shares the "Refresh16" icon key with InitAsRefreshCommand.
   /// </summary>
   public static void InitAsMultiRefreshCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "Refresh16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      // Assigns a fixed string to Label instead of setting LabelTranslationKey, so no translation
      // key is involved for this command's text.
      command.Label = "Multi Refresh";
   }

   /// <summary>
   /// New mark point without mirroring. Its symmetrical counterpart below uses the icon key with
   /// the Mirrored suffix.
   /// </summary>
   public static void InitAsNewAsymmetricalShapeMarkPointCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolMarkingPoint16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapeMarkPointUnmirrored_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapeMarkPointUnmirrored_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapeMarkPointUnmirrored_Label";
   }

   /// <summary>
   /// New end point without mirroring; the symmetrical version further down pairs with it the same
   /// way.
   /// </summary>
   public static void InitAsNewEndPointAsymmetricalCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolShapePoint16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapePointUnmirrored_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapePointUnmirrored_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapePointUnmirrored_Label";
   }

   /// <summary>
   /// Sets only the label key for adding a fabric piece.
   /// </summary>
   public static void InitAsNewFabricPieceCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "TMG_FabricPiece_AddNew";
   }

   /// <summary>
   /// Horizontal control dimensioning also gets a hotkey, looked up by
   /// ActivateOrToggleControlDimensionDrawingTool. The vertical control dimensioning initializer
   /// sets no hotkey.
   /// </summary>
   public static void InitAsNewHorizontalControlDimensioningCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolHorizontalControlDimensioning16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolAddControlDimensionHorizontal_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolAddControlDimensionHorizontal_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddControlDimensionHorizontal_Label";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ActivateOrToggleControlDimensionDrawingTool, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Horizontal dimensioning gets the ActivateOrToggleDimensionDrawingTool hotkey.
   /// InitAsNewVerticalDimensioningCommand sets none.
   /// </summary>
   public static void InitAsNewHorizontalDimensioningCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolHorizontalDimensioning16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolAddDimensionHorizontal_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolAddDimensionHorizontal_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddDimensionHorizontal_Label";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ActivateOrToggleDimensionDrawingTool, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Renders the knitting-area brush at both sizes. The header key takes the tooltip entry, and no
   /// description key is set.
   /// </summary>
   public static void InitAsNewKnittingRangeCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("DrawingToolKnittingArea16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("DrawingToolKnittingArea16", true).CreateBitmap(32, 32);
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolAddKnittingRangeItem_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddKnittingRangeItem_Label";
   }

   /// <summary>
   /// Mirrored end point, with the same structure as the unmirrored one above.
   /// </summary>
   public static void InitAsNewSymmetricalEndPointCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolShapePointMirrored16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapePointMirrored_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapePointMirrored_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapePointMirrored_Label";
   }

   /// <summary>
   /// Mirrored mark point, paired with InitAsNewAsymmetricalShapeMarkPointCommand.
   /// </summary>
   public static void InitAsNewSymmetricalShapeMarkPointCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolMarkingPointMirrored16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapeMarkPointMirrored_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapeMarkPointMirrored_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddShapeMarkPointMirrored_Label";
   }

   /// <summary>
   /// Vertical control dimensioning. It follows the horizontal version but has no hotkey line.
   /// </summary>
   public static void InitAsNewVerticalControlDimensioningCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolVerticalControlDimensioning16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolAddControlDimensionVertical_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolAddControlDimensionVertical_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddControlDimensionVertical_Label";
   }

   /// <summary>
   /// Vertical dimensioning, also without a hotkey.
   /// </summary>
   public static void InitAsNewVerticalDimensioningCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolVerticalDimensioning16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolAddDimensionVertical_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolAddDimensionVertical_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddDimensionVertical_Label";
   }

   /// <summary>
   /// Generic label-only initializer for the regrading dialog entry.
   /// </summary>
   public static void InitAsOpenRegradingShapeSizeDialogCommand<T>(ActionRibbonCommand<T> openRegradingSizeDialogCommand)
   {
      openRegradingSizeDialogCommand.LabelTranslationKey = "Tables_ShapeSizeListControl_RowContextMenu_RegradingSize";
   }

   /// <summary>
   /// Writes "Refresh16" as a literal into both keys instead of copying one into the other, so
   /// these two lines do not depend on each other's order.
   /// </summary>
   public static void InitAsRefreshCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "Refresh16";
      command.ImageSourceLargeKey = "Refresh16";
      command.LabelTranslationKey = "GksView_Refresh";
   }

   /// <summary>
   /// Removing a join of points, with distinct header, tooltip and label keys.
   /// </summary>
   public static void InitAsRemoveJoinOfPointsDrawingToolCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolRemoveJoinOfPoints16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolRemoveJointOfPoints_Header";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolRemoveJointOfPoints_Tooltip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolRemoveJointOfPoints_Label";
   }

   /// <summary>
   /// Rendered delete bitmaps, a label key and the shared Remove hotkey lookup.
   /// </summary>
   public static void InitAsRemoveShapeElementCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("Delete16").CreateBitmap(32, 32);
      command.LabelTranslationKey = "SingleShapeBox_DeleteShapeElement";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Remove, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Removing symmetry, with the shared-icon pattern and one key for header and label.
   /// </summary>
   public static void InitAsRemoveSymmetryCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "DrawingToolUnsetMirroring16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.ScreenTipHeaderTranslationKey = "ShapeGradingViewModel_DrawingToolRemoveSymmetry_Label";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolRemoveSymmetry_ToolTip";
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolRemoveSymmetry_Label";
   }

   /// <summary>
   /// Sets an icon key for both sizes and a label, but no screen tip.
   /// </summary>
   public static void InitAsRepositionFabricPiecesCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmallKey = "RepositionFabricPieces16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
      command.LabelTranslationKey = "GksView_RepositionFabricPieces";
   }

   /// <summary>
   /// Generic label-only initializer for marking the base size.
   /// </summary>
   public static void InitAsSetAsBaseShapeSizeCommand<T>(ActionRibbonCommand<T> setAsBaseSizeCommand)
   {
      setAsBaseSizeCommand.LabelTranslationKey = "Tables_ShapeSizeListControl_SetAsBased";
   }

   /// <summary>
   /// Both sizes come from "ArrowSmallDownward16". The small bitmap is loaded with the true
   /// argument and the large one without it.
   /// </summary>
   public static void InitAsSetAsMoveShapeSizeDownCommand<T>(ActionRibbonCommand<T> command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("ArrowSmallDownward16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("ArrowSmallDownward16").CreateBitmap(32, 32);
      command.LabelTranslationKey = "ShapeSizes_MoveDown_Label";
   }

   /// <summary>
   /// Upward counterpart of the move-down initializer, with the same mix of arguments.
   /// </summary>
   public static void InitAsSetAsMoveShapeSizeUpCommand<T>(ActionRibbonCommand<T> moveShapeSizeUpCommand)
   {
      moveShapeSizeUpCommand.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("ArrowSmallUpward16", true).CreateBitmap(16, 16);
      moveShapeSizeUpCommand.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("ArrowSmallUpward16").CreateBitmap(32, 32);
      moveShapeSizeUpCommand.LabelTranslationKey = "ShapeSizes_MoveUp_Label";
   }

   /// <summary>
   /// Small image from "DartShapeElement16" with the true argument, large image from
   /// "DartShapeElement32" without it.
   /// </summary>
   public static void InitAsShapeElementPropertiesCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("DartShapeElement16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("DartShapeElement32").CreateBitmap(32, 32);
      command.LabelTranslationKey = "ShapeElementPropertiesDialog_Title";
   }

   /// <summary>
   /// Sets only the label key.
   /// </summary>
   public static void InitAsShapeMarkSetAsYReference(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeBox_Y_Position_Setzen";
   }

   /// <summary>
   /// Sets only the label key.
   /// </summary>
   public static void InitAsShapeMarkSetMiddleOfSymmetry(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SingleShapeBox_SetToMiddleOfSymmetry";
   }

   /// <summary>
   /// Sets only the label key.
   /// </summary>
   public static void InitAsShowFabricPiecePropertiesDialogCommand(ActionRibbonCommand showFabricPiecePropertiesDialogCommand)
   {
      showFabricPiecePropertiesDialogCommand.LabelTranslationKey = "ComponentControls_ShapeSizeListControl_ContextMenu_ShowSingleShapeTypePropertiesDialogCommand";
   }

   /// <summary>
   /// Renders the "BaseState16" brush with the true argument at both sizes.
   /// </summary>
   public static void InitAsShowRasterViewCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("BaseState16", true).CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("BaseState16", true).CreateBitmap(32, 32);
      command.LabelTranslationKey = "ShowRasterizedShapeRibbonCommand";
   }

   /// <summary>
   /// Loads separate "ShapeLineTable16" and "ShapeLineTable32" brushes.
   /// </summary>
   public static void InitAsShowShapeLineEditorCommand(ActionRibbonCommand command)
   {
      command.ImageSourceSmall = ImageLibrary.LoadDrawingBrush("ShapeLineTable16").CreateBitmap(16, 16);
      command.ImageSourceLarge = ImageLibrary.LoadDrawingBrush("ShapeLineTable32").CreateBitmap(32, 32);
      // Like the multi-refresh command, this assigns fixed German text to Label instead of a
      // translation key.
      command.Label = "Schnitteditor öffnen";
   }

   /// <summary>
   /// Label plus a hotkey looked up by ToggleTooltip. No image is assigned.
   /// </summary>
   public static void InitAsShowTooltipCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "ShapeGradingViewModel_ShowQuickInfo";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ToggleTooltip, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Sets only the label key.
   /// </summary>
   public static void InitAsSplitCominedShapeElementAnchorsCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "DivideShapeElementAnchors_Command";
   }

   /// <summary>
   /// The three grouping commands share the icon key "GroupFactorLineAttrib16". Here the label and
   /// description keys come first and the images last.
   /// </summary>
   public static void InitAsGroupGradingPointsCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolGroupGradingPoints";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolGroupGradingPoints_ToolTip";
      command.ImageSourceSmallKey = "GroupFactorLineAttrib16";
      // Must stay after the small-key line above, as in the other copies.
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
   }

   /// <summary>
   /// Same icon and layout as the group command, with its own label and tooltip keys.
   /// </summary>
   public static void InitAsAddGradingPointsToGroupDrawingToolCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolAddGradingPointsToGroup";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolAddGradingPointsToGroup_ToolTip";
      command.ImageSourceSmallKey = "GroupFactorLineAttrib16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
   }

   /// <summary>
   /// Same icon and layout again, for removing points from groups.
   /// </summary>
   public static void InitAsRemoveGradingPointsFromGroupsDrawingToolCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "ShapeGradingViewModel_DrawingToolRemoveGradingPointsFromGroups";
      command.ScreenTipDescriptionTranslationKey = "ShapeGradingViewModel_DrawingToolRemoveGradingPointsFromGroups_ToolTip";
      command.ImageSourceSmallKey = "GroupFactorLineAttrib16";
      command.ImageSourceLargeKey = command.ImageSourceSmallKey;
   }

   /// <summary>
   /// Label plus a hotkey looked up by the Rename action.
   /// </summary>
   public static void InitAsRenameFabricPieceCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "GradingShapeListControl_ContextMenuItem_Rename";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Rename, typeof(IHotkeyConfigurationGksViewViewModel));
   }

   /// <summary>
   /// Sets screen-tip header, description and label keys, but no image.
   /// </summary>
   public static void InitAsOpenResizeShapeCommand(ActionRibbonCommand command)
   {
      command.ScreenTipHeaderTranslationKey = "OpenResizeShapeContextMenuTooltipHeader";
      command.ScreenTipDescriptionTranslationKey = "OpenResizeShapeContextMenuTooltip";
      command.LabelTranslationKey = "OpenResizeShapeContextMenu";
   }

   /// <summary>
   /// Sets only the small icon key. ImageSourceLargeKey keeps its prior value.
   /// </summary>
   public static void InitAsNewDartShapeElementCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "ShapeElementType_Dart";
      command.ImageSourceSmallKey = "DartShapeElement16";
   }

   /// <summary>
   /// Sets the large and small keys from separate literals, so their order here does not matter.
   /// </summary>
   public static void InitAsMirrorSingleShapeVerticallyCommand(ActionRibbonCommand command)
   {
      command.ScreenTipHeaderTranslationKey = "SingleShapeFlipVerticallyCommandContextMenuTooltipHeader";
      command.ScreenTipDescriptionTranslationKey = "SingleShapeFlipVerticallyCommandContextMenuTooltipDescription";
      command.LabelTranslationKey = "SingleShapeFlipVerticallyCommandContextMenuLabel";
      command.ImageSourceLargeKey = "MirrorVerticalToolOption32";
      command.ImageSourceSmallKey = "MirrorVerticalToolOption16";
   }

   /// <summary>
   /// The init select all command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   [SuppressMessage("ReSharper", "MemberCanBeInternal")]
   public static void InitSelectAllCommand(ActionRibbonCommand command)
   {
      command.LabelTranslationKey = "SelectAllRibbonCommand";
      command.ScreenTipDescriptionTranslationKey = "SelectAllRibbonCommandTooltip";
      command.ScreenTipHeaderTranslationKey = "SelectAllRibbonCommandTooltipHeader";
      command.ImageSourceSmallKey = "SelectAll16";
      command.ImageSourceLargeKey = "SelectAll32";
      // Looked up under IHotkeyConfigurationDrawingView. The shape-editing commands above pass a
      // different interface type.
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SelectAll, typeof(IHotkeyConfigurationDrawingView));
   }

   /// <summary>
   /// The init deselect all command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   public static void InitDeselectAllCommand(ActionRibbonCommand command)
   {
      // Same layout as select-all, with its own keys and the DeselectAll hotkey.
      command.LabelTranslationKey = "DeselectAllRibbonCommand";
      command.ScreenTipDescriptionTranslationKey = "DeselectAllRibbonCommandTooltip";
      command.ScreenTipHeaderTranslationKey = "DeselectAllRibbonCommandTooltipHeader";
      command.ImageSourceSmallKey = "DeselectAll16";
      command.ImageSourceLargeKey = "DeselectAll32";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeselectAll, typeof(IHotkeyConfigurationDrawingView));
   }

   /// <summary>
   /// The init invert selection command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   [SuppressMessage("ReSharper", "MemberCanBeInternal")]
   public static void InitInvertSelectionCommand(ActionRibbonCommand command)
   {
      // Same layout, but no hotkey line.
      command.LabelTranslationKey = "InvertSelectionRibbonCommand";
      command.ScreenTipDescriptionTranslationKey = "InvertSelectionRibbonCommandTooltip";
      command.ScreenTipHeaderTranslationKey = "InvertSelectionRibbonCommandTooltipHeader";
      command.ImageSourceSmallKey = "SelectInvert16";
      command.ImageSourceLargeKey = "SelectInvert32";
   }

   /// <summary>
   /// The init go to selection command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   [SuppressMessage("ReSharper", "MemberCanBeInternal")]
   public static void InitGoToSelectionCommand(ActionRibbonCommand command)
   {
      // Selection-navigation command with the GoToSelection hotkey, looked up under the
      // drawing-view type.
      command.LabelTranslationKey = "GotoSelectionRibbonCommand";
      command.ScreenTipDescriptionTranslationKey = "GotoSelectionRibbonCommandTooltip";
      command.ScreenTipHeaderTranslationKey = "GotoSelectionRibbonCommandTooltipHeader";
      command.ImageSourceSmallKey = "SelectGoTo16";
      command.ImageSourceLargeKey = "SelectGoTo32";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.GoToSelection, typeof(IHotkeyConfigurationDrawingView));
   }

   /// <summary>
   /// The init select partly selected modules command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   [SuppressMessage("ReSharper", "MemberCanBeInternal")]
   public static void InitSelectPartlySelectedModulesCommand(ActionRibbonCommand command)
   {
      // Partly-selected-modules selection with its own icon keys. No hotkey is set.
      command.LabelTranslationKey = "SelectPartlySelectedModRibbonCommand";
      command.ScreenTipDescriptionTranslationKey = "SelectPartlySelectedModRibbonCommandTooltip";
      command.ScreenTipHeaderTranslationKey = "SelectPartlySelectedModRibbonCommandTooltipHeader";
      command.ImageSourceSmallKey = "SelectTotalKE16";
      command.ImageSourceLargeKey = "SelectTotalKE32";
   }

   /// <summary>
   /// The init deselect partly selected modules command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   public static void InitDeselectPartlySelectedModulesCommand(ActionRibbonCommand command)
   {
      // Deselection counterpart of the command above, also without a hotkey.
      command.LabelTranslationKey = "DeselectPartlySelectedModRibbonCommand";
      command.ScreenTipDescriptionTranslationKey = "DeselectPartlySelectedModRibbonCommandTooltip";
      command.ScreenTipHeaderTranslationKey = "DeselectPartlySelectedModRibbonCommandTooltipHeader";
      command.ImageSourceSmallKey = "DeselectAllKE16";
      command.ImageSourceLargeKey = "DeselectAllKE32";
   }

   /// <summary>
   /// The init extend selection to row command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   public static void InitExtendSelectionToRowCommand(ActionRibbonCommand command)
   {
      // Extends the selection to the row. It sets keys only and no hotkey.
      command.LabelTranslationKey = "ExtendSelectionToRowRibbonCommand";
      command.ScreenTipDescriptionTranslationKey = "ExtendSelectionToRowRibbonCommandTooltip";
      command.ScreenTipHeaderTranslationKey = "ExtendSelectionToRowRibbonCommandTooltipHeader";
      command.ImageSourceSmallKey = "SelectTotalRow16";
      command.ImageSourceLargeKey = "SelectTotalRow32";
   }

   /// <summary>
   /// The init extend selection to column command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   public static void InitExtendSelectionToColumnCommand(ActionRibbonCommand command)
   {
      // Column counterpart of the row extension.
      command.LabelTranslationKey = "ExtendSelectionToColumnRibbonCommand";
      command.ScreenTipDescriptionTranslationKey = "ExtendSelectionToColumnRibbonCommandTooltip";
      command.ScreenTipHeaderTranslationKey = "ExtendSelectionToColumnRibbonCommandTooltipHeader";
      command.ImageSourceSmallKey = "SelectTotalColumn16";
      command.ImageSourceLargeKey = "SelectTotalColumn32";
   }

   /// <summary>
   /// The init protect selection command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   [SuppressMessage("ReSharper", "MemberCanBeInternal")]
   public static void InitProtectSelectionCommand(ActionRibbonCommand command)
   {
      // Protect selection, with its hotkey under the drawing-view type.
      command.LabelTranslationKey = "ProtectSelection";
      command.ScreenTipDescriptionTranslationKey = "ProtectSelectionTooltip";
      command.ScreenTipHeaderTranslationKey = "ProtectSelectionTooltipHeader";
      command.ImageSourceSmallKey = "LockedSelection16";
      command.ImageSourceLargeKey = "LockedSelection32";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ProtectSelection, typeof(IHotkeyConfigurationDrawingView));
   }

   /// <summary>
   /// The init protect remove selection command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   [SuppressMessage("ReSharper", "MemberCanBeInternal")]
   public static void InitProtectRemoveSelectionCommand(ActionRibbonCommand command)
   {
      // Removing protection from the selection, with the ProtectRemoveSelection hotkey.
      command.LabelTranslationKey = "UnProtectSelection";
      command.ScreenTipDescriptionTranslationKey = "UnProtectSelectionTooltip";
      command.ScreenTipHeaderTranslationKey = "UnProtectSelectionTooltipHeader";
      command.ImageSourceSmallKey = "UnlockSelection16";
      command.ImageSourceLargeKey = "UnlockSelection32";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ProtectRemoveSelection, typeof(IHotkeyConfigurationDrawingView));
   }

   /// <summary>
   /// The init protect remove pattern command.
   /// </summary>
   /// <param name="command">
   /// The command.
   /// </param>
   public static void InitProtectRemovePatternCommand(ActionRibbonCommand command)
   {
      // Removing protection from the whole pattern, with the ProtectRemovePattern hotkey.
      command.LabelTranslationKey = "UnProtectAll";
      command.ScreenTipDescriptionTranslationKey = "UnProtectAllTooltip";
      command.ScreenTipHeaderTranslationKey = "UnProtectAllTooltipHeader";
      command.ImageSourceSmallKey = "UnlockPattern16";
      command.ImageSourceLargeKey = "UnlockPattern32";
      command.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ProtectRemovePattern, typeof(IHotkeyConfigurationDrawingView));
   }

   public static void InitAsCreateVerticalControlDimensionsOfShapeElementCommand(ActionRibbonCommand command)
   {
      // Sets the label key and both screen-tip keys for the vertical control dimensions of a shape
      // element.
      command.LabelTranslationKey = "CreateVerticalControlDimensionsOfShapeElement";
      command.ScreenTipDescriptionTranslationKey = "CreateVerticalControlDimensionsOfShapeElement_Screentip";
      command.ScreenTipHeaderTranslationKey = "CreateVerticalControlDimensionsOfShapeElement_ScreentipHeader";
      command.ImageSourceSmallKey = "";
      command.ImageSourceLargeKey = "";
   }

   public static void InitAsCreateHorizontalControlDimensionsOfShapeElementCommand(ActionRibbonCommand command)
   {
      // Horizontal counterpart of the vertical control-dimension command, with the same set of
      // properties.
      command.LabelTranslationKey = "CreateHorizontalControlDimensionsOfShapeElement";
      command.ScreenTipDescriptionTranslationKey = "CreateHorizontalControlDimensionsOfShapeElement_Screentip";
      command.ScreenTipHeaderTranslationKey = "CreateHorizontalControlDimensionsOfShapeElement_ScreentipHeader";
      command.ImageSourceSmallKey = "";
      command.ImageSourceLargeKey = "";
   }

   public static void InitAsDeleteAllControlDimensionsOfThisShapeElementCommand(ActionRibbonCommand command)
   {
      // Writes "Delete16" as a literal into both icon keys, alongside the label and screen-tip
      // keys.
      command.LabelTranslationKey = "DeleteAllControlDimensionsOfShapeElement";
      command.ScreenTipDescriptionTranslationKey = "DeleteAllControlDimensionsOfShapeElement_Screentip";
      command.ScreenTipHeaderTranslationKey = "DeleteAllControlDimensionsOfShapeElement_ScreentipHeader";
      command.ImageSourceSmallKey = "Delete16";
      command.ImageSourceLargeKey = "Delete16";
   }
}
