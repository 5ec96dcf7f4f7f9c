using Phx.Components.Business;
using Phx.Components.Common.Helpers;
using Phx.Components.Data;
using Phx.Components.Data.Language;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.UI.VmControls.Shape.ShapeGradingDefaults;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using System;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Shape.ShapeDataConfiguration
{
    /// <summary>
    /// Viewmodel for shape data configuration view.
    /// </summary>
    [HelpTopicAttribute(HelpTopicId.Scope_Pattern_Shape)]
    public abstract class ShapeDataConfigurationBaseViewModel : ToolWindowContentViewModelBase
    {
        private ImageSource shapeTypeImage;
        private string shapeTypeName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeDataConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The <see cref="IShapeCollectionViewModel"/> displayed in the selected job window.</param>
        protected ShapeDataConfigurationBaseViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            ShapeCollectionViewModel = shapeCollectionViewModel;
            // The handler forwards change notifications for the derived properties below; Cleanup
            // must unsubscribe it or the grading data keeps this view model alive.
            GradingPropertiesDataViewModel.ItemChanged += OnGradingPropertiesDataViewModelChanged;
        }

        /// <summary>
        /// Gets the number of decimal digits, depending on the user input unit.
        /// </summary>
        /// <value>The number of decimal places.</value>
        public int DecimalPlacesInputUnit
        {
            get
            {
                // One decimal in cm and two in inch, matching the rounding in StitchDensity and
                // the rules in StitchDensityValidation.
                return this.IsInputInCm ? 1 : 2;
            }
        }

        /// <summary>
        /// Gets the The <see cref="DefaultShapeLineValuesViewModel"/> holding the default shape line data.
        /// </summary>
        /// <value>The <see cref="IDefaultShapeLineValuesViewModel"/>.</value>
        public IDefaultShapeLineValuesViewModel DefaultShapeLineValuesViewModel
        {
            get
            {
                return this.ShapeGradingDefaultsViewModel.DefaultShapeLineValuesViewModel;
            }
        }

        /// <summary>
        /// Gets or sets the first widening after start stepping.
        /// </summary>
        /// <value>The <see cref="FirstWideningAfterStartSteppingLogic"/>.</value>
        public FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic
        {
            get
            {
                return this.GradingPropertiesDataViewModel.FirstWideningAfterStartSteppingLogic;
            }

            set
            {
                if (this.FirstWideningAfterStartSteppingLogic != value)
                {
                    // Both updates run in one transaction so the data change and its propagation
                    // undo together. Each cast is optional: a shaping base implementing neither
                    // interface only gets the local value.
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeShapeProperties, () =>
                    {
                        this.GradingPropertiesDataViewModel.FirstWideningAfterStartSteppingLogic = value;

                        (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading)?.GradingPropertiesBusiness.UpdatePropertiesToAllSingleShapes(this.GradingPropertiesDataViewModel);

                        (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingLineShape)?.GradingPropertiesBusiness.UpdateGradingPropertyFirstWideningAfterStartSteppingLogic(this.GradingPropertiesDataViewModel);
                    });
                }
            }
        }

        /// <summary>
        /// Gets the GradingPropertiesDataViewModel which contains all grading properties of the selected single shape.
        /// </summary>
        /// <value>The <see cref="IGradingPropertiesDataViewModel"/>.</value>
        public IGradingPropertiesDataViewModel GradingPropertiesDataViewModel
        {
            get
            {
                return this.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether user input is in cm.
        /// </summary>
        /// <value><c>true</c> if user input is in cm; <c>false</c> if user input is in inch.</value>
        public virtual bool IsInputInCm
        {
            get
            {
                return this.GradingPropertiesDataViewModel.IsInputInCm;
            }

            set
            {
                if (this.IsInputInCm != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeShapeProperties, () =>
                    {
                        // The setter on the data model takes a unit enum; the getter reads a bool,
                        // so true maps to Cm and false to Inch.
                        this.GradingPropertiesDataViewModel.UserInputUnit = value ? ShapeInputUnit.cm : ShapeInputUnit.inch;
                        DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.GradingPropertiesBusiness.UpdateUserInputUnit(this.GradingPropertiesDataViewModel);
                    });
                }
            }
        }

        /// <summary>
        /// Gets the stitch density validation for this view.
        /// </summary>
        /// <value>
        /// The validation for the stitch density.
        /// </value>
        public Validator StitchDensityValidation
        {
            get
            {
                // A new validator is built on every read, so after a unit change the view must
                // re-read it; the InputUnit handler raises change for this property for that
                // reason.
                var ruleSet = new Validator();
                // Lower bound scales with the unit: 1 cm is about 0.39 in, since 1 / 2.54 ≈ 0.394.
                decimal minimum = Convert.ToDecimal(this.IsInputInCm ? 1.0 : 0.39);

                var rangeRule = new RangeRule()
                {
                    Maximum = Convert.ToDecimal(100.0),
                    Minimum = minimum
                };
                ruleSet.AddRule(rangeRule);
                var decimalPlacesRule = new DecimalPlacesRule()
                {
                    DecimalPlaces = this.IsInputInCm ? 1 : 2
                };
                ruleSet.AddRule(decimalPlacesRule);
                var stepSizeRule = new StepSizeRule()
                {
                    StepSize = this.IsInputInCm ? .1M : .01M
                };
                ruleSet.AddRule(stepSizeRule);
                return ruleSet;
            }
        }

        /// <summary>
        /// Gets the ShapeCollectionViewModel connected to the current patternproject.
        /// </summary>
        /// <value>The <see cref="IShapeCollectionViewModel"/>.</value>
        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        /// <summary>
        /// Gets or sets the view model for shape defaults.
        /// </summary>
        /// <value>The <see cref="ShapeGradingDefaultsBaseViewModel"/>.</value>
        public ShapeGradingDefaultsBaseViewModel ShapeGradingDefaultsViewModel { get; set; }

        /// <summary>
        /// Gets or sets the shape type image.
        /// </summary>
        /// <value>The <see cref="ImageSource"/>.</value>
        public ImageSource ShapeTypeImage
        {
            get
            {
                return this.shapeTypeImage;
            }

            set
            {
                this.shapeTypeImage = value;
                this.OnAutoPropertyChanged("ShapeTypeImage");
            }
        }

        /// <summary>
        /// Gets or sets the name of the shape type. Needed for binding.
        /// </summary>
        /// <value>The name of the shape type.</value>
        public string ShapeTypeName
        {
            get
            {
                return this.shapeTypeName;
            }

            set
            {
                this.shapeTypeName = value;
                this.OnAutoPropertyChanged("ShapeTypeName");
            }
        }

        /// <summary>
        /// Gets or sets the stitch density of the shape in current user input unit.
        /// </summary>
        /// <value>The stitch density.</value>
        public double StitchDensity
        {
            get
            {
                // Value is always stored in cm!
                if (this.IsInputInCm)
                {
                    // The stored value is in cm; in cm mode it is only rounded, for example 4.26
                    // shows as 4.3.
                    return Math.Round(this.GradingPropertiesDataViewModel.StitchDensityTo, 1);
                }

                // Inch mode divides by 2.54 and rounds to two places, for example 10.0 cm becomes
                // 3.94.
                return Math.Round(this.GradingPropertiesDataViewModel.StitchDensityTo / 2.54, 2);
            }

            set
            {
                double cmValue = value;
                if (!this.IsInputInCm)
                {
                    // Example: an inch input of 3.94 gives cmValue 10.0076.
                    cmValue = value * 2.54;
                }

                // The comparison is between StitchDensity, which is in the current input unit, and
                // cmValue, which is in cm; the raw value, not cmValue, is what is passed on.
                if (!this.StitchDensity.Equals(cmValue))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeShapeProperties, () => { DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase.GradingPropertiesBusiness.SetStitchDensityTo(this.GradingPropertiesDataViewModel, value); });
                }
            }
        }

        /// <summary>
        /// Gets or sets the stepping width narrowing.
        /// </summary>
        /// <value>The stepping width narrowing.</value>
        public short SteppingWidthNarrowing
        {
            get
            {
                // Reads through ShapeGradingDefaultsViewModel, which the derived constructor
                // assigns; reading before that throws.
                return this.ShapeGradingDefaultsViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtNarrowing;
            }

            set
            {
                if (this.SteppingWidthNarrowing != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeShapeProperties, () =>
                    {
                        this.ShapeGradingDefaultsViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtNarrowing = value;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the stepping width widening.
        /// </summary>
        /// <value>The stepping width widening.</value>
        public short SteppingWidthWidening
        {
            get
            {
                return this.ShapeGradingDefaultsViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtWidening;
            }

            set
            {
                if (this.SteppingWidthWidening != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeShapeProperties, () =>
                    {
                        this.ShapeGradingDefaultsViewModel.DefaultShapeLineValuesViewModel.SteppingWidhtWidening = value;
                    });
                }
            }
        }

        /// <summary>
        /// Gets the unit text.
        /// </summary>
        /// <value>The unit text.</value>
        public string UnitText
        {
            get
            {
                if (!this.IsInputInCm)
                {
                    return this.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Inch].ToString();
                }

                return this.Translation[LanguageIdentifiers.OptionsDlgGradingControl_RadioButton_Cm].ToString();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is a hand knitting.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a hand knitting; otherwise, <c>false</c>.
        /// </value>
        public bool IsHandKnittingMethod
        {
            get
            {
                return this.GradingPropertiesDataViewModel.IsHandKnittingMethod;
            }

            set
            {
                if (this.IsHandKnittingMethod != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeShapeProperties, () =>
                    {
                        // The flag is set before the conversion call, so the conversion sees the
                        // new mode; both are in one transaction.
                        this.GradingPropertiesDataViewModel.IsHandKnittingMethod = value;
                        (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading)?.GradingPropertiesBusiness.ConvertShapeToHandKnittingMethod(this.GradingPropertiesDataViewModel, value);
                    });
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is a knit-weave project.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this is a knit-weave project; otherwise, <c>false</c>.
        /// </value>
        public bool IsKw
        {
            get
            {
                // KwAutomats and KnitWeave both count as knit-weave here; GksControlTypePattern
                // uses the same pair.
                return false /* other version: ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KwAutomats ||
                       ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KnitWeave (no such project kinds here) */;
            }
        }

        /// <summary>
        /// Cleans the up.
        /// </summary>
        public override void Cleanup()
        {
            // The check guards Cleanup after a failed or partial construction;
            // GradingPropertiesDataViewModel is reached through ShapeCollectionViewModel.
            if (this.ShapeCollectionViewModel != null)
            {
                this.GradingPropertiesDataViewModel.ItemChanged -= this.OnGradingPropertiesDataViewModelChanged;
            }

            base.Cleanup();
        }

        /// <summary>
        /// Called when [grading properties data view model changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs{GradingPropertiesDataProperties}"/> instance containing the event data.</param>
        private void OnGradingPropertiesDataViewModelChanged(object sender, System.EventArgs<GradingPropertiesDataProperties> e)
        {
            switch (e.Argument)
            {
                // A unit change affects every unit-dependent property, so all of them are
                // re-raised; other members of the enumeration are ignored.
                case GradingPropertiesDataProperties.UserInputUnit:
                    this.OnPropertyChanged(() => this.DecimalPlacesInputUnit);
                    this.OnPropertyChanged(() => this.IsInputInCm);
                    this.OnPropertyChanged(() => this.StitchDensity);
                    this.OnPropertyChanged(() => this.StitchDensityValidation);
                    this.OnPropertyChanged(() => this.UnitText);
                    break;
                case GradingPropertiesDataProperties.StitchDensityTo:
                    this.OnPropertyChanged(() => this.StitchDensity);
                    break;
                case GradingPropertiesDataProperties.IsHandKnittingMethod:
                    this.OnPropertyChanged(() => this.IsHandKnittingMethod);
                    break;
                case GradingPropertiesDataProperties.FirstWideningAfterStartSteppingLogic:
                    this.OnPropertyChanged(() => this.FirstWideningAfterStartSteppingLogic);
                    break;
            }
        }
    }
}
