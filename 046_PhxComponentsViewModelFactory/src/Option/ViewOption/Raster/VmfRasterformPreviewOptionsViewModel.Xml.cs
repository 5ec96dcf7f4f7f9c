/*
 * Saves the rasterform preview options as XML attributes on one element and restores them, and
 * adds a ShowKnittingElementBorder property to the preview view model. Save writes Version 1 and
 * the three flags, then lets base.Save extend the same element. Load accepts only Version "1" and
 * copies the flags into the backing fields without raising Changed or calling SetModified. It then
 * finishes with base.Load and returns that result.
 */
using System.Xml.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

/// <summary>
/// Daten-ViewModel für die Optionen des <see cref="View.Raster.IVmfRasterViewBaseView"/> Vorschau.
/// </summary>
public partial class VmfRasterformPreviewOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfRasterformPreviewOptionsViewModel
{
            #region Eigenschaftsänderungen

    public bool ShowKnittingElementBorder
    {
        get
            => this.showKnittingElementBorder;
        // Each assignment goes through FireChangedEvent, which also calls SetModified(true).
        // Setting the current value again therefore still marks the options modified.
        set
        {
            this.showKnittingElementBorder = value;
            this.FireChangedEvent(RasterformPreviewOptionProperties.ShowKnittingElementBorder);
            this.OnAutoPropertyChanged(nameof(this.ShowKnittingElementBorder));
        }
    }

            #endregion

    #region Speichern

    /// <summary>
    /// ShowKnittingElementBorder and the two rasterform flags are written, matching what Load
    /// accepts.
    /// </summary>
    public override XElement Save(XElement targetElement)
    {
        targetElement.SetAttributeValue("Version", 1);
        targetElement.SetAttributeValue(nameof(this.ShowKnittingElementBorder), this.ShowKnittingElementBorder);
        // nameof on an enum member gives the bare member name, which matches the property name, so
        // Load's Enum.TryParse maps these attributes back to the right cases. The fields are
        // written directly, which gives the same values as the getters.
        targetElement.SetAttributeValue(nameof(RasterformPreviewOptionProperties.ShowRasterformBorderColors), this.showRasterformBorderColors);
        targetElement.SetAttributeValue(nameof(RasterformPreviewOptionProperties.ShowRasterformSymbols), this.showRasterformSymbols);
        return base.Save(targetElement);
    }
    
    public override bool Load(XElement node)
    {
        var versionNumber = node.Attribute("Version");
        if(versionNumber is not null)
        {
            if(versionNumber.Value == "1")
            {
                foreach(var attribute in node.Attributes())
                {
                    // An empty value is skipped before Convert.ToBoolean is called, so an
                    // attribute such as ShowRasterformSymbols="" leaves the current field
                    // unchanged.
                    if(!string.IsNullOrEmpty(attribute.Value) && Enum.TryParse(attribute.Name.LocalName, out RasterformPreviewOptionProperties patternElementRasterformViewOptionProperties))
                    {
                        switch(patternElementRasterformViewOptionProperties)
                        {
                            case RasterformPreviewOptionProperties.ShowKnittingElementBorder:
                                this.showKnittingElementBorder = Convert.ToBoolean(attribute.Value);
                                break;
                            case RasterformPreviewOptionProperties.ShowRasterformBorderColors:
                                this.showRasterformBorderColors = Convert.ToBoolean(attribute.Value);
                                break;
                            case RasterformPreviewOptionProperties.ShowRasterformSymbols:
                                this.showRasterformSymbols = Convert.ToBoolean(attribute.Value);
                                break;
                        }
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
