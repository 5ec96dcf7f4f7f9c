/*
 * Turns a DrawingAttributeKind value into a display string for the drawing attributes validator.
 * Most kinds are mapped to a fixed key, which is looked up in the shared translation table.
 * Several kinds share one key, and those kinds get the same text. Kinds with no key of their own
 * fall back to their enum member name. The method keeps no state and caches nothing, so each call
 * reads the translation table afresh.
 */
using Phx.Components.Business.Drawing;


namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// Klasse, die Zeichnungsattribute überprüft.
    /// </summary>
    internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
    {
        /// <summary>
        /// Returns the text for one attribute kind. A single switch chooses a translation key, and
        /// the indexer of Translation.TranslationManager.Translation resolves it. That result is
        /// converted with ToString. The method is private and static, so only the members of this
        /// partial class can call it, and no validator instance is needed. The key cannot be
        /// derived from the kind's name, because the keys follow several naming schemes
        /// (SymbolView_, Show...CdSubContextRowBar, dialog and table titles). So every new kind
        /// that needs real text must get its own case here.
        /// </summary>
        private static string GetText(DrawingAttributeKind drawingAttributeKind)
        {
            // Every branch of the switch, including default, assigns this variable before the
            // return. That satisfies definite assignment without an initial value. A case added
            // without an assignment will not compile.
            string toolTipText;
            // Each case ends in break and no case falls through into code of another case. Stacked
            // case labels are the only way several kinds share one branch.
            switch (drawingAttributeKind)
            {
                // Color reuses the title key of the colour tool. Changing that entry in the
                // translation table changes the colour tool's title and this text together.
                case DrawingAttributeKind.Color:
                    // The indexer result is turned into a string with ToString. The method
                    // therefore hands back whatever string form the table's entry produces for the
                    // current lookup. It does not copy or trim the value.
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "PatternColor_TitleColorTool"].ToString();
                    break;
                case DrawingAttributeKind.NeedleActions:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "NeedleAction_NeedleDataFindReplaceDialog"].ToString();
                    break;
                case DrawingAttributeKind.SymbolId:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "KnitExplorer_SetViewOptionSymbolCommand"].ToString();
                    break;
                // KnittingElement and RowRangeMark have dedicated
                // SymbolView_DrawingAttributesPanel tooltip keys. Many kinds below instead reuse
                // keys belonging to row bar entries, dialogs or tool windows.
                case DrawingAttributeKind.KnittingElement:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipKnittingElement"].ToString();
                    break;
                case DrawingAttributeKind.RowRangeMark:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipRowRangeMark"].ToString();
                    break;
                // GlobalDeleteFinishingLayer uses an eraser button key. It is separate from
                // GlobalDelete further down, which has its own tooltip key, so the two kinds show
                // different texts.
                case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "MainWindow_Button_EraserFinishingLayer"].ToString();
                    break;
                case DrawingAttributeKind.PendingFormTransparency:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "MainWindow_Button_PendingFormTransparencyFinishingLayer"].ToString();
                    break;
                // RowNumberVisual maps to the pattern rows key. RowNumber, which looks related, is
                // not given a key and falls back to its enum name in the group at the end.
                case DrawingAttributeKind.RowNumberVisual:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowPatternRows"].ToString();
                    break;
                // The four warp kinds are stacked on one branch. All of them show exactly the same
                // text, so a user cannot tell them apart by this string alone. Giving one of them
                // its own text means moving it to a separate case.
                case DrawingAttributeKind.WarpRotation:
                case DrawingAttributeKind.WarpYcColor:
                case DrawingAttributeKind.WarpCamElementFront:
                case DrawingAttributeKind.WarpCamElementRear:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "WarpDiaConfigSintralExpander"].ToString();
                    break;
                // CA uses its own tooltip key. Its name is used here as it stands.
                case DrawingAttributeKind.CA:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipCA"].ToString();
                    break;
                case DrawingAttributeKind.CarriageDirection:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipCarriageDirection"].ToString();
                    break;
                // CarriageSpeed, CollectionChamberMonitoring and many kinds below take keys of the
                // form Show...CdSubContextRowBar. Their text is therefore shared with those row
                // bar entries.
                case DrawingAttributeKind.CarriageSpeed:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowCarriageSpeedCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.CollectionChamberMonitoring:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowCollectingAreaCdSubContextRowBar"].ToString();
                    break;
                // CollectionClamp is looked up with the key shown, independently of the
                // CollectionChamberMonitoring case above. Each case's key is matched on its own.
                case DrawingAttributeKind.CollectionClamp:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipCollectionChamberMonitoring"].ToString();
                    break;
                case DrawingAttributeKind.Comb:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipComb"].ToString();
                    break;
                case DrawingAttributeKind.Cycle:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "RowCycleHeaderTables"].ToString();
                    break;
                case DrawingAttributeKind.HoldDownFront:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipHoldDownFront"].ToString();
                    break;
                case DrawingAttributeKind.HoldDownRear:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipHoldDownRear"].ToString();
                    break;
                case DrawingAttributeKind.IntarsiaBinding:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowIntarsiaBindCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.KnittingInRacking:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowVjaCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.KnittingOut:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipKnittingOut"].ToString();
                    break;
                // KnittingSystem and SystemFunction, further down, use two distinct row bar keys,
                // so they produce different strings.
                case DrawingAttributeKind.KnittingSystem:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowSystemCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.KwLayer:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipKwLayer"].ToString();
                    break;
                case DrawingAttributeKind.LockBorderFixation:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_Tooltip_ControlDataGroupSelectorLockBorderFixation"].ToString();
                    break;
                case DrawingAttributeKind.LockRearrangeRow:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowReArrangeTransferCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.MA:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipMA"].ToString();
                    break;
                case DrawingAttributeKind.MachineSlow:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowMachineSlowSubCdContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.MachineStop:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowMachineStopCdSubContextRowBar"].ToString();
                    break;
                // The three presser foot kinds share one tooltip key and yield identical text.
                // PresserFootCorrection, directly below, has a separate key and is not part of
                // this group.
                case DrawingAttributeKind.PresserFootW:
                case DrawingAttributeKind.PresserFootE:
                case DrawingAttributeKind.PresserFootS:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipPresserFoot"].ToString();
                    break;
                case DrawingAttributeKind.PresserFootCorrection:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "PresserFootCorrection"].ToString();
                    break;
                // The additional racking values for front and rear each have their own key.
                // RackingCorrection, RackingRearType and RackingRearValue below use row bar keys
                // instead.
                case DrawingAttributeKind.RackingAdditionalFrontValue:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipRackingAdditionalFrontValue"].ToString();
                    break;
                case DrawingAttributeKind.RackingAdditionalRearValue:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipRackingAdditionalRearValue"].ToString();
                    break;
                case DrawingAttributeKind.RackingCorrection:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowRackingCorrectionCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.RackingRearType:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowRackingRearTypeCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.RackingRearValue:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowRackingRearValueCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.ReclaimingFront:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipReclaimingFront"].ToString();
                    break;
                case DrawingAttributeKind.ReclaimingRear:
                    toolTipText = Translation.TranslationManager.Translation[""+
        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipReclaimingRear"].ToString();
                    break;
                case DrawingAttributeKind.SintralFunction:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowSintralFunctionsCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.SintralPrint:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowSintralPrintCdSubContextRowBar"].ToString();
                    break;
                // The stitch length kinds come as four separate cases, for front, rear, second
                // front and second rear. Each has its own key, so none of them share text.
                case DrawingAttributeKind.StitchLengthFront:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowStitchlengthFrontCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.StitchLengthRear:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowStitchlengthRearCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.StitchLengthSecondFront:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipStitchLengthSecondFront"].ToString();
                    break;
                case DrawingAttributeKind.StitchLengthSecondRear:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipStitchLengthSecondRear"].ToString();
                    break;
                // Stroke and StrokeNumber are stacked and return the same stroke tooltip.
                // StrokeNumber does not fall back to its enum name.
                case DrawingAttributeKind.Stroke:
                case DrawingAttributeKind.StrokeNumber:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipStroke"].ToString();
                    break;
                // The take-down kinds are mapped one key each. TakeDownFabricSensor uses a
                // SymbolView key, while the other three use row bar keys.
                case DrawingAttributeKind.TakeDownAuxiliary:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowTakeDownAuxiliaryCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.TakeDownFabricSensor:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipFabricSensor"].ToString();
                    break;
                case DrawingAttributeKind.TakeDownMain:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowTakeDownMainCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.TakeDownMainOpen:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowOpenTakeDownMainCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.TransferCastingOffCombine:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowCombineCastOffTransferCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.TransferMultiSystem:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowTransferMultiSystemCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.TransferSeparateKw:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipTransferSeparateKw"].ToString();
                    break;
                case DrawingAttributeKind.TransferSurrounding:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowTransferSurroundCdSubContextRowBar"].ToString();
                    break;
                // The yarn carrier kinds Yci, Ycli, Ycs, Ydi, Ypi and YcPreset each map to a
                // different key. Ycli reads the main-index column title of its table.
                case DrawingAttributeKind.Yci:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowYarnCarrierCorrectCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.Ycli:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "Tables_YCLI_Column_MainIndex"].ToString();
                    break;
                case DrawingAttributeKind.Ycs:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipYcs"].ToString();
                    break;
                case DrawingAttributeKind.Ydi:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowYdiCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.Ypi:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowYpiCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.YcPreset:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowYarnCarrierPresettingCdSubContextRowBar"].ToString();
                    break;
                // Jacquard and JacquardTableItem share the jacquard table window title.
                // JacquardNumber is not here; it lands in the fallback group and shows its member
                // name.
                case DrawingAttributeKind.Jacquard:
                case DrawingAttributeKind.JacquardTableItem:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "JacquardTable_ToolWindow_Title"].ToString();
                    break;
                // Ylc maps to the yarn length control tooltip key.
                case DrawingAttributeKind.Ylc:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipYarnLengthControl"].ToString();
                    break;
                case DrawingAttributeKind.InsideOutsideForm:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "InsideOutsideForm_NeedleDataFindReplaceDialog"].ToString();
                    break;
                case DrawingAttributeKind.CheckAreaYcOffset:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowCheckAreaYcOffsetCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.SystemFunction:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "ShowSystemFunctionCdSubContextRowBar"].ToString();
                    break;
                case DrawingAttributeKind.GlobalDelete:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "DrawingAttributesPanel_DrawingAttributeTooltipGlobalDelete"].ToString();
                    break;
                case DrawingAttributeKind.NeedleRangeMarks:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "NeedleRangeMarks_NeedleDataFindReplaceDialog"].ToString();
                    break;
                // NeedleBedDistance uses a table title key. The cases around it use needle data
                // find and replace dialog keys or setup data container keys.
                case DrawingAttributeKind.NeedleBedDistance:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "Tables_NeedleBedDistance_Title"].ToString();
                    break;
                case DrawingAttributeKind.SystemModification: 
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SystemModification_NeedleDataFindReplaceDialog"].ToString();
                    break;
                case DrawingAttributeKind.Fournisseur:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SetupData_FournisseurContainer"].ToString();
                    break;
                case DrawingAttributeKind.SeparateKnitAndTransfer:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_MenuItem_CdSeparateKnitAndTransfer"].ToString();
                    break;
                case DrawingAttributeKind.PatternElement:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipPatternElements"].ToString();
                    break;
                case DrawingAttributeKind.ShapeAttribute:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SymbolView_DrawingAttributesPanel_DrawingAttributeTooltipShapeAttributes"].ToString();
                    break;
                // ColumnCycle reads a setup data container key. It is distinct from Cycle above,
                // which uses the row cycle table header key.
                case DrawingAttributeKind.ColumnCycle:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "SetupData_CycleContainer_ColumnCycle"].ToString();
                    break;
                // FormBorderColor and FormMark each take the title of their tool window.
                case DrawingAttributeKind.FormBorderColor:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "FormBorderColor_ToolWindowTitle"].ToString();
                    break;
                case DrawingAttributeKind.FormMark:
                    toolTipText = Translation.TranslationManager.Translation[""+
                        "FormMarks_ToolWindowTitle"].ToString();
                    break;
                // The kinds listed here have no translation key. ToString on an enum value gives
                // the member name, so for example RowUid yields the string "RowUid". The default
                // branch below does the same thing, so moving a kind between this list and default
                // changes nothing.
                case DrawingAttributeKind.None:
                case DrawingAttributeKind.JacquardNumber:
                case DrawingAttributeKind.KwNarrowingSequence:
                case DrawingAttributeKind.KwStructureTransferSequence:
                case DrawingAttributeKind.RowNumber:
                case DrawingAttributeKind.RowUid:
                case DrawingAttributeKind.SintralRowNo:
                case DrawingAttributeKind.GlobalControlData:
                case DrawingAttributeKind.GlobalNeedleData:
                case DrawingAttributeKind.NdTransparency:
                case DrawingAttributeKind.TableEnumValues:
                case DrawingAttributeKind.TableNumberValues:
                    // No translation table access happens on this path. The returned text does not
                    // change with the current language.
                    toolTipText = drawingAttributeKind.ToString();
                    break;
                // Reached for any value not named in a case, including a number cast to
                // DrawingAttributeKind that matches no member. For a named member the result is
                // the member name, the same as in the group above.
                default:
                    toolTipText = drawingAttributeKind.ToString();
                    break;
            }
            // The single exit point returns the text chosen by the switch. It is either a
            // translated string or the enum's own string form.
            return toolTipText;
        }
    }
}
