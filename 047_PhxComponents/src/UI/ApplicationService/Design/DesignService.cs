using System.Windows;

using Phx.Components.Business;
using Phx.Components.Business.ExternForms;
using Phx.Components.Data;
using Phx.Components.Data.Validation;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Design;
using Phx.Components.UI.DocumentsData.DesignDocumentBase;
using Phx.Components.ViewModelFactory.Base.DomainState;
using Phx.DependencyInjection;

namespace Phx.Components.UI.ApplicationService.Design;

/// <summary>
/// Gives design features access to the owning application service.
/// </summary>
internal class DesignService(ApplicationService applicationService) : IDesignService
{
    public ApplicationService ApplicationService { get; } = applicationService;
}
