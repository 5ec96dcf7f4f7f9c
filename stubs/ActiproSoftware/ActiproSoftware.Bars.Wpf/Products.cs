// Stand-in for ActiproSoftware.Products.Bars: the bars' custom strings (SR, SRName).
using System.Collections.Generic;

namespace ActiproSoftware.Products.Bars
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
        UIRibbonMenuHeaderCustomizeQatText, UIRibbonMenuItemAddGroupToQatText, UIRibbonMenuItemCollapseRibbonText,
        UIRibbonMenuItemHideQatItemLabelsText, UIRibbonMenuItemHideQatText, UIRibbonMenuItemRemoveFromQatText,
        UIRibbonMenuItemShowAboveRibbonText, UIRibbonMenuItemShowBelowRibbonText, UIRibbonMenuItemShowQatItemLabelsText,
        UIRibbonQatCustomizeButtonText, UI_RibbonMenuHeaderCustomizeQat, UI_RibbonMenuItemAddGroupToQat,
        UI_RibbonMenuItemCollapseRibbon, UI_RibbonMenuItemHideQat, UI_RibbonMenuItemHideQatItemLabels,
        UI_RibbonMenuItemRemoveFromQat, UI_RibbonMenuItemShowAboveRibbon, UI_RibbonMenuItemShowBelowRibbon,
        UI_RibbonMenuItemShowQatItemLabels, UI_RibbonQatCustomizeButton,
    }
}
