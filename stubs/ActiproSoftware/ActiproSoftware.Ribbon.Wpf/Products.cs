// Stand-in for ActiproSoftware.Products.Ribbon: the ribbon's custom strings (SR, SRName).
using System.Collections.Generic;

namespace ActiproSoftware.Products.Ribbon
{
    public static class SR
    {
        /// <summary>
        /// Custom strings are kept only in this dictionary, so a name with no custom string comes
        /// back as the name itself, whereas the Actipro ribbon gives its built-in default text for
        /// such a name.
        /// </summary>
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static void SetCustomString(string name, string value) => strings[name] = value;

        /// <summary>The custom string set under the name, else the name itself.</summary>
        public static string GetString(string name) => strings.TryGetValue(name, out var value) ? value : name;
    }

    public enum SRName
    {
        AP_ApplicationButtonScreenTipHeader, AP_MinimizeRibbonScreenTipDescription, AP_MinimizeRibbonScreenTipHeader,
        AP_MinimizeRibbonText, AP_PressF1ForMoreHelp, AP_RibbonApplicationMenuScreenTipHeader, AP_RibbonCustomizeQat,
        AP_RibbonCustomizeQatCommand, AP_RibbonCustomizeQatCommandDescription, AP_RibbonMinimizeButton,
        AP_RibbonMinimizeButtonRibbonText, AP_RibbonMinimizeButtonToolTipDescription, AP_RibbonMoreCommands,
        AP_RibbonRecentFileAddToQatMenuItem, AP_RibbonRecentFilePinTooltip, AP_RibbonRecentFileRemoveFromQatMenuItem,
        AP_RibbonRecentFileUnpinTooltip, AP_RibbonRecentFiles, AP_RibbonShowQatAboveRibbonCommand,
        AP_RibbonShowQatAboveRibbonCommandDescription, AP_RibbonShowQatBelowRibbonCommand,
        AP_RibbonShowQatBelowRibbonCommandDescription, AP_ShowRibbonAboveQuickAccessToolBar,
        AP_ShowRibbonBelowQuickAccessToolBar, AddToQat, ApplicationButtonScreenTipHeader, Bm_PinDocument, Bm_RecentFiles,
        Bm_UnpinDocument, MinimizeRibbon, MinimizeRibbonDescription, MinimizeRibbonText, MinimizeRibbonUpDescription,
        MinimizeRibbonUpHeader, PinFileScreenTipDescription, QuickAccessToolBar_AddItemToQuickAccess,
        QuickAccessToolBar_CustomizeQuickAccess, QuickAccessToolBar_RemoveFromQuickAccess,
        QuickAccessToolBar_ShowAboveRibbon, QuickAccessToolBar_ShowBelowRibbon, RecentFiles, RemoveFromQat,
        RibbonPopupControlMoreCommandsButtonText, RibbonQatCustomizeButtonText,
        RibbonStatusBar_InformationalMessageShowMoreInformation, Ribbon_ApplicationButtonRecentDocumentsText,
        Ribbon_ApplicationButtonRecentDocuments_PinButtonTooltip, Ribbon_ApplicationButtonRecentDocuments_PinnedButtonTooltip,
        Ribbon_ApplicationButtonScreenTip, Ribbon_ApplicationButtonScreenTipHeader, Ribbon_CustomizeQuickAccess,
        Ribbon_CustomizeQuickAccessToolBarButtonText, Ribbon_MinimizeButtonText, Ribbon_MinimizeRibbon,
        Ribbon_MinimizeRibbonButtonText, Ribbon_MoreCommands, Ribbon_ShowQuickAccessAbove, Ribbon_ShowQuickAccessBelow,
        Ribbon_ShowQuickAccessToolbarAboveRibbonButtonText, Ribbon_ShowQuickAccessToolbarBelowRibbonButtonText,
        Ribbon_ShowQuickAccessToolbarBelowRibbonTooltip, Ribbon_ShowRibbonBelowQuickAccessToolBarButtonText,
        Ribbon_ToolTip_AddToQuickAccessToolBar, Ribbon_ToolTip_MoreCommands, Ribbon_ToolTip_RemoveFromQuickAccessToolBar,
        ToolTip_CustomizeQuickAccessToolBar, ToolTip_MinimizeTheRibbon, UnpinFileScreenTipDescription,
    }
}
