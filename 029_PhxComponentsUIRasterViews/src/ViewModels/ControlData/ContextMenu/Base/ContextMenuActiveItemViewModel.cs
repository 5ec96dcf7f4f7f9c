using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    /// <summary>
    ///   Represents an active list item that has the form of a VM.
    /// </summary>
    public class ContextMenuActiveItemViewModel : ContextMenuItemBaseViewModel
    {
        /// <summary>
        /// The command setters compare by reference, so assigning the same instance raises no
        /// change notification, while a different but equal instance does.
        /// </summary>
        private ActionCommand      additionalCommand;
        private string             additionalCommandIconResource;
        private ActionCommand      contextMenuCdDefaultAreaActiveItemCommand;
        private ActionCommand      contextMenuCdAreaActiveItemCommand;
        /// <summary>
        /// Items start enabled and stay so until a caller sets this to false.
        /// </summary>
        private bool               isEnabled = true;

        /// <summary>
        /// Gets or sets the additional command.
        /// </summary>
        public ActionCommand AdditionalCommand
        {
            get
            {
                return this.additionalCommand;
            }
            set
            {
                if (!ReferenceEquals(this.additionalCommand, value))
                {
                    this.additionalCommand = value;
                    this.OnAutoPropertyChanged("AdditionalCommand");
                }
            }
        }

        /// <summary>
        ///   Gets the icon for the additional command.
        /// </summary>
        public System.Windows.Media.Brush AdditionalCommandIcon
        {
            get
            {
                // A new brush is loaded on every read. A null or empty resource name falls back to
                // the Dummy16 resource rather than giving no icon.
                return (!string.IsNullOrEmpty(this.additionalCommandIconResource))
                           ? ImageLibrary.LoadDrawingBrush(this.additionalCommandIconResource, false)
                           : ImageLibrary.LoadDrawingBrush("Dummy16", false);
            }
        }

        /// <summary>
        /// Gets or sets the additional command icon resource.
        /// </summary>
        public string AdditionalCommandIconResource
        {
            get
            {
                return this.additionalCommandIconResource;
            }
            set
            {
                if (this.additionalCommandIconResource != value)
                {
                    this.additionalCommandIconResource = value;
                    this.OnAutoPropertyChanged("AdditionalCommandIconResource");
                    // AdditionalCommandIcon has no backing field and is computed from this
                    // resource, so its change must be raised here too. Otherwise bound icons keep
                    // showing the old brush.
                    this.OnPropertyChanged(() => this.AdditionalCommandIcon);
                }
            }
        }

        /// <summary>
        /// Gets or sets the context menu command for a default area action.
        /// </summary>
        public ActionCommand ContextMenuCdDefaultAreaActiveItemCommand
        {
            get
            {
                return this.contextMenuCdDefaultAreaActiveItemCommand;
            }
            set
            {
                if (!ReferenceEquals(this.contextMenuCdDefaultAreaActiveItemCommand, value))
                {
                    this.contextMenuCdDefaultAreaActiveItemCommand = value;
                    this.OnAutoPropertyChanged("ContextMenuCdDefaultAreaActiveItemCommand");
                }
            }
        }

        /// <summary>
        /// Gets or sets ContextMenuCdAreaActiveItemCommand.
        /// </summary>
        public ActionCommand ContextMenuCdAreaActiveItemCommand
        {
            get
            {
                return this.contextMenuCdAreaActiveItemCommand;
            }
            set
            {
                if (!ReferenceEquals(this.contextMenuCdAreaActiveItemCommand, value))
                {
                    this.contextMenuCdAreaActiveItemCommand = value;
                    this.OnAutoPropertyChanged("ContextMenuCdAreaActiveItemCommand");
                }
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.OnAutoPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Defaults to false, so items are treated as row-relevant unless set otherwise.
        /// </summary>
        private bool isGlobalState = false;

        /// <summary>
        /// Gets or sets a value indicating whether is global state (true), so, the control data rows are not relevant (false).
        /// </summary>
        public bool IsGlobalState
        {
            get { return this.isGlobalState; }
            set
            {
                if (this.isGlobalState != value)
                {
                    this.isGlobalState = value;
                    this.OnAutoPropertyChanged("IsGlobalState");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is row dependent.
        /// </summary>
        public bool IsRowDependent { get; set; }
    }
}
