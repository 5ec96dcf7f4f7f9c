using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ActiproSoftware.Ribbon.Wpf;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Changes;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Extensions;
using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Translation;


namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
	public partial class CdAreaContextMenuManager : ICleanup
	{
		/// <summary>
		/// Used for the menu 'remove all'. It gets the item
		/// to remove the image segments of all aspects from control data area.
		/// </summary>
		/// <param name="kind">Control data kind</param>
		private ContextMenuItemBaseViewModel GetDeleteItemOf(ControlDataKind kind)
		{
			return new ContextMenuItemStandardViewModel
			{
				TranslationKey = "SymbolView_MenuItem_CdDelete",
				IconResource = "Delete16",
				ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
					{
						switch (kind)
						{
							// Yak and Yaa are edited as a pair. Add sets the delete attribute for
							// the clicked kind, and AddAdditive adds the same attribute for the
							// partner kind so one drawing action affects both areas.
							// case ControlDataKind.Yak: (other version)
								// ((IDictionary<DrawingAttributeKind, object>)GlobalStatus.DrawingAttributes).Add(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(kind),
									// DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
								// GlobalStatus.DrawingAttributes.AddAdditive(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(ControlDataKind.Yaa), DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
								// StartCdAreaDrawingTool();
								// break;
							// case ControlDataKind.Yaa: (other version)
								// ((IDictionary<DrawingAttributeKind, object>)GlobalStatus.DrawingAttributes).Add(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(kind),
									// DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
								// GlobalStatus.DrawingAttributes.AddAdditive(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(ControlDataKind.Yak), DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
								// StartCdAreaDrawingTool();
								// break;
							// Every other kind takes a single attribute through the shared helper,
							// which also starts the drawing tool.
							default:
								SetGlobalStatusAndStartDrawing(kind,
									DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
								break;
						}
					}, null, true),
				ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
					{
						// Nothing happens when the default area is missing (null) or already
						// automatic, so no transaction is opened for a no-op.
						var controlDataBase = DrawingViewViewModelBase.StateData.DefaultControlData.Get(kind);
						if (controlDataBase is { IsAuto: false })
						{
							// The transaction is opened before any Set call, so the partner area
							// and this area are grouped into one undoable change under the view's
							// transaction group. It must be closed after the last Set.
							var trnd = new TransactionUnit(TransactionId.ChangeControlData, true, DrawingViewViewModelBase.TransactionGroupId);
							var controlDataWriteable = controlDataBase.GetWriteable();

							switch (controlDataWriteable.Kind)
							{
								// These kinds hold extra content that is cleared before the area
								// is switched to automatic.
								case ControlDataKind.SintralPrint:
									((IControlDataSintralPrintRw)controlDataWriteable).Clear();
									break;
								case ControlDataKind.Cycles:
									((IControlDataCyclesRw)controlDataWriteable).Clear();
									break;
								// Yak and Yaa form a fixed area together, so setting one to
								// automatic also sets its partner; otherwise the pair would stay
								// half fixed.
								// case ControlDataKind.Yak: (other version)
									// ////For fixed height, automatic setting of height isn't working for fixed areas
									// ////Fixed areas are defined by 2 areas with one yak and one yaa area
									// var yaaAreaWriteable =
										// DrawingViewViewModelBase.StateData.DefaultControlData.Get(ControlDataKind.Yaa).GetWriteable();
									// yaaAreaWriteable.IsAuto = true;
									// DrawingViewViewModelBase.StateData.DefaultControlData.Set(yaaAreaWriteable);
									// break;
								// case ControlDataKind.Yaa: (other version)
									// ////For fixed height, automatic setting of height isn't working for fixed areas
									// ////Fixed areas are defined by 2 areas with one yak and one yaa area
									// var yakAreaWriteable =
										// DrawingViewViewModelBase.StateData.DefaultControlData.Get(ControlDataKind.Yak).GetWriteable();
									// yakAreaWriteable.IsAuto = true;
									// DrawingViewViewModelBase.StateData.DefaultControlData.Set(yakAreaWriteable);
									// break;
							}

							// The area itself is updated last, after any partner, and is written
							// back with Set because GetWriteable returns a copy to be stored.
							controlDataWriteable.IsAuto = true;
							DrawingViewViewModelBase.StateData.DefaultControlData.Set(controlDataWriteable);

							trnd.Close();
						}
					}, null, true)
			};
		}

		/// <summary>
		///  Used for the context menu. It gets the item
		///  to activate the transparent mode for the cd areas of the control data.
		/// </summary>
		/// <param name="kind">Control data kind</param>
		private ContextMenuItemBaseViewModel GetTransparentItemOf(ControlDataKind kind)
		{
			// Transparency only applies to pattern element state data, so other views get no
			// transparent entry and a null item is returned instead.
			if (DrawingViewViewModelBase.StateData is not IPatternElementStateData)
				return null;

			return new ContextMenuItemStandardViewModel
			{
				DisplayText = TranslationManager.Translation["SymbolView_MenuItem_CdTransparent"].ToString(),
				ContextMenuItemType = ContextMenuItemType.Transparent,
				ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
					{
						switch (kind)
						{
							// As in the delete entry, the transparent attribute is set for Yak and
							// added for Yaa, so both areas change together.
							// case ControlDataKind.Yak: (other version)
								// ((IDictionary<DrawingAttributeKind, object>)GlobalStatus.DrawingAttributes).Add(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(kind),
									// DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeCdTransparent>());
								// GlobalStatus.DrawingAttributes.AddAdditive(
									// GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(ControlDataKind.Yaa),
									// DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeCdTransparent>());
								// StartCdAreaDrawingTool();
								// break;
							// case ControlDataKind.Yaa: (other version)
								// ((IDictionary<DrawingAttributeKind, object>)GlobalStatus.DrawingAttributes).Add(GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(kind),
									// DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeCdTransparent>());
								// GlobalStatus.DrawingAttributes.AddAdditive(
									// GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(ControlDataKind.Yak),
									// DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeCdTransparent>());
								// StartCdAreaDrawingTool();
								// break;
							default:
								SetGlobalStatusAndStartDrawing(kind,
									DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeCdTransparent>());
								break;
						}
					}, null, true),
				ContextMenuCdDefaultAreaActiveItemCommand = new ActionCommand(() =>
					{
						var controlDataBase = DrawingViewViewModelBase.StateData.DefaultControlData.Get(kind);
						// Nothing happens when the default area is missing or already transparent.
						if (controlDataBase is { IsTransparent: false })
						{
							var controlDataWriteable = controlDataBase.GetWriteable();
							switch (controlDataWriteable.Kind)
							{
								case ControlDataKind.SintralPrint:
									((IControlDataSintralPrintRw)controlDataWriteable).Clear();
									break;
								case ControlDataKind.Cycles:
									((IControlDataCyclesRw)controlDataWriteable).Clear();
									break;
								// Transparency is mirrored onto the Yaa partner for the same
								// reason as in the automatic case.
								// case ControlDataKind.Yak: (other version)
									// ////For fixed height, transparent mode isn't working for fixed areas
									// ////Fixed areas are defined by 2 areas with one yak and one yaa area
									// var yaaAreaWriteable =
										// DrawingViewViewModelBase.StateData.DefaultControlData.Get(ControlDataKind.Yaa)
											// .GetWriteable();
									// yaaAreaWriteable.IsTransparent = true;
									// DrawingViewViewModelBase.StateData.DefaultControlData.Set(yaaAreaWriteable);
									// break;
								// case ControlDataKind.Yaa: (other version)
									// ////For fixed height, transparent mode isn't working for fixed areas
									// ////Fixed areas are defined by 2 areas with one yak and one yaa area
									// var yakAreaWriteable =
										// DrawingViewViewModelBase.StateData.DefaultControlData.Get(ControlDataKind.Yak)
											// .GetWriteable();
									// yakAreaWriteable.IsTransparent = true;
									// DrawingViewViewModelBase.StateData.DefaultControlData.Set(yakAreaWriteable);
									// break;
							}

							// Unlike the delete entry, the transaction opens only here, so the
							// partner Set and the Clear calls above run before it and are not part
							// of this transaction.
							controlDataWriteable.IsTransparent = true;
							var trnd = new TransactionUnit(TransactionId.ChangeControlData, true, DrawingViewViewModelBase.TransactionGroupId);
							DrawingViewViewModelBase.StateData.DefaultControlData.Set(controlDataWriteable);
							trnd.Close();
						}
					}, null, true)
			};

		}

		/// <summary>
		/// Determines whether a control data type has any favorite flag, and if so is the favorite flag changed by user input
		/// </summary>
		/// <returns>
		/// <list type="bullet">
		/// <item>
		/// <term>false</term>
		/// <description>Control data type has no favorite flag or has an unchanged favorite flag by user input</description>
		/// </item>
		/// <item>
		/// <term>true</term>
		/// <description>Control data type has a changed favorite flag by user input and resets the memory</description>
		/// </item>
		/// </list>
		/// </returns>
		bool HasControlDataTypeFavoriteFlagAndHasFavoriteFlagChanged(RasterImageControlDataKind rasterImageControlDataKind)
		{
			// Checking a flag also resets it. A true result is returned once per change, so a
			// second call without a new change returns false and the menu is not rebuilt twice.
			switch (rasterImageControlDataKind)
			{
				// Front and back share one flag, so the first of the two kinds checked consumes
				// the change.
				// case RasterImageControlDataKind.StitchLengthFront: (other version)
				// case RasterImageControlDataKind.StitchLengthRear: (other version)
					// if (hasStitchLengthTableItemsFavoriteChangedAfterLastMenuBuild)
					// {
						// hasStitchLengthTableItemsFavoriteChangedAfterLastMenuBuild = false;
						// return true;
					// }
					// else
						// return false;

				// case RasterImageControlDataKind.StitchLengthSecondFront: (other version)
				// case RasterImageControlDataKind.StitchLengthSecondRear: (other version)
					// if (hasStitchLengthSecondTableItemsFavoriteChangedAfterLastMenuBuild)
					// {
						// hasStitchLengthSecondTableItemsFavoriteChangedAfterLastMenuBuild = false;
						// return true;
					// }
					// else
						// return false;
				// case RasterImageControlDataKind.TakeDownMain: (other version)
					// if (hasTakeDownMainTableItemsFavoriteChangedAfterLastMenuBuild)
					// {
						// hasTakeDownMainTableItemsFavoriteChangedAfterLastMenuBuild = false;
						// return true;
					// }
					// else
						// return false;

				// case RasterImageControlDataKind.TakeDownAuxiliary: (other version)
					// if (hasTakeDownAuxiliaryTableItemsFavoriteChangedAfterLastMenuBuild)
					// {
						// hasTakeDownAuxiliaryTableItemsFavoriteChangedAfterLastMenuBuild = false;
						// return true;
					// }
					// else
						// return false;
				// case RasterImageControlDataKind.CarriageSpeed: (other version)
					// if (hasCarriageSpeedTableItemsFavoriteChangedAfterLastMenuBuild)
					// {
						// hasCarriageSpeedTableItemsFavoriteChangedAfterLastMenuBuild = false;
						// return true;
					// }
					// else
						// return false;

				// case RasterImageControlDataKind.HoldDownFront: (other version)
				// case RasterImageControlDataKind.HoldDownRear: (other version)
					// if (hasHoldDownTableItemsFavoriteChangedAfterLastMenuBuild)
					// {
						// hasHoldDownTableItemsFavoriteChangedAfterLastMenuBuild = false;
						// return true;
					// }
					// else
						// return false;

				case RasterImageControlDataKind.PresserFootCorrection:
					if (hasPresserFootCorrectionTableItemsFavoriteChangedAfterLastMenuBuild)
					{
						hasPresserFootCorrectionTableItemsFavoriteChangedAfterLastMenuBuild = false;
						return true;
					}
					else
						return false;

				// case RasterImageControlDataKind.ReclaimingFront: (other version)
				// case RasterImageControlDataKind.ReclaimingRear: (other version)
					// if (hasReclaimingTableItemsFavoriteChangedAfterLastMenuBuild)
					// {
						// hasReclaimingTableItemsFavoriteChangedAfterLastMenuBuild = false;
						// return true;
					// }
					// else
						// return false;

				case RasterImageControlDataKind.Ydi:
					if (hasYdiTableItemsFavoriteChangedAfterLastMenuBuild)
					{
						hasYdiTableItemsFavoriteChangedAfterLastMenuBuild = false;
						return true;
					}
					else
						return false;

				case RasterImageControlDataKind.Cycles:
					if (hasCycleTableItemsFavoriteChangedAfterLastMenuBuild)
					{
						hasCycleTableItemsFavoriteChangedAfterLastMenuBuild = false;
						return true;
					}
					else
						return false;

				case RasterImageControlDataKind.Ypi:
					if (hasYpiTableItemsFavoriteChangedAfterLastMenuBuild)
					{
						hasYpiTableItemsFavoriteChangedAfterLastMenuBuild = false;
						return true;
					}
					else
						return false;

				case RasterImageControlDataKind.Yci:
					if (hasYciTableItemsFavoriteChangedAfterLastMenuBuild)
					{
						hasYciTableItemsFavoriteChangedAfterLastMenuBuild = false;
						return true;
					}
					else
						return false;

				// Yam and Yal follow the knitting element collection instead of a favourite flag.
				// case RasterImageControlDataKind.Yam: (other version)
					// if (hasColorArrangementsCollectionChangedAfterLastMenuBuild)
					// {
						// hasColorArrangementsCollectionChangedAfterLastMenuBuild = false;
						// return true;
					// }
					// else
						// return false;

				// case RasterImageControlDataKind.Yal: (other version)
					// if (hasModuleArrangementsCollectionChangedAfterLastMenuBuild)
					// {
						// hasModuleArrangementsCollectionChangedAfterLastMenuBuild = false;
						// return true;
					// }
					// else
						// return false;

				case RasterImageControlDataKind.RackingCorrection:
					if (hasRackingCorrectionTableItemsFavoriteChangedAfterLastMenuBuild)
					{
						hasRackingCorrectionTableItemsFavoriteChangedAfterLastMenuBuild = false;
						return true;
					}
					else
						return false;

				// Kinds without a favourite table never request a rebuild.
				default:
					return false;
			}
		}

		void OnDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
		{
			// Each ControlDataKind value is cast to RasterImageControlDataKind, which assumes the
			// two enums have matching numeric values.
			foreach (ControlDataKind value in Enum.GetValues(typeof(ControlDataKind)))
			{
				UpdateGlobalStateFlag((RasterImageControlDataKind)value);
			}
		}

		/// <summary>
		/// Marks the color and module arrangement menus for rebuild when the knitting element collection changes.
		/// </summary>
		void OnKnittingElementCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Both arrangement menus rely on the same collection, so both are marked.
			hasColorArrangementsCollectionChangedAfterLastMenuBuild = true;
			hasModuleArrangementsCollectionChangedAfterLastMenuBuild = true;
		}

		void OnStatusViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only a ReportingState change resets the table-based menus; other properties are
			// ignored.
			if (e.PropertyName == nameof(ViewModelFactory.PatternProject.Status.IStatusViewModel.ReportingState))
				TableBasedControlData.ForEach(ResetContextMenu);
		}

		void OnStitchLengthSecondTableItemChanged(object sender, EventArgs<ITableItemStitchLengthSecondViewModel, TableItemRefStitchLengthSecondProperties> e)
		{
			// A deleted item is handled like a favourite change, because either one changes which
			// entries the menu lists.
			if (e.SecondArgument.Equals(TableItemRefStitchLengthSecondProperties.IsFavorite) ||
			    false /* e.SecondArgument.Equals(TableItemRefStitchLengthSecondProperties.Deleted) (other version: no such property) */)
				hasStitchLengthSecondTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnStitchLengthTableItemChanged(object sender, EventArgs<ITableItemStitchLengthViewModel, TableItemRefStitchLengthProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefStitchLengthProperties.IsFavorite) ||
			    false /* e.SecondArgument.Equals(TableItemRefStitchLengthProperties.Deleted) (other version: no such property) */)
				hasStitchLengthTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		/// <summary>
		/// Any add, remove or reset in the table collection marks the menu, since the set of
		/// favourites may change.
		/// </summary>
		void OnTableCarriageSpeedViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasCarriageSpeedTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableCarriageSpeedViewModelOnItemChanged(object sender, EventArgs<ITableItemCarriageSpeedViewModel, TableItemRefCarriageSpeedProperties> e)
		{
			// Only the Favorite property counts here; item deletion is covered by the
			// collection-changed handler.
			if (e.SecondArgument.Equals(TableItemRefCarriageSpeedProperties.IsFavorite))
				hasCarriageSpeedTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableCycleViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasCycleTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableCycleViewModelOnItemChanged(object sender, EventArgs<ITableItemCycleViewModel, TableItemRefCycleProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefCycleProperties.IsFavorite))
				hasCycleTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTablePresserFootCorrectionViewModelOnItemChanged(object sender, EventArgs<ITableItemPresserFootCorrectionViewModel, TableItemRefPresserFootCorrectionProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefPresserFootCorrectionProperties.IsFavorite))
				hasPresserFootCorrectionTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTablePresserFootViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasPresserFootCorrectionTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableRackingCorrectionViewModelViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasRackingCorrectionTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableRackingCorrectionViewModelViewModelOnItemChanged(object sender, EventArgs<ITableItemRackingCorrectionViewModel, TableItemRefRackingCorrectionProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefRackingCorrectionProperties.IsFavorite))
				hasRackingCorrectionTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}



		void OnTableReclaimingViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasReclaimingTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableReclaimingViewModelOnItemChanged(object sender, EventArgs<ITableItemReclaimingViewModel, TableItemRefReclaimingProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefReclaimingProperties.IsFavorite))
				hasReclaimingTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}


		void OnTableStitchLengthCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasStitchLengthTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableStitchLengthSecondCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasStitchLengthSecondTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableTakeDownAuxiliaryViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasTakeDownAuxiliaryTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableTakeDownAuxiliaryViewModelOnItemChanged(object sender, EventArgs<ITableItemTakeDownAuxiliaryViewModel, TableItemRefTakeDownAuxiliaryProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefTakeDownAuxiliaryProperties.IsFavorite))
				hasTakeDownAuxiliaryTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}



		void OnTableTakeDownMainViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasTakeDownMainTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableTakeDownMainViewModelOnItemChanged(object sender, EventArgs<ITableItemTakeDownMainViewModel, TableItemRefTakeDownMainProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefTakeDownMainProperties.IsFavorite))
				hasTakeDownMainTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableYciViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasYciTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableYciViewModelOnItemChanged(object sender, EventArgs<ITableItemYciViewModel, TableItemRefYciProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefYciProperties.IsFavorite))
				hasYciTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableYdiViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasYdiTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableYdiViewModelOnItemChanged(object sender, EventArgs<ITableItemYdiViewModel, TableItemRefYdiProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefYdiProperties.IsFavorite))
				hasYdiTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableYpiViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			hasYpiTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}

		void OnTableYpiViewModelOnItemChanged(object sender, EventArgs<ITableItemYpiViewModel, TableItemRefYpiProperties> e)
		{
			if (e.SecondArgument.Equals(TableItemRefYpiProperties.IsFavorite))
				hasYpiTableItemsFavoriteChangedAfterLastMenuBuild = true;
		}
	}
}
