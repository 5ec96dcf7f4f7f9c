/*
 * Groups the layout records of five tool windows, creating a fresh ToolWindowLayoutInfo for each
 * one in the constructor. The properties are get-only, so callers change these instances instead
 * of replacing them, and that is what lets PatternOptionViewModel cast them back to
 * ToolWindowLayoutInfo.
 */
namespace Phx.Components.ViewModelFactory.Option.FileOption;

public class YarnCarrierDefinitionOption : IYarnCarrierDefinitionOption
{
    public YarnCarrierDefinitionOption()
    {
        YarnCarrierToolWindowLayoutInfo = new ToolWindowLayoutInfo();
        YcReportToolWindowLayoutInfo = new ToolWindowLayoutInfo();
        ColorParameterToolWindowLayoutInfo = new ToolWindowLayoutInfo();
        MultiSystemToolWindowLayoutInfo = new ToolWindowLayoutInfo();
        PlatingToolWindowLayoutInfo = new ToolWindowLayoutInfo();
    }

    public IToolWindowLayoutInfo YarnCarrierToolWindowLayoutInfo { get; }
    public IToolWindowLayoutInfo ColorParameterToolWindowLayoutInfo { get; }
    public IToolWindowLayoutInfo MultiSystemToolWindowLayoutInfo { get; }
    public IToolWindowLayoutInfo YcReportToolWindowLayoutInfo { get; }
    public IToolWindowLayoutInfo PlatingToolWindowLayoutInfo { get; }
}
