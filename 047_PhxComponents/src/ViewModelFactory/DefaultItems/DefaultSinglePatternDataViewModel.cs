using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.KnitProgramm;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCombinationRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    /// <summary>
    /// Instance of <see cref="ISinglePatternData" />.
    /// </summary>
    public class DefaultSinglePatternDataViewModel : BindingBase, ISinglePatternDataViewModel
    {
        #region fields
        /// <summary>
        /// Backing field for HasDocumentFocus. Its setter is the only one here that raises a change
        /// notification.
        /// </summary>
        private bool hasDocumentFocus;
        /// <summary>
        /// Backing field for HasDocumentSelection. Like HasDocumentFocus, it notifies bindings when
        /// it changes.
        /// </summary>
        private bool hasDocumentSelection;
        #endregion

        #region methods
        /// <summary>
        /// This method is called on language change.
        /// It provides a general method to take other actions.
        /// </summary>
        public void OnLanguageChanged()
        {
            // don't call base or other change language notification will be called
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IStartData StartData
        {
            // Most properties in this class are plain auto-properties without change notification.
            // Bound screens see the value at first read and do not see later assignments.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IConfigurationData Configuration
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IConfigurationDataViewModel ConfigurationDataViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IDesignStateData DesignState
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public int DesignStateNeedles
        {
            // The needle and row counts default to zero, so bound views show an empty design size
            // until they are set.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public int DesignStateVisualRows
        {
            get;
            set;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public IExpandedStateViewModel ExpandedStateViewModel
        {
            get
            {
                // Always null, so callers must handle a missing expanded state view model.
                return null;
            }
        }

        /// <summary>
        /// Creates partly expanded state including used symbols.
        /// </summary>
        /// <param name="expandedStateData">Current state.</param>
        /// <returns>Partly expanded state or null if ExpandedStateData is not avaible.</returns>
        public IExpandedStateViewModel CreatePartlyExpandedStateDataViewModel(IExpandedStateData expandedStateData)
        {
            // Returns null whatever state is passed, which matches the documented case where no
            // expanded state is available.
            return null;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IExpandedStateData ExpandedState
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ITechnicStateViewModel TechnicStateViewModel { get; set; }

        /// <summary>
        /// Is true if the single pattern has a technic state else false.
        /// </summary>
        public bool HasTechnicState
        {
            get;
            set;
        }

        /// <summary>
        /// Checks if technic state has validation messages of level Error.
        /// </summary>
        public bool HasTechnicStateErrorInProcess
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool IsMasterSetup
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool IsTechnicStateModifiedByUser
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool IsTechnicStateOutOfDate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public Key16 Key
        {
            get;
            set;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public IKnitProgramData KnitProgram
        {
            // Despite the summary, this property has a setter.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IKnitProgramDataViewModel KnitProgramDataViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public KnittingTechnology KnittingTechnology
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public Validator NameValidation { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public int NumberOfPiecesToKnit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IOrderDataViewModel OrderDataViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ReadOnlyObservableCollection<IPendingFormDataViewModel> PendingFormCollection
        {
            // The collection is null until assigned, so bindings get no items rather than an empty
            // list.
            get;
            set;
        }

        /// <summary>
        /// Computes a distinct list of all pending form data views and returns the form pieces as key alongside an int value representing the total amount of pending forms inside this collection.
        /// </summary>
        public Dictionary<IPendingFormDataViewModel, int> DistinctPendingFormCollection
        {
            get
            {
                // Always null; there is no distinct pending-form map to enumerate.
                return null;
            }
        }

        /// <summary>
        /// A list with all <see cref="IPendingFormData"/> of a single pattern.
        /// - Used for reading and casting a serialized user defined type parameter node.
        /// - Used when old design are cloned.
        /// </summary>
        public IEnumerable<IPendingFormData> PendingForms { get; set; }

        /// <summary>
        /// Determines whether the Single Pattern has PendingForm data inside the file
        /// </summary>
        public bool HasPendingForms
        {
            // Get-only with no initializer, so it is always false.
            get;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public UnionKeKeyOrId PickingUpElementKeyOrId { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public TimeSpan? Runtime { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ISinglePatternData SinglePattern
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ushort SortIndexInOrder { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IStartDataRefViewModel StartDataViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the messages of the technical processing.
        /// </summary>
        public EvidenceMessage[] TechnicalProcessingMessages { get; set; }

        /// <summary>
        /// Gets or sets the workflow of the technical processing.
        /// </summary>
        public XElement TechnicalProcessingWorkflow { get; set; }

        /// <summary>
        /// Gets or sets the name of the current processing unit of the technical processing workflow.
        /// </summary>
        public string TechnicalProcessingWorkflowCurrentPUName { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ITechnicStateData TechnicState { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public int TechnicStateNeedles
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public int TechnicStateVisualRows
        {
            get;
            set;
        }

        /// <summary>
        /// Gets value of current instance.
        /// </summary>
        public IYarnConsumptionData YarnConsumption
        {
            // Get-only with no initializer, so it is always null.
            get;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IYcStateData YcState { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public Key16 GroupKey
        {
            get
            {
                // Always the default key and cannot be set, so every instance reports the same
                // group key.
                return default(Key16);
            }
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public int SortIndexInGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether or not the raster form is active.
        /// </summary>
        public bool IsRasterFormActive
        {
            // Get-only, so it is always false.
            get;
        }

        /// <summary>
        /// Property that stores the index inside the collection of ALL single patterns, regardless of which group they are located in.
        /// The main purpose of this index is so that the order of single-pattern elements inside the whole web client is consistent.
        /// This property only gets filled when the BasketViewModel is initialized.
        /// </summary>
        public decimal AllSinglePatternSortIndex { get; set; }

        /// <summary>
        /// The value of the current instance.
        /// </summary>
        public ITableItemRefSinglePatternGroup GroupItem { get; }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public ITableColorCombinationViewModel TableColorCombinationViewModel
        {
            // All table view model getters below are get-only with no initializer and always
            // return null.
            get;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public ITableFormBorderColorViewModel TableFormBorderColorViewModel
        {
            get;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public ITableFormMarksViewModel TableFormMarksViewModel
        {
            get;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public ITableFormPieceViewModel TableFormPieceViewModel
        {
            get;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool IsCurrent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets if a document is active.
        /// </summary>
        public bool HasDocumentFocus
        {
            get
            {
                return hasDocumentFocus;
            }

            set
            {
                // Comparing through the getter first means a repeated assignment of the same value
                // raises no notification.
                if (HasDocumentFocus != value)
                {
                    hasDocumentFocus = value;
                    // The notification is raised after the field is updated, so handlers that read
                    // the property see the new value.
                    OnAutoPropertyChanged("HasDocumentFocus");
                }
            }
        }

        /// <summary>
        /// Gets or sets if the state of the document has changed.
        /// </summary>
        public bool HasDocumentSelection
        {
            get
            {
                return hasDocumentSelection;
            }

            set
            {
                // Same pattern as HasDocumentFocus: the field is stored and the notification
                // raised only on a real change.
                if (HasDocumentSelection != value)
                {
                    hasDocumentSelection = value;
                    OnAutoPropertyChanged("HasDocumentSelection");
                }
            }
        }

        /// <summary>
        /// Gets or sets if a document is open.
        /// </summary>
        public bool HasDocumentOpen { get; set; }

        /// <summary>
        /// Sets <see cref="HasDocumentFocus" />.
        /// </summary>
        /// <param name="value">If true <see cref="HasDocumentFocus" /> will be true else false.</param>
        public void SetDocumentFocus(bool value)
        {
            // Routes through the property so the change notification is raised.
            HasDocumentFocus = value;
        }

        /// <summary>
        /// Sets <see cref="HasDocumentOpen" />.
        /// </summary>
        /// <param name="value">If true <see cref="HasDocumentOpen" /> will be true else false.</param>
        public void SetDocumentOpen(bool value)
        {
        }

        /// <summary>
        /// Sets <see cref="HasDocumentSelection" />.
        /// </summary>
        /// <param name="value">If true <see cref="HasDocumentSelection" /> will be true else false.</param>
        public void SetDocumentSelection(bool value)
        {
            // Routes through the property so the change notification is raised.
            HasDocumentSelection = value;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IThumbnailViewModel DesignThumbnail { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IThumbnailViewModel TechnicThumbnail { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IKnittingTechnologyItemViewModel KnittingTechnologyViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets value of current instance.
        /// </summary>
        public string DisplayNameWithGroup
        {
            get;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public Key16 StitchDensityKey
        {
            get;
            set;
        }

        /// <summary>
        /// Id used for clone items on paste as same item.
        /// </summary>
        public System.Guid ExpandedStateId { get; set; }

        /// <summary>
        /// Id used for clone items on paste as same item.
        /// </summary>
        public System.Guid TechnicStateId { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public IDesignStateViewModel DesignStateViewModel { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public string SintralName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public Validator SintralNameValidation
        {
            // Get-only, so it is always null. Callers must not assume a validator exists.
            get;
        }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public Validator SintralNameValidationForProperties
        {
            get;
        }

        /// <summary>
        /// Gets the maximum number of shapes allowed on a single pattern.
        /// </summary>
        public ushort MaxNumberOfShapesOnPattern
        {
            get
            {
                // With the feature disabled, the limit is 1 whatever the user's rights or project
                // kind.
                if (!Features.IsFeatureEnabled(Phx.Framework.FeatureKind.FeatCameFlatbedKit8Shapes))
                {
                    return 1;
                }

                // The right is checked first. When it is granted, DesignState is never read. When
                // it is not, DesignState and its PatternProject must be non-null, or this getter
                // throws.
                if (!AccessSecurity.IsRightGranted(SecurityRights.StaffShu) && true /* DesignState.PatternProject.ProjectKind != PatternProjectKind.JacquardCoCreation: other version, no such kind here */)
                {
                    // For example, a user without the right on a project that is not Jacquard
                    // co-creation gets 2.
                    return 2;
                }

                // Reached when the feature is on and either the right is granted or the project is
                // Jacquard co-creation.
                return 8;
            }
        }

        /// <summary>
        /// Determines whether the current pattern can place or select a new shape.
        /// </summary>
        public bool CanPlaceSingleShapeOnSinglePattern { get; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ITableItemSinglePatternGroupViewModel TableItemSinglePatternGroupViewModel { get; set; }
        #endregion

        #region events
        /// <summary>
        /// Is fired if a single pattern properties of an item has changed.
        /// </summary>
        public event EventHandler<EventArgs<SinglePatternProperties>> Changed;

        /// <summary>
        /// On changed.
        /// </summary>
        /// <Param name="e">Arguments.</Param>
        protected virtual void OnChanged(EventArgs<SinglePatternProperties> e)
        {
            // The null-conditional call makes raising the event with no subscribers a no-op.
            Changed?.Invoke(this, e);
        }
        #endregion

        #region commands
        /// <summary>
        /// Command with parameter to execute <see cref="ShowSymbolView" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand ShowSymbolViewTechnicCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="CreateSymbolView" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand CreateSymbolViewTechnicCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="RemoveTechnicState" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand RemoveTechnicStateCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="RemoveAllTechnicStates" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand RemoveAllTechnicStatesCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="ShowDesignView" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand ShowDesignViewCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute show <see cref="OpenRasterFormPreview" /> if the design state has a raster form.
        /// </summary>
        public ActionRibbonCommand OpenRasterFormPreviewCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="OpenResizePatternDialog" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand OpenResizePatternDialogCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="CreateDuplicate" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand DuplicateSinglePatternWithoutShapeCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="RemoveSinglePattern" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand RemoveSinglePatternCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="OpenSinglePatternProperties" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand OpenSinglePatternPropertiesCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="CreateSintral" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand CreateSintralCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="ShowSintral" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand ShowSintralCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="ShowJacquard" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand ShowJacquardCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="ShowSetup" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand ShowSetupCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="ExportMachineData" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand ExportMachineDataCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="RemoveSintral" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand RemoveSintralCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="CreateSintralFromTechnicState" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand CreateSintralFromTechnicStateCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="RemoveAllSintral" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand RemoveAllSintralCommand { get; set; }

        /// <summary>
        ///  Command to execute show WKT.
        /// </summary>
        public ActionRibbonCommand ShowWktCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="StartSintralCheck" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand StartSintralCheckCommand { get; set; }

        /// <summary>
        /// Command with parameter to execute <see cref="ExportSinglePattern" /> for each item of selected items.
        /// </summary>
        public ActionRibbonCommand ExportSinglePatternCommand { get; set; }

        /// <summary>
        /// Command with parameter to export a single pattern to PFD format.
        /// </summary>
        public ActionRibbonCommand ExportMcJacquardCommand { get; set; }

        /// <summary>
        /// Command to execute <see cref="SelectSinglePattern" />
        /// fire this event if you want to select this single pattern
        /// </summary>
        public ActionCommand SelectSinglePatternCommand { get; set; }

        /// <summary>
        /// Command with parameter to apply a shape to the single pattern.
        /// </summary>
        public ActionRibbonCommand<ISingleShapeDataViewModel> ShapeToSinglePatternCommand { get; set; }
        #endregion

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool IsRenamingActive { get; set; }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public ReadOnlyObservableCollection<IColorArrangementLocalViewModel> UsedColorArrangementCollection { get; set; }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public ReadOnlyObservableCollection<IModuleArrangementLocalViewModel> UsedModuleArrangementCollection { get; set; }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public ReadOnlyObservableCollection<IModuleLocalViewModel> UsedKnittingElementCollection { get; set; }

        /// <summary>
        /// Returns a shortened name for the Single Pattern that does not exceed a certain length. Gets filled when Single Patterns are acquired from the server for performance reasons. Should normally not be loaded or parsed from any XML files.
        /// </summary>
        public string ShortenedName { get; set; }
    }
}
