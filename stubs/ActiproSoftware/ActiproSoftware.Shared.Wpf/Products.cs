// Stand-in for ActiproSoftware.Products: the licence registration (it checks nothing and unlocks
// nothing) and the custom strings of the shared controls (SR, SRName).
using System.Collections.Generic;

namespace ActiproSoftware.Products
{
    public static class ActiproLicenseManager
    {
        /// <summary>Accepts the licensee and key and does nothing with them: the stand-in has no licensed features.</summary>
        public static void RegisterLicense(string licensee, string licenseKey)
        {
        }
    }

}

namespace ActiproSoftware.Products.Shared
{
    public static class SR
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static void SetCustomString(string name, string value) => strings[name] = value;

        /// <summary>The custom string set under the name, else the name itself.</summary>
        public static string GetString(string name) => strings.TryGetValue(name, out var value) ? value : name;
    }

    public enum SRName
    {
        AP_CloseControl,
        AP_MaximizeWindow,
        AP_MinimizeWindow,
        AP_MoveWindow,
        AP_RestoreWindow,
        AP_SizeWindow,
        Close,
        CloseButtonToolTip,
        Maximize,
        MaximizeButtonToolTip,
        Minimize,
        MinimizeButtonToolTip,
        Move,
        Restore,
        RestoreButtonToolTip,
        RibbonStatusBar_InformationalMessageShowMoreInformation,
        Ribbon_ApplicationButtonRecentDocumentsText,
        Ribbon_ApplicationButtonRecentDocuments_PinButtonTooltip,
        Ribbon_ApplicationButtonRecentDocuments_PinnedButtonTooltip,
        Ribbon_ApplicationButtonScreenTip,
        Ribbon_ApplicationButtonScreenTipHeader,
        Ribbon_CustomizeQuickAccessToolBarButtonText,
        Ribbon_MinimizeButtonText,
        Ribbon_MinimizeRibbonButtonText,
        Ribbon_ShowQuickAccessToolbarAboveRibbonButtonText,
        Ribbon_ShowQuickAccessToolbarBelowRibbonButtonText,
        Ribbon_ShowQuickAccessToolbarBelowRibbonTooltip,
        Ribbon_ShowRibbonBelowQuickAccessToolBarButtonText,
        Ribbon_ToolTip_AddToQuickAccessToolBar,
        Ribbon_ToolTip_MoreCommands,
        Ribbon_ToolTip_RemoveFromQuickAccessToolBar,
        Size,
        SystemMenuTextMove,
        SystemMenuTextSize,
        ToolTip_CustomizeQuickAccessToolBar,
        ToolTip_MinimizeTheRibbon,
        WindowControlBoxCloseButtonText,
        WindowControlBoxMaximizeButtonText,
        WindowControlBoxMinimizeButtonText,
        WindowControlBoxRestoreButtonText,
        WindowControlBoxSystemMenuSizeText,
        WindowControlBoxSystemMenuText,
    }
}
