using System;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    /// <summary>
    /// Base view model for NewGradingShapeKnitViewModel
    /// </summary>
    public abstract class GksControlTypeBase : BindingBase, ICleanup
    {
        /// <summary>
        /// Gets or sets the column index.
        /// </summary>
        /// <value>
        /// The column index.
        /// </value>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// Gets or sets the gks template item, the display name and translations of this item and the control.
        /// </summary>
        /// <value>
        /// The new grading shape item.
        /// </value>
        public GksTemplateItem GksTemplateItem { get; set; }

        /// <summary>
        /// Actions after a change of language.
        /// </summary>
        public virtual void ChangeLanguage()
        {
            this.OnPropertyChanged(() => this.Translation);
        }

        /// <inheritdoc />
        public abstract void Cleanup();

        /// <summary>
        /// Load the data out of the settings file
        /// </summary>
        /// <param name="fromElement">XElement containing data to get loaded.</param>
        public abstract void Load(XElement fromElement);

        /// <summary>
        /// Save the data into the settings file
        /// </summary>
        /// <param name="toElement">The XElement the data should be saved to.</param>
        public abstract void Save(XElement toElement);

        /// <summary>
        /// Gets an XElement already containing the type of control and the guid of the GK-Control.
        /// </summary>
        /// <returns></returns>
        protected XElement GetXElement()
        {
            // The template item's Guid becomes the element value, which IsMyElement later parses.
            // GksTemplateItem must be set before saving.
            return new XElement("GksControlType", this.GksTemplateItem.Guid);
        }

        /// <summary>
        /// Returns <value>true</value> if the GksId of the fromElement is the same Guid as from the GksTemplateItem of this class, else returns <value>false</value>.
        /// </summary>
        /// <param name="fromElement">XElement to check whether this was saved for this GK-Control.</param>
        /// <returns></returns>
        protected bool IsMyElement(XElement fromElement)
        {
            if (fromElement != null)
            {
                // Guid.Parse throws when the element value is not a Guid, so a malformed element
                // fails the load instead of being skipped.
                return Guid.Parse(fromElement.Value).Equals(this.GksTemplateItem.Guid);
            }

            // A null element means no saved data for this control.
            return false;
        }
    }
}
