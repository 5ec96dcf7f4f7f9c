/*
 * Keeps one instance of each dialog service the main window uses, and keeps their open dialogs in
 * step with the project data and the active document. The constructor reaches the project view
 * model through the main window view model. It then attaches handlers to the order,
 * single-pattern, shape, grading-table, pattern-element, module and yarn collections. Each handler
 * reacts only to removals, closing any open dialog whose key is the removed item or refers to it.
 * ActiveDocumentChanged passes a newly active document to open dialogs that implement
 * IDocumentChangedInterest, and OnPrimaryDocumentChanged closes popups tied to the current
 * document. Cleanup closes the dialogs and detaches the handlers the constructor attached.
 */
namespace Phx.Components.UI.MainWindow.Service
{
	#region Using Directives

	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;
	using Phx.Components.Data.PatternData.KnittingElements;
	using Phx.Components.Data.PatternData.Pattern;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Data.PatternData.Tables;
	using Phx.Components.Infrastructure;
	using Phx.Components.UI.ApplicationService.Services;
	using Phx.Components.UI.BasicControls.Extensions;
	using Phx.Components.UI.Dialogs.Common;
	using Phx.Components.UI.Dialogs.Common.JacquardBorderBlock;
	using Phx.Components.UI.Dialogs.Common.JacquardBorderIntarsia;
	using Phx.Components.UI.Dialogs.Common.MultiplySwitchableCycles;
	using Phx.Components.UI.Dialogs.Common.StatisticsTool;
	using Phx.Components.UI.Dialogs.KnittingElement.KnittingElementProperties;
	using Phx.Components.UI.Dialogs.Pattern.GoToLine;
	using Phx.Components.UI.Dialogs.Pattern.Mirroring;
	using Phx.Components.UI.Dialogs.Pattern.OrderProperties;
	using Phx.Components.UI.Dialogs.Pattern.PlatingBorder;
	using Phx.Components.UI.Dialogs.Pattern.QuickSinglePatternAction;
	using Phx.Components.UI.Dialogs.Pattern.SinglePatternProperties;
	using Phx.Components.UI.Dialogs.Pattern.SystemDirectionBasedCarriageDirection;
	using Phx.Components.UI.Dialogs.PatternElement.PatternElementProperties;
	using Phx.Components.UI.Dialogs.Shape.CreateShapeFromPattern;
	using Phx.Components.UI.Dialogs.Shape.FabricPieceProperties;
	using Phx.Components.UI.Dialogs.Shape.ShapeDataProperties;
	using Phx.Components.UI.Dialogs.Shape.ShapeFormulaEditor;
	using Phx.Components.UI.Dialogs.Shape.SingleShapeProperties;
	using Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties;
	using Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;
	using Phx.Components.UI.MainWindow.Service.DialogServices;
	using Phx.Components.UI.MainWindow.ViewModel;
	using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
	using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.DrawingView;
	using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView;
	using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2;
	using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.LineShapeView;
	using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
	using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.StitchNotation;
	using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
	using Phx.Components.UI.RasterViews.ViewModels;
	using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor;
	using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeElementAnchorOffsetEditor;
	using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeMarkOffsetEditor;
	using Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterPopup;
	using Phx.Components.ViewModelFactory.Base.Table;
	using Phx.Components.ViewModelFactory.Base.Table.TableItem;
	using Phx.Components.ViewModelFactory.PatternProject;
	using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
	using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
	using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
	using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
	using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
	using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
	using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
	using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
	using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
	using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
	using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
	using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
	using Phx.Extensions;

	#endregion Using Directives

	#region Class DialogContainerService

	/// <summary>
	/// Public members expose each service through its interface. The internal Internal… properties
	/// cast back to the concrete classes, because the handlers here read the Dialogs dictionaries
	/// and Dialog properties only through those concrete types.
	/// </summary>
	public class DialogContainerService : IDialogContainerService, ICleanup
	{
		#region Constructors

