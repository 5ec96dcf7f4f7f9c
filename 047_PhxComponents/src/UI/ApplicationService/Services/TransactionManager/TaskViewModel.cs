/*
 * Wraps one transaction task as a bindable row for an undo or redo list. It exposes the task's id,
 * a translated description and three flags that raise change notifications only when their value
 * really changes. Selecting or deselecting a row also calls the delegate given at construction, so
 * the owner can react. TransactionContextViewModel turns the task's context data into something
 * displayable: state data is looked up among the pattern project's existing view models, and
 * collections, tables and single data objects get a SimpleTransactionContextInfoViewModel built
 * from fixed icon and translation keys. Contexts it does not recognise give null.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.ApplicationService.Services.TransactionManager
{
	public class TaskViewModel : BindingBase, ITaskViewModel
	{
		/// <summary>
		/// Backing fields for the three flags; their setters write and notify only on an actual
		/// change.
		/// </summary>
		private bool isSelected;
		private bool isHighlighted;
		private bool isInCurrentContext;

		/// <summary>
		/// The callback may be null, because IsSelected invokes it with a null-conditional call.
		/// </summary>
		public TaskViewModel(ITransactionTask transactionTask, bool isUndoItem, Action<TaskViewModel> onSelectedItemChanged)
		{
			Task = transactionTask;
			IsUndoItem = isUndoItem;
			OnSelectedItemChanged = onSelectedItemChanged;
		}

		/// <summary>
		/// Both properties read through Task on every access and hold no copy of their own.
		/// </summary>
		public TransactionId TransactionId => Task.TransactionId;
		public IDataContract TransactionContext => Task.TransactionContext;
		internal ITransactionTask Task { get; }
		internal bool IsUndoItem { get; }
		internal Action<TaskViewModel> OnSelectedItemChanged { get; }

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				// The equality guard means assigning the current value raises no notification and
				// does not call the callback. This stops an owner that sets IsSelected from inside
				// its callback from looping.
				if (isSelected != value)
				{
					isSelected = value;
					OnAutoPropertyChanged(nameof(IsSelected));

					// The callback runs after the notification and on both transitions, true to
					// false and false to true. The owner must read IsSelected to tell which one
					// happened.
					OnSelectedItemChanged?.Invoke(this);
				}
			}
		}

		public bool IsHighlighted
		{
			get { return isHighlighted; }
			set
			{
				if (isHighlighted != value)
				{
					isHighlighted = value;
					OnAutoPropertyChanged(nameof(IsHighlighted));
				}
			}
		}

		public bool IsInCurrentContext
		{
			get { return isInCurrentContext; }
			set
			{
				if (isInCurrentContext != value)
				{
					isInCurrentContext = value;
					OnAutoPropertyChanged(nameof(IsInCurrentContext));
				}
			}
		}

		/// <summary>
		/// The translation key is "TransactionId_" followed by the id's ToString text, so an id
		/// printing as "X" looks up "TransactionId_X". It is recomputed on every read and never
		/// raises a notification.
		/// </summary>
		public string Description => Translation["TransactionId_" + TransactionId.ToString()].ToString();

		/// <summary>
		/// True only when the Export right is granted and ShowResource is set; either one alone is
		/// not enough.
		/// </summary>
		public bool ShowTransactionId => AccessSecurity.IsRightGranted(SecurityRights.Export) && Phx.ResourceString.ShowResource;

		public IRepositoryBindingBase TransactionContextViewModel
		{
			get
			{
				// The context is read once into a local, so every type test below checks the same
				// object.
				var lambda = TransactionContext;
				// The tests run in order and the first match returns. An object implementing
				// several of these interfaces is therefore handled only by the earliest matching
				// branch.
				if (lambda is IColorArrangementStateData)
				{
					IColorArrangementStateData s = (IColorArrangementStateData)lambda;
					return Factory.GetPatternProjectDataViewModel(s.PatternProject).ColorArrangementCollectionViewModel
						.GetColorArrangementLocalInEditModeViewModel(s.ColorArrangement);
				}

				if (lambda is IModuleArrangementStateData)
				{
					IModuleArrangementStateData s = (IModuleArrangementStateData)lambda;
					return Factory.GetPatternProjectDataViewModel(s.PatternProject).ModuleArrangementCollectionViewModel
						.GetModuleArrangementLocalInEditModeViewModel(s.ModuleArrangement);
				}

				// Design filter and finishing states match a pattern view model through their
				// DesignState's Id. A design state itself, handled further down, matches on its
				// own Id.
				if (lambda is IDesignFilterStateData)
				{
					IDesignFilterStateData s = (IDesignFilterStateData)lambda;
					// If PatternCollectionViewModel is null, the whole chain yields null.
					// FirstOrDefault also yields null when no pattern matches.
					return Factory.GetPatternProjectDataViewModel(s.PatternProject).PatternCollectionViewModel?
						.AllSinglePatternCollection.FirstOrDefault(n => n.DesignState.Id == s.DesignState.Id);
				}

				if (lambda is IFinishingStateData)
				{
					IFinishingStateData s = (IFinishingStateData)lambda;
					return Factory.GetPatternProjectDataViewModel(s.PatternProject).PatternCollectionViewModel?
						.AllSinglePatternCollection.FirstOrDefault(n => n.DesignState.Id == s.DesignState.Id);
				}

				if (lambda is IDesignStateData)
				{
					IDesignStateData s = (IDesignStateData)lambda;
					return Factory.GetPatternProjectDataViewModel(s.PatternProject).PatternCollectionViewModel?
						.AllSinglePatternCollection.FirstOrDefault(n => n.DesignState.Id == s.Id);
				}

				if (lambda is IExpandedStateData)
				{
					IExpandedStateData s = (IExpandedStateData)lambda;
					// Expanded states are matched through the pattern's ExpandedStateId, not
					// through a DesignState.
					return Factory.GetPatternProjectDataViewModel(s.PatternProject).PatternCollectionViewModel?
						.AllSinglePatternCollection.FirstOrDefault(n => n.ExpandedStateId == s.Id);
				}

				if (lambda is ITechnicStateData)
				{
					ITechnicStateData s = (ITechnicStateData)lambda;
					// The operands are interface-typed, so == here compares references; only the
					// very same technic state object matches.
					return Factory.GetPatternProjectDataViewModel(s.PatternProject).PatternCollectionViewModel?
						.AllSinglePatternCollection.FirstOrDefault(n => n.TechnicState == s);
				}

				if (lambda is IModuleStateData)
				{
					IModuleStateData s = (IModuleStateData)lambda;
					// The module must implement IRegionizedModuleData, or this explicit cast
					// throws. Matching compares the inner Key values.
					return Factory.GetPatternProjectDataViewModel(s.PatternProject).ModuleCollectionViewModel.Collection
						.FirstOrDefault(n => n.Key.Key == ((IRegionizedModuleData)s.Module).Key.Key);
				}

				if (lambda is IPatternElementStateData)
				{
					IPatternElementStateData s = (IPatternElementStateData)lambda;
					return Factory.GetPatternProjectDataViewModel(s.PatternProject).PatternElementCollectionViewModel.Collection
						.FirstOrDefault(n => n.Key.Key == s.PatternElement.Key.Key);
				}

				// Collection and configuration contexts carry no instance name, so they get only a
				// fixed icon and title key.
				if (lambda is IPatternCollection)
				{
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "Order16",
						DescriptionTranslationKey = "OrderManagementRibbonCommand"

					};
				}

				if (lambda is IModuleCollection)
				{
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "KnittingElement16",
						DescriptionTranslationKey = "KeToolwinTitle"
					};
				}

				if (lambda is IPatternElementCollection)
				{
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "PatternElement16",
						DescriptionTranslationKey = "PatternElements_ToolWindowTitle"
					};
				}

				if (lambda is IShapeCollection)
				{
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "ShapeCollection16",
						DescriptionTranslationKey = "ShapeToolwinTitle"
					};
				}


				if (lambda is IConfigurationData)
				{
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "Configuration16",
						DescriptionTranslationKey = "MainWindow_ToolwindowConfiguration_Title"
					};
				}

				if (lambda is ITableRefBase)
				{
					ITableRefBase tableRef = (ITableRefBase)lambda;
					var tableResources = GetTableResources(tableRef.Kind);
					// An unmapped table kind comes back as empty strings from GetTableResources
					// and so yields null here, the same as an unrecognised context.
					return string.IsNullOrEmpty(tableResources.iconResource) || string.IsNullOrEmpty(tableResources.TranslationKey)
						? null
						: new SimpleTransactionContextInfoViewModel
						{
							IconResourceKey = tableResources.iconResource,
							DescriptionTranslationKey = tableResources.TranslationKey
						};
				}

				if (lambda is ISingleShapeData)
				{
					ISingleShapeData ss = (ISingleShapeData)lambda;
					// The single shape is found by reference among all single shape view models.
					// Name stays null when none matches.
					var ssvm =
						Factory.GetPatternProjectDataViewModel(ss.PatternProject).ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault(ssdvm => ssdvm.SingleShape == ss);
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "FileProperties16",
						DescriptionTranslationKey = "SingleShapePropertiesDialog_Title",
						Name = ssvm?.FabricPieceViewModel.Name
					};
				}

				if (lambda is ISinglePatternData)
				{
					ISinglePatternData t = (ISinglePatternData)lambda;

					var ptvm =
						Factory.GetPatternProjectDataViewModel(t.PatternProject).PatternCollectionViewModel?
							.AllSinglePatternCollection.FirstOrDefault(n => n.SinglePattern == t);
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "FileProperties16",
						DescriptionTranslationKey = "SinglePatternPropertiesDialog_Title",
						Name = ptvm?.Name
					};
				}

				if (lambda is IOrderData)
				{
					IOrderData s = (IOrderData)lambda;
					var oidvm =
						Factory.GetPatternProjectDataViewModel(s.PatternProject).PatternCollectionViewModel?.OrderCollection
							.FirstOrDefault(n => n.OrderData == s);
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "FileProperties16",
						DescriptionTranslationKey = "OrderPropertiesDialog_Title",
						Name = oidvm?.Name
					};
				}

				if (lambda is ITableItemRefFabricPiece)
				{
					ITableItemRefFabricPiece s = (ITableItemRefFabricPiece)lambda;
					// The project is reached through the table's GradingData. The single shapes of
					// every shape size are flattened and compared by their fabric piece's DataItem
					// against this reference.
					var ssvm =
						Factory.GetPatternProjectDataViewModel(s.Table.GradingData.PatternProject).ShapeCollectionViewModel.ShapeSizeCollection.SelectMany(a => a.SingleShapeCollection).FirstOrDefault(ssdvm => ssdvm.FabricPieceViewModel.DataItem == s);
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "FileProperties16",
						DescriptionTranslationKey = "SingleShapeTypePropertiesDialog_Title",
						Name = ssvm?.FabricPieceViewModel.Name
					};
				}

				// The pattern variable avoids a second cast. The project comes from
				// IKnittingElementBaseData and the key from IRegionizedModuleData, and both casts
				// throw if the object lacks them.
				if (lambda is IModuleData s1)
				{
					var dvm = Factory.GetPatternProjectDataViewModel(((IKnittingElementBaseData)s1).PatternProject).ModuleCollectionViewModel.Collection.FirstOrDefault(a => a.Key.Key == ((IRegionizedModuleData)s1).Key.Key);
						return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "FileProperties16",
						DescriptionTranslationKey = "KnittingElementPropertiesDialog_Title",
						Name = dvm?.Name
					};
				}

				if (lambda is IPatternElementData s2)
				{
					// Unlike modules, pattern elements expose Key directly, so only the project
					// needs the extra cast.
					var dvm = Factory.GetPatternProjectDataViewModel(((IKnittingElementBaseData)s2).PatternProject).PatternElementCollectionViewModel.Collection.FirstOrDefault(a => a.Key.Key == s2.Key.Key);
						return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "FileProperties16",
						DescriptionTranslationKey = "PatternElementPropertiesDialog_Title",
						Name = dvm?.Name
					};
				}

				// Color and module arrangements share the generic property dialog title key. They
				// differ only in which collection view model resolves their name.
				if (lambda is IColorArrangementData)
				{
					IColorArrangementData s = (IColorArrangementData)lambda;
					var caVm = Factory.GetPatternProjectDataViewModel(((IKnittingElementBaseData)s).PatternProject).ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(s);
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "FileProperties16",
						DescriptionTranslationKey = "Dialogs_PropertyDialog_Title",
						Name = caVm?.Name
					};
				}

				if (lambda is IModuleArrangementData)
				{
					IModuleArrangementData s = (IModuleArrangementData)lambda;
					var maVm = Factory.GetPatternProjectDataViewModel(((IKnittingElementBaseData)s).PatternProject).ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(s);
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "FileProperties16",
						DescriptionTranslationKey = "Dialogs_PropertyDialog_Title",
						Name = maVm?.Name
					};
				}

				if (lambda is IDiamondData)
				{
					// No lookup is made here; the name is set to an empty string rather than null.
					return new SimpleTransactionContextInfoViewModel
					{
						IconResourceKey = "Argyle16",
						DescriptionTranslationKey = "Dialog_Argyle_Title",
						Name = ""
					};
				}

				// Reached by any context type not tested above.
				return null;
			}
		}

		/// <summary>
		/// Returns an icon key and a translation key for a table kind, or two empty strings for a
		/// kind with no entry. Global and row Sintral function call tables share the same icon but
		/// use different title keys.
		/// </summary>
		private (string iconResource, string TranslationKey) GetTableResources(TableKind tableKind)
		{
			switch (tableKind)
			{
				case TableKind.CarriageSpeed:
					return ("CarriageSpeed16", "MSECTableTitle");
				case TableKind.Color:
					return ("ColorParameter16", "ColorParameterToolWindowTitle");
				case TableKind.Cycle:
					return ("Cycle16", "RSTableTitle");
				case TableKind.ColumnCycle:
					return ("ColumnCycles16", "ColumnCyleTableTitle");
				case TableKind.PlatingColor:
					return ("PlatingColorBase16", "PlatingColorTextColorTool");
				case TableKind.RackingCorrection:
					return ("RackingCorrection16", "VcVciTableTitle");
				case TableKind.Reclaiming:
					return ("Reclaiming16", "PnpTableTitle");
				case TableKind.StitchLength:
					return ("StitchLength16", "NPTableTitle");
				case TableKind.StitchLengthSecond:
					return ("StitchLengthSecond16", "NpsTableTitle");
				case TableKind.TakeDownAuxiliary:
					return ("AuxTakeDown16", "WPlusTableTitle");
				case TableKind.TakeDownMain:
					return ("MainTakeDown16", "SymbolView_Tooltip_TitleWazTypeUndefined");
				case TableKind.Yci:
					return ("YarnCarrierCorrectionYCI16", "YcYciTableTitle");
				case TableKind.Ydi:
					return ("YarnCarrierStaggeringYDI16", "YdYdiTableTitle");
				case TableKind.Ypi:
					return ("YarnCarrierPlatingYPI16", "YpiTableTitle");
				case TableKind.SintralPrint:
					return ("SintralPrint16", "PrintTableTitle");
				case TableKind.RowRangeMark:
					return ("RowRangeMark16", "RowRangeMark_ToolWindowTitle");
				case TableKind.MultiSystemColor:
					return ("MultiSystemColorBase16", "ShowTableMultiSystemColorRibbonCommandTooltipHeader");
				case TableKind.GlobalSintralFunctionCall:
					return ("SintralFunction16", "SintralFunctionsCall");
				case TableKind.RowSintralFunctionCall:
					return ("SintralFunction16", "ShowGlobalSintralFunctionCallTableToolwindow");
				case TableKind.Jacquard:
					return ("Jacquard16", "JacquardTable_ToolWindow_Title");
				// case TableKind.YarnColor: (other version)
				//	return ("YarnColors16", "PatternColor_TitleColorTool");
				case TableKind.Yarn:
					return ("ShowYarnTable16", "Tables_YarnDefinition_Title");
				case TableKind.YarnToColorAssignment:
					return ("ShowYarnToColorTable16", "Tables_YarnToColorAssignment_Title");
				case TableKind.YarnMeasureWheel:
					return ("YlcWheel16", "Tables_YarnMeasureWheel_Title");
				case TableKind.StitchDensity:
					return ("ShowStitchDensityTable16", "Tables_ShapeStitchDensityTable_ToolwindowName");
				// Covers every kind not listed above. TransactionContextViewModel treats an empty
				// value in either position as no mapping.
				default:
					return (string.Empty, string.Empty);
			}
		}
	}
}
