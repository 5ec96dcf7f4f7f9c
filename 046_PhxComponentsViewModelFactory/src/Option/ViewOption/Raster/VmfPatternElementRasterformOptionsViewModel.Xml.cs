/*
 * Writes the rasterform view options as XML and reads them back. Save puts Version 1 and the two
 * rasterform flags on the target element as attributes, then passes the element to base.Save. Load
 * restores the flags into the backing fields directly, so it raises no Changed event and does not
 * call SetModified.
 */
using System.Xml.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

/// <summary>
/// Daten-ViewModel für die Optionen des <see cref="View.Raster.IVmfRasterViewBaseView"/> Rasterform.
/// </summary>
public partial class VmfPatternElementRasterformOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfPatternElementRasterformViewOptionsViewModel
{
            #region Eigenschaftsänderungen

            #endregion

    #region Speichern

    public override XElement Save(XElement targetElement)
    {
        targetElement.SetAttributeValue("Version", 1);
        
        targetElement.SetAttributeValue(nameof(this.ShowRasterformBorderColors),this.ShowRasterformBorderColors);
        targetElement.SetAttributeValue(nameof(this.ShowRasterformSymbols), this.ShowRasterformSymbols);
        return base.Save(targetElement);
    }
    
    public override bool Load(XElement node)
    {
        // If there is no Version attribute, or its value is anything other than "1", Load returns
        // false and base.Load never runs.
        var versionNumber = node.Attribute("Version");
        if(versionNumber is not null)
        {
            if(versionNumber.Value == "1")
            {
                foreach(var attribute in node.Attributes())
                {
                    // Empty values, and names that do not parse as a
                    // PatternElementRasterformViewOptionProperties member, are ignored. A missing
                    // flag therefore keeps its current field value.
                    if(!string.IsNullOrEmpty(attribute.Value) && Enum.TryParse(attribute.Name.LocalName, out PatternElementRasterformViewOptionProperties patternElementRasterformViewOptionProperties))
                    {
                        switch(patternElementRasterformViewOptionProperties)
                        {
                            case PatternElementRasterformViewOptionProperties.ShowRasterformBorderColors:
                                this.showRasterformBorderColors = Convert.ToBoolean(attribute.Value);
                                break;
                            case PatternElementRasterformViewOptionProperties.ShowRasterformSymbols:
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
