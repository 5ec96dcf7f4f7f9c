using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    /// <summary>
    /// View model of a ComboBox
    /// </summary>
    public class GksControlTypeComboBox : GksControlTypeBase
    {
        private ObservableCollection<GksTemplateItem> items = new ObservableCollection<GksTemplateItem>();
        private GksTemplateItem selectedItem;

        /// <summary>
        /// Gets or sets the ComboBoxes items.
        /// </summary>
        /// <value>
        /// The ComboBoxes items.
        /// </value>
        public ObservableCollection<GksTemplateItem> Items
        {
            get
            {
                return this.items;
            }

            set
            {
                this.items = value;
                this.OnAutoPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        public GksTemplateItem SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                this.selectedItem = value;
                this.OnAutoPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Items has a public setter and may be set to null.
            if (Items != null)
            {
                foreach (var item in Items)
                {
                    item.Cleanup();
                }
            }
        }

        /// <summary>
        /// Save the data into the settings file
        /// </summary>
        /// <param name="toElement">The XElement the data should be saved to.</param>
        public override void Save(XElement toElement)
        {
            var xElement = this.GetXElement();
            // SelectedItem must be set before saving; a null selection throws here.
            xElement.SetAttributeValue("SelectedId", this.SelectedItem.Guid);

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

            // Without SelectedId the current selection stays.
            if (fromElement.Attribute("SelectedId") != null)
            {
                var id = Guid.Parse(fromElement.Attribute("SelectedId").Value);

                // First throws when no item has the saved Guid, for example if Items changed since
                // saving.
                this.SelectedItem = this.Items.First(s => s.Guid.Equals(id));
            }
        }
    }
}