		/// <summary>
		/// Wires the container to the main window's project data. Construction order matters:
		/// property initializers have already created most services, the main window reference is
		/// set next, and subscriptions come last.
		/// </summary>
		public DialogContainerService(MainWindowViewModelBase mainWindowViewModelBase)
		{
			// Must stay first, because the PatternProjectDataViewModel getter dereferences
			// MainWindowViewModel. Any line before this that read project data would throw a
			// NullReferenceException.
			this.MainWindowViewModel = mainWindowViewModelBase;

			// These five services receive the container itself. A property initializer cannot pass
			// this, so they are built here rather than beside the other services. The other
			// services come from initializers, which run before this body.
			this.YarnTypePropertiesDialogService = new YarnTypePropertiesDialogService(this);
			this.YarnTexturePropertiesDialogService = new YarnTexturePropertiesDialogService(this);
			this.YarnCarrierPropertiesDialogService = new YarnCarrierPropertiesDialogService(this);
			this.ShapeDataPropertiesDialogService = new ShapeDataPropertiesDialogService(this);
			this.StatisticsToolDialogService = new StatisticsToolDialogService(this);

			// Each collection view model may be null, and then no handler is attached for it.
			// Cleanup repeats the same null checks with the matching Remove calls, so every
			// subscription added here needs its counterpart there.
			if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
			{
				this.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.AddCollectionChanged(this.OnOrderCollectionChanged);
				// This event carries a change kind and one pattern in its own argument type rather
				// than NotifyCollectionChangedEventArgs, so it is attached with += instead of
				// AddCollectionChanged.
				this.PatternProjectDataViewModel.PatternCollectionViewModel.SinglePatternCollectionChanged += this.OnSinglePatternCollectionChanged;
			}

			if (this.PatternProjectDataViewModel.ShapeCollectionViewModel != null)
			{
				this.PatternProjectDataViewModel.ShapeCollectionViewModel.SingleShapeCollectionChanged += this.OnSingleShapeCollectionChanged;
				// The three grading tables each get their own handler. Removing a formula also has
				// to close dimensioning editors that point at that formula, which
				// OnTableFormulaCollectionChanged handles.
				this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.AddCollectionChanged(this.OnTableFabricPieceCollectionChanged);
				this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.AddCollectionChanged(this.OnTableFormulaCollectionChanged);
				this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.AddCollectionChanged(this.OnTableDimensioningCollectionChanged);
			}

			if (this.PatternProjectDataViewModel.PatternElementCollectionViewModel != null)
			{
				this.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.AddCollectionChanged(this.OnPatternElementCollectionChanged);
			}

			if (this.PatternProjectDataViewModel.ModuleCollectionViewModel != null)
			{
				// The module collection feeds the knitting element handler, whose dialogs are
				// keyed by each item's ModuleData rather than by the item itself.
				this.PatternProjectDataViewModel.ModuleCollectionViewModel.Collection.AddCollectionChanged(this.OnKnittingElementCollectionChanged);
			}

			if (this.PatternProjectDataViewModel.YarnElementCollectionViewModel != null)
			{
				// Yarn types and yarn textures are watched separately because each has its own
				// properties dialog service and key type.
				this.PatternProjectDataViewModel.YarnElementCollectionViewModel.YarnTypeCollection.AddCollectionChanged(this.OnYarnTypeCollectionChanged);
				this.PatternProjectDataViewModel.YarnElementCollectionViewModel.YarnTextureCollection.AddCollectionChanged(this.OnYarnTextureCollectionChanged);
			}
		}

		#endregion Constructors

		#region Interface IDialogContainerService

		/// <summary>
		/// Reads through the main window on every call, so it reflects whatever project data view
		/// model the main window holds at that moment. Nothing is cached here.
		/// </summary>
		public IPatternProjectDataViewModel PatternProjectDataViewModel
		{
			get
			{
				return this.MainWindowViewModel.PatternProjectDataViewModel;
			}
		}

		/// <summary>
		/// Assigned once in the constructor and never replaced, since the property is get-only.
		/// </summary>
		public MainWindowViewModelBase MainWindowViewModel { get; }

