/*
 * Extends the XML Save and Load of IOptionBase with per-file layout state and lookups for view
 * option view models. The layout and view configurations are XML elements, and the window
 * position, size and state come as one string. Each Get method takes an open-view parameter of a
 * specific kind and returns the matching option view model. CloseDocument and IsInitialOpening
 * take the base parameter type, so they accept any open-view request.
 */
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.Option.ViewOption.StitchNotation;
using System.Xml.Linq;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public interface IFileOptionBaseViewModel : IOptionBase
{
    //Layouts
    XElement LayoutConfiguration { get; set; }

    /// <summary>
    /// Sits beside LayoutConfiguration, matching the Layout and ViewConfiguration pair on layout
    /// configuration items.
    /// </summary>
    XElement ViewConfiguration { get; set; }

    /// <summary>
    /// Read-only, so implementations decide when the layout counts as the default.
    /// </summary>
    bool IsLayoutDefault { get; }

    /// <summary>
    /// Read-only here, while ILayoutConfigurationItemViewModel has a settable property of the same
    /// name, so the string can be copied across to a stored layout.
    /// </summary>
    string MainWindowPositionSizeAndWindowsState { get; }

    /// <summary>
    /// Takes the base parameter type, so any kind of open-view request can be closed.
    /// </summary>
    void CloseDocument(OpenViewParameterBase openViewParameter);

    bool IsInitialOpening(OpenViewParameterBase openViewParameter);

    /// <summary>
    /// Overloaded on the parameter type. Overload resolution uses the argument's compile-time type,
    /// not its runtime type.
    /// </summary>
    IFabricViewOptionViewModel GetFabricViewOptionViewModel(OpenFabricViewParameterBase openFabricViewParameter);
    IFabricViewOptionViewModel GetFabricViewOptionViewModel(OpenFabricView2ParameterBase openFabricViewParameter);

    ILineShapeViewOptionViewModel GetLineShapeViewOptionViewModel(OpenLineShapeViewParameter openLineShapeViewParameter);

    IGradingShapeViewOptionViewModel GetGradingShapeViewOptionViewModel(OpenGradingViewParameter openGradingViewParameter);

    IStitchNotationViewOptionViewModel
        GetStitchNotationViewOptionViewModel(OpenStitchNotationViewParameterBase openStitchNotationViewParameter);

    IVmfKnittingElementViewOptionsViewModel GetRasterViewKnittingElementOptionViewModel(
        OpenRasterViewKnittingElementParameter openSymbolViewParameter);

    /// <summary>
    /// The design, design Kw, expanded, partly expanded and technic lookups all share
    /// OpenRasterViewSinglePatternViewParameterBase, so the method called, not the parameter,
    /// selects the view kind.
    /// </summary>
    IVmfDesignViewOptionsViewModel GetRasterViewSinglePatternDesignOptionViewModel(
        OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter);

    IVmfDesignKwViewOptionsViewModel GetRasterViewSinglePatternDesignKwOptionViewModel(
        OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter);

    IVmfPatternElementViewOptionsViewModel GetRasterViewPatternElementOptionViewModel(
        OpenRasterViewPatternElementParameter openRasterViewPatternElementParameter);

    IVmfPatternElementRasterformViewOptionsViewModel GetRasterViewPatternElementRasterformOptionViewModel(
        OpenRasterViewPatternElementRasterformParameter openRasterViewPatternElementParameter);

    IVmfJacquardViewOptionsViewModel GetRasterViewJacquardOptionViewModel(
        OpenRasterViewJacquardParameter openRasterViewJacquardParameter);

    IVmfRasterformPreviewOptionsViewModel GetRasterViewRasterformPreviewOptionViewModel(
        OpenRasterViewSingleShapeRasterformPreviewParameter openRasterViewSingleShapeRasterformPreviewParameter);

    IVmfExpandedViewOptionsViewModel GetRasterViewSinglePatternExpandedOptionViewModel(
        OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter);

    IVmfPartlyExpandedViewOptionsViewModel GetRasterViewSinglePatternPartlyExpandedOptionViewModel(
        OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter);

    IVmfTechnicViewOptionsViewModel GetRasterViewSinglePatternTechnicOptionViewModel(
        OpenRasterViewSinglePatternViewParameterBase openRasterViewParameter);

    IVmfYcViewOptionsViewModel GetYarnCarrierDefinitionViewOptionViewModel(
        OpenYarnCarrierViewParameter openSymbolViewParameter);

    IVmfCaViewOptionsViewModel GetRasterViewCaViewOptionsViewModel(OpenRasterViewCaParameter openSymbolViewParameter);

    IVmfMaViewOptionsViewModel GetRasterViewMaViewOptionsViewModel(OpenRasterViewMaParameter openSymbolViewParameter);

    IVmfArgyleViewOptionsViewModel GetRasterViewArgyleViewOptionsViewModel(
        OpenRasterViewArgyleParameter openSymbolViewParameter);
}
