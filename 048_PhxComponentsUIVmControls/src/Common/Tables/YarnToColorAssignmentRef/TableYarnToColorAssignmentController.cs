/*
 * Builds the yarn-to-color assignment control and its view model as a pair and lets the caller
 * host the control through View. The class is marked obsolete, so any use of it raises a compiler
 * warning.
 */
#region Using Directives

using System;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.MessageViewModels;
using Phx.Components.Infrastructure.Messages;
using Phx.Components.Security.Database.CpmsCommon;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;

#endregion

namespace Phx.Components.UI.VmControls.Common.Tables.YarnToColorAssignmentRef
{
	[ObsoleteAttribute("dont use me :)")]
	public class TableYarnToColorAssignmentController
	{
		private TableYarnToColorAssignmentControl view;

		private TableYarnToColorAssignmentControlViewModel viewModel;

		public FrameworkElement View
		{
			get { return view; }
		}

		/// <summary>
		/// Creates a new control and view model on each call and links them through DataContext.
		/// </summary>
		public void Init(ITableYarnToColorAssignmentViewModel tableYarnToColorAssignmentViewModel)
		{
			view = new TableYarnToColorAssignmentControl();
			viewModel = new TableYarnToColorAssignmentControlViewModel(tableYarnToColorAssignmentViewModel);
			view.DataContext = viewModel;
		}

		/// <summary>
		/// Must follow Init, since viewModel is null before Init or after an earlier Cleanup, and
		/// calling it then throws.
		/// </summary>
		public void Cleanup()
		{
			viewModel.Cleanup();
			viewModel = null;
			view = null;
		}
	}
}
