/*
 * Ribbon view model for line shapes that adds two commands, each writing the current shape
 * collection to a temporary file and starting another Phx instance on it. The only difference
 * between the two commands is the start option, which selects the grading-rule or the design-rule
 * mode. Save and Save As go through the base class.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow.LineShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using System.Windows;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.LineShape
{
	public class RibbonLineShapeViewModel : RibbonLineShapeViewModelBase
	{
		public RibbonLineShapeViewModel(MainWindowLineShapeViewModel parentViewModel, IShapeCollectionViewModel shapeCollectionViewModel) : base(parentViewModel, shapeCollectionViewModel)
		{
			// Each ActionRibbonCommand gets resource keys rather than text: translation keys for
			// the label and screen tip, and image keys for 16 and 32 pixel icons.
			LineShapeToPatternCommand = new ActionRibbonCommand(OnLineShapeToPatternCommandExecute)
			{
				LabelTranslationKey = "GradingShapeToPatternCommand",
				ScreenTipDescriptionTranslationKey = "GradingShapeToPatternCommandTooltip",
				ScreenTipHeaderTranslationKey = "GradingShapeToPatternCommandTooltipHeader",
				ImageSourceSmallKey = "GradingShapeToPattern16",
				ImageSourceLargeKey = "GradingShapeToPattern32"
			};

			LineShapeToDesignPatternCommand = new ActionRibbonCommand(OnLineShapeToDesignPatternCommandExecute)
			{
				LabelTranslationKey = "MainWindowShape_CreateNewDesignPattern",
				ScreenTipDescriptionTranslationKey = "MainWindowDesign_CreateDesignPatternFromShapeTooltip",
				ScreenTipHeaderTranslationKey = "MainWindowDesign_CreateDesignPatternFromShapeHeaderTooltip",
				ImageSourceSmallKey = "ShapeToDesignPattern16",
				ImageSourceLargeKey = "ShapeToDesignPattern32"
			};
		}
		public ActionRibbonCommand LineShapeToPatternCommand { get; }
		public ActionRibbonCommand LineShapeToDesignPatternCommand { get; }
		/// <summary>
		/// Both save overrides pass false to the base class overloads.
		/// </summary>
		protected override void OnSaveAsCommandExecute()
		{
			OnSaveAsCommandExecute(false);
		}
		protected override void OnSaveCommandExecute()
		{
			OnSaveCommandExecute(false);
		}
		private void OnLineShapeToPatternCommandExecute()
		{
			var shape = ShapeCollectionViewModel.ShapeCollection;

			// GetTempPath already ends with a separator, so a shape named Sleeve gives
			// <temp>\Sleeve.slsf. Any shape with the same name reuses that path.
			string path = System.IO.Path.GetTempPath() + shape.MetaData.Name + ".slsf";
			// The flag is read before MakeIndependent and SaveFile run, so it keeps the state the
			// user left.
			bool isModified = shape.PatternProject.IsModified;

			var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
			// The latest schema is loaded before SaveFile, so the file is written with it.
			schema.LoadLatestSchema();

			//We do not want to save references in this new file. otherwise old references will show up when this is opened.
			DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(shape.PatternProject);

			bool success = shape.SaveFile(path, schema);

			// On failure an error box is shown, and the method returns before any process starts
			// or the flag is restored.
			if (!success)
			{
				string message = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
				string caption = Translation["Error"].ToString();

				PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				return;
			}

			var startOption = StartOptions.OpenShapeAsGradingRuleAndExitWhenSet;

			// The path is quoted so that a temp folder with spaces stays one argument. The enum
			// name becomes the switch, as in "…\Sleeve.slsf"
			// -OpenShapeAsGradingRuleAndExitWhenSet.
			ProcessStarter.StartPhxApp("\"" + path + "\" -" + startOption.ToString());

			if (isModified)
			{
				//if file was in changed state, then it also should be in changed in the new file.
				shape.PatternProject.SetModified();
			}
		}
		private void OnLineShapeToDesignPatternCommandExecute()
		{
			// These steps are the same as in the grading-rule handler. Only the start option below
			// differs.
			var shape = ShapeCollectionViewModel.ShapeCollection;

			string path = System.IO.Path.GetTempPath() + shape.MetaData.Name + ".slsf";
			bool isModified = shape.PatternProject.IsModified;

			var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
			schema.LoadLatestSchema();

			//We do not want to save references in this new file. otherwise old references will show up when this is opened.
			DependencyInjectionFactory.GetInstance<IIndependency>().MakeIndependent(shape.PatternProject);

			bool success = shape.SaveFile(path, schema);

			if (!success)
			{
				string message = Translation["MainWindow_SaveFailed_MsgBox"].ToString();
				string caption = Translation["Error"].ToString();

				PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				return;
			}

			// The design-rule option sends the same temporary file to the new instance in
			// design-rule mode.
			var startOption = StartOptions.OpenShapeAsDesignRuleAndExitWhenSet;

			ProcessStarter.StartPhxApp("\"" + path + "\" -" + startOption.ToString());

			if (isModified)
			{
				//if file was in changed state, then it also should be in changed in the new file.
				shape.PatternProject.SetModified();
			}
		}
	}
}
