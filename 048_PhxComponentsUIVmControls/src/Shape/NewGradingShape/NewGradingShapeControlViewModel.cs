/*
 * Builds the dialog state for creating a new graded shape, or for changing the type of an existing
 * one, from an XML template embedded in the assembly. LoadVisualTemplate turns each shape type in
 * that template into a GksTemplateShapeType with its option controls. It then restores the last
 * choice, either from stored inter-process settings (creation mode) or from the shape's own
 * grading configuration (adjust mode). ApplyData turns the user's choices into a map of
 * template-item Guid to value Guid and hands it to the template manager. In creation mode it also
 * writes grading properties, stitch densities and start data into ShapeData before initializing
 * the shape; in adjust mode it updates existing shapes inside a transaction. One
 * grading-properties object is shared with every stitch density view model through stitchLengths,
 * and it is refreshed by setting-change handlers that are registered in the constructor and
 * removed in Cleanup.
 */
namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    using Phx.Components.UI.ApplicationService;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Extensions;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Xml.Linq;

    using Phx.Components.Business;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Grading;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Start;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.VmControls.Shape.NewGradingShape.SubControls;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
    using Phx.Translation;

    public class NewGradingShapeControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Every stitch density view model made by the control factories, across all shape types
        /// and not only the selected one. The change handlers and OnLanguageChanged push updates
        /// through this list.
        /// </summary>
        private readonly IList<GksStitchDensityViewModel> stitchLengths = new List<GksStitchDensityViewModel>();
        /// <summary>
        /// In adjust mode this starts out as the shape's own GradingProperties object. In creation
        /// mode it is an instance filled from the inter-process settings. Any later change
        /// notification replaces it with a fresh instance from LoadGradingPropertiesData.
        /// </summary>
        private IGradingPropertiesData gradingPropertiesData;
        private GksTemplateShapeType selectedShapeType;
        private ObservableCollection<GksTemplateShapeType> shapeTypes = new ObservableCollection<GksTemplateShapeType>();

        public NewGradingShapeControlViewModel(IShapeCollection shapeData, bool useAsAdjustShapeType)
        {
            // In design mode nothing is loaded, so ShapeTypes stays empty and ShapeData stays
            // null.
            if (!IsDesignMode)
            {
                // ApplyData casts ShapingBase to IShapingGrading on both paths, so the grading
                // implementation must be installed before anything else runs.
                DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase = DependencyInjectionFactory.GetInstance<IShapingGrading>();

                this.ShapeData = shapeData;
                this.UseAsAdjustShapeType = useAsAdjustShapeType;
                // Adjust mode works on the project's regular view model. Creation mode uses a
                // temporary one, which ApplyData removes on its creation path before it switches
                // to the regular view model.
                this.PatternProjectDataViewModel = this.UseAsAdjustShapeType
                                                       ? ViewModel.Factory.GetPatternProjectDataViewModel(this.ShapeData.PatternProject)
                                                       : ViewModel.Factory.GetTemporaryPatternProjectViewModel(this.ShapeData.PatternProject);

                // Must come after the three assignments above, because the control factories pass
                // PatternProjectDataViewModel to their controls, and SetShapeType and
                // SetControlValues read ShapeData and UseAsAdjustShapeType.
                this.LoadVisualTemplate();

                // All nine registrations pass the same method name. C# picks the overload whose
                // parameters match the delegate type each Register method expects. Cleanup removes
                // exactly these nine.
                base.InterProcessData.RegisterNotifyFullyFashionShapeSettings(this.OnGksOptionsGradingPropertiesDataChanged);
                base.InterProcessData.RegisterNotifyCommonStitchDensitySetting(this.OnGksOptionsGradingPropertiesDataChanged);
                base.InterProcessData.RegisterNotifyCommonIsUserInputCmSetting(this.OnGksOptionsGradingPropertiesDataChanged);
                base.InterProcessData.RegisterNotifyShapeOptionIsHandKnittingMode(this.OnGksOptionsGradingPropertiesDataChanged);
                base.InterProcessData.RegisterNotifyShapeOptionWideningAfterStartSteppingLogic(this.OnGksOptionsGradingPropertiesDataChanged);
                base.InterProcessData.RegisterNotifyShapeOptionIsSizeTypeInternational(this.OnGksOptionsGradingPropertiesDataChanged);
                base.InterProcessData.RegisterNotifyShapeOptionIsDeviationMeasuringUnitStitches(this.OnGksOptionsGradingPropertiesDataChanged);
                base.InterProcessData.RegisterNotifyShapeOptionMaximumDeviationLength(this.OnGksOptionsGradingPropertiesDataChanged);
                base.InterProcessData.RegisterNotifyShapeOptionMaximumDeviationWidth(this.OnGksOptionsGradingPropertiesDataChanged);
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; private set; }

        /// <summary>
        /// ApplyData does nothing and returns false while this is null. The setter raises the
        /// change notification even when the value is unchanged.
        /// </summary>
        public GksTemplateShapeType SelectedShapeType
        {
            get => this.selectedShapeType;
            set
            {
                this.selectedShapeType = value;
                this.OnAutoPropertyChanged();
            }
        }

        public IShapeCollection ShapeData { get; }

        public ObservableCollection<GksTemplateShapeType> ShapeTypes
        {
            get => this.shapeTypes;
            set
            {
                this.shapeTypes = value;
                this.OnAutoPropertyChanged();
            }
        }

        public bool UseAsAdjustShapeType { get; }

        /// <summary>
        /// Returns true once a shape has been created or an existing shape updated. Returns false
        /// when no type is selected, when ShapeData is null, or when the template manager cannot
        /// load the template, in which case an error box is shown first.
        /// </summary>
        public bool ApplyData()
        {
            if (this.SelectedShapeType == null || this.ShapeData == null)
            {
                return false;
            }

            // Maps each check box or combo box template item Guid to the Guid of its chosen value.
            // Dictionary.Add throws if two controls of the selected type share a template Guid.
            var controlValues = new Dictionary<Guid, Guid>();
            GksControlTypePattern patternControl = null;
            GksControlTypeStartBody startBodyControl = null;
            GksControlTypeStartSleeve startSleeveControl = null;
            GksControlTypeStartCollar startCollarControl = null;

            // This element stores the selected type id and each control's own saved state.
            // LoadVisualTemplate reads it back, keying the GksControlType children by their value
            // parsed as a Guid.
            var selectedShapeTypeElement = new XElement("NewGradingShapeSettingsV2");
            selectedShapeTypeElement.SetAttributeValue("SelectedId", this.SelectedShapeType.Guid);

            // Every control saves itself first. Only check boxes and combo boxes add entries to
            // the value map; pattern, start and collar controls are just kept for the creation
            // path. Adjust mode never creates those four kinds, so their references stay null
            // there.
            foreach (var gksControlType in this.SelectedShapeType.ControlTypes)
            {
                gksControlType.Save(selectedShapeTypeElement);

                if (gksControlType is GksControlTypeComboBox controlTypeComboBox)
                {
                    controlValues.Add(controlTypeComboBox.GksTemplateItem.Guid, controlTypeComboBox.SelectedItem.Guid);
                    continue;
                }

                if (gksControlType is GksControlTypeCheckBox controlTypeCheckBox)
                {
                    // A check box contributes the Guid of its True or its False value element,
                    // depending on IsChecked.
                    controlValues.Add(controlTypeCheckBox.GksTemplateItem.Guid, controlTypeCheckBox.IsChecked ? controlTypeCheckBox.ItemValueTrue.Guid : controlTypeCheckBox.ItemValueFalse.Guid);
                    continue;
                }

                if (gksControlType is GksControlTypePattern gksControlTypePattern)
                {
                    patternControl = gksControlTypePattern;
                    continue;
                }

                if (gksControlType is GksControlTypeStartBody gksControlTypeStartBody)
                {
                    startBodyControl = gksControlTypeStartBody;
                    continue;
                }

                if (gksControlType is GksControlTypeStartSleeve gksControlTypeStartSleeve)
                {
                    startSleeveControl = gksControlTypeStartSleeve;
                    continue;
                }

                if (gksControlType is GksControlTypeStartCollar gksControlTypeStartCollar)
                {
                    startCollarControl = gksControlTypeStartCollar;
                }
            }

            // do not save settings based on design pattern type 
            if (UseAsAdjustShapeType == false)
            {
                // Only creation mode writes the settings, so adjusting an existing shape leaves
                // the stored choice untouched.
                base.InterProcessData.SetNewGradingShapeSettingsV2(selectedShapeTypeElement);
            }

            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            // Holds the override cursor that was active before the wait cursor, so it can be put
            // back after the update.
            Cursor Cursor;

            if (UseAsAdjustShapeType)
            {
                // Selects between a full template update (true) and an update of only the changed
                // variations (false).
                var isWidelyChange = false;
                var widelyChangeModelizationVariation = new Dictionary<Guid, Guid>();

                // Example: the shape's configuration holds A→X and B→Y and the controls give A→X,
                // B→Z. The loop collects B→Z and isWidelyChange stays false, so only B is updated.
                // If the controls give A→X, B→Y, the collected map is empty and a full update is
                // done. The same happens when any control key is missing from the configuration,
                // or when the shape type differs.
                if (this.SelectedShapeType.Guid == this.ShapeData.Grading.GradingConfiguration.ShapeId)
                {
                    var hasNoMatchingValue = false;
                    foreach (var variationKey in controlValues.Keys)
                    {
                        var shapeTypeControlValues = this.ShapeData.Grading.GradingConfiguration.ShapeTypeControlValues.ToList();
                        if (shapeTypeControlValues.Any(itm => itm.Key == variationKey))
                        {
                            var gksControlValue = controlValues[variationKey];
                            var gradingConfigurationValue = shapeTypeControlValues.First(itm => itm.Key == variationKey);

                            if (gksControlValue != gradingConfigurationValue.Value)
                            {
                                widelyChangeModelizationVariation.Add(variationKey, controlValues[variationKey]);
                            }
                        }
                        else
                        {
                            hasNoMatchingValue = true;
                            break;
                        }
                    }

                    if (widelyChangeModelizationVariation.Any() == false || hasNoMatchingValue)
                    {
                        isWidelyChange = true;
                    }
                }
                else
                {
                    isWidelyChange = true;
                }

                var tmpCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
                // The template is loaded into a fresh temporary collection, not into ShapeData.
                // The existing shapes are then updated from it. SortOrder carries the type's
                // TemplateLoadOrderId Guids in file order.
                if (!templateManager.LoadGksTemplate(tmpCollection, default(FabricType) /* FabricType.UniformFabric (other version) */, this.SelectedShapeType.Guid, controlValues, this.SelectedShapeType.SortOrder.ToArray()))
                {
                    // The translated "Error" text becomes the caption, and the second translated
                    // text becomes the message.
                    var title = base.Translation["Error"];
                    var caption = title.ToString();

                    title = base.Translation["NewGradingShapeDialog_CannotLoadTemplate"];
                    _ = PhxMessageBox.Show(title.ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Error);

                    return false;
                }

                // Show Waiting Cursor
                Cursor = Mouse.OverrideCursor;
                // The wait cursor is set only after the template has loaded. The failure return
                // above leaves the cursor as it was.
                Mouse.OverrideCursor = Cursors.Wait;

                // Clears any selection of shape objects before their underlying shapes are
                // replaced or modified.
                DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.PublishClearSelectionOfShapeObjects();

                if (isWidelyChange)
                {
                    var actionDescription = TransactionId.UnNamed; // TransactionForCustomTransactions.ModifyByCustomTransaction (declared nowhere)

                    // The temporary view model built from tmpCollection is removed inside the
                    // transaction, once the existing shapes have been updated from it.
                    using (var transaction = new TransactionUnit((TransactionId)actionDescription, true))
                    {
                        var oldViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(ShapeData.PatternProject).ShapeCollectionViewModel;
                        var newViewModel = ViewModel.Factory.GetTemporaryPatternProjectViewModel(tmpCollection.PatternProject).ShapeCollectionViewModel;
                        var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
                        (applicationService.ShapeService.ShapingBase as IShapingGrading)?.UpdateGksTemplates(oldViewModel, newViewModel);
                        ViewModel.Factory.RemoveViewModel(newViewModel);
                    }
                }
                else
                {
                    var actionDescription = TransactionId.UnNamed; // TransactionForCustomTransactions.ModifyByCustomTransaction (declared nowhere)

                    using (var transaction = new TransactionUnit((TransactionId)actionDescription, true))
                    {
                        var oldViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(ShapeData.PatternProject).ShapeCollectionViewModel;
                        var newViewModel = ViewModel.Factory.GetTemporaryPatternProjectViewModel(tmpCollection.PatternProject).ShapeCollectionViewModel;
                        var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
                        (applicationService.ShapeService.ShapingBase as IShapingGrading)?.UpdateGksTemplates(oldViewModel, newViewModel, widelyChangeModelizationVariation, this.SelectedShapeType.SortOrder);
                        ViewModel.Factory.RemoveViewModel(newViewModel);
                    }
                }

                // Puts back the cursor saved before the update. This may be null, which clears the
                // override.
                Mouse.OverrideCursor = Cursor;

                // Shape was changed in dialog
                return true;
            }

            // Remove temporary pattern project
            ViewModel.Factory.RemoveViewModel(this.PatternProjectDataViewModel);

            // pass grading properties to interface
            this.ShapeData.Grading.GradingProperties.StitchDensityTo = this.gradingPropertiesData.StitchDensityTo;
            // These five values come from gradingPropertiesData, the settings snapshot kept
            // current by the change handlers. Deviation settings and default shape line values are
            // copied later by LoadDefaultShapeGradingPropertiesFromMonitorService.
            this.ShapeData.Grading.GradingProperties.UserInputUnit = this.gradingPropertiesData.UserInputUnit;
            this.ShapeData.Grading.GradingProperties.IsHandKnittingMethod = this.gradingPropertiesData.IsHandKnittingMethod;
            this.ShapeData.Grading.GradingProperties.FirstWideningAfterStartSteppingLogic = this.gradingPropertiesData.FirstWideningAfterStartSteppingLogic;
            this.ShapeData.Grading.GradingProperties.SizeType = this.gradingPropertiesData.SizeType;

            // Here the template goes straight into ShapeData. If loading fails, the grading
            // properties written above stay in ShapeData.
            if (!templateManager.LoadGksTemplate(this.ShapeData, default(FabricType) /* FabricType.UniformFabric (other version) */, this.SelectedShapeType.Guid, controlValues, this.SelectedShapeType.SortOrder.ToArray()))
            {
                var title = base.Translation["Error"];
                var caption = title.ToString();

                title = base.Translation["NewGradingShapeDialog_CannotLoadTemplate"];
                _ = PhxMessageBox.Show(title.ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Error);

                return false;
            }

            // save pattern element
            var fillingInformation = new FillingInformation()
                                         {
                                             FillingElement = new UnionKeKeyOrId(Guid.Empty),
                                         };

            // fillingInformation starts with an empty-Guid filling element. The pattern control
            // replaces it only when its selector has a KeyOrId. The stitch density tables are
            // keyed 1 to 5 to match the ItemKey strings set in the factories: pattern 1, body 2,
            // sleeve 3, collar end 4, collar start 5.
            if (patternControl != null)
            {
                if (patternControl.KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.KeyOrId != null)
                {
                    // True only when the selected knitting action exists and has type
                    // PatternElement. A null selection gives false.
                    var isPatternElement = patternControl.KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement;

                    fillingInformation.FillingElement = patternControl.KnittingActionComboBoxViewModelFilling.KnittingActionSelectorHelper.KeyOrId.Value;
                    fillingInformation.IsPatternElement = isPatternElement;
                }

                var gksStitchDensityTable = this.ShapeData.Grading.TableStitchDensity[new Key16(1)];
                gksStitchDensityTable.Needles = patternControl.GksStitchDensityViewModel.StitchDensityWidth;
                gksStitchDensityTable.Rows = patternControl.GksStitchDensityViewModel.StitchDensityHeight;
            }

            // Passed positionally to InitNewGradingShape as start, column start and end data. Each
            // stays null when the selected type has no matching control.
            var startData = (IStartData)null;
            var columnStartData = (IStartData)null;
            var endData = (IStartData)null;

            // save start values
            if (startBodyControl != null)
            {
                var gksStitchDensityTable = this.ShapeData.Grading.TableStitchDensity[new Key16(2)];
                gksStitchDensityTable.Needles = startBodyControl.GksStitchDensityViewModel.StitchDensityWidth;
                gksStitchDensityTable.Rows = startBodyControl.GksStitchDensityViewModel.StitchDensityHeight;

                // When no start element is chosen, the doubling and inverse doubling keys are
                // reset to empty Guids, so no doubling is passed on. This changes the control's
                // own StartData object.
                if (startBodyControl.StartConfigControlViewModel.StartData.StartElementKeyOrId.IsEmpty)
                {
                    startBodyControl.StartConfigControlViewModel.StartData.DoublingElementKeyOrId = new UnionKeKeyOrId(Guid.Empty);
                    startBodyControl.StartConfigControlViewModel.StartData.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(Guid.Empty);
                }

                startData = startBodyControl.StartConfigControlViewModel.StartData;
            }

            if (startSleeveControl != null)
            {
                // The sleeve writes table 3, and its start data goes in as the column start.
                var gksStitchDensityTable = this.ShapeData.Grading.TableStitchDensity[new Key16(3)];
                gksStitchDensityTable.Needles = startSleeveControl.GksStitchDensityViewModel.StitchDensityWidth;
                gksStitchDensityTable.Rows = startSleeveControl.GksStitchDensityViewModel.StitchDensityHeight;

                if (startSleeveControl.StartConfigControlViewModel.StartData.StartElementKeyOrId.IsEmpty)
                {
                    startSleeveControl.StartConfigControlViewModel.StartData.DoublingElementKeyOrId = new UnionKeKeyOrId(Guid.Empty);
                    startSleeveControl.StartConfigControlViewModel.StartData.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(Guid.Empty);
                }

                columnStartData = startSleeveControl.StartConfigControlViewModel.StartData;
            }

            // save start and end values
            if (startCollarControl != null)
            {
                // The collar fills two tables: key 5 from its start density view model and key 4
                // from its collar density view model.
                var gksStitchDensityTableStart = this.ShapeData.Grading.TableStitchDensity[new Key16(5)];
                gksStitchDensityTableStart.Needles = startCollarControl.GksStitchDensityViewModel.StitchDensityWidth;
                gksStitchDensityTableStart.Rows = startCollarControl.GksStitchDensityViewModel.StitchDensityHeight;

                var gksStitchDensityTableEnd = this.ShapeData.Grading.TableStitchDensity[new Key16(4)];
                gksStitchDensityTableEnd.Needles = startCollarControl.GksStitchDensityViewModelCollar.StitchDensityWidth;
                gksStitchDensityTableEnd.Rows = startCollarControl.GksStitchDensityViewModelCollar.StitchDensityHeight;

                if (startCollarControl.StartConfigControlViewModel.StartData.StartElementKeyOrId.IsEmpty)
                {
                    startCollarControl.StartConfigControlViewModel.StartData.DoublingElementKeyOrId = new UnionKeKeyOrId(Guid.Empty);
                    startCollarControl.StartConfigControlViewModel.StartData.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(Guid.Empty);
                }

                // The collar's start data is passed as the end data of the new shape.
                endData = startCollarControl.StartConfigControlViewModel.StartData;
            }

            // Load Default Shape Grading Properties From Monitor service
            this.LoadDefaultShapeGradingPropertiesFromMonitorService();

            // Load cutting table data before shape creation
            DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(this.ShapeData.PatternProject, this.InterProcessData.GetSelectedSetupTemplateFileFullyFashion(), false);

            // This is an explicit cast, so it throws if ShapingBase is not an IShapingGrading. The
            // constructor installs one.
            var shapingGrading = (IShapingGrading)DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
            // The temporary view model was removed above. From here the shape is built on the
            // project's regular view model for ShapeData.
            this.PatternProjectDataViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(this.ShapeData.PatternProject);
            shapingGrading.InitNewGradingShape(this.PatternProjectDataViewModel.ShapeCollectionViewModel, fillingInformation, startData, columnStartData, endData);

            // The name is "Noname" followed by the number the call returns, e.g. 7 gives
            // "Noname7".
            this.ShapeData.MetaData.Name = "Noname" + this.InterProcessData.GetIncreasedNextShapeNumber();
            // Runs after InitNewGradingShape, so the shape is built from the template, properties
            // and start data written above.
            this.ShapeData.CreateGradientShape();

            return true;
        }

        /// <summary>
        /// Removes the same nine handlers the constructor registered, then lets every shape type,
        /// not only the selected one, release its own resources.
        /// </summary>
        public override void Cleanup()
        {
            // unregister dataCenter events, if some applications shuts down on error
            base.Cleanup();
            base.InterProcessData.UnregisterNotifyFullyFashionShapeSettings(this.OnGksOptionsGradingPropertiesDataChanged);
            base.InterProcessData.UnregisterNotifyCommonStitchDensitySetting(this.OnGksOptionsGradingPropertiesDataChanged);
            base.InterProcessData.UnregisterNotifyCommonIsUserInputCmSetting(this.OnGksOptionsGradingPropertiesDataChanged);
            base.InterProcessData.UnregisterNotifyShapeOptionIsHandKnittingMode(this.OnGksOptionsGradingPropertiesDataChanged);
            base.InterProcessData.UnregisterNotifyShapeOptionWideningAfterStartSteppingLogic(this.OnGksOptionsGradingPropertiesDataChanged);
            base.InterProcessData.UnregisterNotifyShapeOptionIsSizeTypeInternational(this.OnGksOptionsGradingPropertiesDataChanged);
            base.InterProcessData.UnregisterNotifyShapeOptionIsDeviationMeasuringUnitStitches(this.OnGksOptionsGradingPropertiesDataChanged);
            base.InterProcessData.UnregisterNotifyShapeOptionMaximumDeviationLength(this.OnGksOptionsGradingPropertiesDataChanged);
            base.InterProcessData.UnregisterNotifyShapeOptionMaximumDeviationWidth(this.OnGksOptionsGradingPropertiesDataChanged);

            foreach (var shapeType in this.ShapeTypes)
            {
                shapeType.Cleanup();
            }
        }

        /// <summary>
        /// Updates the stitch density view models of all shape types, then relabels each type and
        /// its controls through ChangeLanguage.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            foreach (var stitchLength in this.stitchLengths)
            {
                stitchLength.OnLanguageChanged();
            }

            foreach (var type in this.ShapeTypes)
            {
                type.ChangeLanguage();
            }
        }

        /// <summary>
        /// Throws if no help system is registered. Creation mode shows the topic from GetHelpTopic,
        /// and nothing when that returns null. Adjust mode always shows the fixed
        /// shape-modification topic.
        /// </summary>
        protected override void ShowHelpCommandExecute()
        {
            var help = DependencyInjectionFactory.GetInstance<IHelpSystem>();
            if (help == null)
            {
                throw StandardExceptions.ContractFailure<IHelpSystem>();
            }

            if (!this.UseAsAdjustShapeType)
            {
                var attribute = this.GetHelpTopic();
                if (attribute != null)
                {
                    help.ShowTopic(attribute.TopicId);
                }
            }
            else
            {
                help.ShowTopic(HelpTopicId.View2dShapeModificationShapeModification);
            }
        }

        /// <summary>
        /// Reads the Id attribute; a missing attribute throws. If the text has the "gid:{" prefix,
        /// the prefix and every closing brace are removed before parsing. Text that does not parse
        /// gives Guid.Empty, because TryParse sets its out value to default.
        /// </summary>
        private static Guid GetGuid(XElement element)
        {
            var guidString = element.Attribute("Id").Value;

            if (guidString.Contains("gid:{"))
            {
                guidString = guidString.Replace("gid:{", string.Empty);
                guidString = guidString.Replace("}", string.Empty);
            }

            Guid.TryParse(guidString, out var guid);

            return guid;
        }

        /// <summary>
        /// The overloads share one body and ignore the key and value. Every change reloads the
        /// whole settings set from InterProcessData instead of the single changed value. The reload
        /// happens only if an object was already loaded.
        /// </summary>
        private void OnGksOptionsGradingPropertiesDataChanged(InterProcessDataKey interProcessDataKey)
        {
            // update grading properties data
            if (this.gradingPropertiesData != null)
            {
                this.LoadGradingPropertiesData();
            }

            foreach (var item in this.stitchLengths)
            {
                // Every stitch density view model gets the current object, then refreshes its
                // hand-knitting state and its texts, which may depend on the new unit or mode.
                item.GradingPropertiesData = this.gradingPropertiesData;
                item.UpdateHandKnittingMode();
                item.OnLanguageChanged();
            }
        }

        /// <summary>
        /// Same body as the overload above. This one serves the notifications that deliver a bool.
        /// </summary>
        private void OnGksOptionsGradingPropertiesDataChanged(InterProcessDataKey interProcessDataKey, bool value)
        {
            // update grading properties data
            if (this.gradingPropertiesData != null)
            {
                this.LoadGradingPropertiesData();
            }

            foreach (var item in this.stitchLengths)
            {
                item.GradingPropertiesData = this.gradingPropertiesData;
                item.UpdateHandKnittingMode();
                item.OnLanguageChanged();
            }
        }

        /// <summary>
        /// Same body again. This one serves the notifications that deliver a double, such as the
        /// maximum deviations.
        /// </summary>
        private void OnGksOptionsGradingPropertiesDataChanged(InterProcessDataKey interProcessDataKey, double value)
        {
            // update grading properties data
            if (this.gradingPropertiesData != null)
            {
                this.LoadGradingPropertiesData();
            }

            foreach (var item in this.stitchLengths)
            {
                item.GradingPropertiesData = this.gradingPropertiesData;
                item.UpdateHandKnittingMode();
                item.OnLanguageChanged();
            }
        }

        /// <summary>
        /// Works on a local instance that hides the field of the same name, so the dialog's own
        /// gradingPropertiesData is left alone. Only the deviation settings and the default shape
        /// line values reach ShapeData.
        /// </summary>
        private void LoadDefaultShapeGradingPropertiesFromMonitorService()
        {
            var gradingPropertiesData = DependencyInjectionFactory.GetInstance<IGradingPropertiesData>();

            var stitchDensityTo = this.InterProcessData.GetCommonStitchDensitySetting();
            var isUserInputCm = this.InterProcessData.GetCommonIsUserInputCmSetting();
            var isHandKnittingMode = this.InterProcessData.GetShapeOptionIsHandKnittingMode();
            var widening = this.InterProcessData.GetShapeOptionWideningAfterStartSteppingLogic();
            var sizeType = this.InterProcessData.GetShapeOptionIsSizeTypeInternational();
            var deviationMeasuringUnitStitches = this.InterProcessData.GetShapeOptionIsDeviationMeasuringUnitStitches();
            var maximumDeviationLength = this.InterProcessData.GetShapeOptionMaximumDeviationLength();
            var maximumDeviationWidth = this.InterProcessData.GetShapeOptionMaximumDeviationWidth();

            gradingPropertiesData.StitchDensityTo = stitchDensityTo;
            // Each stored boolean picks one of two enum values. For example, isUserInputCm false
            // gives inch, and widening true gives Vertical.
            gradingPropertiesData.UserInputUnit = isUserInputCm
                                                      ? ShapeInputUnit.cm
                                                      : ShapeInputUnit.inch;
            gradingPropertiesData.IsHandKnittingMethod = isHandKnittingMode;
            gradingPropertiesData.FirstWideningAfterStartSteppingLogic =
                widening
                    ? FirstWideningAfterStartSteppingLogic.Vertical
                    : FirstWideningAfterStartSteppingLogic.Horizontal;
            gradingPropertiesData.SizeType = sizeType
                                                 ? ShapeSizeType.International
                                                 : ShapeSizeType.ForLadiesAndGentelmens;
            gradingPropertiesData.DeviationMeasuringUnitMonitoring = deviationMeasuringUnitStitches
                                                                         ? DeviationMeasuringUnitMonitoring.Stitches
                                                                         : DeviationMeasuringUnitMonitoring.Linear;
            gradingPropertiesData.MaximumDeviationLength = maximumDeviationLength;
            gradingPropertiesData.MaximumDeviationWidth = maximumDeviationWidth;

            var defaultShapeLineValuesFromDataCenter = this.InterProcessData.GetFullyFashionShapeSettings();

            // Three outcomes. If parsing throws or Load fails, the method returns before copying
            // anything. If no shape settings are stored, only the three deviation values are
            // copied. Only after a successful Load are the default shape line values copied as
            // well.
            var success = false;
            try
            {
                if (defaultShapeLineValuesFromDataCenter != null)
                {
                    // The stored XElement is turned into text and parsed again as a YElement, the
                    // form IDataContract.Load accepts.
                    var shapeLineValues = YElement.Parse(defaultShapeLineValuesFromDataCenter.ToString());

                    if (!((IDataContract)gradingPropertiesData.DefaultShapeLineValues).Load(shapeLineValues))
                    {
                        return;
                    }

                    success = true;
                }
            }
            catch
            {
                return;
            }

            this.ShapeData.Grading.GradingProperties.DeviationMeasuringUnitMonitoring = gradingPropertiesData.DeviationMeasuringUnitMonitoring;
            this.ShapeData.Grading.GradingProperties.MaximumDeviationLength = gradingPropertiesData.MaximumDeviationLength;
            this.ShapeData.Grading.GradingProperties.MaximumDeviationWidth = gradingPropertiesData.MaximumDeviationWidth;

            // Copies each default shape line value one by one into the shape's own
            // DefaultShapeLineValues object, rather than replacing that object.
            if (success)
            {
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId = gradingPropertiesData.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId;
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.NarrowingWidth = gradingPropertiesData.DefaultShapeLineValues.NarrowingWidth;
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.NarrowingShapeNarrowingLook = gradingPropertiesData.DefaultShapeLineValues.NarrowingShapeNarrowingLook;
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId = gradingPropertiesData.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId;

                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId = gradingPropertiesData.DefaultShapeLineValues.WideningFillingUnionKeyOrId;
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.WideningWidth = gradingPropertiesData.DefaultShapeLineValues.WideningWidth;

                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId = gradingPropertiesData.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId;
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.FadeOutFillingPatternElementKeyOrId = gradingPropertiesData.DefaultShapeLineValues.FadeOutFillingPatternElementKeyOrId;
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.FadeOutWidth = gradingPropertiesData.DefaultShapeLineValues.FadeOutWidth;

                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.RibType = gradingPropertiesData.DefaultShapeLineValues.RibType;
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.BindingOffFromStepWidth = gradingPropertiesData.DefaultShapeLineValues.BindingOffFromStepWidth;

                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement = gradingPropertiesData.DefaultShapeLineValues.BindOffKnittingElement;

                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.StitchLengthBorderWidthFront = gradingPropertiesData.DefaultShapeLineValues.StitchLengthBorderWidthFront;
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.StitchLengthBorderWidthRear = gradingPropertiesData.DefaultShapeLineValues.StitchLengthBorderWidthRear;

                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.StitchLengthBorderKeyFront = gradingPropertiesData.DefaultShapeLineValues.StitchLengthBorderKeyFront;
                this.ShapeData.Grading.GradingProperties.DefaultShapeLineValues.StitchLengthBorderKeyRear = gradingPropertiesData.DefaultShapeLineValues.StitchLengthBorderKeyRear;
            }
        }

        /// <summary>
        /// Always replaces the field with a new instance and fills it from the settings. Any
        /// exception is swallowed, so the field may hold a partly filled object. The result of Load
        /// is discarded.
        /// </summary>
        private void LoadGradingPropertiesData()
        {
            try
            {
                this.gradingPropertiesData = DependencyInjectionFactory.GetInstance<IGradingPropertiesData>();

                var stitchDensityTo = this.InterProcessData.GetCommonStitchDensitySetting();
                var isUserInputCm = this.InterProcessData.GetCommonIsUserInputCmSetting();
                var isHandKnittingMode = this.InterProcessData.GetShapeOptionIsHandKnittingMode();
                var widening = this.InterProcessData.GetShapeOptionWideningAfterStartSteppingLogic();
                var sizeType = this.InterProcessData.GetShapeOptionIsSizeTypeInternational();
                var deviationMeasuringUnitStitches = this.InterProcessData.GetShapeOptionIsDeviationMeasuringUnitStitches();
                var maximumDeviationLength = this.InterProcessData.GetShapeOptionMaximumDeviationLength();
                var maximumDeviationWidth = this.InterProcessData.GetShapeOptionMaximumDeviationWidth();

                this.gradingPropertiesData.StitchDensityTo = stitchDensityTo;
                this.gradingPropertiesData.UserInputUnit = isUserInputCm
                                                               ? ShapeInputUnit.cm
                                                               : ShapeInputUnit.inch;
                this.gradingPropertiesData.IsHandKnittingMethod = isHandKnittingMode;
                this.gradingPropertiesData.FirstWideningAfterStartSteppingLogic =
                    widening
                        ? FirstWideningAfterStartSteppingLogic.Vertical
                        : FirstWideningAfterStartSteppingLogic.Horizontal;
                this.gradingPropertiesData.SizeType = sizeType
                                                          ? ShapeSizeType.International
                                                          : ShapeSizeType.ForLadiesAndGentelmens;
                this.gradingPropertiesData.DeviationMeasuringUnitMonitoring = deviationMeasuringUnitStitches
                                                                                  ? DeviationMeasuringUnitMonitoring.Stitches
                                                                                  : DeviationMeasuringUnitMonitoring.Linear;
                this.gradingPropertiesData.MaximumDeviationLength = maximumDeviationLength;
                this.gradingPropertiesData.MaximumDeviationWidth = maximumDeviationWidth;

                var defaultShapeLineValuesFromDataCenter = this.InterProcessData.GetFullyFashionShapeSettings();

                if (defaultShapeLineValuesFromDataCenter != null)
                {
                    var shapeLineValues = YElement.Parse(defaultShapeLineValuesFromDataCenter.ToString());

                    _ = ((IDataContract)this.gradingPropertiesData.DefaultShapeLineValues).Load(shapeLineValues);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// The template is the first manifest resource whose name contains the file name. Its root
        /// holds group elements whose children are shape types. Each type has an Id attribute plus
        /// Thumbnail, TemplateLoadOrderId and ShapeTypeControl children.
        /// </summary>
        private void LoadVisualTemplate()
        {
            var gksResourceName = Assembly.GetExecutingAssembly()
                .GetManifestResourceNames()
                .FirstOrDefault(name => name.Contains("NewGradingShapeTemplate.xml"));

            var document = XDocument.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream(gksResourceName));

            if (document.Root == null)
            {
                return;
            }

            var valuesFromMonitorService = new Dictionary<Guid, XElement>();

            // try to read last settings
            var selectedShapeTypeId = Guid.Empty;
            // These are the settings ApplyData stored: a SelectedId attribute and GksControlType
            // children whose text is a Guid. Guid.Parse throws on malformed text, and a repeated
            // Guid makes Add throw.
            var selectedShapeTypeElements = this.InterProcessData.GetNewGradingShapeSettingsV2();

            if (selectedShapeTypeElements != null)
            {
                selectedShapeTypeId = Guid.Parse(selectedShapeTypeElements.Attribute("SelectedId").Value);
                foreach (var selectedShapeTypeValueElement in selectedShapeTypeElements.Elements("GksControlType"))
                {
                    valuesFromMonitorService.Add(Guid.Parse(selectedShapeTypeValueElement.Value), selectedShapeTypeValueElement);
                }
            }

            // Adjust mode uses the shape's own properties object, so its values are not reloaded
            // from settings here.
            if (this.UseAsAdjustShapeType)
            {
                this.gradingPropertiesData = this.ShapeData.Grading.GradingProperties;
            }

            if (this.gradingPropertiesData == null)
            {
                // In creation mode the instance obtained here is immediately replaced by the one
                // LoadGradingPropertiesData creates and fills.
                this.gradingPropertiesData = DependencyInjectionFactory.GetInstance<IGradingPropertiesData>();

                if (this.gradingPropertiesData != null)
                {
                    this.LoadGradingPropertiesData();
                }
            }

            foreach (var shapeTypes in document.Root.Elements())
            {
                foreach (var shapeType in shapeTypes.Elements())
                {
                    // create item
                    var item = new GksTemplateShapeType()
                    {
                        SortOrder = new List<Guid>(),
                    };

                    // The item is added before it is filled, so a type element without attributes
                    // still appears, with an empty Guid and no label.
                    this.ShapeTypes.Add(item);

                    // read attributes
                    if (shapeType.HasAttributes)
                    {
                        item.Label = TranslationManager.GetTextByGID(shapeType.Attribute("Id").Value);
                        item.TranslationGid = shapeType.Attribute("Id").Value;
                        item.Guid = GetGuid(shapeType);
                    }

                    // read resources
                    foreach (var shapeTypeThumbnail in shapeType.Elements("Thumbnail"))
                    {
                        var thumbnail = ImageLibrary.LoadDrawingBrush(shapeTypeThumbnail.Attribute("Key").Value, false);
                        item.ImageSource = thumbnail.CreateBitmap(64, 64, true);

                        var thumbnailSelected = ImageLibrary.LoadDrawingBrush(shapeTypeThumbnail.Attribute("Key").Value + "_White", false);
                        item.ImageSourceSelected = thumbnailSelected.CreateBitmap(64, 64, true);
                    }

                    // add controls to type
                    foreach (var templateLoadOrderIdElement in shapeType.Elements("TemplateLoadOrderId"))
                    {
                        // Unlike GetGuid, the Guid constructor throws on text it cannot parse.
                        item.SortOrder.Add(new Guid(templateLoadOrderIdElement.Value));
                    }

                    foreach (var shapeTypeControlElement in shapeType.Elements("ShapeTypeControl"))
                    {
                        GksControlTypeBase control = null;

                        // In adjust mode the pattern and start cases skip to the next control
                        // element, and Collar leaves control null. All four are therefore left
                        // out. An unknown ControlType also adds nothing.
                        switch (shapeTypeControlElement.Attribute("ControlType").Value)
                        {
                            case "CheckBox":
                                control = this.CreateGksControlTypeCheckBox(shapeTypeControlElement);
                                break;
                            case "ComboBox":
                                control = this.CreateGksControlTypeComboBox(shapeTypeControlElement);
                                break;
                            case "Pattern":
                                if (this.UseAsAdjustShapeType)
                                {
                                    continue;
                                }

                                control = this.CreateGksControlTypePattern(shapeTypeControlElement);
                                break;
                            case "StartBody":
                                if (this.UseAsAdjustShapeType)
                                {
                                    continue;
                                }

                                control = this.CreateGksControlTypeStartBody(shapeTypeControlElement);
                                break;
                            case "StartSleeve":
                                if (this.UseAsAdjustShapeType)
                                {
                                    continue;
                                }

                                control = this.CreateGksControlTypeStartSleeve(shapeTypeControlElement);
                                break;
                            case "Collar":
                                if (!this.UseAsAdjustShapeType)
                                {
                                    control = this.CreateGksControlTypeStartCollar(shapeTypeControlElement);
                                }

                                break;
                        }

                        if (control != null)
                        {
                            item.ControlTypes.Add(control);
                        }
                    }
                }
            }

            // SetShapeType must run first, because SetControlValues only fills the controls of the
            // selected type. The other types keep their factory defaults.
            this.SetShapeType(selectedShapeTypeId);
            this.SetControlValues(valuesFromMonitorService);
        }

        /// <summary>
        /// Adjust mode ignores the stored settings and sets combo boxes and check boxes from the
        /// shape's configuration. Creation mode lets each control load the stored element keyed by
        /// its template Guid. Controls with no stored element keep their defaults.
        /// </summary>
        private void SetControlValues(Dictionary<Guid, XElement> valuesFromMonitorService)
        {
            foreach (var gksControlType in this.SelectedShapeType.ControlTypes)
            {
                if (this.UseAsAdjustShapeType)
                {
                    if (gksControlType is GksControlTypeComboBox controlTypeComboBox)
                    {
                        // Make sure control value match configuration control value
                        var controlTypeValueConfigurationValue = this.ShapeData.Grading.GradingConfiguration.ShapeTypeControlValues.FirstOrDefault(itm => itm.Key == controlTypeComboBox.GksTemplateItem.Guid);

                        // FirstOrDefault on missing key-value pairs returns a default pair with an
                        // empty key, so a control without a configured value is left as it is. An
                        // empty stored value is also skipped.
                        if (controlTypeValueConfigurationValue.Key.Equals(Guid.Empty) == false)
                        {
                            if (controlTypeValueConfigurationValue.Value.Equals(Guid.Empty) == false)
                            {
                                // First throws if the configured value Guid is not among the combo
                                // box items.
                                controlTypeComboBox.SelectedItem = controlTypeComboBox.Items.First(s => s.Guid.Equals(controlTypeValueConfigurationValue.Value));
                            }
                        }
                    }

                    if (gksControlType is GksControlTypeCheckBox controlTypeCheckBox)
                    {
                        // Make sure control value match configuration control value
                        var controlTypeValueConfigurationValue = this.ShapeData.Grading.GradingConfiguration.ShapeTypeControlValues.FirstOrDefault(itm => itm.Key == controlTypeCheckBox.GksTemplateItem.Guid);

                        if (controlTypeValueConfigurationValue.Key.Equals(Guid.Empty) == false)
                        {
                            if (controlTypeValueConfigurationValue.Value.Equals(Guid.Empty) == false)
                            {
                                // Checked only when the configured value equals the True element's
                                // Guid. Any other non-empty Guid unchecks the box.
                                controlTypeCheckBox.IsChecked = controlTypeCheckBox.ItemValueTrue.Guid.Equals(controlTypeValueConfigurationValue.Value);
                            }
                        }
                    }
                }
                else
                {
                    if (valuesFromMonitorService.ContainsKey(gksControlType.GksTemplateItem.Guid))
                    {
                        gksControlType.Load(valuesFromMonitorService[gksControlType.GksTemplateItem.Guid]);
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to the first shape type, which throws if the template defines none. Adjust mode
        /// replaces the id with the shape's own type before the empty check, so stored settings do
        /// not decide its selection.
        /// </summary>
        private void SetShapeType(Guid selectedId)
        {
            this.SelectedShapeType = this.ShapeTypes[0];

            // In adjust mode the shape's configured ShapeId replaces the stored id. An empty
            // result keeps the first type.
            selectedId = this.UseAsAdjustShapeType ? this.ShapeData.Grading.GradingConfiguration.ShapeId : selectedId;

            if (selectedId.Equals(Guid.Empty))
            {
                return;
            }

            // An id that no type has leaves the first type selected.
            if (this.shapeTypes.Any(a => a.Guid.Equals(selectedId)))
            {
                this.SelectedShapeType = this.ShapeTypes.First(s => s.Guid.Equals(selectedId));
            }
            else if (this.shapeTypes.Any())
            {
                this.SelectedShapeType = this.shapeTypes.First();
            }
        }

        /// <summary>
        /// Both density view models start at width 36.5 and height 41.5. They receive the
        /// grading-properties object current at creation time, which later change notifications
        /// replace. ItemKey 5 and 4 match the tables ApplyData writes for collar start and collar
        /// end.
        /// </summary>
        private GksControlTypeBase CreateGksControlTypeStartCollar(XElement shapeTypeControlElement)
        {
            var control = new GksControlTypeStartCollar(this.PatternProjectDataViewModel)
            {
                GksStitchDensityViewModel =
                {
                    StitchDensityWidth = 36.5,
                    StitchDensityHeight = 41.5,
                    GradingPropertiesData = this.gradingPropertiesData,
                    DescriptionTranslationKey = "TPL_9153D604-34D8-44BB-A12E-E0E857A09D78",
                    HeaderTranslationKey = "NewGradingShapeDialog_StitchDensityWidthCollarStart",
                    ItemColor = new SolidColorBrush(Color.FromRgb(206, 103, 0)),
                    ItemKey = "5"
                },
                GksStitchDensityViewModelCollar =
                {
                    StitchDensityWidth = 36.5,
                    StitchDensityHeight = 41.5,
                    GradingPropertiesData = this.gradingPropertiesData,
                    DescriptionTranslationKey = "TPL_2CBDB93A-37EF-471E-8110-7F6BFECDC903",
                    HeaderTranslationKey = "NewGradingShapeDialog_StitchDensityWidthCollar",
                    ItemColor = new SolidColorBrush(Color.FromRgb(128, 63, 0)),
                    ItemKey = "4"
                },
                GksTemplateItem = new GksTemplateItem()
                                      {
                                          Label = TranslationManager.GetTextByGID(shapeTypeControlElement.Attribute("Id").Value),
                                          TranslationGid = shapeTypeControlElement.Attribute("Id").Value,
                                          Guid = GetGuid(shapeTypeControlElement),
                                      },
                ColumnIndex = 2,
            };
            // Both view models are registered so that setting changes and language changes reach
            // them.
            this.stitchLengths.Add(control.GksStitchDensityViewModel);
            this.stitchLengths.Add(control.GksStitchDensityViewModelCollar);

            return control;
        }

        /// <summary>
        /// Same pattern as the collar with a single density view model, whose ItemKey 3 matches the
        /// sleeve table.
        /// </summary>
        private GksControlTypeBase CreateGksControlTypeStartSleeve(XElement shapeTypeControlElement)
        {
            var control = new GksControlTypeStartSleeve(this.PatternProjectDataViewModel)
            {
                GksStitchDensityViewModel =
                {
                    StitchDensityWidth = 36.5,
                    StitchDensityHeight = 41.5,
                    GradingPropertiesData = this.gradingPropertiesData,
                    DescriptionTranslationKey = "TPL_651FEBD3-EEC5-46F8-91F3-463AAAF01842",
                    HeaderTranslationKey = "NewGradingShapeDialog_StitchDensity",
                    ItemColor = new SolidColorBrush(Color.FromRgb(255, 128, 63)),
                    ItemKey = "3"
                },
                GksTemplateItem = new GksTemplateItem()
                                      {
                                          Label = TranslationManager.GetTextByGID(shapeTypeControlElement.Attribute("Id").Value),
                                          TranslationGid = shapeTypeControlElement.Attribute("Id").Value,
                                          Guid = GetGuid(shapeTypeControlElement),
                                      },
                ColumnIndex = 2,
            };
            this.stitchLengths.Add(control.GksStitchDensityViewModel);

            return control;
        }

        /// <summary>
        /// The body control's density view model uses ItemKey 2, matching the body table written in
        /// ApplyData.
        /// </summary>
        private GksControlTypeBase CreateGksControlTypeStartBody(XElement shapeTypeControlElement)
        {
            var control = new GksControlTypeStartBody(this.PatternProjectDataViewModel)
            {
                GksStitchDensityViewModel =
                {
                    StitchDensityWidth = 36.5,
                    StitchDensityHeight = 41.5,
                    GradingPropertiesData = this.gradingPropertiesData,
                    DescriptionTranslationKey = "TPL_CCB0B0B0-66EC-4BBB-B5A0-184542A3B58A",
                    HeaderTranslationKey = "NewGradingShapeDialog_StitchDensity",
                    ItemColor = new SolidColorBrush(Color.FromRgb(0, 160, 80)),
                    ItemKey = "2"
                },
                GksTemplateItem = new GksTemplateItem()
                                      {
                                          Label = TranslationManager.GetTextByGID(shapeTypeControlElement.Attribute("Id").Value),
                                          TranslationGid = shapeTypeControlElement.Attribute("Id").Value,
                                          Guid = GetGuid(shapeTypeControlElement),
                                      },
                ColumnIndex = 2,
            };
            this.stitchLengths.Add(control.GksStitchDensityViewModel);

            return control;
        }

        /// <summary>
        /// The pattern control's density view model uses ItemKey 1, matching the first stitch
        /// density table.
        /// </summary>
        private GksControlTypeBase CreateGksControlTypePattern(XElement shapeTypeControlElement)
        {
            var control = new GksControlTypePattern(this.PatternProjectDataViewModel)
            {
                GksStitchDensityViewModel =
                {
                    StitchDensityWidth = 36.5,
                    StitchDensityHeight = 41.5,
                    GradingPropertiesData = this.gradingPropertiesData,
                    DescriptionTranslationKey = "TPL_34D59FFA-64B9-4431-847B-E936BB2F2867",
                    HeaderTranslationKey = "NewGradingShapeDialog_StitchDensity",
                    ItemColor = new SolidColorBrush(Color.FromRgb(0, 128, 63)),
                    ItemKey = "1"
                },
                GksTemplateItem = new GksTemplateItem()
                                      {
                                          Label = TranslationManager.GetTextByGID(shapeTypeControlElement.Attribute("Id").Value),
                                          TranslationGid = shapeTypeControlElement.Attribute("Id").Value,
                                          Guid = GetGuid(shapeTypeControlElement),
                                      },
                ColumnIndex = 2,
            };
            this.stitchLengths.Add(control.GksStitchDensityViewModel);

            return control;
        }

        /// <summary>
        /// Items come from the ControlValue children in file order, and the first is selected by
        /// default. Without any, SelectedItem is left unset, yet ApplyData reads SelectedItem.Guid
        /// for every combo box of the selected type.
        /// </summary>
        private GksControlTypeBase CreateGksControlTypeComboBox(XElement shapeTypeControlElement)
        {
            var control = new GksControlTypeComboBox()
            {
                GksTemplateItem = new GksTemplateItem()
                                      {
                                          Label = TranslationManager.GetTextByGID(shapeTypeControlElement.Attribute("Id").Value),
                                          TranslationGid = shapeTypeControlElement.Attribute("Id").Value,
                                          Guid = GetGuid(shapeTypeControlElement),
                                      },
            };

            var gksElements = shapeTypeControlElement.Elements().Where(item => item.Name == "ControlValue");
            foreach (var gksElement in gksElements)
            {
                control.Items.Add(new GksTemplateItem()
                                      {
                                          Label = TranslationManager.GetTextByGID(gksElement.Attribute("Id").Value),
                                          TranslationGid = gksElement.Attribute("Id").Value,
                                          Guid = GetGuid(gksElement),
                                      });
            }

            if (control.Items.Count > 0)
            {
                control.SelectedItem = control.Items[0];
            }

            return control;
        }

        /// <summary>
        /// The element needs ControlValue children labelled exactly "True" and "False", or First
        /// throws. These two items take their label from that attribute text, not from a
        /// translation, and have no TranslationGid.
        /// </summary>
        private GksControlTypeBase CreateGksControlTypeCheckBox(XElement shapeTypeControlElement)
        {
            var control = new GksControlTypeCheckBox()
            {
                GksTemplateItem = new GksTemplateItem()
                                      {
                                          Label = TranslationManager.GetTextByGID(shapeTypeControlElement.Attribute("Id").Value),
                                          TranslationGid = shapeTypeControlElement.Attribute("Id").Value,
                                          Guid = GetGuid(shapeTypeControlElement),
                                      },
                ItemValueTrue = new GksTemplateItem()
                                    {
                                        Label = shapeTypeControlElement.Elements("ControlValue").First(n => n.Attribute("Label").Value == "True").Attribute("Label").Value,
                                        Guid = GetGuid(shapeTypeControlElement.Elements("ControlValue").First(n => n.Attribute("Label").Value == "True")),
                                    },
                ItemValueFalse = new GksTemplateItem()
                                     {
                                         Label = shapeTypeControlElement.Elements("ControlValue").First(n => n.Attribute("Label").Value == "False").Attribute("Label").Value,
                                         Guid = GetGuid(shapeTypeControlElement.Elements("ControlValue").First(n => n.Attribute("Label").Value == "False")),
                                     },
            };

            return control;
        }
    }
}
