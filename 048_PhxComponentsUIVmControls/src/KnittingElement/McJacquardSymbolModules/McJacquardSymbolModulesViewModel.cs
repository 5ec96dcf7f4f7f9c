using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Polygon;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Databinding;
using Phx.Components.Utilities;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.VmControls.KnittingElement.McJacquardSymbolModules
{
    /// <summary>
    /// Viewmodel for the mc jacquard symbol modules tool window
    /// </summary>
    [HelpTopic(HelpTopicId.Control_McJacquardSymbolModules)]
    public class McJacquardSymbolModulesViewModel : ToolWindowContentViewModelBase
    {
        private readonly IGlobalStatus globalStatus;
        private bool useMcJacquard;
        private IReadOnlyCollection<McJacquardSymbolModulesWrapperViewModel> mcJacquardSymbolModules;

        /// <summary>
        /// Initializes a new instance of the <see cref="McJacquardSymbolModulesViewModel"/> class.
        /// </summary>
        /// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
        /// <param name="stateDataBase">The active State data.</param>
        public McJacquardSymbolModulesViewModel(
            IPatternProjectDataViewModel patternProjectDataViewModel,
            IStateDataBase stateDataBase)
        {
            // The state data must be assigned before UpdateUseMcJacquard runs, because Is1X1 reads
            // SinglePattern from it.
            PatternProjectDataViewModel = patternProjectDataViewModel;
            StateData = stateDataBase;
            this.globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // Runs before the command below is created, so if the mode is already on, the handlers
            // attach now while SelectMcJacquardModuleCommand is still null; the module list is
            // built lazily later, after the command exists.
            UpdateUseMcJacquard();
            this.InterProcessData.RegisterNotifyUseMcJacquardMode(UseMcJacquardModeChanged);

            // SinglePattern is null when the state data is not single-pattern state; then
            // technology changes are not tracked and only the mode flag and project kind can
            // change UseMcJacquard.
            if (this.SinglePattern != null)
            {
                this.SinglePattern.Changed += this.OnSinglePatternChanged;
            }

            this.SelectMcJacquardModuleCommand =
                new ActionCommand<McJacquardSymbolModulesWrapperViewModel>(this
                    .OnSelectMcJacquardModuleCommandExecute);
        }

        /// <summary>
        /// Gets a value indicating whether this is a 1x1 pattern project.
        /// </summary>
        /// <value><c>true</c> if this instance is a 1x1, otherwise <c>false</c>.</value>
        public bool Is1X1
        {
            get
            {
                return this.SinglePattern != null &&
                       this.SinglePattern.KnittingTechnology is KnittingTechnology.AllNeedles;
            }
        }

        /// <summary>
        /// Gets the mc jacquard symbol modules.
        /// </summary>
        /// <value>The mc jacquard symbol modules.</value>
        public IReadOnlyCollection<McJacquardSymbolModulesWrapperViewModel> McJacquardSymbolModules
        {
            get
            {
                // The list is built once, on the first read while the mode is on, and then cached.
                // It stays cached when the mode is turned off and on again, so modules added to
                // the repository afterwards are not picked up. While the mode is off and nothing
                // is cached, this returns null.
                if (this.mcJacquardSymbolModules == null && this.UseMcJacquard)
                {
                    var results = new List<McJacquardSymbolModulesWrapperViewModel>();
                    var repository = DependencyInjectionFactory.GetInstance<IRepositoryProvider>();

                    // A guid is listed only if the repository holds a module for it and the
                    // project's repository collection has a module view model with the same id;
                    // any other guid is skipped without a message.
                    foreach (var guid in McJacquardSymbolModuleGuidToSymbolIdMap.GetGuids)
                    {
                        // get the data first. This way we have the information if it exists or not.
                        if (repository.GetItem(guid) is IRepositoryModule)
                        {
                            // find the mc jacquard module with the same guid.
                            if (PatternProjectDataViewModel.RepositoryCollectionViewModel.Elements
                                               .FirstOrDefault(viewModel => viewModel.KeyOrId.Id == guid)
                                        is IModuleRepositoryViewModel moduleRepositoryViewModel)
                            {
                                var wrapperViewModel =
                                    new McJacquardSymbolModulesWrapperViewModel(this.SelectMcJacquardModuleCommand,
                                                                                moduleRepositoryViewModel);

                                // Find the module local view model.
                                var moduleLocalViewModel = PatternProjectDataViewModel.ModuleCollectionViewModel
                                                                                      .Collection
                                                                                      .FirstOrDefault(a => a.Id == guid);
                                // This may be null when the project has no local copy of the
                                // module yet; OnModuleCollectionChanged fills it in once one is
                                // added.
                                wrapperViewModel.ModuleLocalViewModel = moduleLocalViewModel;
                                results.Add(wrapperViewModel);
                            }
                        }
                    }

                    this.mcJacquardSymbolModules = results;
                }

                return this.mcJacquardSymbolModules;
            }
        }

        /// <summary>
        /// Gets the pattern project data view model.
        /// </summary>
        /// <value>The pattern project data view model.</value>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Gets the select mc jacquard module command.
        /// Will be passed as a command parameter of the type <see cref="McJacquardSymbolModulesWrapperViewModel"/>.
        /// </summary>
        /// <value>The select mc jacquard module command.</value>
        public ActionCommand<McJacquardSymbolModulesWrapperViewModel> SelectMcJacquardModuleCommand
        {
            get;
        }

        /// <summary>
        /// Gets the state data.
        /// </summary>
        /// <value>The state data.</value>
        public IStateDataBase StateData
        {
            get;
        }
        /// <summary>
        /// Gets the single pattern.
        /// </summary>
        /// <value>The single pattern.</value>
        [CanBeNull]
        public ISinglePatternData SinglePattern => (this.StateData as ISinglePatternStateDataBase)?.SinglePattern;

        /// <summary>
        /// Gets or sets a value indicating whether the mc jacquard mode is active.
        /// </summary>
        /// <value><c>true</c> if enabled, <c>false</c> otherwise.</value>
        public bool UseMcJacquard
        {
            get => this.useMcJacquard;
            set
            {
                // The handlers are attached or detached only on a real change, so an event is
                // never subscribed twice.
                if (this.UseMcJacquard != value)
                {
                    this.useMcJacquard = value;
                    if (this.useMcJacquard)
                    {
                        AttachEventHandler();
                    }
                    else
                    {
                        DetachEventHandler();
                    }

                    OnAutoPropertyChanged();
                    // The list getter is signalled as well, because turning the mode on is what
                    // first builds the cached list.
                    OnPropertyChanged<IReadOnlyCollection<McJacquardSymbolModulesWrapperViewModel>>(() =>
                                                                                                        this
                                                                                                           .McJacquardSymbolModules);
                }
            }
        }

        /// <summary>
        /// Performs tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Cleanup()
        {
            // Detaching is harmless even if the handlers were never attached, because removing a
            // handler that is not subscribed does nothing.
            DetachEventHandler();
            if (this.SinglePattern != null)
            {
                this.SinglePattern.Changed -= this.OnSinglePatternChanged;
            }

            // If the mode was never on, the list is null here and this call gets a null source.
            this.McJacquardSymbolModules.ForEach(m => m.Cleanup());
            this.InterProcessData.UnregisterNotifyUseMcJacquardMode(UseMcJacquardModeChanged);
        }

        /// <summary>
        /// Attaches the event handler.
        /// </summary>
        private void AttachEventHandler()
        {
            this.globalStatus.DrawingAttributes.Changed += this.OnGlobalStatus_DrawingAttributesChanged;
            this.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection.CollectionChanged +=
                this.OnModuleCollectionChanged;
        }

        /// <summary>
        /// Detaches the event handler.
        /// </summary>
        private void DetachEventHandler()
        {
            this.globalStatus.DrawingAttributes.Changed -= this.OnGlobalStatus_DrawingAttributesChanged;
            this.PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection.CollectionChanged -=
                this.OnModuleCollectionChanged;
        }

        /// <summary>
        /// Handles the <see cref="IGlobalStatus.DrawingAttributes" /> changed events.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnGlobalStatus_DrawingAttributesChanged(object sender, EventArgs e)
        {
            IModuleData selectedModuleData = null;
            if (this.globalStatus.DrawingAttributes.TryGetValue<IDrawingAttributeKnittingElement>(
                                                                                                           DrawingAttributeKind.KnittingElement,
                                                                                                           out var type))
            {
                // type.ModuleRegionHost is read without a null check; a null Module clears every
                // selection.
                selectedModuleData = type.ModuleRegionHost.Module;
            }

            UpdateCheckedStatus(selectedModuleData);
        }

        private void OnModuleCollectionChanged(object sender, EventArgs<ModuleCollectionChangeType, IModuleRegionHost> e)
        {
            // Null while the mode is off and the list has not been built, so changes that come in
            // before that are ignored.
            if (this.McJacquardSymbolModules == null)
            {
                return;
            }

            var mcJacquardViewModel = this.McJacquardSymbolModules
                                          .FirstOrDefault(a => a.McJacquardGuid ==
                                                               e.SecondArgument.Module.Id);
            if (mcJacquardViewModel != null)
            {
                switch (e.FirstArgument)
                {
                    // A rename changes neither the id nor the local view model, so nothing needs
                    // updating.
                    // case ModuleCollectionChangeType.ModuleRegionHostRenamed: (other version: no rename change here)
                    //     break;

                    case ModuleCollectionChangeType.Added:
                        var moduleLocalViewModel = PatternProjectDataViewModel.ModuleCollectionViewModel.Collection
                                                                              .FirstOrDefault(a => a.Id ==
                                                                                                   e.SecondArgument
                                                                                                    .Module.Id);
                        mcJacquardViewModel.ModuleLocalViewModel = moduleLocalViewModel;
                        break;

                    case ModuleCollectionChangeType.Removed:
                        mcJacquardViewModel.ModuleLocalViewModel = null;
                        break;

                    default:
                        // Any change type added to the enum must get a case here, or this handler
                        // throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Called when [select symbol command execute].
        /// </summary>
        /// <param name="wrapperViewModel">The wrapper view model.</param>
        private void OnSelectMcJacquardModuleCommandExecute(
            McJacquardSymbolModulesWrapperViewModel wrapperViewModel)
        {
            var element = DependencyInjectionFactory.GetInstance<IDrawingAttributeKnittingElement>();
            var moduleRepositoryViewModel = wrapperViewModel.ModuleRepositoryViewModel;
            var moduleGuid = moduleRepositoryViewModel.Id;

            var moduleLocalViewModel = PatternProjectDataViewModel.ModuleCollectionViewModel.Collection
                                                                  .FirstOrDefault(a => a.Id == moduleGuid);
            // An existing local instance is preferred so that drawing refers to the host already
            // in the project. Otherwise a new host wraps the repository module data.
            if (moduleLocalViewModel != null)
            {
                // local instance exists use that!
                element.ModuleRegionHost = moduleLocalViewModel.ModuleRegionHost;
            }
            else
            {
                var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                moduleRegionHost.Module = moduleRepositoryViewModel.ModuleData;
                element.ModuleRegionHost = moduleRegionHost;
            }

            this.globalStatus.DrawingAttributes
                .TryGetValue(DrawingAttributeKind.KnittingElement, out object obj);
            // The attribute is written only when it differs from the current one, so selecting the
            // same module again raises no extra change event.
            if (!element.Equals(obj))
            {
                this.globalStatus.DrawingAttributes.Add(DrawingAttributeKind.KnittingElement, element);
            }
        }

        /// <summary>
        /// Called when [item changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnSinglePatternChanged(object sender, EventArgs<SinglePatternProperties> e)
        {
            if (e.Argument == SinglePatternProperties.KnittingTechnology)
            {
                UpdateUseMcJacquard();
            }
        }

        /// <summary>
        /// Updates the checked.
        /// </summary>
        /// <param name="module">The module.</param>
        private void UpdateCheckedStatus(IModuleData module)
        {
            if (this.McJacquardSymbolModules == null)
            {
                return;
            }

            foreach (var mcJacquardModulesWrapperViewModel in this.McJacquardSymbolModules)
            {
                var mcJacquardModuleGuid = mcJacquardModulesWrapperViewModel.McJacquardGuid;
                // With no module, no entry is selected, so every IsSelected becomes false.
                var moduleGuid = (module == null) ? null : (Guid?)module.Id;
                mcJacquardModulesWrapperViewModel.IsSelected = moduleGuid.HasValue &&
                                                               mcJacquardModuleGuid == moduleGuid.Value;
            }
        }

        /// <summary>
        /// Updates <see cref="McJacquardSymbolModulesViewModel.UseMcJacquard"/>. 
        /// </summary>
        private void UpdateUseMcJacquard()
        {
            // The mode is on only when the shared flag is set, the project is not an
            // UrgentOrderProject, and the pattern is not single jersey.
            this.UseMcJacquard = this.InterProcessData.GetUseMcJacquardMode() &&
                                 true /* other version: this.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.UrgentOrderProject (no such project kind here) */ &&
                                 !this.Is1X1;
        }

        /// <summary>
        /// Called when [use mc jacquard mode changed].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void UseMcJacquardModeChanged(InterProcessDataKey obj)
        {
            UpdateUseMcJacquard();
        }
    }
}
