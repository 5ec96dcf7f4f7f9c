/*
 * Describes one keyboard shortcut. Load fills the key, the Ctrl, Shift and Alt flags, the action
 * and the mouse-over flag from the attributes of an XML element. TranslatedText turns those values
 * into display text made of translated modifier names, plus signs and the key. The text is built
 * on first read and cached until TranslationChanged rebuilds it. Load does not clear that cache,
 * so text read before Load stays until TranslationChanged runs again.
 */
using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;
using System.Diagnostics;
using System.Windows.Input;
using System.Xml.Linq;

namespace Phx.Components.UI
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class Hotkey : BindingBase
    {
        /// <summary>
        /// Cache behind TranslatedText; null or empty means the text still has to be built.
        /// </summary>
        private string translatedText;
        public string DebuggerDisplay => $"{nameof(Hotkey)} {nameof(TranslatedText)} : {TranslatedText} {nameof(HotkeyAction)} : {HotkeyAction} {nameof(Type)} : {Type}";

        public string Type { get; internal set; }

        public Key Key { get; private set; }

        public bool IsShift { get; private set; }

        public bool IsCtrl { get; private set; }

        public bool IsAlt { get; private set; }

        public bool CanHandleByMouseOver { get; private set; }

        public HotkeyActions HotkeyAction { get; private set; }

        public string TranslatedText
        {
            get
            {
                // While the cache is null or empty, every read calls TranslationChanged again, so
                // a build that yields an empty string is repeated on each access.
                if (string.IsNullOrEmpty(translatedText))
                {
                    TranslationChanged();
                }

                return translatedText;
            }
            private set => translatedText = value;
        }

        /// <summary>
        /// Rebuilds the display text from the current flags and Key and stores it through the
        /// private setter. For example, IsCtrl and IsShift with Key.S give the Ctrl text, a plus
        /// sign, the Shift text, a plus sign, then S.
        /// </summary>
        public void TranslationChanged()
        {
            string text = string.Empty;

            var ctrl = TranslationManager.Translation["Key_Ctrl"];
            var shift = TranslationManager.Translation["Key_Shift"];
            var alt = TranslationManager.Translation["Key_Alt"];

            // Modifiers are appended in the fixed order Ctrl, Shift, Alt, whatever order the XML
            // attributes had.
            if (IsCtrl)
            {
                text += ctrl + "+";
            }

            if (IsShift)
            {
                text += shift + "+";
            }

            if (IsAlt)
            {
                text += alt + "+";
            }

            // The listed keys get a translated name, digit keys get their digit, and any other key
            // gets its enum name.
            switch (Key)
            {
                case Key.Tab:
                case Key.Enter:
                case Key.Escape:
                case Key.Space:
                case Key.PageUp:
                case Key.PageDown:
                case Key.End:
                case Key.Home:
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                case Key.Insert:
                case Key.Delete:
                case Key.LWin:
                case Key.Apps:
                case Key.Add:
                case Key.Subtract:
                case Key.OemComma:
                case Key.OemMinus:
                case Key.OemPeriod:
                case Key.Oem102:
                    // The translation key is built from the enum name, for example Key.Tab looks
                    // up Key_Tab, so each listed key needs an entry under that name.
                    text += TranslationManager.Translation["Key_" + Key];
                    break;
                case >= Key.D0 and <= Key.D9:
                    // Digit keys are named D0 to D9; taking the second character turns Key.D7 into
                    // 7.
                    text += Key.ToString().Substring(1, 1);
                    break;
                default:
                    // Letters and function keys appear by their enum name, for example Key.F5
                    // becomes F5.
                    text += Key;
                    break;
            }

            TranslatedText = text;
        }

        /// <summary>
        /// loads the Hotkey from .xml
        /// </summary>
        internal bool Load(XElement element)
        {
            // parse the hotkey
            foreach (var attr in element.Attributes())
            {
                // Attributes are handled in document order. An unknown attribute name is ignored,
                // and a missing one leaves its property unchanged.
                switch (attr.Name.ToString())
                {
                    case "Key":
                        // Enum.TryParse here is case-sensitive and also accepts a numeric string,
                        // so the value may be a Key name or a number.
                        if (Enum.TryParse(attr.Value, out Key _key))
                        {
                            Key = _key;
                        }
                        else
                        {
                            // A failed parse returns false at once; properties set by earlier
                            // attributes of the same element keep their new values.
                            return false;
                        }

                        break;
                    case "Shift":
                        if (bool.TryParse(attr.Value, out bool _shift))
                        {
                            IsShift = _shift;
                        }
                        else
                        {
                            return false;
                        }

                        break;
                    case "Ctrl":
                        if (bool.TryParse(attr.Value, out bool _ctrl))
                        {
                            IsCtrl = _ctrl;
                        }
                        else
                        {
                            return false;
                        }

                        break;
                    case "Alt":
                        if (bool.TryParse(attr.Value, out bool _alt))
                        {
                            IsAlt = _alt;
                        }
                        else
                        {
                            return false;
                        }

                        break;
                    case "Action":
                        if (Enum.TryParse(attr.Value, out HotkeyActions _action))
                        {
                            HotkeyAction = _action;
                        }
                        else
                        {
                            return false;
                        }

                        break;
                    case "HandleByMouseOver":
                        if (bool.TryParse(attr.Value, out bool _handleByMouseover))
                        {
                            CanHandleByMouseOver = _handleByMouseover;
                        }
                        else
                        {
                            return false;
                        }

                        break;
                    default:
                        break;
                }
            }

            // True when every recognised attribute parsed, which includes an element with no
            // attributes at all.
            return true;
        }
    }
}
