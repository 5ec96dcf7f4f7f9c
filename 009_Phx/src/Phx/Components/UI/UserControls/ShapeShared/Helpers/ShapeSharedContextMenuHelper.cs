/*
 * Builds a ribbon popup button whose menu has one entry for each top-level knitting range, each
 * with a small colored icon. The mouse's screen position is captured once, when the button is
 * built. It is passed to the command, together with the reference-position item and the chosen
 * range. Choosing an entry opens a transaction and asks the current shaping's knitting range
 * placement business to create a placement data view model. If one is created, the placement
 * editor is shown for it.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor;
using Phx.Extensions.UI;
using Phx.Tools;
using Phx.Translation;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.UI.ApplicationService.ShapeSessionService;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;

namespace Phx.Components.UI.UserControls.ShapeShared.Helpers
{
	public static class ShapeSharedContextMenuHelper
	{
		public static PopupButton CreateKnittingRangePlacementRibbonPopupButton(ITableItemRefPositionInfoBaseViewModel tableItemRefPositionInfoBaseViewModel, IEnumerable<ITableItemKnittingRangeViewModel> tableItemKnittingRangeViewModels)
		{
			// Stays at (0,0) when there is no main window; the position is taken when the menu is
			// built, not when an entry is clicked.
			Point contextMenuLocation = new Point();
			if (Application.Current.MainWindow != null)
			{
				contextMenuLocation = Application.Current.MainWindow.PointToScreen(Mouse.GetPosition(Application.Current.MainWindow));
			}

			PopupButton popupButton = new PopupButton { StaysOpenOnClick = true, Label = TranslationManager.Translation["TMG_SingleShape_AddKnittingRange"].ToString() };
			Menu popupButtonMenu = new Menu();
			popupButton.PopupContent = popupButtonMenu;

			foreach (ITableItemKnittingRangeViewModel tableItemKnittingRangeViewModel in tableItemKnittingRangeViewModels)
			{
				// Sub-items are skipped, so only top-level ranges get entries; an empty or
				// all-sub-item sequence yields an empty menu.
				if (tableItemKnittingRangeViewModel.IsSubItem == false)
				{
					var actionCommand = new ActionRibbonCommand<Tuple<ITableItemRefPositionInfoBaseViewModel, ITableItemKnittingRangeViewModel, Point>>(KnittingRangePlacementToGradingPoint_Executed)
					{
						Label = tableItemKnittingRangeViewModel.Description,
						ImageSourceSmall = CreateDrawingImage(tableItemKnittingRangeViewModel)
					};

					// Item1 and Item2 are what the executed handler reads back, so this order must
					// stay in step with it.
					var commandParameter = new Tuple<ITableItemRefPositionInfoBaseViewModel, ITableItemKnittingRangeViewModel, Point>(tableItemRefPositionInfoBaseViewModel, tableItemKnittingRangeViewModel, contextMenuLocation);

					ContextMenuHelper.AddActionRibbonCommandToMenu(popupButtonMenu, actionCommand, commandParameter);
				}
			}

			return popupButton;
		}

		private static DrawingImage CreateDrawingImage(ITableItemKnittingRangeViewModel tableItemKnittingRangeViewModel)
		{
			// The text and outline use the complementary brush of the range color so the label
			// contrasts with the fill.
			Brush fontColor = ColorComplementary.GetBrush(tableItemKnittingRangeViewModel.ItemColor.Color);

			// Shows the range key divided by 100, so a key of 300 is drawn as "3".
			FormattedText text = new FormattedText((tableItemKnittingRangeViewModel.Key.Key / 100).ToString(), CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight, new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 10, fontColor, VisualHelperClass.PixelsPerDip);

			RenderTargetBitmap renderTarget = new RenderTargetBitmap(16, 16, ScreenInformation.RawDpiX, ScreenInformation.RawDpiY, PixelFormats.Default);
			DrawingVisual drawingVisual = new DrawingVisual();

			using (DrawingContext drawingContext = drawingVisual.RenderOpen())
			{
				// Fills a 16 by 16 square with the range brush, outlined in the text color, then
				// draws the label 3 units in from the left edge.
				drawingContext.DrawRectangle(tableItemKnittingRangeViewModel.ItemColor.Brush, new Pen(fontColor, 1), new Rect(new Size(16, 16)));
				drawingContext.DrawText(text, new Point(3, 0));
			}

			renderTarget.Render(drawingVisual);

			// The menu icon is built from the visual's vector drawing, not from the rendered
			// bitmap.
			return new DrawingImage(drawingVisual.Drawing);
		}


		private static void KnittingRangePlacementToGradingPoint_Executed(Tuple<ITableItemRefPositionInfoBaseViewModel, ITableItemKnittingRangeViewModel, Point> commandParameter)
		{
			// A null parameter returns before any transaction is opened.
			if (commandParameter == null)
			{
				return;
			}

			using TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ShapeSingle_ShapeMenu_GradingPoint_KnittingRangePlacement_KnittingRange_Item_Edited, true);
			{
				// dependendent on selected table item a different table item knitting range placement is created
				IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel = null;

				// Two independent checks rather than else: if the shaping base implements both
				// interfaces, the grading result below replaces this one.
				if (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase is IShapingLineShape shaping0)
				{
					knittingRangePlacementDataViewModel = shaping0.KnittingRangePlacementBusiness.CreateKnittingRangePlacementPresenter(commandParameter.Item1, commandParameter.Item2, false);
				}

				if (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase is IShapingGrading shaping1)
				{
					knittingRangePlacementDataViewModel = shaping1.KnittingRangePlacementBusiness.CreateKnittingRangePlacementPresenter(commandParameter.Item1, commandParameter.Item2, false);
				}

				// Stays null when the shaping base is neither kind, and then no editor is shown.
				if (knittingRangePlacementDataViewModel != null)
				{
					KnittingRangePlacementEditorController.Show(knittingRangePlacementDataViewModel);
				}
			}
		}
	}
}
