/*
 * Exposes one region of a module, held as IModuleRegionData, to data binding under a parent
 * ModuleViewModelBase. Reads and writes of key, sort index, colour and region kind go straight to
 * the region data, and its Changed event is turned back into PropertyChanged for the matching
 * property. The constructor subscribes to that event and to the module's thumbnail Changed event,
 * and Cleanup detaches both; until then the data keeps this object referenced. Info view models
 * for knit-in/out, narrowing, jacquard and widening are built lazily from the regionized module
 * that the parent's region host returns.
 */
using System;
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

public class RegionizedModuleViewModel : BindingBase, IRegionizedModuleViewModel, IRepositoryBindingBase, INotifyPropertyChanged, ICleanup
{
	private ModuleJacquardInfoViewModel moduleJacquardInfoViewModel;

	private ModuleKnitInOutInfoViewModel moduleKnitInOutInfoViewModel;

	private ModuleNarrowingInfoViewModel moduleNarrowingInfoViewModel;

	private ModuleWideningInfoViewModel moduleWideningInfoViewModel;

	public ModuleViewModelBase ParentViewModel { get; }

	public IModuleViewModelBase ParentModuleViewModel => ParentViewModel;

	public void Cleanup()
	{
		moduleJacquardInfoViewModel?.Cleanup();
		// Handlers are removed from the same region data and module metadata path they were added
		// to in the constructor, so both unsubscriptions reach the original publishers.
		ModuleRegionData.Changed -= OnModuleRegionDataChanged;
		((IKnittingElementMetaBaseData)ModuleRegionData.ModuleStateData.Module.MetaData).Thumbnail.Changed -= OnThumbnailChanged;
	}

	public ModuleRegionKind RegionKind => ModuleRegionData.RegionKind;

	/// <summary>
	/// Looked up through the parent's region host on every access using the current RegionKind, so
	/// the result can be null, which ThumbnailData allows for.
	/// </summary>
	public IRegionizedModuleData RegionizedModule => ParentViewModel.ModuleRegionHost.GetRegionizedModule(RegionKind);

	/// <summary>
	/// Each info view model is created on first read from the RegionizedModule of that moment and
	/// then reused, so a later change of RegionKind does not rebuild it.
	/// </summary>
	public IModuleKnitInOutInfoViewModel ModuleKnitInOutInfoViewModel => moduleKnitInOutInfoViewModel ?? (moduleKnitInOutInfoViewModel = new ModuleKnitInOutInfoViewModel(RegionizedModule));

	public IModuleNarrowingInfoViewModel ModuleNarrowingInfoViewModel => moduleNarrowingInfoViewModel ?? (moduleNarrowingInfoViewModel = new ModuleNarrowingInfoViewModel(RegionizedModule));

	public IModuleJacquardInfoViewModel ModuleJacquardInfoViewModel => moduleJacquardInfoViewModel ?? (moduleJacquardInfoViewModel = new ModuleJacquardInfoViewModel(RegionizedModule));

	public IModuleWideningInfoViewModel ModuleWideningInfoViewModel => moduleWideningInfoViewModel ?? (moduleWideningInfoViewModel = new ModuleWideningInfoViewModel(RegionizedModule));

	public DataColor DataColor
	{
		get
		{
			return ModuleRegionData.Color;
		}
		set
		{
			// Equal values are not written back, so a binding that pushes back the value it just
			// read does not set the region data again.
			if (DataColor != value)
			{
				ModuleRegionData.Color = value;
			}
		}
	}

	public byte[] ThumbnailData
	{
		get
		{
			IRegionizedModuleData regionizedModule = RegionizedModule;
			// Thumbnail bytes are read from the regionized module's metadata, while the change
			// notification comes from the module state's metadata subscribed to in the
			// constructor.
			byte[] array = ((regionizedModule != null) ? ((IKnittingElementMetaBaseData)regionizedModule.MetaData).Thumbnail.ThumbnailData : null);
			// A missing regionized module, a null array and an empty array all fall back to the
			// parent's 128x168 thumbnail stream.
			if (array == null || array.Length == 0)
			{
				return ParentViewModel.ThumbnailViewModel.ThumbnailStream128X168;
			}
			return array;
		}
	}

	public Key16 Key => ModuleRegionData.Key;

	public int SortIndex
	{
		get
		{
			return ModuleRegionData.SortIndex;
		}
		set
		{
			if (SortIndex != value)
			{
				ModuleRegionData.SortIndex = value;
			}
		}
	}

	public IModuleRegionData ModuleRegionData { get; }

	public RegionizedModuleViewModel(ModuleViewModelBase parentViewModel, IModuleRegionData moduleRegionData)
	{
		ParentViewModel = parentViewModel;
		ModuleRegionData = moduleRegionData;
		ModuleRegionData.Changed += OnModuleRegionDataChanged;
		((IKnittingElementMetaBaseData)ModuleRegionData.ModuleStateData.Module.MetaData).Thumbnail.Changed += OnThumbnailChanged;
	}

	private void OnThumbnailChanged(object sender, EventArgs<ThumbnailProperties> e)
	{
		OnPropertyChanged(() => ThumbnailData);
	}

	private void OnModuleRegionDataChanged(object sender, EventArgs<ModuleRegionDataProperties> e)
	{
		// Translates each region-data property into the view-model property bound to it, so the UI
		// refreshes only that value.
		switch (e.Argument)
		{
		case ModuleRegionDataProperties.Key:
			OnPropertyChanged(() => Key);
			break;
		case ModuleRegionDataProperties.SortIndex:
			OnPropertyChanged(() => SortIndex);
			break;
		case ModuleRegionDataProperties.Color:
			OnPropertyChanged(() => DataColor);
			break;
		case ModuleRegionDataProperties.RegionKind:
			OnPropertyChanged(() => RegionKind);
			break;
		default:
			// Any ModuleRegionDataProperties value not listed above throws, so a new member of
			// that enum needs its own case here.
			throw new ArgumentOutOfRangeException();
		}
	}
}