		/// <summary>
		/// Passes the newly active document window to every open dialog that wants it. Per-item
		/// services are walked through their dictionaries; single-dialog services are reached
		/// through their one Dialog, which is null when nothing is open.
		/// </summary>
		public void ActiveDocumentChanged(Phx.Components.UI.MainWindow.ViewModel.DocumentWindowViewModelBase currentActiveDocumentWindow)
		{
			// Values enumerates every open dialog of this service. OfType skips dialogs that do
			// not implement IDocumentChangedInterest, so a dialog type receives document changes
			// only by implementing that interface.
			this.InternalFabricPiecePropertiesDialogService.Dialogs.Values.OfType<IDocumentChangedInterest>().ForEach(itm => itm.DocumentChanged(currentActiveDocumentWindow));
			this.InternalKnittingElementPropertiesDialogService.Dialogs.Values.OfType<IDocumentChangedInterest>().ForEach(itm => itm.DocumentChanged(currentActiveDocumentWindow));
			this.InternalOrderPropertiesDialogService.Dialogs.Values.OfType<IDocumentChangedInterest>().ForEach(itm => itm.DocumentChanged(currentActiveDocumentWindow));
			this.InternalPatternElementPropertiesDialogService.Dialogs.Values.OfType<IDocumentChangedInterest>().ForEach(itm => itm.DocumentChanged(currentActiveDocumentWindow));
			this.InternalSingleShapePropertiesDialogService.Dialogs.Values.OfType<IDocumentChangedInterest>().ForEach(itm => itm.DocumentChanged(currentActiveDocumentWindow));
			// The formula editor service keeps two dictionaries, one keyed by dimensioning items
			// and one by formula items. Both have to be walked so every open editor is told.
			this.InternalShapeFormulaEditorDialogService.DimensioningShapeFormulaEditorDialogs.Values.OfType<IDocumentChangedInterest>().ForEach(itm => itm.DocumentChanged(currentActiveDocumentWindow));
			this.InternalShapeFormulaEditorDialogService.FormulaShapeFormulaEditorDialogs.Values.OfType<IDocumentChangedInterest>().ForEach(itm => itm.DocumentChanged(currentActiveDocumentWindow));
			(this.InternalPlatingBorderDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalJacquardBorderBlockDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalJacquardBorderIntarsiaDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalJacquardDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalAddMissingShapeSymbolsDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalPlatingBorderDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalMirroringDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			// No cast here: the declared type of this Dialog already offers DocumentChanged. The
			// ?. only covers the case where no dialog is open.
			this.InternalSearchAndReplaceDialogService.Dialog?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalSelectionBorderDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalSelectionDeleteDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalSelectionInsertDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalShapeDataPropertiesDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalGoToLineDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalArgyleDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalMultiplySwitchableCyclesDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
			(this.InternalSystemDirectionBasedCarriageDirectionDialogService.Dialog as IDocumentChangedInterest)?.DocumentChanged(currentActiveDocumentWindow);
		}

		/// <summary>
		/// Closes the dialogs first and then detaches the collection handlers. Single-dialog
		/// services use CloseDialog; per-item services use CloseAllDialogs, which covers every item
		/// key at once.
		/// </summary>
		public void Cleanup()
		{
			this.ShapeDataPropertiesDialogService.CloseDialog();
			this.MirroringDialogService.CloseDialog();
			this.SelectionBorderDialogService.CloseDialog();
			this.SelectionDeleteDialogService.CloseDialog();
			this.SelectionInsertDialogService.CloseDialog();
			this.SearchAndReplaceDialogService.CloseDialog();
			this.JacquardBorderBlockDialogService.CloseDialog();
			this.JacquardBorderIntarsiaDialogService.CloseDialog();
			this.PlatingBorderDialogService.CloseDialog();
			this.AddMissingShapeSymbolsDialogService.CloseDialog();
			this.GoToLineDialogService.CloseDialog();
			this.MultiplySwitchableCyclesDialogService.CloseDialog();
			this.SystemDirectionBasedCarriageDirectionDialogService.CloseDialog();
			// The yarn carrier service has no collection handler in this class, so this call is
			// the one place here that closes its dialogs.
			this.YarnTypePropertiesDialogService.CloseAllDialogs();
			this.YarnTexturePropertiesDialogService.CloseAllDialogs();
			this.YarnCarrierPropertiesDialogService.CloseAllDialogs();
			this.FabricPiecePropertiesDialogService.CloseAllDialogs();
			this.KnittingElementPropertiesDialogService.CloseAllDialogs();
			this.OrderPropertiesDialogService.CloseAllDialogs();
			this.PatternElementPropertiesDialogService.CloseAllDialogs();
			this.ShapeFormulaEditorDialogService.CloseAllDialogs();
			this.SinglePatternPropertiesDialogService.CloseAllDialogs();
			this.SingleShapePropertiesDialogService.CloseAllDialogs();

			// Mirrors the constructor's subscriptions under the same null checks. It runs against
			// the project data view model current at cleanup time.
			if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
			{
				this.PatternProjectDataViewModel.PatternCollectionViewModel.OrderCollection.RemoveCollectionChanged(this.OnOrderCollectionChanged);
				this.PatternProjectDataViewModel.PatternCollectionViewModel.SinglePatternCollectionChanged -= this.OnSinglePatternCollectionChanged;
			}

			if (this.PatternProjectDataViewModel.ShapeCollectionViewModel != null)
			{
				this.PatternProjectDataViewModel.ShapeCollectionViewModel.SingleShapeCollectionChanged -= this.OnSingleShapeCollectionChanged;
				this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.RemoveCollectionChanged(this.OnTableFabricPieceCollectionChanged);
				this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.RemoveCollectionChanged(this.OnTableFormulaCollectionChanged);
				this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items.RemoveCollectionChanged(this.OnTableDimensioningCollectionChanged);
			}

			if (this.PatternProjectDataViewModel.PatternElementCollectionViewModel != null)
			{
				this.PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.RemoveCollectionChanged(this.OnPatternElementCollectionChanged);
			}

			if (this.PatternProjectDataViewModel.ModuleCollectionViewModel != null)
			{
				this.PatternProjectDataViewModel.ModuleCollectionViewModel.Collection.RemoveCollectionChanged(this.OnKnittingElementCollectionChanged);
			}

			if (this.PatternProjectDataViewModel.YarnElementCollectionViewModel != null)
			{
				this.PatternProjectDataViewModel.YarnElementCollectionViewModel.YarnTypeCollection.RemoveCollectionChanged(this.OnYarnTypeCollectionChanged);
				this.PatternProjectDataViewModel.YarnElementCollectionViewModel.YarnTextureCollection.RemoveCollectionChanged(this.OnYarnTextureCollectionChanged);
			}
		}

		/// <summary>
		/// Property initializers run before the constructor body. This and the services below
		/// therefore already exist when the constructor attaches handlers that may close their
		/// dialogs.
		/// </summary>
		public IFabricPiecePropertiesDialogService FabricPiecePropertiesDialogService { get; } = new FabricPiecePropertiesDialogService();

		public IJacquardBorderIntarsiaDialogService JacquardBorderIntarsiaDialogService { get; } = new JacquardBorderIntarsiaDialogService();

		public IJacquardBorderBlockDialogService JacquardBorderBlockDialogService { get; } = new JacquardBorderBlockDialogService();

		public IAddMissingShapeSymbolsDialogService AddMissingShapeSymbolsDialogService { get; } = new AddMissingShapeSymbolsDialogService();

		public IJacquardDialogService JacquardDialogService { get; } = new JacquardDialogService();

		public IKnittingElementPropertiesDialogService KnittingElementPropertiesDialogService { get; } = new KnittingElementPropertiesDialogService();

		public IColorArrangementPropertiesDialogService ColorArrangementPropertiesDialogService { get; } = new ColorArrangementPropertiesDialogService();

		public IModuleArrangementPropertiesDialogService ModuleArrangementPropertiesDialogService { get; } = new ModuleArrangementPropertiesDialogService();

		public IMirroringDialogService MirroringDialogService { get; } = new MirroringDialogService();

		public IProcessProgressBarDialogService ProcessProgressBarDialogService { get; } = new ProcessProgressBarDialogService();

		public IOrderPropertiesDialogService OrderPropertiesDialogService { get; } = new OrderPropertiesDialogService();

		public IPatternElementPropertiesDialogService PatternElementPropertiesDialogService { get; } = new PatternElementPropertiesDialogService();

		public IPlatingBorderDialogService PlatingBorderDialogService { get; } = new PlatingBorderDialogService();

		/// <summary>
		/// This service has no Internal accessor; OnSinglePatternCollectionChanged casts it to the
		/// concrete class directly to read its dialogs.
		/// </summary>
		public IQuickSinglePatternActionDialogService QuickSinglePatternActionDialogService { get; } = new QuickSinglePatternActionDialogService();

		public ISelectionBorderDialogService SelectionBorderDialogService { get; } = new SelectionBorderDialogService();

		public ISelectionDeleteDialogService SelectionDeleteDialogService { get; } = new SelectionDeleteDialogService();

		public ISelectionInsertDialogService SelectionInsertDialogService { get; } = new SelectionInsertDialogService();

		public IShapeFormulaEditorDialogService ShapeFormulaEditorDialogService { get; } = new ShapeFormulaEditorDialogService();

		public ISinglePatternPropertiesDialogService SinglePatternPropertiesDialogService { get; } = new SinglePatternPropertiesDialogService();

		public ISingleShapePropertiesDialogService SingleShapePropertiesDialogService { get; } = new SingleShapePropertiesDialogService();

		public ISearchAndReplaceDialogService SearchAndReplaceDialogService { get; } = new SearchAndReplaceDialogService();

		public IGoToLineDialogService GoToLineDialogService { get; } = new GoToLineDialogService();

		public IArgyleDialogService ArgyleDialogService { get; } = new ArgyleDialogService();

		public IMultiplySwitchableCyclesDialogService MultiplySwitchableCyclesDialogService { get; } = new MultiplySwitchableCyclesDialogService();

		public ISystemDirectionBasedCarriageDirectionDialogService SystemDirectionBasedCarriageDirectionDialogService { get; } = new SystemDirectionBasedCarriageDirectionDialogService();

		#endregion Interface IDialogContainerService

		#region Methods

		/// <summary>
		/// Closes the properties dialog of each yarn texture removed from the collection. Only
		/// Remove is handled; Add, Replace, Move and Reset close nothing. OldItems is checked for
		/// null before use.
		/// </summary>
		private void OnYarnTextureCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// ReSharper disable once InvertIf
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				// OfType skips removed entries of other types instead of throwing on a cast.
				foreach (var removedItem in e.OldItems.OfType<IYarnTextureViewModel>())
				{
					// Only textures with an open dialog are closed. A removed texture without one
					// leaves the service untouched.
					if (this.InternalYarnTexturePropertiesDialogService.Dialogs.ContainsKey(removedItem))
					{
						this.InternalYarnTexturePropertiesDialogService.CloseDialog(removedItem);
					}
				}
			}
		}

