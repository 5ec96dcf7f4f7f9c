using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Pattern.Configuration.Interfaces;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using System.Xml.Linq;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
	/// <summary>
	/// Pattern settings (jacquard and start/stop settings).
	/// </summary>
	[HelpTopic(HelpTopicId.Configuration_Jacquard)]
	public class JacquardPageViewModel : SectionViewModelBase
	{
		/// <summary>
		/// Both panels start expanded until LoadUiSettings applies the saved state.
		/// </summary>
		private bool isFloatJacquardExpanded = true;
		private bool isNetPickUpExpanded = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="JacquardPageViewModel"/> class.
		/// </summary>
		/// <param name="parentViewModel">The parent view model.</param>
		/// <param name="initialConfig">The initial config.</param>
		public JacquardPageViewModel(ConfigurationViewModel parentViewModel, IConfigurationData initialConfig)
			: base(parentViewModel, initialConfig)
		{
			// Initialize config item properties first.
			InitRegionizedConfigurationItems();
			// Initialize knitting action selectors.
			JacquardIntarsiaStartKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);
			JacquardBlockStartKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);
			JacquardBlockEndKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(PatternCollectionViewModel.PatternProjectDataViewModel);
			// Set key boxes specific filter and connect events.
			UpdateOrInitializeKeSelectors();
			// Handlers are attached only after UpdateOrInitializeKeSelectors has loaded the stored
			// keys, so the initial load cannot write those values straight back into the
			// configuration.
			JacquardIntarsiaStartKnittingActionSelectorViewModel.SelectionChanged += OnJacquardIntarsiaStartKeChanged;
			JacquardBlockStartKnittingActionSelectorViewModel.SelectionChanged += OnJacquardBlockStartKeChanged;
			JacquardBlockEndKnittingActionSelectorViewModel.SelectionChanged += OnJacquardBlockEndKeChanged;
		}

		/// <summary>
		/// See <see cref="IVmHasTabName.TabName"/>.
		/// </summary>
		public override ResourceString TabName
		{
			get
			{
				return Translation["ConfigurationControl_Label_HeaderJacquardTab"];
			}
		}

		/// <summary>
		/// Information on the part of the settings saved in a pattern.
		/// </summary>
		public override ConfigurationSectionInfoViewModel ConfigurationSectionInfoViewModel
		{
			get
			{
				return RegionizedConfigurations.GetSectionViewModel(
					Helper.ConfigurationSection.Jacquard,
					"ConfigurationControl_Label_HeaderJacquardTab");
			}
		}

		/// <inheritdoc />
		public override void UpdateAfterConfigurationChanged(EventArgs<IConfigurationDataViewModel, ConfigurationProperties> eventArgs)
		{
			// Only the three knitting-element keys are mirrored into the selectors here. Other
			// configuration changes are ignored by this page.
			switch (eventArgs.SecondArgument)
			{
				case ConfigurationProperties.JacquardIntarsiaStartKe:
					SetAndCheckKe(JacquardIntarsiaStartKnittingActionSelectorViewModel, PatternCollectionViewModel.ConfigurationDataViewModel.JacquardIntarsiaStartKe);
					break;

				case ConfigurationProperties.JacquardBlockStartKe:
					SetAndCheckKe(JacquardBlockStartKnittingActionSelectorViewModel, PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockStartKe);
					break;

				case ConfigurationProperties.JacquardBlockEndKe:
					SetAndCheckKe(JacquardBlockEndKnittingActionSelectorViewModel, PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockEndKe);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// CanPickUpOneNeedle.
		/// </summary>
		public RegionizedConfigurationItemViewModel<bool> CanPickUpOneNeedle => (RegionizedConfigurationItemViewModel<bool>)RegionizedConfigurations.CanPickUpOneNeedle;

		/// <summary>
		/// FloatBindingDistance.
		/// </summary>
		public RegionizedConfigurationItemViewModel<byte> FloatBindingDistance => (RegionizedConfigurationItemViewModel<byte>)RegionizedConfigurations.FloatBindingDistance;

		/// <summary>
		/// Gets or sets a value indicating whether [is float jacquard expanded].
		/// </summary>
		/// <value>
		///   <c>true</c> if [is float jacquard expanded]; otherwise, <c>false</c>.
		/// </value>
		public bool IsFloatJacquardExpanded
		{
			get => this.isFloatJacquardExpanded;
			set
			{
				this.isFloatJacquardExpanded = value;
				OnPropertyChanged(() => this.IsFloatJacquardExpanded);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [is net pick up expanded].
		/// </summary>
		/// <value>
		///   <c>true</c> if [is net pick up expanded]; otherwise, <c>false</c>.
		/// </value>
		public bool IsNetPickUpExpanded
		{
			get => this.isNetPickUpExpanded;
			set
			{
				this.isNetPickUpExpanded = value;
				OnPropertyChanged(() => this.IsNetPickUpExpanded);
			}
		}

		/// <summary>
		/// The default width film. Stored in Config, hence no RegionizedConfigurationItemViewModel.
		/// </summary>
		public ushort JacquardDefaultFloatWidth
		{
			get
			{
				return PatternCollectionViewModel.PatternCollection.PatternConfiguration.JacquardDefaultFloatWidth;
			}
			set
			{
				// The configuration is written only when the value differs, so setting the same
				// width raises no notification.
				if (JacquardDefaultFloatWidth != value)
				{
					PatternCollectionViewModel.PatternCollection.PatternConfiguration.JacquardDefaultFloatWidth = value;
					OnAutoPropertyChanged(nameof(JacquardDefaultFloatWidth));
				}
			}
		}

		/// <summary>
		/// Knitting Action Selector for <see cref="PatternConfiguration.JacquardIntarsiaStartKe"/>.
		/// </summary>
		public KnittingActionSelectorViewModel JacquardIntarsiaStartKnittingActionSelectorViewModel { get; }

		/// <summary>
		/// Knitting Action Selector for <see cref="PatternConfiguration.JacquardBlockStartKe"/>.
		/// </summary>
		public KnittingActionSelectorViewModel JacquardBlockStartKnittingActionSelectorViewModel { get; }

		/// <summary>
		/// Knitting Action Selector for <see cref="PatternConfiguration.JacquardBlockEndKe"/>.
		/// </summary>
		public KnittingActionSelectorViewModel JacquardBlockEndKnittingActionSelectorViewModel { get; }

		/// <summary>
		/// Gets the info for expander.
		/// </summary>
		/// <value>The info.</value>
		public ConfigurationGroupInfoViewModel FloatJacquardGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(
			Helper.ConfigurationGroup.FloatJacquard, "FloatJacDiaConfigIntarsiaExpander");

		/// <summary>
		/// Gets the info for expander.
		/// </summary>
		/// <value>The info.</value>
		public ConfigurationGroupInfoViewModel JacquardModulGroupInfoViewModel => RegionizedConfigurations.GetGroupViewModel(
			Helper.ConfigurationGroup.JacquardModul, "ConfigurationControl_Expander_HeaderTextJacquardTransfer");

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public override void Cleanup()
		{
			// Remove events
			JacquardIntarsiaStartKnittingActionSelectorViewModel.SelectionChanged -= OnJacquardIntarsiaStartKeChanged;
			// Handlers are removed before the selectors are cleaned up, so a selection change
			// raised during cleanup cannot reach this page's handlers.
			JacquardBlockStartKnittingActionSelectorViewModel.SelectionChanged -= OnJacquardBlockStartKeChanged;
			JacquardBlockEndKnittingActionSelectorViewModel.SelectionChanged -= OnJacquardBlockEndKeChanged;
			// Cleanup view models.
			JacquardIntarsiaStartKnittingActionSelectorViewModel.Cleanup();
			JacquardBlockStartKnittingActionSelectorViewModel.Cleanup();
			JacquardBlockEndKnittingActionSelectorViewModel.Cleanup();
			// The base cleanup runs last, after this page has released its own selectors.
			base.Cleanup();
		}

		/// <summary>
		/// See <see cref="SectionViewModelBase.LoadUiSettings"/>.
		/// </summary>
		internal bool LoadUiSettings(XElement xmlNode)
		{
			if (xmlNode == null)
			{
				return false;
			}
			// Only an element with this exact local name is accepted. A false result means nothing
			// was applied, and the panels keep their current state, which is expanded when nothing
			// has changed it yet.
			if (xmlNode.Name.LocalName != "ConfigurationPageJacquardSettings")
			{
				return false;
			}
			// Unknown attributes are skipped. Missing attributes leave the current value, so the
			// panel stays expanded when nothing has changed it yet.
			foreach (XAttribute xAttribute in xmlNode.Attributes())
			{
				switch (xAttribute.Name.LocalName)
				{
					case "IsFloatJacquardExpanded":
						// TryParse sets the field to false when the value cannot be parsed, so a
						// malformed attribute collapses the panel. The field is written directly,
						// so no PropertyChanged is raised and bound views are only up to date if
						// loading happens before binding.
						bool.TryParse(xAttribute.Value, out this.isFloatJacquardExpanded);
						break;
					case "IsNetPickUpExpanded":
						// A value that cannot be parsed turns into false here as well, and no
						// change notification is raised.
						bool.TryParse(xAttribute.Value, out this.isNetPickUpExpanded);
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// See <see cref="SectionViewModelBase.SaveUiSettings"/>.
		/// </summary>
		internal XElement SaveUiSettings()
		{
			// The element and attribute names must match the ones LoadUiSettings looks for.
			// bool.ToString writes "True" or "False", and bool.TryParse reads these back without
			// regard to case.
			return new XElement("ConfigurationPageJacquardSettings", 
			 new XAttribute("IsFloatJacquardExpanded", IsFloatJacquardExpanded.ToString()), 
			 new XAttribute("IsNetPickUpExpanded", IsNetPickUpExpanded.ToString()));
		}

		/// <summary>
		/// Update the config and dependencies (config) in derived classes further.
		/// </summary>
		protected override void UpdateConfiguration()
		{
			// The filters, folder and key are applied again so the selectors show the current
			// configuration values.
			UpdateOrInitializeKeSelectors();
		}

		/// <summary>
		/// Initialize config items with corresponding properties. 
		/// So we have two-way binding.
		/// </summary>
		protected sealed override void InitRegionizedConfigurationItems()
		{
			// Both items have to be initialised before the CanPickUpOneNeedle and
			// FloatBindingDistance casts are used. The constructor calls this first for that
			// reason.
			RegionizedConfigurations.InitFloatBindingDistanceVm(this);
			RegionizedConfigurations.InitCanPickUpOneNeedleVm(this);
		}

		/// <summary>
		/// Called when [jacquard intarsia start ke changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnJacquardIntarsiaStartKeChanged(object sender, UnionKeKeyOrId? e)
		{
			// A cleared selection (null) is ignored, so the stored key is never reset from here.
			// The inequality check also stops a value that came from the configuration from being
			// written back to it.
			if (PatternCollectionViewModel.ConfigurationDataViewModel.JacquardIntarsiaStartKe != e && e.HasValue)
			{
				PatternCollectionViewModel.ConfigurationDataViewModel.JacquardIntarsiaStartKe = e.Value;
			}
		}

		/// <summary>
		/// Called when [jacquard block start ke changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnJacquardBlockStartKeChanged(object sender, UnionKeKeyOrId? e)
		{
			// A null selection is ignored, and an equal value is not written back, so a round trip
			// from UpdateAfterConfigurationChanged does not cause another configuration change.
			if (PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockStartKe != e && e.HasValue)
			{
				PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockStartKe = e.Value;
			}
		}

		/// <summary>
		/// Called when [jacquard block end ke changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnJacquardBlockEndKeChanged(object sender, UnionKeKeyOrId? e)
		{
			// A null selection is ignored, and an equal value is not written back, so a round trip
			// from UpdateAfterConfigurationChanged does not cause another configuration change.
			if (PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockEndKe != e && e.HasValue)
			{
				PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockEndKe = e.Value;
			}
		}

		/// <summary>
		/// Updates the view model.
		/// </summary>
		private void UpdateOrInitializeKeSelectors()
		{
			// Intarsia.
			JacquardIntarsiaStartKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Transition (no such module type here) */ };
			JacquardIntarsiaStartKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { /* other version: ModuleSubTypes.JacquardIntarsiaTransitionStart (no such sub type here) */ };
			// Instead of triggering an extra KeyUpdate for empty string, we have to temporarily disable the event.
			JacquardIntarsiaStartKnittingActionSelectorViewModel.SetFolderId(ConstantId.JacquardIntarsiaTransitionStartFolderId, initial: false, unblockFolderSelectionAfterUpdate: true);
			// The folder has to be set before KeyOrId, because that call runs with events
			// suppressed. Setting the key afterwards is then the only update the selector reports.
			JacquardIntarsiaStartKnittingActionSelectorViewModel.KeyOrId = PatternCollectionViewModel.ConfigurationDataViewModel.JacquardIntarsiaStartKe;
			JacquardIntarsiaStartKnittingActionSelectorViewModel.VisibleRootId = ConstantId.JacquardIntarsiaTransitionStartFolderId;

			// Block Mode
			JacquardBlockStartKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Transition (no such module type here) */ };
			JacquardBlockStartKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { /* other version: ModuleSubTypes.JacquardBlockTransitionStart (no such sub type here) */ };
			// Instead of triggering an extra KeyUpdate for empty string, we have to temporarily disable the event.
			JacquardBlockStartKnittingActionSelectorViewModel.SetFolderId(ConstantId.JacquardBlockTransitionStartFolderId, initial: false, unblockFolderSelectionAfterUpdate: true);
			JacquardBlockStartKnittingActionSelectorViewModel.KeyOrId = PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockStartKe;
			JacquardBlockStartKnittingActionSelectorViewModel.VisibleRootId = ConstantId.JacquardBlockTransitionStartFolderId;
			// Block end has its own subtype and folder, separate from block start.
			JacquardBlockEndKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.Transition (no such module type here) */ };
			JacquardBlockEndKnittingActionSelectorViewModel.AllowedKnittingElementSubTypes = new List<ModuleSubTypes> { /* other version: ModuleSubTypes.JacquardBlockTransitionEnd (no such sub type here) */ };
			// Instead of triggering an extra KeyUpdate for empty string, we have to temporarily disable the event.
			JacquardBlockEndKnittingActionSelectorViewModel.SetFolderId(ConstantId.JacquardBlockTransitionEndFolderId, initial: false, unblockFolderSelectionAfterUpdate: true);
			JacquardBlockEndKnittingActionSelectorViewModel.KeyOrId = PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockEndKe;
			JacquardBlockEndKnittingActionSelectorViewModel.VisibleRootId = ConstantId.JacquardBlockTransitionEndFolderId;
		}
	}
}
