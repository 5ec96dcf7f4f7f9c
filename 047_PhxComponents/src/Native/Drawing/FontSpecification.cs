/*
 * Keeps a table of one font family's typefaces, keyed by face name, and picks the Typeface to
 * render from either a selected style or a temporary preview. SetFont rebuilds that table and is
 * shared by the constructor, the Font setter and the preview methods. A preview of another family
 * therefore replaces the table until ClosePreviewFont rebuilds it from the committed font. The
 * preview flag decides whether the Typeface getter looks up the preview style or the selected
 * style, and each public state change raises OnNotifyChange so listeners can redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using Phx.Components.Native.Types;

namespace Phx.Components.Native.Drawing
{
    public class FontSpecification
    {
        public event NotifyDrawingText OnNotifyChange;
        private FontFamily font;
        public FontFamily Font
        {
            get => font;
            set
            {
                font = value;
                // Drops the style chosen for the previous family, because that name may not exist
                // in the new family's table.
                selectedFontStyle = string.Empty;
                SetFont(value);
                OnNotifyChange();
            }
        }

        private string selectedFontStyle = "Regular";
        public string SelectedFontStyle
        {
            get => selectedFontStyle;
            set
            {
                selectedFontStyle = value;
                OnNotifyChange();
            }
        }

        private IDictionary<string, Typeface> fontSpecificationDictionary = new Dictionary<string, Typeface>();
        /// <summary>
        /// Returns the keys of whichever table is loaded, so while a preview family is shown this
        /// lists the preview family's styles.
        /// </summary>
        public ICollection<String> FontStyles => fontSpecificationDictionary.Keys;

        public Typeface Typeface
        {
            get
            {
                // An explicitly assigned Typeface takes precedence over both the selected and the
                // preview style, and stays in force until it is set back to null.
                if (typeface != null) return typeface;
                string key = showPreview ? previewFontStyle : selectedFontStyle;
                if (fontSpecificationDictionary.ContainsKey(key))
                {
                    return fontSpecificationDictionary[key];
                }
                // A style name missing from the table falls back to its first entry; with an empty
                // table this returns null.
                return fontSpecificationDictionary.FirstOrDefault().Value;
            }
            set => typeface = value;
        }

        public FontSpecification(FontFamily font)
        {
            this.font = font;
            // Unlike the Font setter, construction raises no OnNotifyChange, and it overrides the
            // Regular field default.
            selectedFontStyle = string.Empty;
            SetFont(font);
        }


        public void ShowPreviewFont(FontFamily previewFont)
        {
            showPreview = true;
            this.previewFont = previewFont;
            previewFontStyle = string.Empty;
            // The style table is rebuilt only when it does not already hold the preview family.
            if (fontSpecificationDictionary.Values.FirstOrDefault()?.FontFamily != this.previewFont)
            {
                SetFont(this.previewFont);
            }
            OnNotifyChange();
        }

        public void ClosePreviewFont()
        {
            showPreview = false;
            previewFontStyle = string.Empty;
            // When the preview family equals the committed font, the table already holds the right
            // faces, so it is not rebuilt.
            if (font != previewFont)
            {
                SetFont(font);
            }
            OnNotifyChange();
        }

        /// <summary>
        /// Previews a style within the table already loaded, without rebuilding it.
        /// </summary>
        public void ShowPreviewFontStyle(string previewFontStyle)
        {
            showPreview = true;
            this.previewFontStyle = previewFontStyle;
            OnNotifyChange();
        }
        public void ClosePreviewFontStyle()
        {
            showPreview = false;
            previewFontStyle = string.Empty;
            OnNotifyChange();
        }

        private bool showPreview = false;
        private FontFamily previewFont;
        private string previewFontStyle;
        private Typeface typeface = null;

        private void SetFont(FontFamily font)
        {
            // The table is cleared first, so faces from the previously loaded family never survive
            // a rebuild.
            fontSpecificationDictionary.Clear();
            foreach (var typeface in font.FamilyTypefaces)
            {
                // The key is the value stored under the first key of the face's adjusted names.
                var typefaceName = typeface.AdjustedFaceNames[typeface.AdjustedFaceNames.Keys.ElementAt(0)];
                Typeface newTypeface = new Typeface(font, typeface.Style, typeface.Weight, typeface.Stretch);
                // Two faces can yield the same name; only the first is kept and later ones are
                // skipped.
                if (!fontSpecificationDictionary.ContainsKey(typefaceName))
                {
                    fontSpecificationDictionary.Add(typefaceName, newTypeface);
                }
                else
                {
                    if ((Environment.UserName == "devusera") || (Environment.UserName == "devuserb"))
                    {
                        Console.WriteLine($"$FontSpecification.SetFont(): font={font} TypefaceName={typefaceName} already in dictionary (CRASH: PHX-46233)");
                    }
                }
            }
        }
    }
}
