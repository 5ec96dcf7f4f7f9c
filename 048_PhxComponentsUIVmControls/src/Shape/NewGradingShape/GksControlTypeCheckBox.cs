using System;
using System.Xml.Linq;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    /// <summary>
    /// View model of a check box.
    /// </summary>
    public class GksControlTypeCheckBox : GksControlTypeBase
    {
        private bool isChecked;

        /// <summary>
        /// Gets or sets the item to add when the checkbox is checked.
        /// </summary>
        /// <value>
        /// The new grading shape knit item when checked.
        /// </value>
        public GksTemplateItem ItemValueTrue { get; set; }

        /// <summary>
        /// Gets or sets the item to add when the checkbox is unchecked.
        /// </summary>
        /// <value>
        /// The new grading shape knit item when unchecked.
        /// </value>
        public GksTemplateItem ItemValueFalse { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is checked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is checked; otherwise, <c>false</c>.
        /// </value>
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                this.isChecked = value;
                this.OnAutoPropertyChanged(nameof(IsChecked));
            }
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Both branch items may be null, hence the null-conditional calls.
            ItemValueTrue?.Cleanup();
            ItemValueFalse?.Cleanup();
        }

        /// <summary>
        /// Save the data into the settings file
        /// </summary>
        /// <param name="toElement">The XElement the data should be saved to.</param>
        public override void Save(XElement toElement)
        {
            var xElement = this.GetXElement();
            // Stored as the bool's string form, which Convert.ToBoolean in Load reads back.
            xElement.SetAttributeValue("IsChecked", this.IsChecked);
            toElement.Add(xElement);
        }

        /// <summary>
        /// Load the data out of the settings file
        /// </summary>
        /// <param name="fromElement">XElement containing data to get loaded.</param>
        public override void Load(XElement fromElement)
        {
            if (!this.IsMyElement(fromElement))
            {
                return;
            }

            // A missing attribute keeps the current checked state.
            if (fromElement.Attribute("IsChecked") != null)
            {
                // Convert.ToBoolean throws if the text is not a boolean string.
                this.IsChecked = Convert.ToBoolean(fromElement.Attribute("IsChecked").Value);
            }
        }
    }
}
