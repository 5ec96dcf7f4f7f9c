/*
 * Keeps the application service passed to its primary constructor and exposes it read-only; it
 * adds no behaviour of its own.
 */
using System.Windows;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.ApplicationService.Design;

internal class DesignService(ApplicationService applicationService) : IDesignService
{
    public ApplicationService ApplicationService { get; } = applicationService;
}
