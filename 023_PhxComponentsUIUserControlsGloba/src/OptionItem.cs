/*
 * Tracks one drawing attribute color as an old and a new table entry, each with its key and brush,
 * and offers a reset back to the old one. Setting either table item also sets its key and brush,
 * so the three values stay consistent. The reset command is enabled only while the two keys
 * differ. Tooltip texts come from the translation manager, and are re-announced whenever the
 * language changes.
 */
using System;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.UserControls.GlobalStatusVisualizer
{
    [Obsolete]
    public class OptionItem : BindingBase
    {
        private readonly ActionCommand resetCommand;
        private Brush oldValue;
        private Brush newValue;
        private ITableItemRefColor newColorTableItem;
        private Key16 newColorKey = Key16.Empty;
        private Key16 oldColorKey = Key16.Empty;
        private ITableItemRefColor oldColorTableItem;
        public DrawingAttributeKind Type { get; set; }

        /// <summary>
        /// Die restlichen ColorTableItems können über den GlobalStatusService besorgt werden.
        /// OldColorTableItem kommt von der letzten Tabellenveränderung.
        /// </summary>
        public ITableItemRefColor OldColorTableItem
        {
            // The value must not be null, since its Key and ItemColor are read at once.
            // OldColorKey and OldValue each raise their own notification before this property's.
            get => oldColorTableItem;
            set
            {
                oldColorTableItem = value;
                OldColorKey = oldColorTableItem.Key;
                OldValue = oldColorTableItem.ItemColor.Brush;
                OnAutoPropertyChanged();
            }
        }

        public ITableItemRefColor NewColorTableItem
        {
            get => newColorTableItem;
            set
            {
                newColorTableItem = value;
                NewColorKey = newColorTableItem.Key;
                NewValue = newColorTableItem.ItemColor.Brush;
                OnAutoPropertyChanged();
            }
        }

        public Key16 OldColorKey
        {
            get => oldColorKey;
            set
            {
                oldColorKey = value;
                OnAutoPropertyChanged();
            }
        }

        public Key16 NewColorKey
        {
            get => newColorKey;
            set
            {
                newColorKey = value;
                OnAutoPropertyChanged();
            }
        }

        public Brush OldValue
        {
            get => oldValue;
            set
            {
                oldValue = value;
                OnAutoPropertyChanged();
            }
        }

        public Brush NewValue
        {
            get => newValue;
            set
            {
                newValue = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The translation is looked up on every read, so a property-changed notification is enough
        /// to show the text in the new language.
        /// </summary>
        public string OldValueToolTip => Phx.Translation.TranslationManager.Translation["DrawingAttributesPanel_OptionSplitButton_OldValueTooltip"].ToString();
        public string NewValueToolTip => Phx.Translation.TranslationManager.Translation["DrawingAttributesPanel_OptionSplitButton_NewValueTooltip"].ToString();

        public ActionCommand ResetCommand => resetCommand;

        /// <summary>
        /// Old and new start as the same table item, so the keys are equal and reset is disabled
        /// until NewColorTableItem is set to a different key.
        /// </summary>
        public OptionItem(ITableItemRefColor tableItemColor, DrawingAttributeKind type)
        {
            resetCommand = new ActionCommand(OnResetCommandExecute, OnResetCommandCanExecute, true);
            OldColorTableItem = tableItemColor;
            NewColorTableItem = tableItemColor;
            Type = type;

            Phx.Translation.TranslationManager.LanguageChanged += TranslationManagerOnLanguageChanged;
        }

        private bool OnResetCommandCanExecute(object obj)
        {
            // Compares keys only. Two items with different keys but identical brushes still enable
            // reset.
            return !(oldColorKey.Equals(newColorKey));
        }

        /// <summary>
        /// The last assignment runs the NewColorTableItem setter, which sets NewColorKey and
        /// NewValue again from OldColorTableItem. The two lines before it therefore only matter if
        /// the old key or brush were changed on their own.
        /// </summary>
        private void OnResetCommandExecute()
        {
            NewColorKey = OldColorKey;
            NewValue = OldValue;
            NewColorTableItem = OldColorTableItem;
        }

        /// <summary>
        /// Raises change notifications for both tooltips so bindings read them again in the new
        /// language.
        /// </summary>
        private void TranslationManagerOnLanguageChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(() => NewValueToolTip);
            OnPropertyChanged(() => OldValueToolTip);
        }
    }
}
