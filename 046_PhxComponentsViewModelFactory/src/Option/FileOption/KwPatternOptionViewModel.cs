/*
 * Persists the KwPattern window's settings as XML, including the yarn-carrier tool-window layouts
 * and a list of per-pattern options. Save always writes the newest layout, tagged Version V4. It
 * nests the base class's settings in a BaseProperties child, adds one child per tool-window
 * layout, and adds one child per SinglePatternOption. Load reads the Version attribute first and
 * then branches. V1 and V2 keep window state as flat attributes, V3 and V4 keep it as child
 * elements that each layout object reads, and only V4 carries pattern options.
 */
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.PatternProject;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class KwPatternOptionViewModel : FileOptionBaseViewModel, IKwPatternOptionViewModel
{
    /// <summary>
    /// Attribute names used by V1 and V2 files, where each tool window's open, floating, position
    /// and size state is a separate attribute. Only the member names matter, because they are
    /// written through ToString and read back through Enum.TryParse, which is case-sensitive here.
    /// Renaming a member stops older files from restoring that value. Save still takes the
    /// BaseProperties and Version names from this enum.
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
        IsPlatingToolWindowFloating
    }
    /// <summary>
    /// Element names used by V3 and V4 files: BaseProperties plus one child element per tool-window
    /// layout. Save builds every layout element name from this enum, so these names define the
    /// current format. Version has no case in either loader and is never written as an element
    /// here.
    /// </summary>
    private enum PatternOptionPropertiesV3
    {
        BaseProperties,
        Version,
        YarnCarrierToolWindowLayoutInfo,
        ColorParameterToolWindowLayoutInfo,
        MultiSystemToolWindowLayoutInfo,
        YcReportToolWindowLayoutInfo,
        PlatingToolWindowLayoutInfo
    }
    /// <summary>
    /// Nothing in this class replaces this instance. Save and Load cast it to
    /// YarnCarrierDefinitionOption and its layout infos to ToolWindowLayoutInfo, so it must stay of
    /// those concrete types or the casts throw InvalidCastException.
    /// </summary>
    public IYarnCarrierDefinitionOption YarnCarrierDefinitionOption { get; } = new YarnCarrierDefinitionOption();
    /// <summary>
    /// Per-pattern settings, written after the layout elements. Only V4 input fills the list, and
    /// Load appends to it without clearing, so entries already present stay.
    /// </summary>
    public IList<SinglePatternOption> SinglePatternOptions { get; } = new List<SinglePatternOption>();


    public KwPatternOptionViewModel(PatternProjectDataViewModel parentViewModel, OptionManagementViewModel optionManagementViewModel)
        : base(parentViewModel, optionManagementViewModel, MainWindowType.KwPattern)
    {

    }

    public KwPatternOptionViewModel() : base(MainWindowType.KwPattern) { }

    /// <summary>
    /// Writes the whole state onto targetElement and returns that same element. Example with two
    /// pattern options: the result gets Version="V4" and eight children in this order. They are
    /// BaseProperties, then the ColorParameter, YarnCarrier, YcReport, MultiSystem and Plating
    /// layout elements, then two SinglePatternOption elements. Load does not depend on this order,
    /// since it dispatches by element name.
    /// </summary>
    public override XElement Save(XElement targetElement)
    {
        // Load rejects any element without this attribute, and "V4" selects the only branch that
        // also reads pattern options.
        targetElement.SetAttributeValue(PatternOptionPropertiesV1and2.Version.ToString(), "V4");

        // The base class writes into its own BaseProperties child, so its names cannot mix with
        // the layout elements. Load hands only this child to base.Load.
        XElement baseElement = new(PatternOptionPropertiesV1and2.BaseProperties.ToString());
        targetElement.Add(base.Save(baseElement));
        YarnCarrierDefinitionOption yarnCarrierDefinitionOption = (YarnCarrierDefinitionOption)YarnCarrierDefinitionOption;

        // Each layout gets a fresh element named after its PatternOptionPropertiesV3 member and is
        // filled in place by ToolWindowLayoutInfo.Save. Reusing the variable is harmless because
        // each element is added before the next one is created.
        XElement layoutInfoElement = new(PatternOptionPropertiesV3.ColorParameterToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo).Save(layoutInfoElement);
        targetElement.Add(layoutInfoElement);

        layoutInfoElement = new XElement(PatternOptionPropertiesV3.YarnCarrierToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo).Save(layoutInfoElement);
        targetElement.Add(layoutInfoElement);

        layoutInfoElement = new XElement(PatternOptionPropertiesV3.YcReportToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.YcReportToolWindowLayoutInfo).Save(layoutInfoElement);
        targetElement.Add(layoutInfoElement);

        layoutInfoElement = new XElement(PatternOptionPropertiesV3.MultiSystemToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo).Save(layoutInfoElement);
        targetElement.Add(layoutInfoElement);

        layoutInfoElement = new XElement(PatternOptionPropertiesV3.PlatingToolWindowLayoutInfo.ToString());
        ((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo).Save(layoutInfoElement);
        targetElement.Add(layoutInfoElement);

        // Each pattern option writes into a new element named SinglePatternOption.XElementName,
        // the name the V4 branch of Load looks for.
        foreach (var patternOptionData in SinglePatternOptions)
        {
            targetElement.Add(patternOptionData.Save(new XElement(SinglePatternOption.XElementName)));
        }

        return targetElement;
    }

    /// <summary>
    /// Restores state from an element, returning false when the Version attribute is missing or
    /// when a base or layout load reports failure. An unknown version string matches no branch, so
    /// nothing is read and true is returned. Values are applied in place as they are read, so a
    /// false result can leave part of the state already changed.
    /// </summary>
    public override bool Load(XElement element)
    {
        XAttribute versionAttribute = element.Attribute(PatternOptionPropertiesV1and2.Version.ToString());
        if (versionAttribute == null)
        {
            return false;
        }
        string version = versionAttribute.Value;
        // V1 keeps window state in attributes. Example: IsPlatingToolWindowOpen="true" sets
        // PlatingToolWindowLayoutInfo.IsOpen to true. An attribute with an empty value is skipped,
        // and a name that is not a member of the enum is ignored.
        if (version == "V1")
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                // This reads as: the value is not empty and the name parses as a member. Version
                // and IsYarnCarrierDialogOpen parse but have no case here, so V1 never touches the
                // yarn carrier window. bool.Parse throws FormatException on text other than true
                // or false, and that exception leaves Load instead of producing false.
                if (!(string.IsNullOrEmpty(attribute.Value) || !Enum.TryParse(attribute.Name.LocalName, out PatternOptionPropertiesV1and2 propertyV1and2)))
                {
                    switch (propertyV1and2)
                    {
                        case PatternOptionPropertiesV1and2.IsColorParameterToolWindowOpen:
                            YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.IsOpen = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.ColorParameterToolWindowPosition:
                            YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.Position = attribute.Value.ParseToPoint();
                            break;
                        case PatternOptionPropertiesV1and2.ColorParameterToolWindowSize:
                            YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.Size = attribute.Value.ParseToSize();
                            break;
                        case PatternOptionPropertiesV1and2.IsMultiSystemToolWindowOpen:
                            YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.IsOpen = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.MultiSystemToolWindowPosition:
                            YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.Position = attribute.Value.ParseToPoint();
                            break;
                        case PatternOptionPropertiesV1and2.IsPlatingToolWindowOpen:
                            YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.IsOpen = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.PlatingToolWindowPosition:
                            YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.Position = attribute.Value.ParseToPoint();
                            break;
                        case PatternOptionPropertiesV1and2.MultiSystemToolWindowSize:
                            YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.Size = attribute.Value.ParseToSize();
                            break;
                        case PatternOptionPropertiesV1and2.PlatingToolWindowSize:
                            YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.Size = attribute.Value.ParseToSize();
                            break;
                        case PatternOptionPropertiesV1and2.IsColorParameterToolWindowFloating:
                            YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.IsFloating = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.IsMultiSystemToolWindowFloating:
                            YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.IsFloating = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.IsPlatingToolWindowFloating:
                            YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.IsFloating = bool.Parse(attribute.Value);
                            break;
                    }
                }
            }
            // Base settings are read after the attributes, and only from the BaseProperties child.
            // Other children are skipped, and a failing base.Load ends the load with false.
            foreach (XElement subElement in element.Elements())
            {
                if (Enum.TryParse(subElement.Name.LocalName, out PatternOptionPropertiesV1and2 propertyV1and2) && propertyV1and2 == PatternOptionPropertiesV1and2.BaseProperties && !base.Load(subElement))
                {
                    return false;
                }
            }
        }
        else if (version == "V2")
        {
            // V2 is read like V1, except that IsYarnCarrierDialogOpen is also honoured. Neither
            // version has attributes for the yarn carrier window's position, size or floating
            // state, nor any for the YcReport window.
            foreach (XAttribute attribute in element.Attributes())
            {
                if (!(string.IsNullOrEmpty(attribute.Value) || !Enum.TryParse(attribute.Name.LocalName, out PatternOptionPropertiesV1and2 propertyV1and2)))
                {
                    switch (propertyV1and2)
                    {
                        case PatternOptionPropertiesV1and2.IsColorParameterToolWindowOpen:
                            YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.IsOpen = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.ColorParameterToolWindowPosition:
                            YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.Position = attribute.Value.ParseToPoint();
                            break;
                        case PatternOptionPropertiesV1and2.ColorParameterToolWindowSize:
                            YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.Size = attribute.Value.ParseToSize();
                            break;
                        case PatternOptionPropertiesV1and2.IsColorParameterToolWindowFloating:
                            YarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo.IsFloating = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.IsMultiSystemToolWindowOpen:
                            YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.IsOpen = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.MultiSystemToolWindowPosition:
                            YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.Position = attribute.Value.ParseToPoint();
                            break;
                        case PatternOptionPropertiesV1and2.IsPlatingToolWindowOpen:
                            YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.IsOpen = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.PlatingToolWindowPosition:
                            YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.Position = attribute.Value.ParseToPoint();
                            break;
                        case PatternOptionPropertiesV1and2.MultiSystemToolWindowSize:
                            YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.Size = attribute.Value.ParseToSize();
                            break;
                        case PatternOptionPropertiesV1and2.PlatingToolWindowSize:
                            YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.Size = attribute.Value.ParseToSize();
                            break;
                        case PatternOptionPropertiesV1and2.IsMultiSystemToolWindowFloating:
                            YarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo.IsFloating = bool.Parse(attribute.Value);
                            break;
                        case PatternOptionPropertiesV1and2.IsPlatingToolWindowFloating:
                            YarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo.IsFloating = bool.Parse(attribute.Value);
                            break;
                        // The one case V1 does not have.
                        case PatternOptionPropertiesV1and2.IsYarnCarrierDialogOpen:
                            YarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo.IsOpen = bool.Parse(attribute.Value);
                            break;
                    }
                }
            }
            // Same BaseProperties handling as V1.
            foreach (XElement subElement in element.Elements())
            {
                if (Enum.TryParse(subElement.Name.LocalName, out PatternOptionPropertiesV1and2 propertyV1and2) && propertyV1and2 == PatternOptionPropertiesV1and2.BaseProperties && !base.Load(subElement))
                {
                    return false;
                }
            }
        }
        else if (version == "V3")
        {
            // V3 moves each window into its own child element, read by the layout object itself.
            // Attributes other than Version are not looked at.
            YarnCarrierDefinitionOption yarnCarrierDefinitionOption = (YarnCarrierDefinitionOption)YarnCarrierDefinitionOption;
            // Children dispatch by name. A name that is not a V3 member, or is Version, is
            // ignored, and any loader returning false ends the load with false. Pattern option
            // elements inside a V3 element are not read.
            foreach (XElement subElement in element.Elements())
            {
                if (Enum.TryParse(subElement.Name.LocalName, out PatternOptionPropertiesV3 propertyV3))
                {
                    switch (propertyV3)
                    {
                        case PatternOptionPropertiesV3.BaseProperties:
                            if (!base.Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.YarnCarrierToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.ColorParameterToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.MultiSystemToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.YcReportToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.YcReportToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.PlatingToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                    }
                }
            }
        }
        else if (version == "V4")
        {
            // V4 reads the same children as V3 and also collects the pattern options.
            YarnCarrierDefinitionOption yarnCarrierDefinitionOption = (YarnCarrierDefinitionOption)YarnCarrierDefinitionOption;
            foreach (XElement subElement in element.Elements())
            {
                if (Enum.TryParse(subElement.Name.LocalName, out PatternOptionPropertiesV3 propertyV3))
                {
                    switch (propertyV3)
                    {
                        case PatternOptionPropertiesV3.BaseProperties:
                            if (!base.Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.YarnCarrierToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.YarnCarrierToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.ColorParameterToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.ColorParameterToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.MultiSystemToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.MultiSystemToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.YcReportToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.YcReportToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                        case PatternOptionPropertiesV3.PlatingToolWindowLayoutInfo:
                            if (!((ToolWindowLayoutInfo)yarnCarrierDefinitionOption.PlatingToolWindowLayoutInfo).Load(subElement))
                            {
                                return false;
                            }
                            break;
                    }
                }
                // This check sits outside the switch, so a pattern option element is recognized
                // regardless of the name dispatch above.
                if (subElement.Name.LocalName == SinglePatternOption.XElementName)
                {
                    SinglePatternOption singlePatternOption = new();
                    // Each pattern option element becomes a new entry appended after those already
                    // in the list, whatever its own Load does.
                    singlePatternOption.Load(subElement);
                    this.SinglePatternOptions.Add(singlePatternOption);
                }
            }
        }
        // Reached after a complete V1 to V4 read, and also when the version matched no branch.
        return true;
    }
}
