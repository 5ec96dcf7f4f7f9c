/*
 * Saves and restores the pattern window's options as XML: the base-class options, the five
 * tool-window layouts in YarnCarrierDefinitionOption, and a list of SinglePatternOption entries.
 * Save always writes version "V4", with each layout in its own child element. Load accepts four
 * versions. In V1 and V2 data the layout values are flat attributes on the element itself, in V3
 * they are child elements read by ToolWindowLayoutInfo.Load, and V4 adds SinglePatternOption
 * children. Loading fills the existing layout objects in place and returns false as soon as a
 * nested load fails, keeping whatever values were already assigned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.ViewOption;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class PatternOptionViewModel : FileOptionBaseViewModel, IPatternOptionViewModel
{
    /// <summary>
    /// These are the flat attribute names of V1 and V2 data plus the BaseProperties child name.
    /// Load parses attribute names against these members, so they must not be renamed while such
    /// data has to stay readable.
    /// </summary>
    private enum PatternOptionPropertiesV1and2
    {
        BaseProperties,
        Version,
        IsYarnCarrierDialogOpen,
        IsColorParameterToolWindowOpen,
        ColorParameterToolWindowSize,
        ColorParameterToolWindowPosition,
        IsMultiSystemToolWindowOpen,
        MultiSystemToolWindowPosition,
        MultiSystemToolWindowSize,
        IsPlatingToolWindowOpen,
        PlatingToolWindowPosition,
        PlatingToolWindowSize,
        IsColorParameterToolWindowFloating,
        IsMultiSystemToolWindowFloating,
        IsPlatingToolWindowFloating,
    }

    /// <summary>
    /// These are the child element names for V3 and V4, which Save uses too; Version is used only
    /// as an attribute name.
    /// </summary>
    private enum PatternOptionPropertiesV3
    {
        BaseProperties,
        Version,
        YarnCarrierToolWindowLayoutInfo,
        ColorParameterToolWindowLayoutInfo,
        MultiSystemToolWindowLayoutInfo,
        YcReportToolWindowLayoutInfo,
        PlatingToolWindowLayoutInfo,
    }

    /// <summary>
    /// Get-only and created as the concrete YarnCarrierDefinitionOption, which is why the casts in
    /// Save and Load succeed.
    /// </summary>
    public IYarnCarrierDefinitionOption YarnCarrierDefinitionOption { get; } = new YarnCarrierDefinitionOption();

    /// <summary>
    /// Load fills this only for V4 data and appends without clearing, so loading twice into one
    /// instance keeps both sets of entries. Save writes one child element per entry, in list order.
    /// </summary>
    public IList<SinglePatternOption> SinglePatternOptions { get; set; } = new List<SinglePatternOption>();
    /// <summary>
    /// Both constructors fix the window type to MainWindowType.Pattern. This one also passes the
    /// owning project data view model and the option manager to the base class.
    /// </summary>
    public PatternOptionViewModel(PatternProject.PatternProjectDataViewModel parentViewModel,
        OptionManagementViewModel optionManagementViewModel
        ) : base(parentViewModel, optionManagementViewModel, MainWindowType.Pattern)
    {
    }

    public PatternOptionViewModel() : base(MainWindowType.Pattern)
    {
    }

    /// <summary>
    /// Sets the Version attribute, appends the base properties, the five layouts and the
    /// single-pattern entries as children, and returns the same element. Existing children are not
    /// removed, so a reused target would hold duplicates. Load picks each child by its name, so the
    /// order of children here does not matter to it.
    /// </summary>
    public override XElement Save(XElement targetElement)
    {
        targetElement.SetAttributeValue(PatternOptionPropertiesV3.Version.ToString(), "V4");
        // base.Save fills a new element named BaseProperties, which Load later finds by that name
        // and passes back to base.Load.
        targetElement.Add(base.Save(new XElement(PatternOptionPropertiesV3.BaseProperties.ToString())));

        // Despite its name, this variable holds the whole option object and serves all five
        // layouts below.
        YarnCarrierDefinitionOption colorParameterYarnCarrierDefinitionOption =
            (YarnCarrierDefinitionOption) YarnCarrierDefinitionOption;
        // Each layout gets its own child element named after its PatternOptionPropertiesV3 member.
        // ToolWindowLayoutInfo.Save writes its attributes onto that element, including the nested
        // "V1" version that its Load requires.
        XElement myElement = new XElement(PatternOptionPropertiesV3.ColorParameterToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo) colorParameterYarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo).Save(myElement);
        targetElement.Add(myElement);

        myElement = new XElement(PatternOptionPropertiesV3.YarnCarrierToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo)colorParameterYarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo).Save(myElement);
        targetElement.Add(myElement);

        myElement = new XElement(PatternOptionPropertiesV3.YcReportToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo)colorParameterYarnCarrierDefinitionOption.YcReportToolWindowLayoutInfo).Save(myElement);
        targetElement.Add(myElement);

        myElement = new XElement(PatternOptionPropertiesV3.MultiSystemToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo)colorParameterYarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo).Save(myElement);
        targetElement.Add(myElement);

        myElement = new XElement(PatternOptionPropertiesV3.PlatingToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo)colorParameterYarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo).Save(myElement);
        targetElement.Add(myElement);

        // Each entry writes itself into an element named SinglePatternOption.XElementName, the
        // name the V4 branch of Load looks for.
        foreach (var xp in SinglePatternOptions)
        {
            targetElement.Add(xp.Save(new XElement(SinglePatternOption.XElementName)));
        }

        return targetElement;
    }

    /// <summary>
    /// Chooses the format from the Version attribute, comparing it case-sensitively, and returns
    /// false when that attribute is missing. A false result from any nested load makes this method
    /// return false at once.
    /// </summary>
    public override bool Load(XElement element)
    {
        string? patternOptionVersion = element.Attribute(PatternOptionPropertiesV3.Version.ToString())?.Value;
        if (patternOptionVersion == null)
        {
            return false;
        }

        // In V1 data, layout values come straight from attributes; for example
        // IsColorParameterToolWindowOpen="true" sets ColorParameterToolWindowLayoutInfo.IsOpen.
        // Only the color parameter, multi-system and plating windows are filled, and the yarn
        // carrier and YC report layouts keep their current values.
        if (patternOptionVersion == "V1")
        {
            foreach (XAttribute xAttribute in element.Attributes())
            {
                // Empty values are skipped before parsing, so they leave the property unchanged
                // instead of reaching bool.Parse, which throws on them. Names that match no
                // member, and members with no case such as Version, are ignored.
                if (!string.IsNullOrEmpty(xAttribute.Value))
                {
                    if (Enum.TryParse(xAttribute.Name.LocalName, out PatternOptionPropertiesV1and2 result))
                    {
                        switch (result)
                        {
                            case PatternOptionPropertiesV1and2.IsColorParameterToolWindowOpen:
                                YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.IsOpen = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.ColorParameterToolWindowPosition:
                                YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.Position = xAttribute.Value.ParseToPoint();
                                break;
                            case PatternOptionPropertiesV1and2.ColorParameterToolWindowSize:
                                YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.Size = xAttribute.Value.ParseToSize();
                                break;
                            case PatternOptionPropertiesV1and2.IsMultiSystemToolWindowOpen:
                                YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.IsOpen = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.MultiSystemToolWindowPosition:
                                YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.Position = xAttribute.Value.ParseToPoint();
                                break;
                            case PatternOptionPropertiesV1and2.IsPlatingToolWindowOpen:
                                YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.IsOpen = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.PlatingToolWindowPosition:
                                YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.Position = xAttribute.Value.ParseToPoint();
                                break;
                            case PatternOptionPropertiesV1and2.MultiSystemToolWindowSize:
                                YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.Size = xAttribute.Value.ParseToSize();
                                break;
                            case PatternOptionPropertiesV1and2.PlatingToolWindowSize:
                                YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.Size = xAttribute.Value.ParseToSize();
                                break;
                            case PatternOptionPropertiesV1and2.IsColorParameterToolWindowFloating:
                                YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.IsFloating = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.IsMultiSystemToolWindowFloating:
                                YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.IsFloating = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.IsPlatingToolWindowFloating:
                                YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.IsFloating = bool.Parse(xAttribute.Value);
                                break;
                        }
                    }
                }
            }

            // Base properties are read only after all attributes, so when base.Load fails the
            // method returns false with the layout values already assigned.
            foreach (XElement xElement in element.Elements())
            {
                if (Enum.TryParse(xElement.Name.LocalName, out PatternOptionPropertiesV1and2 result) &&
                    result == PatternOptionPropertiesV1and2.BaseProperties)
                {
                    if (!base.Load(xElement))
                    {
                        return false;
                    }
                }
            }
        }
        else if (patternOptionVersion == "V2")
        {
            // V2 reads the same attributes as V1, plus IsYarnCarrierDialogOpen, which sets only
            // the IsOpen flag of the yarn carrier layout.
            foreach (XAttribute xAttribute in element.Attributes())
            {
                if (!string.IsNullOrEmpty(xAttribute.Value))
                {
                    if (Enum.TryParse(xAttribute.Name.LocalName, out PatternOptionPropertiesV1and2 result))
                    {
                        switch (result)
                        {
                            case PatternOptionPropertiesV1and2.IsColorParameterToolWindowOpen:
                                YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.IsOpen = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.ColorParameterToolWindowPosition:
                                YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.Position = xAttribute.Value.ParseToPoint();
                                break;
                            case PatternOptionPropertiesV1and2.ColorParameterToolWindowSize:
                                YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.Size = xAttribute.Value.ParseToSize();
                                break;
                            case PatternOptionPropertiesV1and2.IsColorParameterToolWindowFloating:
                                YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.IsFloating = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.IsMultiSystemToolWindowOpen:
                                YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.IsOpen = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.MultiSystemToolWindowPosition:
                                YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.Position = xAttribute.Value.ParseToPoint();
                                break;
                            case PatternOptionPropertiesV1and2.IsPlatingToolWindowOpen:
                                YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.IsOpen = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.PlatingToolWindowPosition:
                                YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.Position = xAttribute.Value.ParseToPoint();
                                break;
                            case PatternOptionPropertiesV1and2.MultiSystemToolWindowSize:
                                YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.Size = xAttribute.Value.ParseToSize();
                                break;
                            case PatternOptionPropertiesV1and2.PlatingToolWindowSize:
                                YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.Size = xAttribute.Value.ParseToSize();
                                break;
                            case PatternOptionPropertiesV1and2.IsMultiSystemToolWindowFloating:
                                YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.IsFloating = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.IsPlatingToolWindowFloating:
                                YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.IsFloating = bool.Parse(xAttribute.Value);
                                break;
                            case PatternOptionPropertiesV1and2.IsYarnCarrierDialogOpen:
                                YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.IsOpen = bool.Parse(xAttribute.Value);
                                break;
                        }
                    }
                }
            }

            foreach (XElement xElement in element.Elements())
            {
                if (Enum.TryParse(xElement.Name.LocalName, out PatternOptionPropertiesV1and2 result) &&
                    result == PatternOptionPropertiesV1and2.BaseProperties)
                {
                    if (!base.Load(xElement))
                    {
                        return false;
                    }
                }
            }
        }
        else if (patternOptionVersion == "V3")
        {
            // From V3 on, each layout is a child element loaded by ToolWindowLayoutInfo.Load. That
            // method returns false unless the child carries its own Version of "V1", and a false
            // result ends this load.
            YarnCarrierDefinitionOption yarnCarrierDefinitionOption = (YarnCarrierDefinitionOption)YarnCarrierDefinitionOption;
            foreach (XElement childXElement in element.Elements())
            {
                // Children whose names match no member, such as SinglePatternOption elements
                // inside V3 data, are skipped here.
                if (Enum.TryParse(childXElement.Name.LocalName, out PatternOptionPropertiesV3 xElementName))
                {
                    switch (xElementName)
                    {
                        case PatternOptionPropertiesV3.BaseProperties:
                            if (!base.Load(childXElement))
                            {
                                return false;
                            }

                            break;
                        case PatternOptionPropertiesV3.YarnCarrierToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo) yarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.ColorParameterToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo) yarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.MultiSystemToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo) yarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.YcReportToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo) yarnCarrierDefinitionOption.YcReportToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.PlatingToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo) yarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                    }
                }
            }
        }
        else if (patternOptionVersion == "V4")
        {
            // V4 reads the same base and layout children as V3 and also collects the
            // SinglePatternOption entries.
            YarnCarrierDefinitionOption yarnCarrierDefinitionOption = (YarnCarrierDefinitionOption)YarnCarrierDefinitionOption;
            foreach (XElement childXElement in element.Elements())
            {
                if (Enum.TryParse(childXElement.Name.LocalName, out PatternOptionPropertiesV3 xElementName))
                {
                    switch (xElementName)
                    {
                        case PatternOptionPropertiesV3.BaseProperties:
                            if (!base.Load(childXElement))
                            {
                                return false;
                            }

                            break;
                        case PatternOptionPropertiesV3.YarnCarrierToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.ColorParameterToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.MultiSystemToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.YcReportToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.YcReportToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.PlatingToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo).Load(childXElement))
                            {
                                return false;
                            }
                            break;
                    }
                }

                // This test runs for every child regardless of the switch above, so an entry is
                // recognised purely by its element name.
                if (childXElement.Name.LocalName == SinglePatternOption.XElementName)
                {
                    SinglePatternOption xp = new();
                    // Every such child is appended to SinglePatternOptions whatever xp.Load
                    // reports.
                    xp.Load(childXElement);
                    SinglePatternOptions.Add(xp);
                }
            }
        }

        // Completed version branches end here. So does any version string other than "V1" to "V4",
        // which skips every branch and so reports success with nothing read.
        return true;
    }
}
