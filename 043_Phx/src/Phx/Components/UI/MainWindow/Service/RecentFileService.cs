/*
 * Static helpers that resolve the application service on each call and forward adding, removing
 * and taskbar updates to its recent-file service.
 */
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.MainWindow.Service;
using System;

namespace Phx.Components.UI.MainWindow.Service
{
	public static class RecentFileService
	{
		public static void Add(Uri location)
		{
            // The service is looked up on every call; nothing is cached between calls.
            IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            applicationService.RecentFileService.Add(location);
		}

		public static void Remove(string filename)
		{
            IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            applicationService.RecentFileService.Remove(filename);
		}

		/// <summary>
		/// Internal, so only code in the same assembly can trigger the taskbar refresh.
		/// </summary>
		internal static void UpdateTaskBar()
		{
            IApplicationService applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
            applicationService.RecentFileService.UpdateTaskBar();
		}
	}
}
