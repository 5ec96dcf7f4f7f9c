/*
 * Stitch notation document window for the expanded view state, fixing the window type and icon. It
 * takes the update-expanded-state registration token from the open parameter. OpenViewParameter
 * and StateData are narrowed to the expanded types by casting the base values, and cleanup
 * disposes the token before base cleanup.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.Views;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.StitchNotation;

public class DocumentWindowStitchNotationViewExpandedViewModel : DocumentWindowStitchNotationViewViewModelBase, IDocumentWindowStitchNotationViewExpandedViewModel
{
    public DocumentWindowStitchNotationViewExpandedViewModel(
        MainWindowViewModelBase mainWindowViewModel,
        OpenStitchNotationViewExpandedStateParameter openStitchNotationViewParameter)
        : base(mainWindowViewModel, DocumentWindowType.StitchNotationViewExpanded, openStitchNotationViewParameter)
    {
        Icon16 = "FabricViewColExp16";

        UpdateExpandedStateRegisterToken = openStitchNotationViewParameter.UpdateExpandedStateRegisterToken;
    }

    #region IOpenExpandedStateParameter

    /// <summary>
    /// Both casts throw if the base values are of another type.
    /// </summary>
    public new OpenStitchNotationViewExpandedStateParameter OpenViewParameter => (OpenStitchNotationViewExpandedStateParameter)(base.OpenViewParameter);
    public new IExpandedStateData StateData => (IExpandedStateData)(base.StateData);

    #endregion

    public IUpdateExpandedStateRegisterToken UpdateExpandedStateRegisterToken { get; set; }

    public override void Cleanup()
    {
        // The setter is public, so the token may be null; disposing it before base cleanup ends
        // the registration while the window is still intact.
        UpdateExpandedStateRegisterToken?.Dispose();

        base.Cleanup();
    }
}
