/*
 * Holds the machine currently shown in the preview. UpdateMachine assigns the repository
 * view-model and machine data together, then raises change notifications for both and for the
 * derived RepositoryMachine, so bindings refresh once with a consistent pair.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using KnitExplorer.RepositoryProviderViewModels.Items;

namespace KnitExplorer.MainWindow.ViewModel.Preview {
	public class KnitExplorerMachinePreviewViewModel : BindingBase {
		public void UpdateMachine(RepositoryMachineViewModel repositoryMachineViewModel, IMachineData machineData) {
			RepositoryMachineViewModel = repositoryMachineViewModel;
			MachineData = machineData;
			OnPropertyChanged(() => RepositoryMachineViewModel);
			// RepositoryMachine has no setter of its own, so it must be announced here or bindings
			// keep the old machine.
			OnPropertyChanged(() => RepositoryMachine);
			OnPropertyChanged(() => MachineData);
		}

		/// <summary>
		/// This setter raises no notification; assigning it directly leaves bindings stale, so
		/// UpdateMachine is the way to change it.
		/// </summary>
		public RepositoryMachineViewModel? RepositoryMachineViewModel { get; set; }

		public IMachineData? MachineData { get; set; }

		public IRepositoryMachine? RepositoryMachine => RepositoryMachineViewModel?.RepositoryMachine;
	}
}
