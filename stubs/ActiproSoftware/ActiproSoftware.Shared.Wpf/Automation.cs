// Stand-in for ActiproSoftware.Windows.Automation: the Localization markup extension that pages use
// for texts by key ({Localization Result=Key}). The stand-in holds no translation tables, so it gives
// the key back as the text.
using System;
using System.Windows.Markup;

namespace ActiproSoftware.Windows.Automation
{
    [MarkupExtensionReturnType(typeof(string))]
    public class LocalizationExtension : MarkupExtension
    {
        /// <summary>The key of the text.</summary>
        public string Result { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) => Result;
    }
}
