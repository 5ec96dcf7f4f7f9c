using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip.RepositoryViewModelWrappers;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Extensions;

namespace Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip
{
	/// <summary>
	/// Tooltip model listing the control-data entries at a pattern spot. It marks the entries that
	/// match the drawing value selected in the global status.
	/// </summary>
	internal class ControlDataToolTipInTableStyleViewModel : BindingBase, IRepositoryItem
	{
		/// <summary>
		/// Lists the control data entry at the spot under the repository's name (no file held this
		/// constructor; written from RepositoryItemExtension, whose only table-style kind here is the
		/// yarn carrier preset) and marks the entries the global status draws with.
		/// </summary>
		internal ControlDataToolTipInTableStyleViewModel(IControlDataBase item, DrawingViewViewModelBase drawingViewViewModelBase, Key16 patternKey)
		{
			PatternProjectDataViewModel = drawingViewViewModelBase.PatternProjectDataViewModel;
			Items = new List<object>();
			if (item is IControlDataYcPreset controlDataYcPreset)
			{
				var repository = PatternProjectDataViewModel.ControlDataYcPresetViewModel;
				HeaderDescription = repository.DisplayName;
				Items.Add(new ControlDataYcPresetToolTipItemViewModel(repository.CreateNewItem(controlDataYcPreset.GetWriteable())));
			}

			UpdateForGsValues(item.Kind);
		}

		public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
		public string HeaderDescription { get; set; }
		public List<object> Items { get; set; }


		public void ChangeLanguage()
		{
		}

		public void Cleanup()
		{
		}

		/// <summary>
		/// Recomputes IsGlobalState on the wrappers in Items for the given kind.
		/// </summary>
		internal void UpdateForGsValues(ControlDataKind kind)
		{
			var gsStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
			var drawingAttributeKind = gsStatus.DrawingAttributes.GetDrawingAttributeKind(kind);
			// The result is ignored. On failure drawingAttribute keeps its default, so the type
			// checks below fail and nothing gets highlighted.
			gsStatus.DrawingAttributes.TryGetValue(drawingAttributeKind, kind, out var drawingAttribute);
			switch (kind)
			{
				case ControlDataKind.Cycles:
					// Clear every highlight before the type check, so a missing or mismatched
					// attribute leaves no stale entries marked.
					Items.OfType<ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>>().ForEach(d => d.IsGlobalState = false);
					if (drawingAttribute is not IControlDataCycles controlDataCycle) return;
					// Only the first wrapper whose repository key matches each selected key is
					// marked. Any later duplicates stay unmarked.
					controlDataCycle.Keys.ForEach(_ => Items.OfType<ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>>().FirstOrDefault(_2 => _2.Repository.Key.Key == _.Key)?.SetGlobalState());
					break;
				case ControlDataKind.ColumnCycles:
					Items.OfType<ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>>().ForEach(d => d.IsGlobalState = false);
					if (drawingAttribute is not IControlDataColumnCycles controlDataColumnCycle) return;
					controlDataColumnCycle.Keys.ForEach(_ => Items.OfType<ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>>().FirstOrDefault(_2 => _2.Repository.Key.Key == _.Key)?.SetGlobalState());
					break;
				case ControlDataKind.RowRangeMarks:
					Items.OfType<ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>>().ForEach(d => d.IsGlobalState = false);
					if (drawingAttribute is not IControlDataRowRangeMarks rowRangeMarks) return;
					rowRangeMarks.Keys.ForEach(_ => Items.OfType<ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>>().FirstOrDefault(_2 => _2.Repository.Key.Key == _.Key)?.SetGlobalState());
					break;
				case ControlDataKind.SintralPrint:
					Items.OfType<ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel>>().ForEach(d => d.IsGlobalState = false);
					var keySintralPrint = (drawingAttribute as IControlDataSintralPrint)?.Keys;
					if (keySintralPrint == null) return;
					foreach (var key in keySintralPrint)
					{
						foreach (var item in Items)
						{
							// Wrappers without a repository are skipped. The inner break marks
							// just the first match per key, the same as FirstOrDefault above.
							if (item is ControlDataToolTipMultipleItemsWrapperViewModelBase<ITableItemRefBaseViewModel> { Repository: not null } vm && vm.Repository.Key.Key == key.Key)
							{
								vm.IsGlobalState = true;
								break;
							}
						}
					}
					break;
				// case ControlDataKind.YcPresetRegion: (other version)
                    // // Presets match by value, not by key. Each wrapper gets true or false in one
                    // // pass, so no separate reset is needed. Only wrappers typed over
                    // // IRepositoryItem are touched here.
                    // Items.OfType<ControlDataToolTipMultipleItemsWrapperViewModelBase<IRepositoryItem>>().ForEach(d => d.IsGlobalState = d.Repository is IControlDataItemYcPresetViewModel vmItem && vmItem.HasSameYcPresetValue(drawingAttribute as IControlDataYcPreset));
					// break;
				// case ControlDataKind.CollectionClampRegion: (other version)
                    // // Clamps are compared by value in the same single pass as presets.
                    // Items.OfType<ControlDataToolTipMultipleItemsWrapperViewModelBase<IRepositoryItem>>().ForEach(d => d.IsGlobalState = d.Repository is IControlDataItemCollectionClampViewModel vmItem && vmItem.HasSameCollectionClampValue(drawingAttribute as IControlDataCollectionClamp));
					// break;
				default:
					// Other kinds leave the current highlight states unchanged.
					return;
			}

		}
    }
}
