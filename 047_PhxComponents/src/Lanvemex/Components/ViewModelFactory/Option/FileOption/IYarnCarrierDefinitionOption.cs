/*
 * Groups five tool window layouts for yarn carrier definition. Each is a read-only
 * IToolWindowLayoutInfo, so callers change its properties rather than replace it.
 */
namespace Phx.Components.ViewModelFactory.Option.FileOption;

public interface IYarnCarrierDefinitionOption
{
    IToolWindowLayoutInfo YarnCarrierToolWindowLayoutInfo { get; }
    //Color Parameter
    IToolWindowLayoutInfo ColorParameterToolWindowLayoutInfo { get; }
    //MultiSystem
    IToolWindowLayoutInfo MultiSystemToolWindowLayoutInfo { get; }
    //YcReport
    IToolWindowLayoutInfo YcReportToolWindowLayoutInfo { get; }
    //Plating
    IToolWindowLayoutInfo PlatingToolWindowLayoutInfo { get; }
}
