/*
 * Saves the pattern-element raster view options to an XML element and reads them back, and adds a
 * ShowKnittingElementBorder property whose setter raises Changed. Save writes Version 1 and the
 * three display flags as attributes, may nest the dock-site layout as a child element, and then
 * passes the same element to base.Save. Load accepts only Version "1", puts the flags and the
 * layout straight into the backing fields, and then calls base.Load. Because it skips the setters,
 * loading raises no Changed event and does not call SetModified.
 */
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Phx.Components.ViewModelFactory.Option.Layout;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

/// <summary>
/// Daten-ViewModel für die Optionen des <see cref="View.Raster.IVmfRasterViewBaseView"/> Pattern element.
/// </summary>
public partial class VmfPatternElementOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfPatternElementViewOptionsViewModel
{
            #region Eigenschaftsänderungen

    public bool ShowKnittingElementBorder
    {
        get
            => this.showKnittingElementBorder;
        // This setter has no equality check, so every assignment raises Changed, marks the options
        // modified and notifies bindings, even when the value is the same.
        set
        {
            this.showKnittingElementBorder = value;
            this.FireChangedEvent(PatternElementViewOptionProperties.ShowKnittingElementBorder);
            this.OnAutoPropertyChanged(nameof(this.ShowKnittingElementBorder));
        }
    }

            #endregion

    #region Speichern

    public override XElement Save(XElement targetElement)
    {
        targetElement.SetAttributeValue("Version", 1);
        targetElement.SetAttributeValue(nameof(this.ShowKnittingElementBorder), this.ShowKnittingElementBorder);
        targetElement.SetAttributeValue(nameof(this.ShowRasterformBorderColors), this.ShowRasterformBorderColors);
        targetElement.SetAttributeValue(nameof(this.ShowRasterformSymbols), this.ShowRasterformSymbols);
        // The layout child is written only when a layout exists. Its element name comes from
        // nameof(Layout), the same name Load parses back into
        // PatternElementViewOptionProperties.Layout.
        if(this.layout != null)
        {
            var layoutElement = new XElement(nameof(this.Layout));
            layoutElement.Add(DockSiteLayoutHelper.XmlDockSiteLayoutToXElement(this.Layout));
            targetElement.Add(layoutElement);
        }
        return base.Save(targetElement);
    }

    public override bool Load(XElement node)
    {
        // If the Version attribute is missing, or has any value other than "1", Load returns false
        // without changing any field and without calling base.Load.
        var versionNumber = node.Attribute("Version");
        if(versionNumber is not null)
        {
            if(versionNumber.Value == "1")
            {
                foreach(var attribute in node.Attributes())
                {
                    // Attributes with empty values, or with names that are not members of the
                    // enum, are skipped. Convert.ToBoolean accepts "true" or "false" in any letter
                    // case and throws FormatException on other text such as "1".
                    if(!string.IsNullOrEmpty(attribute.Value) && Enum.TryParse(attribute.Name.LocalName, out PatternElementViewOptionProperties patternElementViewOptionProperty))
                    {
                        switch(patternElementViewOptionProperty)
                        {
                            case PatternElementViewOptionProperties.ShowKnittingElementBorder:
                                this.showKnittingElementBorder = Convert.ToBoolean(attribute.Value);
                                break;
                            case PatternElementViewOptionProperties.ShowRasterformBorderColors:
                                this.showRasterformBorderColors = Convert.ToBoolean(attribute.Value);
                                break;
                            case PatternElementViewOptionProperties.ShowRasterformSymbols:
                                this.showRasterformSymbols = Convert.ToBoolean(attribute.Value);
                                break;
                        }
                    }
                }
                foreach(var element in node.Elements())
                {
                    if(Enum.TryParse(element.Name.LocalName, out PatternElementViewOptionProperties patternElementViewOptionProperty) && patternElementViewOptionProperty == PatternElementViewOptionProperties.Layout)
                    {
                        this.layout = DockSiteLayoutHelper.XElementToXmlDockSiteLayout(element);
                    }
                }
            }
            else
            {
                return false;
            }
            return base.Load(node);
        }
        return false;
    }

    #endregion
}
