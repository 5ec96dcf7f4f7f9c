// Stand-in for ActiproSoftware.Products.Docking: the docking controls' custom strings (SR, SRName).
using System.Collections.Generic;

namespace ActiproSoftware.Products.Docking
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
        AP_ActiveViews, AP_Close, AP_Close_All_Documents, AP_Close_Others, AP_Dock, AP_Float, AP_FloatAll,
        AP_MakeDocumentWindow, AP_Maximize, AP_MoveToNewHorizontal, AP_MoveToNewVertical, AP_MoveToNext,
        AP_MoveToPrevious, AP_MoveToPrimaryHost, AP_PinDocument, AP_PinTab, AP_Restore, AP_Unpin, Close, Close_Tab,
        Close_Window, Maximize, Options, Restore,
    }
}
