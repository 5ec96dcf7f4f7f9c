/*
 * Converts search-and-replace entries between their saved form and the view-model items offered by
 * the search and replace option screen. GetConstraintNeedleData turns an entry's selected value
 * into a front integer, an optional rear integer and a key string for saving.
 * GetConstraintNeedleDataViewModels does the reverse: it finds the category whose DrawingAttribute
 * matches the entry and picks the item that carries those numbers. GetControlDataViewModels does
 * the same for control-data entries, reading the saved ControlDataValues list by position and, for
 * kinds with parameters, writing the parsed numbers into the matched item. The two loaders put
 * their result in item.Value and rely on the option view model's AllCategories already being
 * filled; when no category matches, they set item.Value to null.
 */
#nullable enable
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KwLayer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockRearrangeRow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownFront;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.HoldDownRear;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineStop;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SeparateKnitAndTransfer;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.IntarsiaBinding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingInRacking;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.KnittingOut;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.LockBorderFixation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearType;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Table.Helper
{
	/// <summary>
	/// 検索と置き換えのロード/セーブ等の補助を行うヘルパー
	/// </summary>
	public static class LoadSaveHelper
	{
		#region Methods

		/// <summary>
		/// 該当DrawingAttributeのControlDataKindを取得します。
		/// </summary>
		/// <param name="drawingAttribute">該当のDrawingAttributeKind</param>
		/// <returns>該当DrawingAttributeのControlDataKind</returns>
		public static ControlDataKind GetControlDataKind(DrawingAttributeKind drawingAttribute)
		{
			// The global status is fetched from the dependency-injection container on each call.
			// The mapping from drawing attribute to control-data kind belongs to its
			// DrawingAttributes, so this method only forwards the lookup and returns whatever that
			// object reports.
			IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
			return globalStatus.DrawingAttributes.GetControlDataKind(drawingAttribute);
		}

		/// <summary>
		/// DrawingAttributeの値情報から保存用の値を取得します。
		/// </summary>
		/// <param name="item">DrawingAttributeの値情報</param>
		/// <param name="valueFront">前側の値。テーブルのキー番号等。</param>
		/// <param name="valueRear">後側の値。</param>
		/// <param name="unionKeKeyOrId">モジュールのキー文字列。</param>
		public static void GetConstraintNeedleData(InterchangableItemsSearchAndReplace item, out int valueFront, out int? valueRear, out string unionKeKeyOrId)
		{
			// The attribute decides which case of the switch below reads the value. The value is
			// nullable; a null value matches none of the type patterns, so it is saved with the
			// defaults set next.
			DrawingAttributeKind drawingAttribute = item.DrawingAttribute;
			IRepositoryBindingBase? value = item.Value;
			// All three out parameters are given defaults first, so each one is assigned on every
			// path. A kind that no case handles, or a value of an unexpected type, is saved as
			// front 0, rear null and an empty key string.
			valueFront = 0;
			valueRear = null;
			unionKeKeyOrId = string.Empty;
			// A remove selection saves no table key or id. The attribute is still checked because
			// one kind stores a different rear value for a removal.
			if (value is RemoveSearchAndReplaceItemViewModel)
			{
				// Only NeedleActions turns the rear into 0 for a removal, so a removed needle
				// action is saved as the pair (0, 0). Every other kind keeps a null rear.
				if (drawingAttribute == DrawingAttributeKind.NeedleActions)
				{
					valueRear = 0;
				}
			}
			else
			{
				// Each case checks that the value is the view model type expected for its kind
				// before reading it; a mismatch keeps the defaults. Table-backed kinds save their
				// key number in valueFront. Paired values put the first half in valueFront and the
				// second in valueRear.
				switch (drawingAttribute)
				{
					// other version: case DrawingAttributeKind.StitchLength:
					// other version: case DrawingAttributeKind.YarnStitchLength:
					// 	if (value is ITableItemStitchLengthViewModel tableItemStitchLengthViewModel)
					// 	{
					// 		valueFront = tableItemStitchLengthViewModel.Key.Key;
					// 	}
					// 	break;
					// other version: case DrawingAttributeKind.StitchLengthSecond:
					// other version: case DrawingAttributeKind.YarnStitchLengthSecond:
					// 	if (value is ITableItemStitchLengthSecondViewModel tableItemStitchLengthSecondViewModel)
					// 	{
					// 		valueFront = tableItemStitchLengthSecondViewModel.Key.Key;
					// 	}
					// 	break;
					// other version: case DrawingAttributeKind.BasicColor:
					// 	if (value is ITableItemColorViewModel tableItemColorViewModel)
					// 	{
					// 		valueFront = tableItemColorViewModel.Key.Key;
					// 	}
					// 	break;
					case DrawingAttributeKind.FormBorderColor:
						// Form border colors are saved by their table key number. On load,
						// GetConstraintNeedleDataViewModels compares each table entry's Key.Key
						// with this number.
						if (value is ITableItemFormBorderColorViewModel tableItemFormBorderColorViewModel)
						{
							valueFront = tableItemFormBorderColorViewModel.Key.Key;
						}
						break;
					case DrawingAttributeKind.FormMark:
						// Form marks work like form border colors: the key number of the selected
						// table entry is saved, and the load path compares table entries by
						// Key.Key.
						if (value is ITableItemFormMarksViewModel tableItemFormMarksViewModel)
						{
							valueFront = tableItemFormMarksViewModel.Key.Key;
						}
						break;
					// other version: case DrawingAttributeKind.Symbol:
					// 	if (value is SymbolItemViewModel symbolItemViewModel)
					// 	{
					// 		valueFront = (int)symbolItemViewModel.InnerSymbolItemViewModel.Value;
					// 	}
					// 	break;
					case DrawingAttributeKind.NeedleRangeMarks:
						// Needle range marks are saved as the integer value of their mark enum. On
						// load, each item's mark is cast to int and compared with valueFront, so
						// the integer is all that has to round-trip.
						if (value is NeedleRangeMarkItemViewModel needleRangeMarkItemViewModel)
						{
							valueFront = (int)needleRangeMarkItemViewModel.InnerSymbolItemViewModel.NeedleRangeMark;
						}
						break;
					case DrawingAttributeKind.InsideOutsideForm:
						// The inside/outside selection is reduced to a single number in
						// valueFront; no rear value or key string is written.
						if (value is InsideOutsideFormRepositoryItemViewModel insideOutsideFormRepositoryItemViewModel)
						{
							// valueFront is reset to 0 here, so any item whose IsOutsideForm is
							// false is saved as 0, the value the loader reads back as an inside
							// form.
							valueFront = 0;
							if (insideOutsideFormRepositoryItemViewModel.DrawingAttributeInsideOutsideForm.IsOutsideForm)
							{
								// Outside form is saved as 3. On load, any value other than 0
								// selects the outside-form item, so 3 round-trips to outside.
								valueFront = 3;
							}
						}
						break;
					// other version: case DrawingAttributeKind.StepMark:
					// 	if (value is StepMarkItemViewModel stepMarkItemViewModel)
					// 	{
					// 		// The shape flag is always stored, even when no module key follows.
					// 		valueFront = (int)stepMarkItemViewModel.GetShapeFlag();
					// 		StepMarkType stepMarkType = stepMarkItemViewModel.StepMarkType;
					// 		// Only step mark types whose numeric value is 1 to 5 go on to store a
					// 		// module key. Subtracting 1 and comparing as unsigned folds both
					// 		// bounds into one test: 0 wraps to a huge value and 6 or more exceed
					// 		// 4, so both leave with only the shape flag stored.
					// 		if ((uint)(stepMarkType - 1) > 4u)
					// 		{
					// 			break;
					// 		}
					// 		// UnionKeyOrId is dereferenced without a null check. Step mark types 1
					// 		// to 5 are expected to carry a module key.
					// 		ushort key = stepMarkItemViewModel.UnionKeyOrId!.Key.Key;
					// 		// The key string is stored even when the numeric key is 0. On reload
					// 		// it is parsed back and matched against the knitting action
					// 		// repository.
					// 		unionKeKeyOrId = stepMarkItemViewModel.UnionKeyOrId.ToString();
					// 		if (key != 0)
					// 		{
					// 			if (false /* other version: stepMarkItemViewModel.UnionKeyOrId!.KnittingTechnology == KnittingTechnology.KwSn */)
					// 			{
					// 				// For a KwSn key the rear value is the key with bit 14 set
					// 				// (16384 = 0x4000). For example, key 5 is stored as 16389.
					// 				// Other technologies leave valueRear null, and so does a key
					// 				// of 0.
					// 				valueRear = new Key16((ushort)(stepMarkItemViewModel.UnionKeyOrId!.Key.Key | 16384)).Key;
					// 			}
					// 		}
					// 	}
					// 	break;
					case DrawingAttributeKind.NeedleActions:
					{
						// A needle action is saved as its two ids, front in valueFront and rear in
						// valueRear. The loader requires both to match, so a selection with ids
						// (4, 7) is saved as front 4, rear 7 and reloads only as the entry holding
						// exactly that pair.
						if (value is NeedleActionItemViewModel needleActionItemViewModel)
						{
							valueFront = (int)needleActionItemViewModel.InnerNeedleActionItemViewModel.NeedleActionIds.Front;
							valueRear = (int)needleActionItemViewModel.InnerNeedleActionItemViewModel.NeedleActionIds.Rear;
						}
						else if (value is DefaultNeedleActionItemViewModel defaultNeedleActionItemViewModel)
						{
							// The default needle action item carries its id pair directly rather
							// than through an inner view model, but is saved in the same two
							// slots. On load, the pair is searched only among
							// NeedleActionItemViewModel entries, so it comes back as a repository
							// item with the same ids, or as null.
							valueFront = (int)defaultNeedleActionItemViewModel.NeedleActionIds.Front;
							valueRear = (int)defaultNeedleActionItemViewModel.NeedleActionIds.Rear;
						}
						break;
					}
					case DrawingAttributeKind.SystemModification:
						// A system modification value is a two-part tuple; Item1 is cast to int
						// and saved as the front and Item2 as the rear. The loader compares both
						// halves, so the pair identifies the item.
						if (value is SystemModificationRepositoryItemViewModel systemModificationRepositoryItemViewModel)
						{
							// For example, a tuple whose parts convert to 2 and 5 is saved as
							// front 2, rear 5. The loader then looks for an entry whose Item1
							// casts to 2 and whose Item2 casts to 5.
							valueFront = (int)systemModificationRepositoryItemViewModel.SystemModificationItemViewModel.Value.Item1;
							valueRear = (int)systemModificationRepositoryItemViewModel.SystemModificationItemViewModel.Value.Item2;
						}
						break;
					// other version: case DrawingAttributeKind.KnittingAction_SystemSeparation:
					// {
					// 	if (value is KnittingElementSelectionItemViewModel knittingElementSelectionItemViewModel)
					// 	{
					// 		// Only the key string is stored. Front and rear stay at their defaults
					// 		// of 0 and null.
					// 		unionKeKeyOrId = knittingElementSelectionItemViewModel.KeyOrId.ToString();
					// 	}
					// 	break;
					// }
					// These kinds carry nothing to store.
					// other version: case DrawingAttributeKind.SymbolFunc1:
					// other version: case DrawingAttributeKind.SymbolFunc2:
					// other version: case DrawingAttributeKind.Reserved:
					// 	break;
				}
			}
		}

		/// <summary>
		/// 保存された値から該当するビューモデルを取得し、値情報に設定します。
		/// </summary>
		/// <param name="searchOrReplaceOptionViewModel">検索と置き換えオプションのビューモデル</param>
		/// <param name="patternProjectDataViewModel">模様編みデータ</param>
		/// <param name="item">DrawingAttributeの値情報</param>
		/// <param name="valueFront">前側の値。テーブルのキー番号等。</param>
		/// <param name="valueRear">後側の値。</param>
		/// <param name="unionKeKeyOrId">モジュールのキー文字列。</param>
		public static void GetConstraintNeedleDataViewModels(SearchOrReplaceOptionViewModel searchOrReplaceOptionViewModel, IPatternProjectDataViewModel patternProjectDataViewModel, InterchangableItemsSearchAndReplace item, int valueFront, int? valueRear, string unionKeKeyOrId)
		{
			// The category is looked up by the item's drawing attribute. FirstOrDefault returns
			// the first match, so if AllCategories held the same attribute twice, only the first
			// category would be used.
			DrawingAttributeKind drawingAttribute = item.DrawingAttribute;
			// 対象の属性グループ
			SearchOrReplaceCategoryViewModel? searchOrReplaceCategoryViewModel = searchOrReplaceOptionViewModel.AllCategories.FirstOrDefault((SearchOrReplaceCategoryViewModel x) => x.DrawingAttribute == drawingAttribute);
			// Without a category there is no list to pick from. The value is cleared instead of
			// keeping whatever the entry held before.
			if (searchOrReplaceCategoryViewModel == null)
			{
				// 属性が設定されていない
				item.Value = null;
				return;
			}

			// 削除ならば削除にして抜ける
			if (item.IsRemove)
			{
				// IsRemove is checked before the saved numbers are looked at, so a removal ignores
				// valueFront and valueRear. The category's remove entry is chosen, or null if it
				// has none.
				item.Value = searchOrReplaceCategoryViewModel.Items.FirstOrDefault((IRepositoryBindingBase itm) => itm is RemoveSearchAndReplaceItemViewModel);
				return;
			}

			// Each case needs the category's Repository to be the expected repository type;
			// otherwise item.Value keeps the value it had on entry. When the repository matches
			// but no entry fits, FirstOrDefault yields null and item.Value becomes null.
			switch (drawingAttribute)
			{
				// other version: case DrawingAttributeKind.StitchLength:
				// other version: case DrawingAttributeKind.YarnStitchLength:
				// 	if (searchOrReplaceCategoryViewModel.Repository is ITableStitchLengthViewModel tableStitchLengthViewModel)
				// 	{
				// 		item.Value = tableStitchLengthViewModel.Items.FirstOrDefault((ITableItemStitchLengthViewModel x) => x.Key.Key == valueFront);
				// 	}
				// 	break;
				// other version: case DrawingAttributeKind.StitchLengthSecond:
				// other version: case DrawingAttributeKind.YarnStitchLengthSecond:
				// 	if (searchOrReplaceCategoryViewModel.Repository is ITableStitchLengthSecondViewModel tableStitchLengthSecondViewModel)
				// 	{
				// 		item.Value = tableStitchLengthSecondViewModel.Items.FirstOrDefault((ITableItemStitchLengthSecondViewModel x) => x.Key.Key == valueFront);
				// 	}
				// 	break;
				// other version: case DrawingAttributeKind.BasicColor:
				// 	if (searchOrReplaceCategoryViewModel.Repository is ColorSelectionViewModel colorSelectionViewModel)
				// 	{
				// 		item.Value = colorSelectionViewModel.TableColorViewModel.Items.FirstOrDefault((ITableItemColorViewModel x) => x.Key.Key == valueFront);
				// 	}
				// 	break;
				case DrawingAttributeKind.FormBorderColor:
					// The repository must be the form border color table; only then are its items
					// searched by key.
					if (searchOrReplaceCategoryViewModel.Repository is ITableFormBorderColorViewModel tableFormBorderColorViewModel)
					{
						// The saved key number selects the table entry. For example, valueFront 12
						// picks the first entry whose Key.Key is 12; if that key no longer exists
						// in the table, the result is null.
						item.Value = tableFormBorderColorViewModel.Items.FirstOrDefault((ITableItemFormBorderColorViewModel x) => x.Key.Key == valueFront);
					}
					break;
				case DrawingAttributeKind.FormMark:
					// The form mark table is matched the same way as the border colors, by key
					// number.
					if (searchOrReplaceCategoryViewModel.Repository is ITableFormMarksViewModel tableFormMarksViewModel)
					{
						// The key saved by GetConstraintNeedleData is compared with each entry's
						// Key.Key; the first equal entry wins, and a deleted key gives null.
						item.Value = tableFormMarksViewModel.Items.FirstOrDefault((ITableItemFormMarksViewModel x) => x.Key.Key == valueFront);
					}
					break;
				// other version: case DrawingAttributeKind.Symbol:
				// 	if (searchOrReplaceCategoryViewModel.Repository is SymbolRepositoryViewModel symbolRepositoryViewModel)
				// 	{
				// 		item.Value = symbolRepositoryViewModel.Items.FirstOrDefault((SymbolItemViewModel x) => (int)x.InnerSymbolItemViewModel.Value == valueFront);
				// 	}
				// 	break;
				case DrawingAttributeKind.NeedleRangeMarks:
					// Needle range marks are looked up in InternalItems of the repository rather
					// than in its Items.
					if (searchOrReplaceCategoryViewModel.Repository is NeedleRangeMarkRepositoryViewModel needleRangeMarkRepositoryViewModel)
					{
						// Each entry's mark enum is cast to int and compared with valueFront. This
						// is the inverse of the cast done when saving, so any mark that exists in
						// the list reloads as the same entry.
						item.Value = needleRangeMarkRepositoryViewModel.InternalItems.FirstOrDefault((NeedleRangeMarkItemViewModel x) => (int)x.InnerSymbolItemViewModel.NeedleRangeMark == valueFront);
					}
					break;
				case DrawingAttributeKind.InsideOutsideForm:
					// The inside/outside repository holds entries flagged as inside or outside
					// form.
					if (searchOrReplaceCategoryViewModel.Repository is InsideOutsideFormRepositoryViewModel insideOutsideFormRepositoryViewModel)
					{
						// 0 selects the first entry flagged IsInsideForm; every other number,
						// including the 3 written when saving, selects the first entry flagged
						// IsOutsideForm.
						item.Value = ((valueFront == 0) ? insideOutsideFormRepositoryViewModel.Items.FirstOrDefault((InsideOutsideFormRepositoryItemViewModel x) => x.DrawingAttributeInsideOutsideForm.IsInsideForm) : insideOutsideFormRepositoryViewModel.Items.FirstOrDefault((InsideOutsideFormRepositoryItemViewModel x) => x.DrawingAttributeInsideOutsideForm.IsOutsideForm));
					}
					break;
				// other version: case DrawingAttributeKind.StepMark:
				// 	if (searchOrReplaceCategoryViewModel.Repository is StepMarkViewModel stepMarkViewModel)
				// 	{
				// 		item.Value = stepMarkViewModel.Items.FirstOrDefault((StepMarkItemViewModel x) => x.ShapeFlagItemViewModel != null && (int)x.ShapeFlagItemViewModel.Value == valueFront);
				// 		// An empty key string means only the shape flag was saved. The item found
				// 		// by shape flag then stays as the result.
				// 		if (!(unionKeKeyOrId != string.Empty))
				// 		{
				// 			break;
				// 		}
				// 		UnionKeKeyOrId unionKeKeyOrId2 = UnionKeKeyOrId.Parse(unionKeKeyOrId);
				// 		if (unionKeKeyOrId2.IsEmpty)
				// 		{
				// 			break;
				// 		}
				// 		IKnittingActionViewModelBase knittingActionItemViewModel = patternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(unionKeKeyOrId2);
				// 		// Local modules are tried first. A local element that is not an
				// 		// IModuleLocalViewModel falls through to the repository module check
				// 		// below.
				// 		if (knittingActionItemViewModel.IsLocalElement)
				// 		{
				// 			if (knittingActionItemViewModel is IModuleLocalViewModel { } moduleLocalViewModel)
				// 			{
				// 				// BindOff is the fallback. A module type outside the five listed
				// 				// still looks for the BindOff step mark entry.
				// 				StepMarkType stepMarkType = StepMarkType.BindOff;
				// 				if (moduleLocalViewModel.ModuleType == ModuleTypes.BindOffFormModule)
				// 				{
				// 					stepMarkType = StepMarkType.BindOff;
				// 				}
				// 				else if (moduleLocalViewModel.ModuleType == ModuleTypes.MultiNarrowingFormModule)
				// 				{
				// 					stepMarkType = StepMarkType.MultiNarrowing;
				// 				}
				// 				else if (moduleLocalViewModel.ModuleType == ModuleTypes.MultiWideningFormModule)
				// 				{
				// 					stepMarkType = StepMarkType.MultiWidening;
				// 				}
				// 				else if (moduleLocalViewModel.ModuleType == ModuleTypes.WideningFormModule)
				// 				{
				// 					stepMarkType = StepMarkType.Widening;
				// 				}
				// 				else if (moduleLocalViewModel.ModuleType == ModuleTypes.NarrowingFormModule)
				// 				{
				// 					stepMarkType = StepMarkType.Narrowing;
				// 				}
				// 				// Only entries that have a selector helper can hold a module key,
				// 				// so the search skips the rest. The found entry is changed in
				// 				// place, so the shared list item now points at this module.
				// 				StepMarkItemViewModel stepMarkItemViewModel2 = stepMarkViewModel.Items.FirstOrDefault((StepMarkItemViewModel x) => (x.KnittingActionSelectorHelper != null) && (x.StepMarkType == stepMarkType));
				// 				if (stepMarkItemViewModel2 != null)
				// 				{
				// 					stepMarkItemViewModel2.UnionKeyOrId = unionKeKeyOrId2;
				// 					stepMarkItemViewModel2.KnittingActionSelectorHelper!.SetKeyOrId(unionKeKeyOrId2, false, false);
				// 				}
				// 				// This replaces the shape-flag match from above. When no entry
				// 				// fits, the value becomes null.
				// 				item.Value = stepMarkItemViewModel2;
				// 				break;
				// 			}
				// 		}
				// 		// Runs for non-local modules, or for local ones that did not match the
				// 		// local interface. If neither interface fits, the shape-flag match from
				// 		// above is kept.
				// 		if (knittingActionItemViewModel is IModuleRepositoryViewModel { } moduleRepositoryViewModel)
				// 		{
				// 			StepMarkType stepMarkType2 = StepMarkType.BindOff;
				// 			if (moduleRepositoryViewModel.ModuleType == ModuleTypes.BindOffFormModule)
				// 			{
				// 				stepMarkType2 = StepMarkType.BindOff;
				// 			}
				// 			else if (moduleRepositoryViewModel.ModuleType == ModuleTypes.MultiNarrowingFormModule)
				// 			{
				// 				stepMarkType2 = StepMarkType.MultiNarrowing;
				// 			}
				// 			else if (moduleRepositoryViewModel.ModuleType == ModuleTypes.MultiWideningFormModule)
				// 			{
				// 				stepMarkType2 = StepMarkType.MultiWidening;
				// 			}
				// 			else if (moduleRepositoryViewModel.ModuleType == ModuleTypes.WideningFormModule)
				// 			{
				// 				stepMarkType2 = StepMarkType.Widening;
				// 			}
				// 			else if (moduleRepositoryViewModel.ModuleType == ModuleTypes.NarrowingFormModule)
				// 			{
				// 				stepMarkType2 = StepMarkType.Narrowing;
				// 			}
				// 			StepMarkItemViewModel stepMarkItemViewModel3 = stepMarkViewModel.Items.FirstOrDefault((StepMarkItemViewModel x) => (x.KnittingActionSelectorHelper != null) && (x.StepMarkType == stepMarkType2));
				// 			if (stepMarkItemViewModel3 != null)
				// 			{
				// 				stepMarkItemViewModel3.UnionKeyOrId = unionKeKeyOrId2;
				// 				stepMarkItemViewModel3.KnittingActionSelectorHelper!.SetKeyOrId(unionKeKeyOrId2, false, false);
				// 			}
				// 			// As in the local branch, this overrides the shape-flag result and may
				// 			// set null.
				// 			item.Value = stepMarkItemViewModel3;
				// 		}
				// 	}
				// 	break;
				case DrawingAttributeKind.NeedleActions:
					// Needle actions resolve only against a NeedleActionRepository; any other
					// repository type leaves item.Value as it was.
					if (searchOrReplaceCategoryViewModel.Repository is NeedleActionRepository needleActionRepository)
					{
						// Both ids must match. valueRear is an int?, so a saved null rear equals
						// no id and the lookup yields null. A saved pair (4, 7) matches only the
						// entry whose front id is 4 and rear id is 7.
						item.Value = needleActionRepository.Items.FirstOrDefault((NeedleActionItemViewModel x) => (int)x.InnerNeedleActionItemViewModel.NeedleActionIds.Front == valueFront && (int)x.InnerNeedleActionItemViewModel.NeedleActionIds.Rear == valueRear);
					}
					break;
				case DrawingAttributeKind.SystemModification:
					// System modifications resolve against their own repository type; a different
					// type keeps the previous value.
					if (searchOrReplaceCategoryViewModel.Repository is SystemModificationRepositoryViewModel systemModificationRepositoryViewModel)
					{
						// Both tuple parts must match the saved front and rear. As with needle
						// actions, a null valueRear makes every comparison false, so the value
						// becomes null.
						item.Value = systemModificationRepositoryViewModel.Items.FirstOrDefault((SystemModificationRepositoryItemViewModel x) => (int)x.SystemModificationItemViewModel.Value.Item1 == valueFront && (int)x.SystemModificationItemViewModel.Value.Item2 == valueRear);
					}
					break;
				// other version: case DrawingAttributeKind.KnittingAction_SystemSeparation:
				// {
				// 	if (!(searchOrReplaceCategoryViewModel.Repository is SearchAndReplaceKnittingElementSelectorController searchAndReplaceKnittingElementSelectorController))
				// 	{
				// 		break;
				// 	}
				// 	// An empty or unparsable key leaves item.Value unchanged. The caller's earlier
				// 	// value is then kept.
				// 	UnionKeKeyOrId unionKeKeyOrId3 = UnionKeKeyOrId.Parse(unionKeKeyOrId);
				// 	if (!unionKeKeyOrId3.IsEmpty)
				// 	{
				// 		IKnittingActionViewModelBase? knittingActionItemViewModel2 = patternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(unionKeKeyOrId3);
				// 		// Unlike the step mark path, this one checks the lookup result for null
				// 		// before using it.
				// 		if (knittingActionItemViewModel2 != null && knittingActionItemViewModel2.IsLocalElement)
				// 		{
				// 			if (knittingActionItemViewModel2 is IModuleLocalViewModel moduleLocalViewModel2)
				// 			{
				// 				// A new selection item is built on each load instead of taking one
				// 				// from the category list. Technology and mirror kind come from the
				// 				// parsed key, but only where the item allows choosing them.
				// 				KnittingElementSelectionItemViewModel knittingElementSelectionItemViewModel = new KnittingElementSelectionItemViewModel(searchAndReplaceKnittingElementSelectorController.ViewModel!.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper, moduleLocalViewModel2);
				// 				if (knittingElementSelectionItemViewModel.IsKnittingTechnologySelectionEnable)
				// 				{
				// 					knittingElementSelectionItemViewModel.KnittingTechnology = unionKeKeyOrId3.KnittingTechnology;
				// 				}
				// 				if (knittingElementSelectionItemViewModel.IsMirrorKindSelectionEnable)
				// 				{
				// 					knittingElementSelectionItemViewModel.MirrorKind = unionKeKeyOrId3.MirrorKind;
				// 				}
				// 				item.Value = knittingElementSelectionItemViewModel;
				// 				break;
				// 			}
				// 		}
				// 		if (knittingActionItemViewModel2 is IModuleRepositoryViewModel moduleRepositoryViewModel2)
				// 		{
				// 			KnittingElementSelectionItemViewModel knittingElementSelectionItemViewModel2 = new KnittingElementSelectionItemViewModel(searchAndReplaceKnittingElementSelectorController.ViewModel!.KnittingActionComboBoxViewModel.KnittingActionSelectorHelper, moduleRepositoryViewModel2);
				// 			if (knittingElementSelectionItemViewModel2.IsKnittingTechnologySelectionEnable)
				// 			{
				// 				knittingElementSelectionItemViewModel2.KnittingTechnology = unionKeKeyOrId3.KnittingTechnology;
				// 			}
				// 			if (knittingElementSelectionItemViewModel2.IsMirrorKindSelectionEnable)
				// 			{
				// 				knittingElementSelectionItemViewModel2.MirrorKind = unionKeKeyOrId3.MirrorKind;
				// 			}
				// 			item.Value = knittingElementSelectionItemViewModel2;
				// 		}
				// 	}
				// 	break;
				// }
				// other version: case DrawingAttributeKind.SymbolFunc1:
				// other version: case DrawingAttributeKind.SymbolFunc2:
				// other version: case DrawingAttributeKind.Reserved:
				// 	break;
			}
		}

		/// <summary>
		/// 保存された指示データから該当するビューモデルを取得し、値情報に設定します。
		/// </summary>
		/// <param name="searchOrReplaceOptionViewModel">検索と置き換えオプションのビューモデル</param>
		/// <param name="item">DrawingAttributeの値情報</param>
		public static void GetControlDataViewModels(SearchOrReplaceOptionViewModel searchOrReplaceOptionViewModel, InterchangableItemsSearchAndReplace item)
		{
			// Entries without ControlDataValue are skipped entirely, so item.Value keeps whatever
			// it held before the call.
			if (item.ControlDataValue != null)
			{
				// 対象の属性グループ
				SearchOrReplaceCategoryViewModel? searchOrReplaceCategoryViewModel = searchOrReplaceOptionViewModel.AllCategories.FirstOrDefault((SearchOrReplaceCategoryViewModel x) => x.DrawingAttribute == item.DrawingAttribute);
				// A missing category clears the value, the same rule the needle-data loader
				// follows.
				if (searchOrReplaceCategoryViewModel == null)
				{
					// 属性が設定されていない
					item.Value = null;
					return;
				}

				// 指示データ
				if (item.ControlDataValue.IsDefault)
				{
					// IsDefault is tested before IsRemove, so an entry flagged as both loads as
					// the category's default entry. If the category has no default entry, the
					// value becomes null.
					item.Value = searchOrReplaceCategoryViewModel.Items.FirstOrDefault((IRepositoryBindingBase x) => x is DefaultSearchAndReplaceItemViewModel);
					return;
				}

				// 指示データ
				if (item.ControlDataValue.IsRemove)
				{
					// A removal picks the category's remove entry. No saved parameter is read, so
					// a removal stored with leftover values still loads cleanly.
					item.Value = searchOrReplaceCategoryViewModel.Items.FirstOrDefault((IRepositoryBindingBase x) => x is RemoveSearchAndReplaceItemViewModel);
					return;
				}

				// Values are read by position from ControlDataValues. Enum kinds store the
				// instruction at index 0 and parse its text with Enum.TryParse; a failed parse
				// gives the enum's zero value, which is then matched as if it had been saved.
				// Table kinds store the key as a string at index 0, and numbers are stored as
				// boxed long and flags as boxed bool, unboxed directly. A kind not handled here
				// leaves item.Value unchanged.
				switch (item.ControlDataValue.ControlDataKind)
				{
					// other version: case ControlDataKind.YcStroke:
						// Enum kinds store the enum name first. A failed TryParse yields the
						// enum's zero value, which is then matched silently.
					// 	if (item.ControlDataValue.ControlDataValues.Any())
					// 	{
					// 		object? enumObject = item.ControlDataValue.ControlDataValues.First();
					// 		if (enumObject != null)
					// 		{
					// 			Enum.TryParse(enumObject.ToString(), out IControlDataEnums.Stroke strokeParseInstruction);
					// 			item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemStrokeViewModel>().FirstOrDefault(x => x.StrokeInstruction == strokeParseInstruction);
					// 		}
					// 	}
					// 	break;
					// other version: case ControlDataKind.Carriage:
					// 	if (item.ControlDataValue.ControlDataValues.Any())
					// 	{
					// 		object? enumObject = item.ControlDataValue.ControlDataValues.First();
					// 		if (enumObject != null)
					// 		{
					// 			Enum.TryParse(enumObject.ToString(), out CarriageDirection carriageParseInstruction);
					// 			item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemCarriageDirectionViewModel>().FirstOrDefault(x => x.CarriageDirectionInstruction == carriageParseInstruction);
					// 		}
					// 	}
					// 	break;
					case ControlDataKind.KnittingSystem:
						// Any() guards the First() call: an empty list leaves the value unchanged
						// instead of throwing.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							// A null first slot is also skipped, because calling ToString on it
							// would throw.
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// Calling ToString on the boxed slot lets both a stored name and a
								// stored number parse. Enum.TryParse accepts a numeric string even
								// when no member has that value, and such a value then matches no
								// item.
								Enum.TryParse(enumObject.ToString(), out IControlDataEnums.KnittingSystem knittingSystem);
								// OfType narrows the mixed category list to knitting-system items
								// before matching. Default, remove and table entries in the same
								// list are never compared.
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemKnittingSystemViewModel>().FirstOrDefault(x => x.KnittingSystemInstruction == knittingSystem);
							}
						}
						break;
					case ControlDataKind.KwLayer:
						// KwLayer uses the same guarded pattern: an empty list or null first slot
						// leaves the value unchanged.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// The parsed layer is compared with each item's KnittingLayer. A
								// failed parse falls back to the zero layer value and may still
								// match an item.
								Enum.TryParse(enumObject.ToString(), out KwLayer layer);
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemKwLayerViewModel>().FirstOrDefault(x => x.KnittingLayer == layer);
							}
						}
						break;
					case ControlDataKind.TakeDownMain:
						// TakeDownMain reads its instruction from index 0 and its parameter from
						// index 2.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// The parsed instruction decides which additional-value item is
								// picked below.
								Enum.TryParse(enumObject.ToString(), out IControlDataEnums.TakeDownMain takeUpOrTakeDown);
								if (false /* other version: takeUpOrTakeDown == IControlDataEnums.TakeDownMain.NormalOrNone */)
								{
									ushort.TryParse((string)item.ControlDataValue.ControlDataValues[1], out ushort key);
									item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemTakeDownMainViewModel>().FirstOrDefault(x => x.Key.Key == key);
								}
								else
								{
									// Index 2 carries the parameter for the additional item. The
									// list must have at least three slots or the indexer throws.
									object? value = item.ControlDataValue.ControlDataValues[2];
									// The entry is chosen by instruction only; the stored number
									// does not take part in the match.
									IControlDataItemTakeDownMainAdditionalViewModel? vm = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemTakeDownMainAdditionalViewModel>().FirstOrDefault(x => x.TakeDownMainInstruction == takeUpOrTakeDown);

									// Unboxing with (long) requires the slot to hold exactly a
									// boxed long. A boxed int or a null throws instead of
									// converting.
									long longValue = (long)value!;
									// Routing the number through short.TryParse limits it to
									// -32768 to 32767. For example, 500 parses to 500, while 70000
									// fails and leaves parsedValue at 0.
									_ = short.TryParse(longValue.ToString(), out short parsedValue);

									if (vm != null)
									{
										// The matched entry itself receives the number. The
										// (ushort) cast reinterprets negatives, so -1 becomes
										// 65535.
										vm.Value = (ushort)parsedValue;
									}

									// This assignment runs even when no entry matched, so
									// item.Value becomes null in that case.
									item.Value = vm;
								}
							}
						}
						break;
					case ControlDataKind.TakeDownMainOpen:
						// TakeDownMainOpen needs only the instruction at index 0.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// A failed parse yields the zero TakeDownMainOpen value, which is
								// then looked up like any other.
								Enum.TryParse(enumObject.ToString(), out IControlDataEnums.TakeDownMainOpen clothOpenClose);
								if (true /* other version: clothOpenClose != IControlDataEnums.TakeDownMainOpen.Manual */)
								{
									// The open/close item is matched by instruction alone. No
									// closing delay is read from the saved list on this path.
									item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemTakeDownMainOpenViewModel>().FirstOrDefault(x => x.TakeDownMainOpenInstruction == clothOpenClose);
								}
								else
								{
									object? value = item.ControlDataValue.ControlDataValues[1];
									IControlDataItemTakeDownMainOpenViewModel? vm = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemTakeDownMainOpenViewModel>().FirstOrDefault(x => x.TakeDownMainOpenInstruction == clothOpenClose);

									long longValue = (long)value!;
									byte.TryParse(longValue.ToString(), out byte byteValue);

									if (vm != null)
									{
										vm.ClosingDelayTime = byteValue;
									}

									item.Value = vm;
								}
							}
						}
						break;
					case ControlDataKind.TakeDownAuxiliary:
						// TakeDownAuxiliary is a table kind: index 0 holds the key as text, not an
						// enum name.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// The (string) cast requires the slot to hold a string; another
								// boxed type throws InvalidCastException. Text that does not parse
								// as a ushort, for example "abc" or "70000", becomes key 0.
								ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
								// The first auxiliary table entry whose Key.Key equals the parsed
								// key is chosen, or null if none does.
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemTakeDownAuxiliaryViewModel>().FirstOrDefault(x => x.Key.Key == key);
							}
						}
						break;
					case ControlDataKind.TakeDownFabricSensor:
						// The fabric sensor follows the plain enum pattern with one slot.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								Enum.TryParse(enumObject.ToString(), out IControlDataEnums.TakeDownFabricSensor takeDownFabricSensor);
								// The sensor item is matched by its instruction. A failed parse
								// compares against the zero value of TakeDownFabricSensor.
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemTakeDownFabricSensorViewModel>().FirstOrDefault(x => x.TakeDownFabricSensorInstruction == takeDownFabricSensor);
							}
						}
						break;
					case ControlDataKind.Comb:
						// Comb reads only its instruction from index 0 on the path taken here.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// The comb instruction text is parsed into CombInstruction; an
								// unknown text becomes its zero value.
								Enum.TryParse(enumObject.ToString(), out CombInstruction combInstruction);
								if (true /* other version: combInstruction != CombInstruction.SetUp */)
								{
									// The comb item is selected by instruction; no top position is
									// written into it on this path.
									item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemCombViewModel>().FirstOrDefault(x => x.CombInstruction == combInstruction);
								}
								else
								{
									object? paraValue = item.ControlDataValue.ControlDataValues[1];
									IControlDataItemCombViewModel? vm = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemCombViewModel>().FirstOrDefault(x => x.CombInstruction == combInstruction);

									long longValue = (long)paraValue!;
									_ = sbyte.TryParse(longValue.ToString(), out sbyte parsedValue);

									if (vm != null)
									{
										vm.TopPosition = parsedValue;
									}
									item.Value = vm;
								}
							}
						}
						break;
					case ControlDataKind.CollectionChamberMonitoring:
						// Collection chamber monitoring is a single-slot enum kind.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								Enum.TryParse(enumObject.ToString(), out CollectionChamberMonitoring collectionChamberMonitoringInstruction);
								// Matching is by instruction only. An instruction with no item in
								// the category gives null.
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemCollectionChamberMonitoringViewModel>().FirstOrDefault(x => x.CollectionChamberMonitoringInstruction == collectionChamberMonitoringInstruction);
							}
						}
						break;
					case ControlDataKind.CarriageSpeed:
						// Here the null check on the first slot is folded into the condition. A
						// null slot skips the kind and leaves the value unchanged.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The carriage speed key is parsed from the string in slot 0; a failed
							// parse gives key 0.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							// The first carriage speed table entry with that key is chosen, or
							// null if the table lacks it.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemCarriageSpeedViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
					case ControlDataKind.MachineSlow:
						// Machine slow is a flag kind; slot 0 must hold a boxed bool.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The (bool) unbox throws if the slot holds anything other than a
							// bool, such as the string "True".
							bool temp = (bool)item.ControlDataValue.ControlDataValues[0];
							// The item whose IsSlow equals the stored flag is chosen, so true and
							// false map to separate entries.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemMachineSlowViewModel>().FirstOrDefault(x => x.IsSlow == temp);
						}
						break;
					case ControlDataKind.MachineStop:
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// Slot 0 must be a boxed long holding the stop time.
							long temp = (long)item.ControlDataValue.ControlDataValues[0];
							// There is no predicate, so the first MachineStop item in the category
							// is taken whatever the stored time.
							IControlDataItemMachineStopViewModel? vm = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemMachineStopViewModel>().FirstOrDefault();
							if (vm != null)
							{
								// The stored time is written into that item, so the loaded number
								// lives in the category entry. Loading another machine-stop entry
								// later overwrites it.
								vm.McStopDeziSec = temp;
							}

							item.Value = vm;
						}
						break;
					case ControlDataKind.SintralPrint:
						// Sintral print is a table kind keyed by the string in slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The parsed key selects the print entry; an unparsable key becomes 0
							// and matches only an entry keyed 0.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemSintralPrintViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
					case ControlDataKind.SintralFunction:
						// Sintral function calls follow the same table pattern.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The first row function call entry whose Key.Key equals the parsed
							// key is chosen.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemRowSintralFunctionCallViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
					case ControlDataKind.TransferSurrounding:
						// TransferSurrounding reads an instruction at index 0 and a byte-sized
						// parameter at index 1.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// A failed parse gives the zero TransferSurrounding value, which
								// is still looked up.
								Enum.TryParse(enumObject.ToString(), out TransferSurrounding transferSurrounding);
								IControlDataItemTransferSurroundingViewModel? vm = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemTransferSurroundingViewModel>().FirstOrDefault(x => x.TransferSurroundingInstruction == transferSurrounding);
								// Index 1 must be present and hold a boxed long, or the indexer or
								// the unbox throws.
								long longValue = (long)item.ControlDataValue.ControlDataValues[1];
								// byte.TryParse keeps only 0 to 255. For example, 40 stays 40,
								// while 300 or -1 fail and leave 0.
								_ = byte.TryParse(longValue.ToString(), out byte parsedValue);
								if (vm != null)
								{
									// The parameter is written into the matched item itself; with
									// no match nothing is written and the value becomes null.
									vm.Value = parsedValue;
								}

								item.Value = vm;
							}
						}
						break;
					case ControlDataKind.TransferMultiSystem:
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							// TransferMultiSystem reads six slots, 0 to 5, all of which must
							// exist.
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// Slot 0 is parsed as the transfer direction and slot 1 as the
								// multi-system instruction.
								Enum.TryParse(enumObject.ToString(), out IControlDataEnums.TransferDirectionInstruction direction);
								Enum.TryParse(item.ControlDataValue.ControlDataValues[1].ToString(), out IControlDataEnums.TransferMultiSystem transferMultiSystem);
                                // The distance is parsed with long.TryParse from the text of slot
                                // 2, so it accepts a boxed number of any type, unlike the direct
                                // long unboxing used elsewhere.
                                _ = long.TryParse(item.ControlDataValue.ControlDataValues[2].ToString(), out long distanceFromRackingValue);
								// ToString is called on slots 3 and 4 directly, so a null in
								// either slot throws here before any item is matched.
								string freeDefinedOrderValueLeft = item.ControlDataValue.ControlDataValues[3].ToString()!;
								string freeDefinedOrderValueRight = item.ControlDataValue.ControlDataValues[4].ToString()!;
								// Slot 5 is also read; its text must exist even when parsing
								// fails, because ToString is called on it first.
								byte.TryParse(item.ControlDataValue.ControlDataValues[5].ToString(), out byte maxDistance);
								if (true /* other version: transferMultiSystem != IControlDataEnums.TransferMultiSystem.None */)
								{
									// The item is chosen by the multi-system instruction; the
									// direction is written into it afterwards rather than used for
									// matching.
									IControlDataItemTransferMultiSystemViewModel? multiSystemViewModel = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemTransferMultiSystemViewModel>().FirstOrDefault(x => x.TransferMultiSystemInstruction == transferMultiSystem);
									if (multiSystemViewModel != null)
									{
										// The (byte) cast keeps only the low 8 bits in the default
										// unchecked context, so 300 becomes 44 and -1 becomes 255.
										multiSystemViewModel.DistanceFromRacking = (byte)distanceFromRackingValue;
										multiSystemViewModel.TransferDirectionInstruction = direction;
									}
									// The item is assigned even when null, clearing the value when
									// no instruction matched.
									item.Value = multiSystemViewModel;
								}
								else
								{
									IControlDataItemTransferMultiSystemViewModel? multiSystemViewModel = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemTransferMultiSystemViewModel>().FirstOrDefault(x => x.TransferMultiSystemInstruction == transferMultiSystem);
									if (multiSystemViewModel != null)
									{
										multiSystemViewModel.DistanceFromRacking = (byte)distanceFromRackingValue;
										multiSystemViewModel.TransferDirectionInstruction = direction;
										multiSystemViewModel.FreeDefinedOrderValueLeft = freeDefinedOrderValueLeft;
										multiSystemViewModel.FreeDefinedOrderValueRight = freeDefinedOrderValueRight;
										multiSystemViewModel.MaxDistance = maxDistance;
									}
									item.Value = multiSystemViewModel;
								}
							}
						}
						break;
					case ControlDataKind.TransferCastingOffCombine:
						// Casting-off combine is a single-slot enum kind.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								Enum.TryParse(enumObject.ToString(), out IControlDataEnums.TransferCastingOffCombine transferCastingOffCombine);
                                // The item is matched by its TransferCastingOffCombineInstruction,
                                // with the zero enum value used after a failed parse.
                                item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemTransferCastingOffCombineViewModel>().FirstOrDefault(x => x.TransferCastingOffCombineInstruction == transferCastingOffCombine);
							}
						}
						break;
					// Saved entries of this kind leave item.Value untouched.
					// other version: case ControlDataKind.KnittingSelectorShift:
					// 	break;
					case ControlDataKind.LockRearrangeRow:
						// LockRearrangeRow uses the plain enum pattern.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// The text is parsed as a LockInstructionKind despite the local's
								// name; only the enum type decides how it parses.
								Enum.TryParse(enumObject.ToString(), out LockInstructionKind transferSurrounding);
								// The lock item whose LockInstruction equals the parsed kind is
								// chosen.
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemLockRearrangeRowViewModel>().FirstOrDefault(x => x.LockInstruction == transferSurrounding);
							}
						}
						break;
					case ControlDataKind.PresserFootW:
						// PresserFootW reads two enums: the type from slot 0 and the system side
						// from slot 1.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								Enum.TryParse(enumObject.ToString(), out PresserFootTypeKind presserFootType);
								// Slot 1 must not be null, because ToString is called on it
								// directly.
								Enum.TryParse(item.ControlDataValue.ControlDataValues[1].ToString(), out PresserFootSystemSide presserFootSystemKind);

								// No predicate: the first W presser foot item is taken, and the
								// two parsed enums are written into it instead of being used to
								// pick an item.
								IControlDataItemPresserFootWViewModel? presserFootWViewModel = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemPresserFootWViewModel>().FirstOrDefault();
								if (presserFootWViewModel != null)
								{
									// A failed parse writes the enum's zero value into the item
									// rather than leaving its old value.
									presserFootWViewModel.PresserFootTypeKind = presserFootType;
									presserFootWViewModel.PresserFootSystemSide = presserFootSystemKind;
								}
								item.Value = presserFootWViewModel;
							}
						}
						break;
					case ControlDataKind.PresserFootE:
						// PresserFootE is handled exactly like W but against its own item
						// interface.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								Enum.TryParse(enumObject.ToString(), out PresserFootTypeKind presserFootType);
								Enum.TryParse(item.ControlDataValue.ControlDataValues[1].ToString(), out PresserFootSystemSide presserFootSystemKind);

								// The first E item is taken and receives both parsed enums; with
								// no E item, the value becomes null.
								IControlDataItemPresserFootEViewModel? presserFootEViewModel = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemPresserFootEViewModel>().FirstOrDefault();
								if (presserFootEViewModel != null)
								{
									presserFootEViewModel.PresserFootTypeKind = presserFootType;
									presserFootEViewModel.PresserFootSystemSide = presserFootSystemKind;
								}
								item.Value = presserFootEViewModel;
							}
						}
						break;
					case ControlDataKind.PresserFootS:
						// PresserFootS is a single-slot enum kind matched by instruction.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// The text is parsed into PresserFootS; a failed parse falls back
								// to its zero value.
								Enum.TryParse(enumObject.ToString(), out PresserFootS presserFootType);
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemPresserFootSViewModel>().FirstOrDefault(x => x.PresserFootSInstruction == presserFootType);
							}
						}
						break;
					case ControlDataKind.PresserFootCorrection:
						// Presser foot correction is a table kind keyed by the string in slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The parsed key selects the correction table entry; an unparsable key
							// becomes 0.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemPresserFootCorrectionViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
					case ControlDataKind.HoldDownFront:
						// HoldDownFront stores a signed offset as a boxed long in slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							long longValue = (long)item.ControlDataValue.ControlDataValues[0];
							// sbyte.TryParse keeps -128 to 127. For example, -5 stays -5, while
							// 200 fails and becomes 0, which then matches an item whose Value is 0
							// if there is one.
							_ = sbyte.TryParse(longValue.ToString(), out sbyte parsedSbyteValue);
							// The item is found by its Value, so the offset itself identifies the
							// entry.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemHoldDownFrontViewModel>().FirstOrDefault(x => x.Value == parsedSbyteValue);
						}
						break;
					case ControlDataKind.HoldDownRear:
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// HoldDownRear uses the same conversion: the long is limited to the
							// sbyte range.
							long longValue = (long)item.ControlDataValue.ControlDataValues[0];
							_ = sbyte.TryParse(longValue.ToString(), out sbyte sbyteValue);
							// The rear hold-down item with the same Value is chosen, or null.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemHoldDownRearViewModel>().FirstOrDefault(x => x.Value == sbyteValue);
						}
						break;
					// other version: case ControlDataKind.StitchLength:
					// 	if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
					// 	{
					// 		ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
					// 		item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemStitchLengthViewModel>().FirstOrDefault(x => x.Key.Key == key);
					// 	}
					// 	break;
					case ControlDataKind.StitchLengthFront:
						// Front stitch length is a table kind keyed by the string in slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The key selects an entry in the stitch length table.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemStitchLengthViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
					case ControlDataKind.StitchLengthRear:
						// Rear stitch length uses the same string key as the front kind.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							// Rear keys resolve against the second stitch length table
							// (ITableItemStitchLengthSecondViewModel), not the front table.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemStitchLengthSecondViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
					// other version: case ControlDataKind.KnittingAction_YarnStitchLengthSecond:
					// 	if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
					// 	{
					// 		ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
					// 		item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemStitchLengthSecondViewModel>().FirstOrDefault(x => x.Key.Key == key);
					// 	}
					// 	break;
					// Front and rear yarn stitch length both resolve through the reclaiming table.
					// other version: case ControlDataKind.KnittingAction_YarnStitchLengthFront:
					// other version: case ControlDataKind.KnittingAction_YarnStitchLengthRear:
					// 	if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
					// 	{
					// 		ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
					// 		item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemReclaimingViewModel>().FirstOrDefault(x => x.Key.Key == key);
					// 	}
					// 	break;
					case ControlDataKind.Ydi:
						// Ydi is a table kind keyed by slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The parsed key picks the Ydi table entry; a key missing from the
							// table gives null.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemYdiViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
					case ControlDataKind.Cycles:
						// Cycles use the same table-key pattern.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The first cycle table entry whose Key.Key equals the parsed key is
							// chosen.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemCycleViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
                    case ControlDataKind.ColumnCycles:
                        // Column cycles are matched against their own table type, separate from
                        // row cycles.
                        if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
                        {
                            // A key parsed from slot 0 selects the column cycle entry; a failed
                            // parse gives key 0.
                            ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
                            item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemColumnCycleViewModel>().FirstOrDefault(x => x.Key.Key == key);
                        }
                        break;
                    case ControlDataKind.RowRangeMarks:
						// Row range marks are stored as a table key as well.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The key selects the row range mark table entry.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemRowRangeMarkViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
					case ControlDataKind.MA:
						// The key in slot 0 is compared with the key of each item's
						// ModuleArrangementLocalViewModel rather than with a key on the item
						// itself.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// Only items of type
							// SearchAndReplaceKnittingArrangeElementItemViewModel are searched;
							// the first with an equal key is taken.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<SearchAndReplaceKnittingArrangeElementItemViewModel>().FirstOrDefault(x => x.ModuleArrangementLocalViewModel.Key.Key == key);
						}
						break;
					case ControlDataKind.CA:
						// The key in slot 0 is compared with each item's
						// ColorArrangementLocalViewModel key.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// Only SearchAndReplaceColorArrangeElementItemViewModel items take
							// part in the search.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<SearchAndReplaceColorArrangeElementItemViewModel>().FirstOrDefault(x => x.ColorArrangementLocalViewModel.Key.Key == key);
						}
						break;
					case ControlDataKind.RackingCorrection:
						// Racking correction is a table kind keyed by slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							// The parsed key selects the racking correction table entry.
							ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemRackingCorrectionViewModel>().FirstOrDefault(x => x.Key.Key == key);
						}
						break;
					// other version: case ControlDataKind.RackingType:
					// 	if (item.ControlDataValue.ControlDataValues.Any())
					// 	{
					// 		object? enumObject = item.ControlDataValue.ControlDataValues.First();
					// 		if (enumObject != null)
					// 		{
					// 			Enum.TryParse(enumObject.ToString(), out RackingTypeKind rackingTypeKind);
					// 			item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemRackingRearTypeViewModel>().FirstOrDefault(x => x.RackingType == rackingTypeKind);
					// 		}
					// 	}
					// 	break;
					case ControlDataKind.RackingRearValue:
						// RackingRearValue reads a relation enum at index 0 and a signed value at
						// index 1.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// The relation chooses the item below; the number at index 1 is
								// only written into it.
								Enum.TryParse(enumObject.ToString(), out RackingRelation rackingRelation);
								// Index 1 must hold a boxed long; the unbox throws for any other
								// type.
								long longValue = (long)item.ControlDataValue.ControlDataValues[1];
								// The value is limited to -128 to 127; for example, 130 fails to
								// parse and becomes 0.
								_ = sbyte.TryParse(longValue.ToString(), out sbyte sbyteValue);
								IControlDataItemRackingRearValueViewModel? rackingRearValueViewModel = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemRackingRearValueViewModel>().FirstOrDefault(x => x.RackingRelationInstruction == rackingRelation);

								if (rackingRearValueViewModel != null)
								{
									// The parsed value is stored into the matched item, which is
									// then returned as the loaded value.
									rackingRearValueViewModel.Value = sbyteValue;
								}
								item.Value = rackingRearValueViewModel;
							}
							else
							{
								// This is the only kind in this method with a fallback for a null
								// first slot: it selects the category's unknown entry instead of
								// leaving the value unchanged.
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IsUnknownSearchAndReplaceItemViewModel>().FirstOrDefault();
							}
						}
						break;
					case ControlDataKind.RackingAdditionalFrontValue:
						// The additional front racking value is a single boxed long.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							long longValue = (long)item.ControlDataValue.ControlDataValues[0];
							// The value is limited to the sbyte range before matching;
							// out-of-range numbers become 0.
							_ = sbyte.TryParse(longValue.ToString(), out sbyte sbyteValue);
							// The item whose Value equals the parsed number is chosen.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemRackingAdditionalFrontValueViewModel>().FirstOrDefault(x => x.Value == sbyteValue);
						}
						break;
					case ControlDataKind.RackingAdditionalRearValue:
						// The additional rear racking value is also a boxed long in slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							long longValue = (long)item.ControlDataValue.ControlDataValues[0];
							// Here the stored long is compared directly with each item's Value,
							// with no TryParse narrowing step.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemRackingAdditionalRearValueViewModel>().FirstOrDefault(x => x.Value == longValue);
						}
						break;
					case ControlDataKind.IntarsiaBinding:
						// Intarsia binding is a flag kind; slot 0 must be a boxed bool.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							bool temp = (bool)item.ControlDataValue.ControlDataValues[0];
							// The item whose IsIntarsiaBinding equals the stored flag is chosen.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemIntarsiaBindingViewModel>().FirstOrDefault(x => x.IsIntarsiaBinding == temp);
						}
						break;
					case ControlDataKind.KnittingInRacking:
						// KnittingInRacking reads a boxed bool from slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							bool temp = (bool)item.ControlDataValue.ControlDataValues[0];
							// The flag is matched against IsVjaV on each item.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemKnittingInRackingViewModel>().FirstOrDefault(x => x.IsVjaV == temp);
						}
						break;
					case ControlDataKind.KnittingOut:
						// KnittingOut reads a boxed bool from slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							bool temp = (bool)item.ControlDataValue.ControlDataValues[0];
							// The item whose IsKnittingOut equals the stored flag is chosen.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemKnittingOutViewModel>().FirstOrDefault(x => x.IsKnittingOut == temp);
						}
						break;
					// other version: case ControlDataKind.YpiKnitType:
					// 	if (item.ControlDataValue.ControlDataValues.Any())
					// 	{
					// 		object? enumObject = item.ControlDataValue.ControlDataValues.First();
					// 		if (enumObject != null)
					// 		{
					// 			Enum.TryParse(enumObject.ToString(), out YpiInstructionKind instructionKind);
					// 			// None means a table key at index 1. The else branch below also
					// 			// reads index 1 when the first slot is null.
					// 			if (false /* other version: instructionKind == YpiInstructionKind.None */)
					// 			{
					// 				ushort.TryParse((string)item.ControlDataValue.ControlDataValues[1], out ushort key);
					// 				item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemYpiViewModel>().FirstOrDefault(x => x.Key.Key == key);
					// 			}
					// 			else
					// 			{
					// 				item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemYpiAdditionalViewModel>().FirstOrDefault(x => x.YpiInstructionKind == instructionKind);
					// 			}
					// 		}
					// 		else
					// 		{
					// 			ushort.TryParse((string)item.ControlDataValue.ControlDataValues[1], out ushort key);
					// 			item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemYpiViewModel>().FirstOrDefault(x => x.Key.Key == key);
					// 		}
					// 	}
					// 	break;
					// other version: case ControlDataKind.YpmKnitType:
					// 	if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
					// 	{
					// 		ushort.TryParse((string)item.ControlDataValue.ControlDataValues[0], out ushort key);
					// 		item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemYciViewModel>().FirstOrDefault(x => x.Key.Key == key);
					// 	}
					// 	break;
					case ControlDataKind.Ycs:
						// Ycs reads eight slots, 0 to 7. Several independent matches then run in
						// turn, and each one that runs overwrites item.Value, so the result is the
						// last match made.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// Slot 0 holds the clamp instruction and slot 1 the clamp open
								// instruction; both are parsed into ClampInstruction.
								Enum.TryParse(enumObject.ToString(), out ClampInstruction clampInstruction);
								Enum.TryParse(item.ControlDataValue.ControlDataValues[1].ToString(), out ClampInstruction clampOpenInstruction);
								// Slots 2, 3 and 6 must be boxed longs. A null or another boxed
								// type in any of them throws before any item is matched.
								long longValue = (long)item.ControlDataValue.ControlDataValues[2];
								long borderFixation = (long)item.ControlDataValue.ControlDataValues[3];

								// Offsets are limited to the short range; for example, 40000 fails
								// and becomes 0.
								_ = short.TryParse(longValue.ToString(), out short clampOffsetRowsValue);
								_ = short.TryParse(borderFixation.ToString(), out short clampFixationOffsetRowsValue);

								bool isSwing = false;
								bool isSwingHaveValue = false;
								// The swing slot may be null, meaning no swing value was saved;
								// isSwingHaveValue records whether it was present.
								if (item.ControlDataValue.ControlDataValues[4] != null)
								{
									// The slot is turned into text and parsed with bool.TryParse,
									// which accepts "True" or "False" in any case; other text
									// leaves isSwing false.
									bool.TryParse(item.ControlDataValue.ControlDataValues[4].ToString(), out isSwing);
									isSwingHaveValue = true;
								}

								// Slot 5 must not be null, because ToString is called on it
								// directly.
								_ = Enum.TryParse(item.ControlDataValue.ControlDataValues[5].ToString(), out IControlDataEnums.YCBorderPos ycBorderPos);

								long borderPos = (long)item.ControlDataValue.ControlDataValues[6];
								_ = short.TryParse(borderPos.ToString(), out short ycBorderPosOffsetNeedle);

								// An Undefined clamp instruction skips this match, so an earlier
								// or later step supplies the value.
								if (clampInstruction != ClampInstruction.Undefined)
								{
									IControlDataItemYcPresetViewModel? ycPresetViewModel = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemYcPresetViewModel>().FirstOrDefault(x => x.ClampInstruction == clampInstruction);
									if (ycPresetViewModel != null)
									{
										// The clamp offset is written into the matched item. A
										// negative short wraps in the (ushort) cast, so -1 becomes
										// 65535.
										ycPresetViewModel.ClampOffsetRows = (ushort)clampOffsetRowsValue;
									}
									item.Value = ycPresetViewModel;
								}

								// A defined open instruction replaces the clamp match, because it
								// assigns item.Value again.
								if (clampOpenInstruction != ClampInstruction.Undefined)
								{
									IControlDataItemYcPresetViewModel? ycPresetViewModel = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemYcPresetViewModel>().FirstOrDefault(x => x.ClampOpenInstruction == clampOpenInstruction);
									if (ycPresetViewModel != null)
									{
										// The open offset comes from slot 3, the value named
										// borderFixation, not from slot 2.
										ycPresetViewModel.ClampOpenOffsetRows = (ushort)clampFixationOffsetRowsValue;
									}
									item.Value = ycPresetViewModel;
								}

								if (true /* other version: ycBorderPos != IControlDataEnums.YCBorderPos.None */)
								{
									// The border-position match replaces any clamp or open match
									// before it, and sets null if no item has this YcBorderPos.
									IControlDataItemYcPresetViewModel? ycPresetViewModel = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemYcPresetViewModel>().FirstOrDefault(x => x.YcBorderPos == ycBorderPos);
									if (ycPresetViewModel != null)
									{
										// The needle offset from slot 6 is written into the
										// matched item.
										ycPresetViewModel.YcBorderPosOffsetNeedle = (ushort)ycBorderPosOffsetNeedle;
									}
									item.Value = ycPresetViewModel;
								}

								// When a swing value was saved, this match on IsSwing alone
								// replaces the earlier results. For example, with a defined clamp
								// instruction and swing true, the item ends up as the first one
								// whose IsSwing is true.
								if (isSwingHaveValue)
								{
									item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemYcPresetViewModel>().FirstOrDefault(x => x.IsSwing == isSwing);
								}

								bool isExcludeFromCombining = false;
								bool isExcludeFromCombiningHaveValue = false;
								// Slot 7 may be null; then the exclude-from-combining match below
								// is skipped.
								if (item.ControlDataValue.ControlDataValues[7] != null)
								{
									bool.TryParse(item.ControlDataValue.ControlDataValues[7].ToString(), out isExcludeFromCombining);
									isExcludeFromCombiningHaveValue = true;
								}

								if (isExcludeFromCombiningHaveValue)
								{
									// When slot 7 was present, this is the final match, chosen by
									// IsExcludeFromCombining alone.
									item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemYcPresetViewModel>().FirstOrDefault(x => x.IsExcludeFromCombining == isExcludeFromCombining);
								}
							}
						}
						break;
					case ControlDataKind.SystemFunction:
						// SystemFunction is a single-slot enum kind.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								// The text is parsed into SystemFunctionKind, with its zero value
								// used after a failed parse.
								Enum.TryParse(enumObject.ToString(), out SystemFunctionKind systemFunction);
								// The item whose SystemFunction equals the parsed kind is chosen.
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemSystemFunctionViewModel>().FirstOrDefault(x => x.SystemFunction == systemFunction);
							}
						}
						break;
					case ControlDataKind.LockBorderFixation:
						// LockBorderFixation follows the plain enum pattern.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								Enum.TryParse(enumObject.ToString(), out LockBorderFixationKind lockBorderFixationKind);
								// The item is matched by its Lock value.
								item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemLockBorderFixationViewModel>().FirstOrDefault(x => x.Lock == lockBorderFixationKind);
							}
						}
						break;
					case ControlDataKind.CollectionClamp:
						// CollectionClamp reads an instruction at index 0 and a row offset at
						// index 1.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								Enum.TryParse(enumObject.ToString(), out CollectionClampInstruction collectionClampInstruction);
								// Index 1 must hold a boxed long.
								long longValue = (long)item.ControlDataValue.ControlDataValues[1];

								// The offset is limited to the short range; numbers outside it
								// become 0.
								_ = short.TryParse(longValue.ToString(), out short clampOffsetRowsValue);
								IControlDataItemCollectionClampViewModel? collectionClampViewModel = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemCollectionClampViewModel>().FirstOrDefault(x => x.Instruction == collectionClampInstruction);
								if (collectionClampViewModel != null)
								{
									// The matched item receives the offset, with negative values
									// wrapping in the (ushort) cast, for example -2 to 65534.
									collectionClampViewModel.Value = (ushort)clampOffsetRowsValue;
								}

								// The item is assigned even when null, so an unknown instruction
								// clears the value.
								item.Value = collectionClampViewModel;
							}
						}
						break;
					case ControlDataKind.Ylc:
						// Ylc is a flag kind; slot 0 must hold a boxed bool.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							bool temp = (bool)item.ControlDataValue.ControlDataValues[0];
							// The flag is compared with IsOff on each item.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemYlcViewModel>().FirstOrDefault(x => x.IsOff == temp);
						}
						break;
					case ControlDataKind.SeparateKnitAndTransfer:
						// SeparateKnitAndTransfer is a flag kind read from slot 0.
						if (item.ControlDataValue.ControlDataValues.Any() && item.ControlDataValue.ControlDataValues.First() != null)
						{
							bool temp = (bool)item.ControlDataValue.ControlDataValues[0];
							// The item whose IsSeparation equals the stored flag is chosen.
							item.Value = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemSeparateKnitAndTransferViewModel>().FirstOrDefault(x => x.IsSeparation == temp);
						}
						break;
					case ControlDataKind.Fournisseur:
						// Fournisseur reads its instruction at index 0 plus further slots at
						// indexes 1 to 3.
						if (item.ControlDataValue.ControlDataValues.Any())
						{
							object? enumObject = item.ControlDataValue.ControlDataValues.First();
							if (enumObject != null)
							{
								Enum.TryParse(enumObject.ToString(), out FournisseurInstructionKind fournisseurInstructionKind);
								FournisseurTypeKind fournisseurTypeKind = default; // other version: FournisseurTypeKind.Spang
								byte cal = 0;
								// Slot 3 may be null; the type kind then keeps its default value.
								if (item.ControlDataValue.ControlDataValues[3] != null)
								{
									_ = Enum.TryParse(item.ControlDataValue.ControlDataValues[3].ToString(), out fournisseurTypeKind);
								}

								// Slot 1 is cast to string; a failed parse leaves keyInTable at 0.
								_ = short.TryParse((string)item.ControlDataValue.ControlDataValues[1], out short keyInTable);

								// Slot 2 may be null; cal then stays 0, otherwise the boxed long
								// is limited to 0 to 255.
								if (item.ControlDataValue.ControlDataValues[2] != null)
								{
									_ = byte.TryParse(((long)item.ControlDataValue.ControlDataValues[2]).ToString(), out cal);
								}
								if (false /* other version: fournisseurInstructionKind == FournisseurInstructionKind.Operation */)
								{
									item.Value = searchOrReplaceCategoryViewModel.Items.OfType<ITableItemFournisseurIndexViewModel>().FirstOrDefault(x => x.Key.Key == keyInTable);
								}

								if (false /* other version: fournisseurInstructionKind == FournisseurInstructionKind.Correction */)
								{
									IControlDataItemFournisseurAdditionalViewModel? vm = searchOrReplaceCategoryViewModel.Items.OfType<IControlDataItemFournisseurAdditionalViewModel>().FirstOrDefault(x => false /* other version: x.Instruction == FournisseurInstructionKind.Correction */);
									if (vm != null)
									{
										vm.SetCal(fournisseurTypeKind, cal);
									}

									item.Value = vm;
								}
							}
						}
						break;
				}
			}
		}

		#endregion
	}
}
