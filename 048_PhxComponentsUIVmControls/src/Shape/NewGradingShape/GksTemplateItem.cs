using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    /// <summary>
    /// One entry of the grading shape template (a control or one of its values): its guid in the
    /// template and its label, which is taken again from the translation id when the language
    /// changes. Cleanup stops that.
    /// </summary>
    public class GksTemplateItem : ViewModelBase
    {
        private string label;

        /// <summary>
        /// Gets or sets the guid that the template and the saved settings know the entry by.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the translation id of the label (the template's Id attribute).
        /// </summary>
        public string TranslationGid { get; set; }

        /// <summary>
        /// Gets or sets the shown label.
        /// </summary>
        public string Label
        {
            get => label;
            set
            {
                if (label != value)
                {
                    label = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// An entry without translation id keeps its label.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            if (!string.IsNullOrEmpty(TranslationGid))
            {
                Label = TranslationManager.GetTextByGID(TranslationGid);
            }
        }
    }
}
