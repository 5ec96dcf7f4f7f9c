/*
 * Turns a knitting element key and a pattern element key, each with a separate default key, into
 * the view models a bound UI shows: a knitting action plus its knitting technology, Kw layer,
 * mirror kind and regionized module. Each key setter stores the value and reruns its own update
 * method, and the constructor runs all four update methods once after storing the keys. The
 * current and default sides keep separate fields, but they follow the same logic. On each side the
 * knitting element update and the pattern element update hand off to each other when their own key
 * is absent or empty, and whichever ran last decides the knitting action when both keys are set.
 * Technology, layer and mirror kind come from the key, or are inferred when the repository offers
 * exactly one choice, and are then mapped onto items of the factory's static repositories.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection
{
	/// <summary>
	/// View model for one knitting element reference, taken from either a knitting element key or a
	/// pattern element key, with defaults resolved the same way into parallel Default* properties.
	/// </summary>
	public class KnittingActionIdentifierWithInheritanceAndPatternElementViewModel : BindingBase, IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel
	{
		#region Fields
		/// <summary>
		/// Resolved default-side values are written only by UpdateDefaultKnittingElement and
		/// UpdateDefaultPatternElement, through the private setters.
		/// </summary>
		private IKnittingTechnologyItemViewModel defaultKnittingElementKnittingTechnologyViewModel;
		private IMirrorKindItemViewModel defaultKnittingElementMirrorKindViewModel;
		private IKnittingActionViewModelBase defaultKnittingActionViewModel;
		private UnionKeKeyOrId defaultUnionKeKeyOrId;
		private UnionKeyOrId defaultPatternElementKeyOrId;
		/// <summary>
		/// A null key means no pattern element is referenced, which differs from a present key
		/// whose IsEmpty is true.
		/// </summary>
		private UnionKeyOrId? patternElementKeyOrId;
		/// <summary>
		/// True only when both default keys are empty.
		/// </summary>
		private bool isDefaultEmpty;
		private bool isEmpty;
		/// <summary>
		/// True when neither the knitting element key nor the pattern element key has a value;
		/// IsEmpty is then false.
		/// </summary>
		private bool isNull;
		private IKnittingTechnologyItemViewModel knittingElementKnittingTechnologyViewModel;
		private IKwLayerItemViewModel knittingElementKwLayerViewModel;
		private IMirrorKindItemViewModel knittingElementMirrorKindViewModel;
		private IKnittingActionViewModelBase knittingActionViewModelBase;
		private UnionKeKeyOrId? unionKeKeyOrId;
		private IRegionizedModuleViewModel currentRegionizedModuleViewModel;
		private IRegionizedModuleViewModel defaultCurrentRegionizedModuleViewModel;
		private IKwLayerItemViewModel defaultKnittingElementKwLayerViewModel;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// Stores the keys and resolves both sides once, so the resolved properties are valid
		/// before any binding reads them.
		/// </summary>
		public KnittingActionIdentifierWithInheritanceAndPatternElementViewModel( IRepositoryCollectionViewModel repositoryCollectionViewModel, UnionKeKeyOrId? unionKeKeyOrId, UnionKeKeyOrId defaultUnionKeKeyOrId, UnionKeyOrId? patternElementKeyOrId, UnionKeyOrId defaultPatternElementKeyOrId )
		{
			// Assigned first because each key setter below may run an update method that reads
			// this repository collection.
			this.RepositoryCollectionViewModel = repositoryCollectionViewModel;
			// A non-null key makes the setter run UpdateKnittingElement while the pattern element
			// key is still null; the explicit calls below redo the work with all keys in place.
			UnionKeKeyOrId = unionKeKeyOrId;
			DefaultUnionKeKeyOrId = defaultUnionKeKeyOrId;
			DefaultPatternElementKeyOrId = defaultPatternElementKeyOrId;
			PatternElementKeyOrId = patternElementKeyOrId;
			UpdateKnittingElement();
			UpdateDefaultKnittingElement();
			// Runs after UpdateKnittingElement, so a present pattern element key replaces the
			// knitting action resolved from the knitting element key.
			UpdatePatternElement();
			// Runs after UpdateDefaultKnittingElement, so a non-empty default pattern element key
			// takes precedence on the default side.
			UpdateDefaultPatternElement();
		}
		#endregion Constructor

		#region Read only
		/// <summary>
		/// Each access asks the factory for the static repository again; the lookups below call
		/// First on these lists, which throws InvalidOperationException when no item has the wanted
		/// value.
		/// </summary>
		private IEnumerable<IMirrorKindItemViewModel> MirrorKindItems { get { return ViewModel.Factory.GetMirrorKindViewModel().Items; } }

		private IEnumerable<IKnittingTechnologyItemViewModel> KnittingTechnologyItems { get { return ViewModel.Factory.GetKnittingTechnologyViewModel().Items; } }

		private IEnumerable<IKwLayerItemViewModel> KwLayerItems { get { return ViewModel.Factory.GetKwLayerViewModel().Items; } }

		/// <summary>
		/// Source of knitting action and pattern element view models; set once in the constructor.
		/// </summary>
		public IRepositoryCollectionViewModel RepositoryCollectionViewModel { get; }
		#endregion Read only

		#region Read/Write

		#region with Inheritance
		/// <summary>
		/// Null means no knitting element is referenced. A change reruns UpdateKnittingElement
		/// before announcing the change, so listeners see the resolved properties already updated.
		/// </summary>
		public UnionKeKeyOrId? UnionKeKeyOrId
		{
			get => unionKeKeyOrId;
			set
			{
				if ( UnionKeKeyOrId != value )
				{
					unionKeKeyOrId = value;
					UpdateKnittingElement();
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// A non-nullable key, so an empty key is what counts as no default here.
		/// </summary>
		public UnionKeKeyOrId DefaultUnionKeKeyOrId
		{
			get => defaultUnionKeKeyOrId;
			set
			{
				if ( DefaultUnionKeKeyOrId != value )
				{
					defaultUnionKeKeyOrId = value;
					UpdateDefaultKnittingElement();
					OnAutoPropertyChanged();
				}
			}
		}
		#endregion with Inheritance

		#region with PatternElement
		/// <summary>
		/// A change reruns UpdatePatternElement. Setting it to null while a knitting element key is
		/// set leaves the resolved properties unchanged.
		/// </summary>
		public UnionKeyOrId? PatternElementKeyOrId
		{
			get => patternElementKeyOrId;
			set
			{
				if ( PatternElementKeyOrId != value )
				{
					patternElementKeyOrId = value;
					UpdatePatternElement();
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// A change reruns UpdateDefaultPatternElement, which falls back to
		/// UpdateDefaultKnittingElement when the new key is empty.
		/// </summary>
		public UnionKeyOrId DefaultPatternElementKeyOrId
		{
			get => defaultPatternElementKeyOrId;
			set
			{
				if ( DefaultPatternElementKeyOrId != value )
				{
					defaultPatternElementKeyOrId = value;
					UpdateDefaultPatternElement();
					OnAutoPropertyChanged();
				}
			}
		}
		#endregion with PatternElement

		/// <summary>
		/// Publicly writable, but the next update that resolves or clears a key overwrites it.
		/// </summary>
		public bool IsNull
		{
			get => isNull;
			set
			{
				if ( IsNull != value )
				{
					isNull = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Mirrors IsEmpty of whichever key the last update resolved; it is false when IsNull is
		/// true.
		/// </summary>
		public bool IsEmpty
		{
			get => isEmpty;
			set
			{
				if ( IsEmpty != value )
				{
					isEmpty = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Null when no key is set, when the knitting element key is empty, or when the repository
		/// lookup finds nothing.
		/// </summary>
		public IKnittingActionViewModelBase KnittingActionViewModel
		{
			get => knittingActionViewModelBase;
			private set
			{
				if ( KnittingActionViewModel != value )
				{
					knittingActionViewModelBase = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// For module repository and module local actions, UpdateKnittingElement sets this to null
		/// at the end. In the module local case it is first used to pick the regionized module.
		/// </summary>
		public IMirrorKindItemViewModel KnittingElementMirrorKindViewModel
		{
			get => knittingElementMirrorKindViewModel;
			private set
			{
				if ( KnittingElementMirrorKindViewModel != value )
				{
					knittingElementMirrorKindViewModel = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public IKnittingTechnologyItemViewModel KnittingElementKnittingTechnologyViewModel
		{
			get => knittingElementKnittingTechnologyViewModel;
			private set
			{
				if ( KnittingElementKnittingTechnologyViewModel != value )
				{
					knittingElementKnittingTechnologyViewModel = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public IKwLayerItemViewModel KnittingElementKwLayerViewModel
		{
			get => knittingElementKwLayerViewModel;
			private set
			{
				if ( KnittingElementKwLayerViewModel != value )
				{
					knittingElementKwLayerViewModel = value;
					OnAutoPropertyChanged();
				}
			}
		}
		#endregion Read/Write

		#region Read only
		/// <summary>
		/// Both default update methods write this. UpdateDefaultPatternElement sets it to false
		/// directly when its key is non-empty.
		/// </summary>
		public bool IsDefaultEmpty
		{
			get => isDefaultEmpty;
			private set
			{
				if ( IsDefaultEmpty != value )
				{
					isDefaultEmpty = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public IKnittingActionViewModelBase DefaultKnittingActionViewModel
		{
			get => defaultKnittingActionViewModel;
			private set
			{
				if ( DefaultKnittingActionViewModel != value )
				{
					defaultKnittingActionViewModel = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Set to null at the end for module repository and module local default actions, as on the
		/// current side.
		/// </summary>
		public IMirrorKindItemViewModel DefaultKnittingElementMirrorKindViewModel
		{
			get => defaultKnittingElementMirrorKindViewModel;
			private set
			{
				if ( DefaultKnittingElementMirrorKindViewModel != value )
				{
					defaultKnittingElementMirrorKindViewModel = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public IKnittingTechnologyItemViewModel DefaultKnittingElementKnittingTechnologyViewModel
		{
			get => defaultKnittingElementKnittingTechnologyViewModel;
			private set
			{
				if ( DefaultKnittingElementKnittingTechnologyViewModel != value )
				{
					defaultKnittingElementKnittingTechnologyViewModel = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public IKwLayerItemViewModel DefaultKnittingElementKwLayerViewModel
		{
			get => defaultKnittingElementKwLayerViewModel;
			private set
			{
				if ( DefaultKnittingElementKwLayerViewModel != value )
				{
					defaultKnittingElementKwLayerViewModel = value;
					OnAutoPropertyChanged();
				}
			}
		}

		#region with Inheritance
		/// <summary>
		/// Resolves the current side from the knitting element key. A present, non-empty key is
		/// looked up, its technology, layer and mirror kind are mapped, and unset values are
		/// inferred. For module local actions a regionized module is then chosen. An absent key
		/// hands off to UpdatePatternElement if a pattern element key exists; otherwise everything
		/// is cleared and IsNull is set.
		/// </summary>
		internal void UpdateKnittingElement()
		{
			if ( UnionKeKeyOrId.HasValue == true )
			{
				IsNull = false;
				IsEmpty = UnionKeKeyOrId.Value.IsEmpty;

				// An empty but present key clears every dependent value while keeping IsNull false
				// and IsEmpty true.
				if ( UnionKeKeyOrId.Value.IsEmpty == true )
				{
					KnittingActionViewModel = null;
					KnittingElementMirrorKindViewModel = null;
					KnittingElementKnittingTechnologyViewModel = null;
					CurrentRegionizedModuleViewModel = null;
					KnittingElementKwLayerViewModel = null;
				}
				else
				{
					// A null result means the key names nothing in the collection, and the else
					// branch further down clears the dependent values.
					KnittingActionViewModel = RepositoryCollectionViewModel.GetKnittingActionItemViewModel( UnionKeKeyOrId.Value );
					if ( KnittingActionViewModel != null )
					{
						// Values the key leaves null stay null here. Non-null values must exist in
						// the static lists, or First throws.
						KnittingElementKnittingTechnologyViewModel = UnionKeKeyOrId.Value.KnittingTechnology != null ? KnittingTechnologyItems.First( itm => itm.Value == UnionKeKeyOrId.Value.KnittingTechnology ) : null;
						KnittingElementKwLayerViewModel = UnionKeKeyOrId.Value.KnittingLayer != null ? KwLayerItems.First( itm => itm.Value == unionKeKeyOrId.Value.KnittingLayer ) : null;
						KnittingElementMirrorKindViewModel = UnionKeKeyOrId.Value.MirrorKind != null ? MirrorKindItems.First( itm => itm.Value == UnionKeKeyOrId.Value.MirrorKind ) : null;

						if ( KnittingActionViewModel is IModuleRepositoryViewModel moduleRepositoryViewModel )
						{
							// A technology is inferred only when the key left it unset and the
							// repository offers exactly one. For example, one listed technology
							// selects its static item, while zero or two leave it null.
							if ( KnittingElementKnittingTechnologyViewModel == null && moduleRepositoryViewModel.KnittingTechnologies.Count() == 1 )
							{
								KnittingElementKnittingTechnologyViewModel = KnittingTechnologyItems.First( itm => itm.Value == moduleRepositoryViewModel.KnittingTechnologies.FirstOrDefault() );
							}
							if ( KnittingElementKwLayerViewModel == null && moduleRepositoryViewModel.KwLayers.Count() == 1 )
							{
								KnittingElementKwLayerViewModel = KwLayerItems.First( itm => itm.Value == moduleRepositoryViewModel.KwLayers.FirstOrDefault() );
							}
							// The mirror kind is inferred from the technology first and then from
							// the Kw layer. Each step runs only when none is set yet and
							// GetMirrorKind returns exactly one value.
							if ( KnittingElementKnittingTechnologyViewModel != null && KnittingElementMirrorKindViewModel == null && moduleRepositoryViewModel.GetMirrorKind( KnittingElementKnittingTechnologyViewModel.Value ).Count() == 1 )
							{
								var mirrorKind = moduleRepositoryViewModel.GetMirrorKind( KnittingElementKnittingTechnologyViewModel.Value ).FirstOrDefault();
								KnittingElementMirrorKindViewModel = MirrorKindItems.First( itm => itm.Value == mirrorKind );
							}
							if ( KnittingElementKwLayerViewModel != null && KnittingElementMirrorKindViewModel == null && moduleRepositoryViewModel.GetMirrorKind( KnittingElementKwLayerViewModel.Value ).Count() == 1 )
							{
								var mirrorKind = moduleRepositoryViewModel.GetMirrorKind( KnittingElementKwLayerViewModel.Value ).FirstOrDefault();
								KnittingElementMirrorKindViewModel = MirrorKindItems.First( itm => itm.Value == mirrorKind );
							}
							if ( true /* moduleRepositoryViewModel.ModuleType != ModuleTypes.Mirrored: other version, no such type here */ )
							{
								KnittingElementMirrorKindViewModel = null;
							}
							// Module repository actions never get a regionized module.
							CurrentRegionizedModuleViewModel = null;
						}
						else if ( KnittingActionViewModel is IModuleLocalViewModel localKnittingElementDataViewModel )
						{
							// Records whether either search below found a region; if neither did,
							// the first region of the list is used, or null for an empty list.
							bool isRegionized = false;
							// Materialized once, because up to two loops and the fallback read it.
							List<IRegionizedModuleViewModel> regionizedModuleViewModels = localKnittingElementDataViewModel.RegionizedModuleViewModels.ToList();

							if ( KnittingElementKnittingTechnologyViewModel == null && localKnittingElementDataViewModel.KnittingTechnologies.Count() == 1 )
							{
								KnittingElementKnittingTechnologyViewModel = KnittingTechnologyItems.First( itm => itm.Value == localKnittingElementDataViewModel.KnittingTechnologies.FirstOrDefault() );
							}
							if ( KnittingElementKwLayerViewModel == null && localKnittingElementDataViewModel.KwLayers.Count() == 1 )
							{
								KnittingElementKwLayerViewModel = KwLayerItems.First( itm => itm.Value == localKnittingElementDataViewModel.KwLayers.FirstOrDefault() );
							}
							if ( KnittingElementKnittingTechnologyViewModel != null && KnittingElementMirrorKindViewModel == null && localKnittingElementDataViewModel.GetMirrorKind( KnittingElementKnittingTechnologyViewModel.Value ).Count() == 1 )
							{
								var mirrorKind = localKnittingElementDataViewModel.GetMirrorKind( KnittingElementKnittingTechnologyViewModel.Value ).FirstOrDefault();
								KnittingElementMirrorKindViewModel = MirrorKindItems.First( itm => itm.Value == mirrorKind );
							}
							if ( KnittingElementKwLayerViewModel != null && KnittingElementMirrorKindViewModel == null && localKnittingElementDataViewModel.GetMirrorKind( KnittingElementKwLayerViewModel.Value ).Count() == 1 )
							{
								var mirrorKind = localKnittingElementDataViewModel.GetMirrorKind( KnittingElementKwLayerViewModel.Value ).FirstOrDefault();
								KnittingElementMirrorKindViewModel = MirrorKindItems.First( itm => itm.Value == mirrorKind );
							}

							// Technology-based match: the first region whose RegionKind maps to
							// the same technology and the same mirror kind wins, and the loop
							// stops there.
							if ( KnittingElementKnittingTechnologyViewModel != null && KnittingElementMirrorKindViewModel != null )
							{
								foreach ( IRegionizedModuleViewModel itm in regionizedModuleViewModels )
								{
									var knittingTechnology = ModuleRegions.GetKnittingTechnologyInfo( itm.RegionKind );
									var mirrorKind = ModuleRegions.GetMirrorKindInfo( itm.RegionKind );

									if ( KnittingElementKnittingTechnologyViewModel.Value == knittingTechnology && KnittingElementMirrorKindViewModel.Value == mirrorKind )
									{
										CurrentRegionizedModuleViewModel = itm;
										isRegionized = true;
										break;
									}
								}
							}
							// The layer-based match applies only when no technology was resolved.
							// It considers only the four Kw layer region kinds (as the sibling without pattern elements;
							// the other version named four other region kinds). Any other kind is
							// skipped.
							if ( KnittingElementKwLayerViewModel != null && KnittingElementMirrorKindViewModel != null && KnittingElementKnittingTechnologyViewModel == null )
							{
								foreach ( IRegionizedModuleViewModel itm in regionizedModuleViewModels )
								{
									switch ( itm.RegionKind )
									{
										case ModuleRegionKind.RegionKwL0Left:
										case ModuleRegionKind.RegionKwL0Right:
										case ModuleRegionKind.RegionKwL1Left:
										case ModuleRegionKind.RegionKwL1Right:
											{
												KwLayer kwLayer = ModuleRegions.GetKwLayerInfo( itm.RegionKind );
												MirrorKind mirrorKind = ModuleRegions.GetMirrorKindInfo( itm.RegionKind );

												if ( KnittingElementKwLayerViewModel.Value == kwLayer && KnittingElementMirrorKindViewModel.Value == mirrorKind )
												{
													CurrentRegionizedModuleViewModel = itm;
													isRegionized = true;
													break;
												}
											}
											break;
									}
									// The break inside the case only leaves the switch, so this
									// check is what stops the loop at the first matching region.
									if ( isRegionized == true )
									{
										break;
									}
								}
							}
							// The mirror kind is cleared only after both searches, so it steers
							// the region choice without staying exposed.
							if ( true /* localKnittingElementDataViewModel.ModuleType != ModuleTypes.Mirrored: other version, no such type here */ )
							{
								KnittingElementMirrorKindViewModel = null;
							}
							if ( isRegionized == false )
							{
								CurrentRegionizedModuleViewModel = regionizedModuleViewModels.FirstOrDefault();
							}
						}
						else
						{
							// Other action kinds keep the mapped technology, layer and mirror
							// kind, but they get no region.
							CurrentRegionizedModuleViewModel = null;
						}
					}
					else
					{
						// Lookup failed: KnittingActionViewModel is already null from the
						// assignment above, and the dependent values follow.
						KnittingElementMirrorKindViewModel = null;
						KnittingElementKnittingTechnologyViewModel = null;
						CurrentRegionizedModuleViewModel = null;
						KnittingElementKwLayerViewModel = null;
					}
				}
			}
			else
			{
				// Without a knitting element key, the pattern element key decides.
				// UpdatePatternElement does not call back here when it has a key, so the hand-off
				// ends after one step.
				if ( PatternElementKeyOrId.HasValue == false )
				{
					IsNull = true;
					IsEmpty = false;

					KnittingActionViewModel = null;
					KnittingElementMirrorKindViewModel = null;
					KnittingElementKnittingTechnologyViewModel = null;
					CurrentRegionizedModuleViewModel = null;
					KnittingElementKwLayerViewModel = null;
				}
				else
				{
					UpdatePatternElement();
				}
			}
		}
		#endregion with Inheritance

		#region with patternElement

		/// <summary>
		/// Resolves the current side from the pattern element key. A present key, even an empty
		/// one, is converted and looked up as a pattern element, and technology, mirror kind and
		/// region are cleared first. An absent key clears the state only when no knitting element
		/// key is set either.
		/// </summary>
		internal void UpdatePatternElement()
		{
			if ( PatternElementKeyOrId.HasValue == true )
			{
				IsNull = false;
				// Unlike the knitting element path, an empty key does not skip the repository
				// lookup below.
				IsEmpty = PatternElementKeyOrId.Value.IsEmpty;

				KnittingElementMirrorKindViewModel = null;
				KnittingElementKnittingTechnologyViewModel = null;
				CurrentRegionizedModuleViewModel = null;

				KnittingActionViewModel = this.RepositoryCollectionViewModel.GetPatternElementViewModelBase( UnionKeyOrIdConverter.ConvertPatternElementKeyOrId( PatternElementKeyOrId.Value ) );
			}
			else
			{
				if ( UnionKeKeyOrId.HasValue == false )
				{
					IsNull = true;
					IsEmpty = false;

					KnittingActionViewModel = null;
					KnittingElementMirrorKindViewModel = null;
					KnittingElementKnittingTechnologyViewModel = null;
					CurrentRegionizedModuleViewModel = null;
				}
			}
		}

		/// <summary>
		/// Chosen only for module local knitting actions: a region matching technology and mirror
		/// kind, else one matching Kw layer and mirror kind, else the first region.
		/// </summary>
		public IRegionizedModuleViewModel CurrentRegionizedModuleViewModel
		{
			get => currentRegionizedModuleViewModel;
			private set
			{
				if ( CurrentRegionizedModuleViewModel != value )
				{
					currentRegionizedModuleViewModel = value;
					OnAutoPropertyChanged();
				}
			}
		}

		public IRegionizedModuleViewModel DefaultCurrentRegionizedModuleViewModel
		{
			get => defaultCurrentRegionizedModuleViewModel;
			private set
			{
				if ( DefaultCurrentRegionizedModuleViewModel != value )
				{
					defaultCurrentRegionizedModuleViewModel = value;
					OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Default-side counterpart of UpdateKnittingElement, using the non-nullable default keys,
		/// where an empty key plays the role of an absent one. IsDefaultEmpty is recomputed first
		/// from both default keys. An empty default knitting element key hands off to
		/// UpdateDefaultPatternElement when the default pattern element key is non-empty.
		/// </summary>
		internal void UpdateDefaultKnittingElement()
		{
			// For example, an empty default knitting element key and a non-empty default pattern
			// element key give false.
			IsDefaultEmpty = DefaultUnionKeKeyOrId.IsEmpty && DefaultPatternElementKeyOrId.IsEmpty;

			if ( DefaultUnionKeKeyOrId.IsEmpty == false )
			{
				// A null result sends control to the else branch near the end, which clears the
				// dependent default values.
				DefaultKnittingActionViewModel = this.RepositoryCollectionViewModel.GetKnittingActionItemViewModel( DefaultUnionKeKeyOrId );

				if ( DefaultKnittingActionViewModel != null )
				{
					// Same mapping as the current side; a non-null key value that is missing from
					// the static lists makes First throw.
					DefaultKnittingElementMirrorKindViewModel = DefaultUnionKeKeyOrId.MirrorKind != null ? MirrorKindItems.First( itm => itm.Value == DefaultUnionKeKeyOrId.MirrorKind ) : null;
					DefaultKnittingElementKnittingTechnologyViewModel = DefaultUnionKeKeyOrId.KnittingTechnology != null ? KnittingTechnologyItems.First( itm => itm.Value == DefaultUnionKeKeyOrId.KnittingTechnology ) : null;
					DefaultKnittingElementKwLayerViewModel = DefaultUnionKeKeyOrId.KnittingLayer != null ? KwLayerItems.First( itm => itm.Value == DefaultUnionKeKeyOrId.KnittingLayer ) : null;

					if ( DefaultKnittingActionViewModel is IModuleRepositoryViewModel moduleRepositoryViewModel )
					{
						// Inference rules match the current side: each value is filled only when
						// unset and exactly one candidate exists.
						if ( DefaultKnittingElementKnittingTechnologyViewModel == null && moduleRepositoryViewModel.KnittingTechnologies.Count() == 1 )
						{
							DefaultKnittingElementKnittingTechnologyViewModel = KnittingTechnologyItems.First( itm => itm.Value == moduleRepositoryViewModel.KnittingTechnologies.FirstOrDefault() );
						}
						if ( DefaultKnittingElementKwLayerViewModel == null && moduleRepositoryViewModel.KwLayers.Count() == 1 )
						{
							DefaultKnittingElementKwLayerViewModel = KwLayerItems.First( itm => itm.Value == moduleRepositoryViewModel.KwLayers.FirstOrDefault() );
						}
						if ( DefaultKnittingElementKnittingTechnologyViewModel != null && DefaultKnittingElementMirrorKindViewModel == null && moduleRepositoryViewModel.GetMirrorKind( DefaultKnittingElementKnittingTechnologyViewModel.Value ).Count() == 1 )
						{
							var mirrorKind = moduleRepositoryViewModel.GetMirrorKind( DefaultKnittingElementKnittingTechnologyViewModel.Value ).FirstOrDefault();
							DefaultKnittingElementMirrorKindViewModel = MirrorKindItems.First( itm => itm.Value == mirrorKind );
						}
						if ( DefaultKnittingElementKwLayerViewModel != null && DefaultKnittingElementMirrorKindViewModel == null && moduleRepositoryViewModel.GetMirrorKind( DefaultKnittingElementKwLayerViewModel.Value ).Count() == 1 )
						{
							var mirrorKind = moduleRepositoryViewModel.GetMirrorKind( DefaultKnittingElementKwLayerViewModel.Value ).FirstOrDefault();
							DefaultKnittingElementMirrorKindViewModel = MirrorKindItems.First( itm => itm.Value == mirrorKind );
						}
						if ( true /* moduleRepositoryViewModel.ModuleType != ModuleTypes.Mirrored: other version, no such type here */ )
						{
							DefaultKnittingElementMirrorKindViewModel = null;
						}
						// Module repository defaults never get a regionized module.
						DefaultCurrentRegionizedModuleViewModel = null;
					}
					else if ( DefaultKnittingActionViewModel is IModuleLocalViewModel localKnittingElementDataViewModel )
					{
						bool isRegionized = false;
						// Materialized once for both region searches and the fallback.
						List<IRegionizedModuleViewModel> regionizedModuleViewModels = localKnittingElementDataViewModel.RegionizedModuleViewModels.ToList();

						if ( DefaultKnittingElementKnittingTechnologyViewModel == null && localKnittingElementDataViewModel.KnittingTechnologies.Count() == 1 )
						{
							DefaultKnittingElementKnittingTechnologyViewModel = KnittingTechnologyItems.First( itm => itm.Value == localKnittingElementDataViewModel.KnittingTechnologies.FirstOrDefault() );
						}
						if ( DefaultKnittingElementKwLayerViewModel == null && localKnittingElementDataViewModel.KwLayers.Count() == 1 )
						{
							DefaultKnittingElementKwLayerViewModel = KwLayerItems.First( itm => itm.Value == localKnittingElementDataViewModel.KwLayers.FirstOrDefault() );
						}
						if ( DefaultKnittingElementKnittingTechnologyViewModel != null && DefaultKnittingElementMirrorKindViewModel == null && localKnittingElementDataViewModel.GetMirrorKind( DefaultKnittingElementKnittingTechnologyViewModel.Value ).Count() == 1 )
						{
							var mirrorKind = localKnittingElementDataViewModel.GetMirrorKind( DefaultKnittingElementKnittingTechnologyViewModel.Value ).FirstOrDefault();
							DefaultKnittingElementMirrorKindViewModel = MirrorKindItems.First( itm => itm.Value == mirrorKind );
						}
						if ( DefaultKnittingElementKwLayerViewModel != null && DefaultKnittingElementMirrorKindViewModel == null && localKnittingElementDataViewModel.GetMirrorKind( DefaultKnittingElementKwLayerViewModel.Value ).Count() == 1 )
						{
							var mirrorKind = localKnittingElementDataViewModel.GetMirrorKind( DefaultKnittingElementKwLayerViewModel.Value ).FirstOrDefault();
							DefaultKnittingElementMirrorKindViewModel = MirrorKindItems.First( itm => itm.Value == mirrorKind );
						}

						// Technology-based match takes priority; the layer-based search below runs
						// only when no technology was resolved.
						if ( DefaultKnittingElementKnittingTechnologyViewModel != null && DefaultKnittingElementMirrorKindViewModel != null )
						{
							foreach ( IRegionizedModuleViewModel itm in regionizedModuleViewModels )
							{
								var knittingTechnology = ModuleRegions.GetKnittingTechnologyInfo( itm.RegionKind );
								var mirrorKind = ModuleRegions.GetMirrorKindInfo( itm.RegionKind );

								if ( DefaultKnittingElementKnittingTechnologyViewModel.Value == knittingTechnology && DefaultKnittingElementMirrorKindViewModel.Value == mirrorKind )
								{
									DefaultCurrentRegionizedModuleViewModel = itm;
									isRegionized = true;
									break;
								}
							}
						}
						// Only the four Kw layer region kinds are compared; any other kind is
						// skipped.
						if ( DefaultKnittingElementKwLayerViewModel != null && DefaultKnittingElementMirrorKindViewModel != null && DefaultKnittingElementKnittingTechnologyViewModel == null )
						{
							foreach ( IRegionizedModuleViewModel itm in regionizedModuleViewModels )
							{
								switch ( itm.RegionKind )
								{
									case ModuleRegionKind.RegionKwL0Left:
									case ModuleRegionKind.RegionKwL0Right:
									case ModuleRegionKind.RegionKwL1Left:
									case ModuleRegionKind.RegionKwL1Right:
										{
											KwLayer kwLayer = ModuleRegions.GetKwLayerInfo( itm.RegionKind );
											MirrorKind mirrorKind = ModuleRegions.GetMirrorKindInfo( itm.RegionKind );

											if ( DefaultKnittingElementKwLayerViewModel.Value == kwLayer && DefaultKnittingElementMirrorKindViewModel.Value == mirrorKind )
											{
												DefaultCurrentRegionizedModuleViewModel = itm;
												isRegionized = true;
												break;
											}
										}
										break;
								}
								// Needed because the break inside the case only leaves the switch.
								if ( isRegionized == true )
								{
									break;
								}
							}
						}
						if ( true /* localKnittingElementDataViewModel.ModuleType != ModuleTypes.Mirrored: other version, no such type here */ )
						{
							DefaultKnittingElementMirrorKindViewModel = null;
						}
						// Fallback: first region of the module, or null when the module lists
						// none.
						if ( isRegionized == false )
						{
							DefaultCurrentRegionizedModuleViewModel = regionizedModuleViewModels.FirstOrDefault();
						}
					}
					else
					{
						// Other default action kinds get no region but keep their mapped values.
						DefaultCurrentRegionizedModuleViewModel = null;
					}
				}
				else
				{
					DefaultKnittingElementMirrorKindViewModel = null;
					DefaultKnittingElementKnittingTechnologyViewModel = null;
					DefaultCurrentRegionizedModuleViewModel = null;
					DefaultKnittingElementKwLayerViewModel = null;
				}
			}
			else
			{
				// Both default keys empty: everything on the default side is cleared. Otherwise
				// UpdateDefaultPatternElement takes over, and with a non-empty key it never calls
				// back.
				if ( DefaultPatternElementKeyOrId.IsEmpty == true )
				{
					DefaultKnittingActionViewModel = null;
					DefaultKnittingElementMirrorKindViewModel = null;
					DefaultKnittingElementKnittingTechnologyViewModel = null;
					DefaultCurrentRegionizedModuleViewModel = null;
					DefaultKnittingElementKwLayerViewModel = null;
				}
				else
				{
					UpdateDefaultPatternElement();
				}
			}
		}

		/// <summary>
		/// When the default pattern element key is empty, the default state is resolved again by
		/// UpdateDefaultKnittingElement. When the constructor calls this after
		/// UpdateDefaultKnittingElement, a non-empty default pattern element key replaces a default
		/// resolved from the knitting element key.
		/// </summary>
		internal void UpdateDefaultPatternElement()
		{
			if ( DefaultPatternElementKeyOrId.IsEmpty == false )
			{
				IsDefaultEmpty = false;
				DefaultKnittingElementMirrorKindViewModel = null;
				DefaultKnittingElementKnittingTechnologyViewModel = null;
				DefaultCurrentRegionizedModuleViewModel = null;
				DefaultKnittingElementKwLayerViewModel = null;

				// Technology, mirror kind, region and layer were cleared above, so a pattern
				// element default exposes only its action view model.
				DefaultKnittingActionViewModel = this.RepositoryCollectionViewModel.GetPatternElementViewModelBase( UnionKeyOrIdConverter.ConvertPatternElementKeyOrId( DefaultPatternElementKeyOrId ) );
			}
			else
			{
				// This runs only with an empty pattern key, and UpdateDefaultKnittingElement calls
				// back only for a non-empty one, so the mutual calls stop after one step.
				UpdateDefaultKnittingElement();
			}
		}
		#endregion with Pattern Element
		#endregion Read only
	}
}
