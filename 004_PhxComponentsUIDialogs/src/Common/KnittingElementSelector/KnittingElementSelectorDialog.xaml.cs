using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.LayoutManagement;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.KnittingElementSelector
{
    /// <summary>
    /// Interaction logic for KnittingElementSelectorDialog.xaml
    /// </summary>
    public partial class KnittingElementSelectorDialog : DialogBase, IKnittingElementSelectorDialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KnittingElementSelectorDialog"/> class.
        /// </summary>
        public KnittingElementSelectorDialog()
        {
            // KnittingActionSelector stays null until Init runs. Every forwarding member of this
            // dialog throws a NullReferenceException if used before Init.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show  pattern elements].
        /// </summary>
        /// <value><c>true</c> if [show pattern elements]; otherwise, <c>false</c>.</value>
        public bool ShowPatternElements
        {
            get
            {
                // Each option is held only by the selector. The dialog keeps no copy, so a new
                // selector from Init starts without them.
                return this.KnittingActionSelector.ShowPatternElements;
            }

            set
            {
                this.KnittingActionSelector.ShowPatternElements = value;
            }
        }

        /// <summary>
        /// Shows the color arrangements.
        /// </summary>
        public bool ShowColorArrangements
        {
            get
            {
                return this.KnittingActionSelector.ShowColorArrangements;
            }

            set
            {
                this.KnittingActionSelector.ShowColorArrangements = value;
            }
        }

        /// <summary>
        /// Gets or sets the allowed knitting element sub types.
        /// </summary>
        /// <value>
        /// The allowed sub types.
        /// </value>
        public IList<ModuleSubTypes> AllowedKnittingElementSubTypes
        {
            get
            {
                return this.KnittingActionSelector.AllowedKnittingElementSubTypes;
            }

            set
            {
                this.KnittingActionSelector.AllowedKnittingElementSubTypes = value;
            }
        }

        /// <summary>
        /// Gets or sets the allowed knitting element types.
        /// </summary>
        /// <value>
        /// The allowed knitting element types.
        /// </value>
        public IList<ModuleTypes> AllowedKnittingElementTypes
        {
            get
            {
                return this.KnittingActionSelector.AllowedKnittingElementTypes;
            }

            set
            {
                this.KnittingActionSelector.AllowedKnittingElementTypes = value;
            }
        }

        /// <summary>
        /// Gets or sets the current folder path.
        /// </summary>
        /// <value>
        /// The current folder path.
        /// </value>
        public string CurrentFolderPath
        {
            get
            {
                return this.KnittingActionSelector.CurrentFolderPath;
            }

            set
            {
                this.KnittingActionSelector.CurrentFolderPath = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [do filter by used].
        /// </summary>
        /// <value><c>true</c> if [do filter by used]; otherwise, <c>false</c>.</value>
        public bool DoFilterLocalKnittingElementsByUsed
        {
            get
            {
                // This flag lives on the selector's combo box helper, not on the selector itself.
                return this.KnittingActionSelector.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DoFilterLocalKnittingElementsByUsed;
            }

            set
            {
                this.KnittingActionSelector.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.DoFilterLocalKnittingElementsByUsed = value;
            }
        }

        /// <summary>
        /// Gets or sets the current folder.
        /// </summary>
        public Guid FolderId
        {
            get
            {
                return this.KnittingActionSelector.FolderId;
            }

            set
            {
                // Writing goes through SetFolderId with fixed arguments, while reading uses the
                // FolderId property.
                this.KnittingActionSelector.SetFolderId(value, true, false);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is IsAutomaticAllowed.
        /// </summary>
        public bool IsAutomaticAllowed
        {
            get
            {
                return this.KnittingActionSelector.IsAutomaticAllowed;
            }

            set
            {
                this.KnittingActionSelector.IsAutomaticAllowed = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is breadcrumb visible.
        /// Determines weather the breadcrumb in the popup should be displayed everytime.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is breadcrumb visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsBreadcrumbVisible
        {
            get
            {
                return this.KnittingActionSelector.IsBreadcrumbVisible;
            }

            set
            {
                this.KnittingActionSelector.IsBreadcrumbVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show local elements].
        /// </summary>
        /// <value><c>true</c> if [show local elements]; otherwise, <c>false</c>.</value>
        public bool ShowLocalElements
        {
            get
            {
                return this.KnittingActionSelector.ShowLocalElements;
            }

            set
            {
                this.KnittingActionSelector.ShowLocalElements = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is knitting element from data base.
        /// </summary>
        public bool IsKnittingElementFromDataBase
        {
            get
            {
                return this.KnittingActionSelector.IsKnittingElementFromDataBase;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is pattern element selected.
        /// </summary>
        public bool IsPatternElementSelected
        {
            get
            {
                // No selection counts as neither a pattern element nor a colour arrangement.
                var knittingActionSelectionItemViewModel = this.KnittingActionSelector.SelectedKnittingActionItemViewModel;

                if (knittingActionSelectionItemViewModel == null)
                {
                    return false;
                }

                // Checks only the item type; the selected item's KeyOrId may still be empty.
                return knittingActionSelectionItemViewModel.Type == KnittingActionSelectionItemType.PatternElement;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is color arrangement selected.
        /// </summary>
        public bool IsColorArrangementSelected
        {
            get
            {
                var knittingActionSelectionItemViewModel = this.KnittingActionSelector.SelectedKnittingActionItemViewModel;

                if (knittingActionSelectionItemViewModel == null)
                {
                    return false;
                }
                return knittingActionSelectionItemViewModel.Type == KnittingActionSelectionItemType.ColorArrangement;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a pattern element is selected initially.
        /// </summary>
        public bool IsPatternElementSelectedInitially
        {
            get
            {
                return this.KnittingActionSelector.IsPatternElementSelectedInitially;
            }

            set
            {
                this.KnittingActionSelector.IsPatternElementSelectedInitially = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a color arrangement is selected initially.
        /// </summary>
        public bool IsColorArrangementSelectedInitially
        {
            get
            {
                return this.KnittingActionSelector.IsColorArrangementSelectedInitially;
            }

            set
            {
                this.KnittingActionSelector.IsColorArrangementSelectedInitially = value;
            }
        }

        /// <summary>
        /// Gets or sets the key or id.
        /// </summary>
        /// <value>The key or id.</value>
        public UnionKeKeyOrId? KeyOrId
        {
            get
            {
                return this.KnittingActionSelector.KeyOrId;
            }

            set
            {
                this.KnittingActionSelector.KeyOrId = value;
            }
        }

        /// <summary>
        /// Gets the KnittingActionSelector.
        /// </summary>
        public KnittingActionSelectorViewModel KnittingActionSelector { get; private set; }

        /// <summary>
        /// Gets or sets the id of last data base folder the user was located at.
        /// </summary>
        /// <value>
        /// The id of last data base folder the user was located at.
        /// </value>
        public Guid LastDataBaseFolder
        {
            get
            {
                return this.KnittingActionSelector.LastDataBaseFolder;
            }

            set
            {
                this.KnittingActionSelector.LastDataBaseFolder = value;
            }
        }

        /// <summary>
        /// Get or sets whether the empty entry should be shown
        /// </summary>
        public bool ShowEmptyEntry
        {
            get
            {
                // Stored on the combo box helper, like DoFilterLocalKnittingElementsByUsed.
                return this.KnittingActionSelector.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowEmptyEntry;
            }

            set
            {
                this.KnittingActionSelector.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper.ShowEmptyEntry = value;
            }
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public FrameworkElement View
        {
            // The getter always returns null.
            get { return null; }
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public KnittingElementSelectorDialogViewModel ViewModel
        {
            // Null when the DataContext is not a KnittingElementSelectorDialogViewModel.
            get { return this.DataContext as KnittingElementSelectorDialogViewModel; }
        }

        /// <summary>
        /// Gets or sets the visible root id.
        /// </summary>
        /// <value>
        /// The visible root id.
        /// </value>
        public Guid VisibleRootId
        {
            get
            {
                return KnittingActionSelector.VisibleRootId;
            }

            set
            {
                KnittingActionSelector.VisibleRootId = value;
            }
        }

        /// <summary>
        /// Occurs when [selection changed].
        /// </summary>
        public event EventHandler<UnionKeKeyOrId?> SelectionChanged
        {
            // Handlers attach to the selector that exists at subscription time. If Init later
            // replaces the selector, they stay on the old instance and removing them has no effect
            // on the new one.
            add
            {
                this.KnittingActionSelector.SelectionChanged += value;
            }

            remove
            {
                this.KnittingActionSelector.SelectionChanged -= value;
            }
        }

        /// <summary>
        /// Loads the folder.
        /// </summary>
        public void LoadFolder()
        {
            // Calls into the selector created by Init.
            this.KnittingActionSelector.LoadFolder();
        }

        /// <summary>
        /// Initializes the specified pattern project data view model.
        /// </summary>
        /// <param name="patternProjectDataViewModel">The pattern project data view model.</param>
        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // Each call creates a new selector, discarding options set earlier through the
            // forwarding properties and any SelectionChanged subscriptions. Set options and
            // subscribe after Init.
            KnittingActionSelector = new KnittingActionSelectorViewModel(patternProjectDataViewModel);
        }
    }
}