		/// <summary>
		/// Closes the properties dialog of each removed yarn type, following the same Remove-only
		/// rule as the texture handler.
		/// </summary>
		private void OnYarnTypeCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// ReSharper disable once InvertIf
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				foreach (var removedItem in e.OldItems.OfType<IYarnTypeViewModel>())
				{
					// ReSharper disable once InvertIf
					if (this.InternalYarnTypePropertiesDialogService.Dialogs.ContainsKey(removedItem))
					{
						this.InternalYarnTypePropertiesDialogService.CloseDialog(removedItem);
					}
				}
			}
		}

		/// <summary>
		/// Removed modules arrive as local view models, but the knitting element dialogs are keyed
		/// by the underlying ModuleData. The lookup and the close call both use
		/// removedItem.ModuleData.
		/// </summary>
		private void OnKnittingElementCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// ReSharper disable once InvertIf
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				foreach (var removedItem in e.OldItems.OfType<IModuleLocalViewModel>())
				{
					// ReSharper disable once InvertIf
					if (this.InternalKnittingElementPropertiesDialogService.Dialogs.ContainsKey(removedItem.ModuleData))
					{
						this.InternalKnittingElementPropertiesDialogService.CloseDialog(removedItem.ModuleData);
					}
				}
			}
		}

		/// <summary>
		/// Closes the properties dialog of each removed pattern element, keyed by the local view
		/// model itself.
		/// </summary>
		private void OnPatternElementCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// ReSharper disable once InvertIf
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				foreach (var removedItem in e.OldItems.OfType<IPatternElementLocalViewModel>())
				{
					// ReSharper disable once InvertIf
					if (this.InternalPatternElementPropertiesDialogService.Dialogs.ContainsKey(removedItem))
					{
						this.InternalPatternElementPropertiesDialogService.CloseDialog(removedItem);
					}
				}
			}
		}

		/// <summary>
		/// Closes the formula editor opened for a removed dimensioning table item. Only the
		/// dimensioning dictionary is searched, since that is where these items are keys.
		/// </summary>
		private void OnTableDimensioningCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// ReSharper disable once InvertIf
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				foreach (var removedItem in e.OldItems.OfType<ITableItemDimensioningViewModel>())
				{
					if (this.InternalShapeFormulaEditorDialogService.DimensioningShapeFormulaEditorDialogs.ContainsKey(removedItem))
					{
						// The CloseDialog overload is chosen by the argument's type, so a
						// dimensioning item closes an entry of the dimensioning dictionary.
						this.InternalShapeFormulaEditorDialogService.CloseDialog(removedItem);
					}
				}
			}
		}

		/// <summary>
		/// Removing a formula closes its own editor and also every dimensioning editor whose item
		/// refers to it. For example, with formula F removed and dimensioning items D1
		/// (FormulaViewModel F) and D2 (another formula), the editors for F and D1 close while D2's
		/// stays open.
		/// </summary>
		private void OnTableFormulaCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// ReSharper disable once InvertIf
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				foreach (var removedItem in e.OldItems.OfType<ITableItemFormulaViewModel>())
				{
					if (this.InternalShapeFormulaEditorDialogService.FormulaShapeFormulaEditorDialogs.ContainsKey(removedItem))
					{
						this.InternalShapeFormulaEditorDialogService.CloseDialog(removedItem);
					}

					// ToList takes a snapshot, so the loop walks a copy rather than the live
					// dictionary while CloseDialog runs against the service.
					foreach (var shapeFormulaEditorDialog in this.InternalShapeFormulaEditorDialogService.DimensioningShapeFormulaEditorDialogs.ToList())
					{
						// ReSharper disable once InvertIf
						if (shapeFormulaEditorDialog.Key.FormulaViewModel == removedItem)
						{
							this.InternalShapeFormulaEditorDialogService.CloseDialog(shapeFormulaEditorDialog.Key);
						}
					}
				}
			}
		}

		/// <summary>
		/// Closes the properties dialog of each removed fabric piece table item, keyed by the item
		/// itself.
		/// </summary>
		private void OnTableFabricPieceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// ReSharper disable once InvertIf
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				foreach (var removedItem in e.OldItems.OfType<ITableItemFabricPieceViewModel>())
				{
					// ReSharper disable once InvertIf
					if (this.InternalFabricPiecePropertiesDialogService.Dialogs.ContainsKey(removedItem))
					{
						this.InternalFabricPiecePropertiesDialogService.CloseDialog(removedItem);
					}
				}
			}
		}

		/// <summary>
		/// The single-shape event carries exactly one shape per notification, so there is no
		/// OldItems list to walk. A removal closes that shape's dialog if one is open.
		/// </summary>
		private void OnSingleShapeCollectionChanged(object? sender, EventArgs<CollectionChangeAction, ISingleShapeDataViewModel> e)
		{
			// ReSharper disable once InvertIf
			if (e.FirstArgument == CollectionChangeAction.Remove && this.InternalSingleShapePropertiesDialogService.Dialogs.ContainsKey(e.SecondArgument))
			{
				this.InternalSingleShapePropertiesDialogService.CloseDialog(e.SecondArgument);
			}
		}

		/// <summary>
		/// Closes the properties dialog of each removed order, keyed by the order view model.
		/// </summary>
		private void OnOrderCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// ReSharper disable once InvertIf
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				foreach (var removedItem in e.OldItems.OfType<IOrderDataViewModel>())
				{
					// ReSharper disable once InvertIf
					if (this.InternalOrderPropertiesDialogService.Dialogs.ContainsKey(removedItem))
					{
						this.InternalOrderPropertiesDialogService.CloseDialog(removedItem);
					}
				}
			}
		}

		/// <summary>
		/// Single-pattern dialogs are keyed by objects that hold a SinglePattern, not by the
		/// pattern itself, so every open dialog is checked. With patterns P and Q open and P
		/// removed, only the dialogs whose SinglePattern is P close.
		/// </summary>
		private void OnSinglePatternCollectionChanged(object? sender, EventArgs<SinglePatternsChangeType, ISinglePatternData> e)
		{
			// ReSharper disable once InvertIf
			if (e.FirstArgument == SinglePatternsChangeType.Removed)
			{
				// The snapshot from ToList lets CloseDialog run while the loop continues over the
				// copied entries.
				foreach (var singlePatternPropertiesDialog in this.InternalSinglePatternPropertiesDialogService.Dialogs.ToList())
				{
					// ReSharper disable once InvertIf
					if (singlePatternPropertiesDialog.Key.SinglePattern == e.SecondArgument)
					{
						this.InternalSinglePatternPropertiesDialogService.CloseDialog(singlePatternPropertiesDialog.Key);
					}
				}

				// The interface property is cast to the concrete class to reach its Dialogs. The
				// cast holds because the property is get-only and initialized with that class.
				var service = (QuickSinglePatternActionDialogService)this.QuickSinglePatternActionDialogService;
				foreach (var popup in service.Dialogs.ToList())
				{
					// ReSharper disable once InvertIf
					if (popup.Key.SinglePattern == e.SecondArgument)
					{
						service.CloseDialog(popup.Key);
					}
				}

				// ReSharper disable once InvertIf
				if (this.InternalJacquardDialogService.Dialog?.CurrentStateData is IDesignStateData jacquardDialogStateData && jacquardDialogStateData.SinglePattern == e.SecondArgument)
				{
					// The jacquard service holds a single dialog. It is closed only when its
					// current state is design state data for the removed pattern; other state
					// types, or state for another pattern, leave it open.
					this.InternalJacquardDialogService.CloseDialog();
				}
			}
		}

		/// <summary>
		/// Called when a docking window closes. Statistics tool dialogs are keyed by a drawing
		/// view's StateData, so closing such a view closes its statistics dialog. Other window
		/// kinds, and drawing views without state data, change nothing.
		/// </summary>
		public void OnDockingWindowClosed(DockingViewModelBase dockingViewModel)
		{
			// ReSharper disable once InvertIf
			if (dockingViewModel is DocumentWindowDrawingViewViewModelBase drawingViewModelBase && drawingViewModelBase.StateData != null)
			{
				this.StatisticsToolDialogService.CloseDialog(drawingViewModelBase.StateData);
			}
		}

		/// <summary>
		/// Closes popups that belong to the current active document window. Design views close
		/// shape popups for every pending form and then their option popups; a line shape view
		/// closes popups for its one shape; drawing views close their raster option popups.
		/// </summary>
		public void OnPrimaryDocumentChanged()
		{
			// The is-patterns are tested in order and the first match wins. Where a window matches
			// more than one listed type, its position in this chain decides which popups are
			// closed.
			if (this.MainWindowViewModel.CurrentActiveDocumentWindow is DocumentWindowDesignViewViewModel designView)
			{
				// A pending form collection with no entries closes no shape popups; the options
				// popups below are still closed.
				if (designView.SinglePatternDataViewModel.PendingFormCollection.Any())
				{
					foreach (var pendingFormDataViewModel in designView.SinglePatternDataViewModel.PendingFormCollection)
					{
						CloseSingleShapePopups(pendingFormDataViewModel.SingleShapeDataViewModel);
					}
				}

				// The ?. skips closing when the design view model is null; the options view model
				// is then not reached.
				designView.DesignViewViewModel?.DesignViewOptionsViewModel.ClosePopups();
			}
			else if (this.MainWindowViewModel.CurrentActiveDocumentWindow is DocumentWindowDesignKwViewViewModel designKwView)
			{
				if (designKwView.SinglePatternDataViewModel.PendingFormCollection.Any())
				{
					foreach (var pendingFormDataViewModel in designKwView.SinglePatternDataViewModel.PendingFormCollection)
					{
						CloseSingleShapePopups(pendingFormDataViewModel.SingleShapeDataViewModel);
					}
				}

				designKwView.DesignKwViewViewModel?.DesignKwViewOptionsViewModel.ClosePopups();
			}
			else if (this.MainWindowViewModel.CurrentActiveDocumentWindow is DocumentWindowLineShapeViewViewModel lineShapeView)
			{
				// A line shape view shows one shape, so only popups for that shape are closed.
				CloseSingleShapePopups(lineShapeView.SingleShapeDataViewModel);
			}
			else if (this.MainWindowViewModel.CurrentActiveDocumentWindow is DocumentWindowGradingViewViewModel
				or DocumentWindowFabricViewExpandedViewModel
				or DocumentWindowFabricViewTechnicViewModel
				or DocumentWindowFabricViewViewModelBase
				or DocumentWindowFabricView2ExpandedViewModel
				or DocumentWindowFabricView2TechnicViewModel
				or DocumentWindowFabricView2ViewModelBase
				or DocumentWindowStitchNotationViewExpandedViewModel
				or DocumentWindowStitchNotationViewTechnicViewModel
				or DocumentWindowStitchNotationViewViewModelBase)
			{
				// These views have no popups to close.
			}
			else if (this.MainWindowViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase drawingView)
			{
				// ReSharper disable once InvertIf
				if (drawingView.DrawingViewViewModelBase != null)
				{
					// A missing drawing view model or raster options view model ends the branch
					// without closing anything.
					var drawingViewViewModelBase = drawingView.DrawingViewViewModelBase;
					if (drawingViewViewModelBase != null)
					{
						var rasterViewOptionsViewModelBase = drawingViewViewModelBase.RasterViewOptionsViewModelBase;
						// ReSharper disable once InvertIf
						if (rasterViewOptionsViewModelBase != null)
						{
							rasterViewOptionsViewModelBase.ClosePopups();
						}
					}
				}
			}
		}

		/// <summary>
		/// Each popup controller is reached statically and reports one current popup content, or
		/// null. A popup is closed only when it belongs to the given shape, so a popup opened for
		/// another shape stays open.
		/// </summary>
		private static void CloseSingleShapePopups(ISingleShapeDataViewModel singleShapeDataViewModel)
		{
			{
				// Each check sits in its own block, so its local variable does not leak into the
				// next check.
				var shapeMarkOffsetEditorPopup = ShapeMarkOffsetEditorController.GetPopupContent();
				if (shapeMarkOffsetEditorPopup != null && shapeMarkOffsetEditorPopup.SingleShapeDataViewModel == singleShapeDataViewModel)
				{
					ShapeMarkOffsetEditorController.Close();
				}
			}

			{
				var knittingRangePlacementEditorPopup = KnittingRangePlacementEditorController.GetPopupContent();
				// This popup has no direct shape reference; the shape is reached through its
				// position info view model.
				if (knittingRangePlacementEditorPopup != null && knittingRangePlacementEditorPopup.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel == singleShapeDataViewModel)
				{
					KnittingRangePlacementEditorController.Close();
				}
			}

			{
				var shapeElementAnchorOffsetEditorPopup = ShapeElementAnchorOffsetEditorController.GetPopupContent();
				if (shapeElementAnchorOffsetEditorPopup != null && shapeElementAnchorOffsetEditorPopup.SingleShapeDataViewModel == singleShapeDataViewModel)
				{
					ShapeElementAnchorOffsetEditorController.Close();
				}
			}

			{
				var curveParameterPopup = CurveParameterPopupController.GetPopupContent();
				if (curveParameterPopup != null && curveParameterPopup.SingleShapeDataViewModel == singleShapeDataViewModel)
				{
					CurveParameterPopupController.Close();
				}
			}
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// Built in the constructor with the container passed in. No collection handler here closes
		/// its dialogs; only Cleanup does.
		/// </summary>
		public IYarnCarrierPropertiesDialogService YarnCarrierPropertiesDialogService { get; }

		public IYarnTypePropertiesDialogService YarnTypePropertiesDialogService { get; }

		/// <summary>
		/// The cast always succeeds because the interface property is get-only and assigned this
		/// concrete class in the constructor.
		/// </summary>
		internal YarnTypePropertiesDialogService InternalYarnTypePropertiesDialogService
		{
			get
			{
				return (YarnTypePropertiesDialogService)this.YarnTypePropertiesDialogService;
			}
		}

		public IYarnTexturePropertiesDialogService YarnTexturePropertiesDialogService { get; }

		internal YarnTexturePropertiesDialogService InternalYarnTexturePropertiesDialogService
		{
			get
			{
				return (YarnTexturePropertiesDialogService)this.YarnTexturePropertiesDialogService;
			}
		}

		public IShapeDataPropertiesDialogService ShapeDataPropertiesDialogService { get; }

		public IStatisticsToolDialogService StatisticsToolDialogService { get; }

		#endregion Properties

		#region Properties Internal

		/// <summary>
		/// Like the other Internal accessors below, this casts an initializer-created service back
		/// to its concrete class. The cast cannot fail, since the get-only property only ever holds
		/// that class.
		/// </summary>
		internal FabricPiecePropertiesDialogService InternalFabricPiecePropertiesDialogService
		{
			get
			{
				return (FabricPiecePropertiesDialogService)this.FabricPiecePropertiesDialogService;
			}
		}

		internal JacquardBorderIntarsiaDialogService InternalJacquardBorderIntarsiaDialogService
		{
			get
			{
				return (JacquardBorderIntarsiaDialogService)this.JacquardBorderIntarsiaDialogService;
			}
		}

		internal JacquardBorderBlockDialogService InternalJacquardBorderBlockDialogService
		{
			get
			{
				return (JacquardBorderBlockDialogService)this.JacquardBorderBlockDialogService;
			}
		}

		internal AddMissingShapeSymbolsDialogService InternalAddMissingShapeSymbolsDialogService
		{
			get
			{
				return (AddMissingShapeSymbolsDialogService)this.AddMissingShapeSymbolsDialogService;
			}
		}

		internal JacquardDialogService InternalJacquardDialogService
		{
			get
			{
				return (JacquardDialogService)this.JacquardDialogService;
			}
		}

		internal KnittingElementPropertiesDialogService InternalKnittingElementPropertiesDialogService
		{
			get
			{
				return (KnittingElementPropertiesDialogService)this.KnittingElementPropertiesDialogService;
			}
		}

		internal MirroringDialogService InternalMirroringDialogService
		{
			get
			{
				return (MirroringDialogService)this.MirroringDialogService;
			}
		}

		internal OrderPropertiesDialogService InternalOrderPropertiesDialogService
		{
			get
			{
				return (OrderPropertiesDialogService)this.OrderPropertiesDialogService;
			}
		}

		internal PatternElementPropertiesDialogService InternalPatternElementPropertiesDialogService
		{
			get
			{
				return (PatternElementPropertiesDialogService)this.PatternElementPropertiesDialogService;
			}
		}

		internal PlatingBorderDialogService InternalPlatingBorderDialogService
		{
			get
			{
				return (PlatingBorderDialogService)this.PlatingBorderDialogService;
			}
		}

		internal SelectionBorderDialogService InternalSelectionBorderDialogService
		{
			get
			{
				return (SelectionBorderDialogService)this.SelectionBorderDialogService;
			}
		}

		internal SelectionDeleteDialogService InternalSelectionDeleteDialogService
		{
			get
			{
				return (SelectionDeleteDialogService)this.SelectionDeleteDialogService;
			}
		}

		internal SelectionInsertDialogService InternalSelectionInsertDialogService
		{
			get
			{
				return (SelectionInsertDialogService)this.SelectionInsertDialogService;
			}
		}

		internal ShapeDataPropertiesDialogService InternalShapeDataPropertiesDialogService
		{
			get
			{
				return (ShapeDataPropertiesDialogService)this.ShapeDataPropertiesDialogService;
			}
		}

		/// <summary>
		/// Exposes both editor dictionaries, keyed by dimensioning and by formula items, which
		/// ActiveDocumentChanged and the two grading-table handlers walk.
		/// </summary>
		internal ShapeFormulaEditorDialogService InternalShapeFormulaEditorDialogService
		{
			get
			{
				return (ShapeFormulaEditorDialogService)this.ShapeFormulaEditorDialogService;
			}
		}

		/// <summary>
		/// Its Dialogs are keyed by objects carrying a SinglePattern, which
		/// OnSinglePatternCollectionChanged compares against the removed pattern.
		/// </summary>
		internal SinglePatternPropertiesDialogService InternalSinglePatternPropertiesDialogService
		{
			get
			{
				return (SinglePatternPropertiesDialogService)this.SinglePatternPropertiesDialogService;
			}
		}

		internal SingleShapePropertiesDialogService InternalSingleShapePropertiesDialogService
		{
			get
			{
				return (SingleShapePropertiesDialogService)this.SingleShapePropertiesDialogService;
			}
		}

		/// <summary>
		/// Used in ActiveDocumentChanged to reach the search dialog, whose declared type already
		/// has DocumentChanged.
		/// </summary>
		internal SearchAndReplaceDialogService InternalSearchAndReplaceDialogService
		{
			get
			{
				return (SearchAndReplaceDialogService)this.SearchAndReplaceDialogService;
			}
		}

		internal GoToLineDialogService InternalGoToLineDialogService
		{
			get
			{
				return (GoToLineDialogService)this.GoToLineDialogService;
			}
		}

		internal ArgyleDialogService InternalArgyleDialogService
		{
			get
			{
				return (ArgyleDialogService)this.ArgyleDialogService;
			}
		}

		internal MultiplySwitchableCyclesDialogService InternalMultiplySwitchableCyclesDialogService
		{
			get
			{
				return (MultiplySwitchableCyclesDialogService)this.MultiplySwitchableCyclesDialogService;
			}
		}

		/// <summary>
		/// Its single Dialog gets document changes through the same as-cast as the other
		/// single-dialog services.
		/// </summary>
		internal SystemDirectionBasedCarriageDirectionDialogService InternalSystemDirectionBasedCarriageDirectionDialogService
		{
			get
			{
				return (SystemDirectionBasedCarriageDirectionDialogService)this.SystemDirectionBasedCarriageDirectionDialogService;
			}
		}

		#endregion Properties Internal
	}

	#endregion Class DialogContainerService
}
