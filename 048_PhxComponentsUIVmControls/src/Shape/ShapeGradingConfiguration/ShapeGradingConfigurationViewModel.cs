/*
 * Grading-specific configuration view model on top of ShapeDataConfigurationViewModel: it shows
 * the grading shape type's name and thumbnail and edits the deviation monitoring settings. The
 * setters for monitoring mode, input unit and maximum deviations write to
 * GradingPropertiesDataViewModel inside TransactionManagerHelper.UseTransaction. They then hand
 * the changed data to the grading business object taken from the application service's
 * ShapingBase. Range, step and decimal getters derive their values from the monitoring mode and
 * input unit. OnGradingPropertiesDataViewModelChanged raises notifications for those derived
 * properties when the underlying data changes. The shape type display is loaded from an embedded
 * XML template at construction and again after the shape type dialog closes with Ok.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Shape.NewGradingShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Shape.ShapeGradingConfiguration
{
	[HelpTopic(HelpTopicId.TabShape)]
	public class ShapeGradingConfigurationViewModel
		: ShapeDataConfiguration.ShapeDataConfigurationViewModel
	{
		// Members
		private ActionCommand adjustShapeTypeCommand;

		// Constructors
		public ShapeGradingConfigurationViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
			: base(shapeCollectionViewModel)
		{
			// Fills ShapeTypeName and ShapeTypeImage from the embedded template for the current
			// grading shape.
			this.UpdateViewModels();
		}

		// Properties
		public ActionCommand AdjustShapeTypeCommand
		{
			get
			{
				// Created on first access and then reused.
				return this.adjustShapeTypeCommand ?? (this.adjustShapeTypeCommand = new ActionCommand(this.AdjustShapeType));
			}
		}

		/// <summary>
		/// Decimals shown for deviation values: 0 for percent, 1 for linear in cm, 2 for linear in
		/// inches, and 0 for any other mode. These match the step sizes of 1, 0.1 and 0.01.
		/// </summary>
		public int DecimalPlacesDeviation
		{
			get
			{
				switch (this.MonitoredUnit)
				{
					case DeviationMeasuringUnitMonitoring.Percent:
						return 0;

					case DeviationMeasuringUnitMonitoring.Linear:
						return this.IsInputInCm ? 1 : 2;

					default:
						return 0;
				}
			}
		}

		public DeviationMeasuringUnitMonitoring DeviationMeasuringUnitMonitoring
		{
			get
			{
				return this.GradingPropertiesDataViewModel.DeviationMeasuringUnitMonitoring;
			}

			set
			{
				// An unchanged value returns without opening a transaction.
				if (this.DeviationMeasuringUnitMonitoring != value)
				{
					TransactionManagerHelper.UseTransaction(
						TransactionId.GradingChangeConfigurationSingleRow,
						() =>
							{
								this.GradingPropertiesDataViewModel.DeviationMeasuringUnitMonitoring = value;

								// The grading business object is only reachable through
								// IShapingGrading. Any other ShapingBase raises ArgumentException
								// inside the transaction, after the data view model has already
								// been assigned.
								var shapingGrading = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
								if (shapingGrading == null)
								{
									throw new ArgumentException("ShapeingBase is not ShapingGrading");
								}

								shapingGrading.GradingPropertiesBusiness.UpdatePropertiesToAllSingleShapes(this.GradingPropertiesDataViewModel);
							});
				}
			}
		}

		public override bool IsInputInCm
		{
			get
			{
				return this.GradingPropertiesDataViewModel.IsInputInCm;
			}

			set
			{
				if (this.IsInputInCm != value)
				{
					TransactionManagerHelper.UseTransaction(
						TransactionId.GradingChangeConfigurationSingleRow,
						() =>
							{
								// adapt the internal gradingshape properties too
								this.GradingPropertiesDataViewModel.UserInputUnit = value ? ShapeInputUnit.cm : ShapeInputUnit.inch;

								// Deviation values are converted only in linear mode; percentages
								// do not depend on the input unit.
								if (this.GradingPropertiesDataViewModel.DeviationMeasuringUnitMonitoring == DeviationMeasuringUnitMonitoring.Linear)
								{
									// Switching to cm multiplies by 2.54, rounds to two decimals
									// and caps at MaximumValueDeviation; for example, 2 inches
									// becomes 5.08, and 4.5 inches becomes 11.43 before the cap is
									// applied.
									if (value)
									{
										// Deviation monitoring length input unit is handled as radio-button, same like shape input unit, so it has to be converted to cm
										var convertedLength = Math.Round(this.GradingPropertiesDataViewModel.MaximumDeviationLength * 2.54, 2);
										convertedLength = Math.Min(this.MaximumValueDeviation, convertedLength);
										this.GradingPropertiesDataViewModel.MaximumDeviationLength = convertedLength;

										// same for width
										var convertedWidth = Math.Round(this.GradingPropertiesDataViewModel.MaximumDeviationWidth * 2.54, 2);
										convertedWidth = Math.Min(this.MaximumValueDeviation, convertedWidth);
										this.GradingPropertiesDataViewModel.MaximumDeviationWidth = convertedWidth;
									}
									else
									{
										// Switching to inches divides by 2.54, rounds to two
										// decimals and raises the result to at least
										// MinimumValueDeviation; for example, 1 cm becomes 0.39.
										var convertedLength = Math.Round(this.GradingPropertiesDataViewModel.MaximumDeviationLength / 2.54, 2);
										convertedLength = Math.Max(this.MinimumValueDeviation, convertedLength);
										this.GradingPropertiesDataViewModel.MaximumDeviationLength = convertedLength;

										var convertedWidth = Math.Round(this.GradingPropertiesDataViewModel.MaximumDeviationWidth / 2.54, 2);
										convertedWidth = Math.Max(this.MinimumValueDeviation, convertedWidth);
										this.GradingPropertiesDataViewModel.MaximumDeviationWidth = convertedWidth;
									}
								}

								// UpdateUserInputUnit receives the data view model only after the
								// unit and any converted deviations have been set.
								var shapingGrading = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;

								// update the new ShapeInputUnit
								shapingGrading.GradingPropertiesBusiness.UpdateUserInputUnit(this.GradingPropertiesDataViewModel);
							});
				}
			}
		}

		public double MaximumDeviationLength
		{
			get
			{
				return this.GradingPropertiesDataViewModel.MaximumDeviationLength;
			}

			set
			{
				// Equals compares doubles exactly, so any different value starts a transaction and
				// pushes the settings to all single shapes.
				if (!this.MaximumDeviationLength.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(
						TransactionId.GradingChangeConfigurationSingleRow,
						() =>
							{
								this.GradingPropertiesDataViewModel.MaximumDeviationLength = value;

								var shapingGrading = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
								if (shapingGrading == null)
								{
									throw new ArgumentException("ShapeingBase is not ShapingGrading");
								}

								shapingGrading.GradingPropertiesBusiness.UpdatePropertiesToAllSingleShapes(this.GradingPropertiesDataViewModel);
							});
				}
			}
		}

		public double MaximumDeviationWidth
		{
			get
			{
				return this.GradingPropertiesDataViewModel.MaximumDeviationWidth;
			}

			set
			{
				// Same flow as MaximumDeviationLength, applied to the width.
				if (!this.MaximumDeviationWidth.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(
						TransactionId.GradingChangeConfigurationSingleRow,
						() =>
							{
								this.GradingPropertiesDataViewModel.MaximumDeviationWidth = value;

								var shapingGrading = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
								if (shapingGrading == null)
								{
									throw new ArgumentException("ShapeingBase is not ShapingGrading");
								}

								shapingGrading.GradingPropertiesBusiness.UpdatePropertiesToAllSingleShapes(this.GradingPropertiesDataViewModel);
							});
				}
			}
		}

		/// <summary>
		/// Upper limit for deviation input: 50 in percent mode, 10 in cm or 3.94 in inches for
		/// linear mode, and 0 otherwise. The cm conversion in IsInputInCm caps against it.
		/// </summary>
		public double MaximumValueDeviation
		{
			get
			{
				switch (this.MonitoredUnit)
				{
					case DeviationMeasuringUnitMonitoring.Percent:
						return 50;

					case DeviationMeasuringUnitMonitoring.Linear:
						return this.IsInputInCm ? 10 : 3.94;

					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// Lower limit: 1 in percent mode, 0.5 in cm or 0.12 in inches for linear mode, and 0
		/// otherwise. The inch conversion raises values up to it.
		/// </summary>
		public double MinimumValueDeviation
		{
			get
			{
				switch (this.MonitoredUnit)
				{
					case DeviationMeasuringUnitMonitoring.Percent:
						return 1;

					case DeviationMeasuringUnitMonitoring.Linear:
						return this.IsInputInCm ? 0.5 : 0.12;

					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// Returned as decimal, unlike the double limits: 1 for percent, 0.1 in cm or 0.01 in
		/// inches for linear, and 0 otherwise.
		/// </summary>
		public decimal StepSizeDeviation
		{
			get
			{
				switch (this.MonitoredUnit)
				{
					case DeviationMeasuringUnitMonitoring.Percent:
						return 1;

					case DeviationMeasuringUnitMonitoring.Linear:
						return this.IsInputInCm ? 0.1m : 0.01m;

					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// Shorthand read by the range, step and decimal getters.
		/// </summary>
		private DeviationMeasuringUnitMonitoring MonitoredUnit
		{
			get
			{
				return this.GradingPropertiesDataViewModel.DeviationMeasuringUnitMonitoring;
			}
		}

		// Methods
		public void AdjustShapeType()
		{
			// The dialog comes from the dependency injection factory and is initialised with the
			// shape collection and true before being shown modally over the main window.
			var newGradingShapeDialog = DependencyInjectionFactory.GetInstance<INewGradingShapeDialog>();
			newGradingShapeDialog.Init(this.ShapeCollectionViewModel.ShapeCollection, true);
			newGradingShapeDialog.DoModal(Application.Current.MainWindow, false);
			// Only an Ok exit reloads the shape type name and image; Cleanup runs for every exit
			// state.
			if (newGradingShapeDialog.ExitState == DialogExitState.Ok)
			{
				this.UpdateViewModels();
			}

			newGradingShapeDialog.Cleanup();
		}

		private void LoadGradingShapeTemplate()
		{
			// Takes the first manifest resource whose name contains the template file name, so the
			// match does not depend on the resource namespace prefix.
			var resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(name => name.Contains("NewGradingShapeTemplate.xml"));
			var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
			// A missing resource, an empty document or no matching shape type each return early
			// and leave the current name and image as they are.
			if (stream == null)
			{
				return;
			}

			XDocument newShapesDefinition = XDocument.Load(stream);
			if (newShapesDefinition.Root == null)
			{
				return;
			}

			// The Id to match is the configuration's ShapeId wrapped as gid:{...}, compared with
			// each ShapeType element's Id attribute while ignoring case.
			var elementId = "gid:{" + this.ShapeCollectionViewModel.GradingDataViewModel.GradingData.GradingConfiguration.ShapeId.ToString() + "}";
			var shapeDefinition = newShapesDefinition.Descendants("ShapeType").FirstOrDefault(c => c.Attribute("Id") != null && string.Equals(c.Attribute("Id").Value, elementId, StringComparison.OrdinalIgnoreCase));
			if (shapeDefinition == null)
			{
				return;
			}

			// The same Id serves as the translation key for the display name.
			this.ShapeTypeName = TranslationManager.GetTextByGID(shapeDefinition.Attribute("Id").Value);
			var shapeThumbnail = shapeDefinition.Descendants("Thumbnail").FirstOrDefault();
			if (shapeThumbnail != null)
			{
				// The first Thumbnail descendant's Key attribute names a drawing brush, which is
				// rendered to a 64 by 64 bitmap.
				this.ShapeTypeImage = ImageLibrary.LoadDrawingBrush(shapeThumbnail.Attribute("Key").Value).CreateBitmap(64, 64);
			}
		}

		/// <summary>
		/// Maps each changed grading data property to the view-model properties derived from it and
		/// raises change notifications for them; any value not listed raises nothing.
		/// </summary>
		private void OnGradingPropertiesDataViewModelChanged(object sender, EventArgs<GradingPropertiesDataProperties> e)
		{
			switch (e.Argument)
			{
				// A unit change affects input decimals, the limits, step size, stitch density and
				// its validation, the unit text and the deviation decimals.
				case GradingPropertiesDataProperties.UserInputUnit:
					this.OnPropertyChanged(() => this.DecimalPlacesInputUnit);
					this.OnPropertyChanged(() => this.IsInputInCm);

					this.OnPropertyChanged(() => this.MaximumValueDeviation);
					this.OnPropertyChanged(() => this.MinimumValueDeviation);
					this.OnPropertyChanged(() => this.StepSizeDeviation);
					this.OnPropertyChanged(() => this.StitchDensity);
					this.OnPropertyChanged(() => this.StitchDensityValidation);
					this.OnPropertyChanged(() => this.UnitText);
					this.OnPropertyChanged(() => this.DecimalPlacesDeviation);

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

				// A mode change affects the limits, step size, decimals and the mode property
				// itself.
				case GradingPropertiesDataProperties.DeviationMeasuringUnitMonitoring:
					this.OnPropertyChanged(() => this.MinimumValueDeviation);
					this.OnPropertyChanged(() => this.MaximumValueDeviation);
					this.OnPropertyChanged(() => this.DecimalPlacesDeviation);
					this.OnPropertyChanged(() => this.StepSizeDeviation);
					this.OnPropertyChanged(() => this.DeviationMeasuringUnitMonitoring);
					break;

				case GradingPropertiesDataProperties.MaximumDeviationLength:
					this.OnPropertyChanged(() => this.MaximumDeviationLength);
					break;

				case GradingPropertiesDataProperties.MaximumDeviationWidth:
					this.OnPropertyChanged(() => this.MaximumDeviationWidth);
					break;
			}
		}

		private void UpdateViewModels()
		{
			this.LoadGradingShapeTemplate();
		}
	}
}
