using System;
using System.Diagnostics;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.VmControls.KnittingElement.McJacquardSymbolModules
{
    /// <summary>
    /// Wrapper for one single mc jacquard symbol module.
    /// </summary>
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
    public class McJacquardSymbolModulesWrapperViewModel : ViewModelBase
    {
        private bool isSelected;
        private bool isUsed;
        private IModuleRepositoryViewModel moduleRepositoryViewModel;
        private IModuleLocalViewModel moduleLocalViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="McJacquardSymbolModulesWrapperViewModel" /> class.
        /// </summary>
        /// <param name="selectSymbolCommand">The select symbol command.</param>
        /// <param name="moduleRepositoryViewModel">The module repository view model.</param>
        public McJacquardSymbolModulesWrapperViewModel(
            ActionCommand<McJacquardSymbolModulesWrapperViewModel> selectSymbolCommand,
            [NotNull] IModuleRepositoryViewModel moduleRepositoryViewModel)
        {
            // The command is shared with the parent view model; the item view passes this wrapper
            // as its parameter.
            this.SelectMcJacquardSymbolModuleCommand = selectSymbolCommand;
            this.ModuleRepositoryViewModel = moduleRepositoryViewModel;
        }

        /// <summary>
        /// Gets the debugger display.
        /// </summary>
        /// <value>The debugger display.</value>
        public string DebuggerDisplay =>
            $"{nameof(McJacquardSymbolModulesWrapperViewModel)} {nameof(this.ModuleRepositoryViewModel)} : {this.ModuleRepositoryViewModel}";

        /// <summary>
        /// Gets the display text.
        /// </summary>
        /// <value>The display text.</value>
        public string DisplayText => $"MC-Jacquard: \"{ModuleRepositoryViewModel?.Name}\"";

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                if (this.IsSelected != value)
                {
                    this.isSelected = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is used.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is used; otherwise, <c>false</c>.
        /// </value>
        public bool IsUsed
        {
            get => this.isUsed;
            set
            {
                if (this.IsUsed != value)
                {
                    this.isUsed = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the module local view model.
        /// </summary>
        /// <value>The module local view model.</value>
        public IModuleLocalViewModel ModuleLocalViewModel
        {
            get => this.moduleLocalViewModel;
            set
            {
                // The handler is moved from the old instance to the new one, so a wrapper listens
                // to at most one local view model at a time. IsUsed is not reset here and keeps
                // its last value until the next IsUsedChanged event, even after the value is set
                // to null.
                if (this.moduleLocalViewModel != null)
                {
                    this.moduleLocalViewModel.IsUsedChanged -= this.OnModuleLocalViewModelIsUsedChanged;
                }

                this.moduleLocalViewModel = value;
                if (this.moduleLocalViewModel != null)
                {
                    this.moduleLocalViewModel.IsUsedChanged += this.OnModuleLocalViewModelIsUsedChanged;
                }

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the mc jacquard guid.
        /// </summary>
        /// <value>The mc jacquard guid.</value>
        public Guid McJacquardGuid => this.ModuleRepositoryViewModel.Id;

        /// <summary>
        /// Gets the mc jacquard module.
        /// </summary>
        /// <value>The mc jacquard module.</value>
        public IModuleData McJacquardModule => this.ModuleRepositoryViewModel.ModuleData;

        /// <summary>
        /// Gets or the module repository view model.
        /// </summary>
        /// <value>The module repository view model.</value>
        public IModuleRepositoryViewModel ModuleRepositoryViewModel
        {
            get => this.moduleRepositoryViewModel;
            internal set
            {
                this.moduleRepositoryViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the select mc jacquard symbol module command.
        /// </summary>
        /// <value>The select mc jacquard symbol module command.</value>
        public ActionCommand<McJacquardSymbolModulesWrapperViewModel> SelectMcJacquardSymbolModuleCommand
        {
            get;
        }

        /// <summary>
        /// Performs tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Cleanup()
        {
            // Only the event link needs removing; the local view model itself belongs to the
            // module collection.
            if (this.moduleLocalViewModel != null)
            {
                this.moduleLocalViewModel.IsUsedChanged -= this.OnModuleLocalViewModelIsUsedChanged;
            }

            base.Cleanup();
        }

        /// <summary>
        /// Handles the <see cref="IModuleLocalViewModel.IsUsedChanged" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnModuleLocalViewModelIsUsedChanged(object sender, EventArgs<bool> e)
        {
            // A late event from a local view model that has already been replaced is ignored, so
            // only the current instance can set IsUsed.
            if (ReferenceEquals(sender, this.ModuleLocalViewModel))
            {
                this.IsUsed = e.Argument;
            }
        }
    }
}
