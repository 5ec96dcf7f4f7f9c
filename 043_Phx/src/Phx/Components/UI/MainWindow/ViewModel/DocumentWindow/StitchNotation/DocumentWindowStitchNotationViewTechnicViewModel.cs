/*
 * Stitch notation document window for the technic view, fixing the window type and icon. Unlike
 * the expanded variant it keeps no extra state and inherits base cleanup. It only re-exposes
 * OpenViewParameter and StateData as the technic types through casts that throw if the base values
 * are of another type.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.Views;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.StitchNotation;

public class DocumentWindowStitchNotationViewTechnicViewModel : DocumentWindowStitchNotationViewViewModelBase, IDocumentWindowStitchNotationViewTechnicViewModel
{
    public DocumentWindowStitchNotationViewTechnicViewModel(
        MainWindowViewModelBase mainWindowViewModel,
        OpenStitchNotationViewTechnicStateParameter openStitchNotationViewParameter)
        : base(mainWindowViewModel, DocumentWindowType.StitchNotationViewTechnic, openStitchNotationViewParameter)
    {
        Icon16 = "FabricViewColTech16";
    }

    #region IOpenFabricViewTechnicParameter

    public new OpenStitchNotationViewTechnicStateParameter OpenViewParameter => (OpenStitchNotationViewTechnicStateParameter)(base.OpenViewParameter);
    public new ITechnicStateData StateData => (ITechnicStateData)(base.StateData);

    #endregion
}
