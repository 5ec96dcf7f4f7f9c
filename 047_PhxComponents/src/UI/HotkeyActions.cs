namespace Phx.Components.UI
{
    /// <summary>
    /// Defines hotkey actions.
    /// </summary>
    public enum HotkeyActions
    {
        /// <summary>Invalid key.</summary>
        Empty,
        /// <summary>Usage unknown.</summary>
        CommandHandled,
        /// <summary>
        /// The members have no explicit values, so each one is numbered by its position: Empty is
        /// 0, CommandHandled is 1 and OpenHelp is 2. Inserting, removing or reordering a member
        /// shifts the number of every member after it. Any stored or mapped numeric value would
        /// then point at a different action.
        /// </summary>
        OpenHelp,
        ShowOverviewWindow,
        DatabaseExplorer,
        OpenYcView,
        CreateSintral,
        SintralCheck,
        SaveAs,
        ToggleResources,
        ImportSetup,
        StartTechnicalProcess1_Part,
        OpenSintralCodeCommand,
        OpenDrawingToolOptionsPopupWindow,
        Escape,
        CenterViews,
        Save,
        ShowSymbolView,
        ShowFabricView,
        Redo,
        Undo,
        SearchAndReplace,
        OpenToolWindowTableStitchLength,
        OpenToolWindowTableTakeDownMain,
        OpenToolWindowTableTakeDownAuxiliary,
        OpenToolWindowSetupData,
        OpenToolWindowConfiguration,
        OpenToolWindowTableCycles,
        OpenToolWindowTableCarriageSpeed,
        LoadDefaultLayout,
        /// <summary>
        /// LoadLayout1 to LoadLayout6 sit on adjacent values, so LoadLayout1 + (n - 1) gives slot
        /// n. Adding a member inside this run breaks that offset pattern.
        /// </summary>
        LoadLayout1,
        LoadLayout2,
        LoadLayout3,
        LoadLayout4,
        LoadLayout5,
        LoadLayout6,
        DrawPencil,
        DrawLine,
        DrawRectangle,
        DrawRotate,
        DrawMove,
        DrawMultiCopy,
        DrawFillingToAllDirections,
        DrawFillingSelection,
        ShowCreateJacquardDialog,
        DrawFillingToLeftAndRight,
        EchoHolderOn,
        OpenFile,
        NewFile,
        ApplyDrawing,
        /// <summary>
        /// The Dot, Comma and Minus variants come as a triple here and again under
        /// SetTooltipConfiguration. Both triples keep the same order, so changing one without the
        /// other makes the two groups mismatch.
        /// </summary>
        OpenToolTipConfigDialogDot,
        OpenToolTipConfigDialogComma,
        OpenToolTipConfigDialogMinus,
        ActivateDrawingToolClickMove,
        ActivateDrawingToolClickClick,
        GlobalStatusMemory,
        Paste,
        Enter,
        SelectAll,
        Copy,
        ToggleTooltip,
        Remove,
        Rename,
        DeselectAll,
        Cut,
        ZoomUp,
        ZoomDown,
        ScrollHorizontalHome,
        ScrollVerticalEnd,
        ScrollHorizontalEnd,
        ScrollVerticalHome,
        /// <summary>
        /// The small and big movement steps are not contiguous. BigLeft and BigRight come after the
        /// Pick members, so a range check from SmallLeft to BigDown would miss them.
        /// </summary>
        SmallLeft,
        SmallRight,
        BigUp,
        BigDown,
        SmallUp,
        SmallDown,
        ToggleZoom,
        PickKE,
        PickColor,
        PickShape,
        PickVisible,
        BigLeft,
        BigRight,
        SetTooltipConfigurationDot,
        SetTooltipConfigurationComma,
        SetTooltipConfigurationMinus,
        GroupRows,
        ToggleBackside,
        InsertShapeLine,
        ActivateOrToggleControlDimensionDrawingTool,
        ActivateOrToggleDimensionDrawingTool,
        Update,
        ToggleShowDimensioning,
        GroupPoints,
        ToggleBackgroundImageVisibility,
        ToggleShowFabricPieceItemBorder,
        ViewPanningRequest,
        ToggleRasterformBorderColorAndShapeAttributesViewOption,
        ApplyContinueDrawing,
        OpenContextMenu,
        ControlDataZoomUp,
        ControlDataZoomDown,
        DockViewPanelsLeft,
        DockViewPanelsRight,
        PickShapeAdditiv,
        PickJacquard,
        DrawEditShape,
        UngroupRows,
        MoveHotspot,
        FindNext,
        ReplaceNext,
        ReplaceAll,
        ToggleVisibleControlDataColumns,
        SelectionInsert,
        OpenModuleForEditing,
        DecreaseCurrentDrawingToolOptionValue,
        IncreaseCurrentDrawingToolOptionValue,
        GoToLine,
        GoToSelection,
        ProtectSelection,
        ProtectRemovePattern,
        ProtectRemoveSelection,
        ShowModuleBorders,
        RearrangeBringForward,
        RearrangeBringToFront,
        RearrangeSendBackward,
        RearrangeSendToBack,
        AddNewTableItem,
        AddNewSubTableItem,
        AddNewTableItemBefore,
        AddNewTableItemAfter,
        OpenRepositoryItem,
        MoveToRecycleBin,
        Delete,
        /// <summary>
        /// This is the highest value. New actions belong after it so that the numbers of existing
        /// members stay stable.
        /// </summary>
        ToggleQuickinfo
    }
}
