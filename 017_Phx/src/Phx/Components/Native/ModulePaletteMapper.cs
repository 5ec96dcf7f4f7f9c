/*
 * Keeps the native raster engine's palette and its listeners in step with the project's modules
 * and their regions. The collection holds region hosts, and each host's module is subscribed
 * through Register for every region's changes, its meta data and the module itself; Unregister
 * removes the same set. A colour change on either a region or the module's meta data is resolved
 * to the module's 16-bit key, passed to UpdatePalette, and then raised as UpdateRequired with
 * ColorChanged. Additions and removals follow the same path with Added or Removed. Dispose walks
 * the modules and regions present at that point and removes every handler.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Phx.Components.Native;

public partial class ModulePaletteMapper : IDisposable
{
	/// <summary>
	/// Used to reach the module collection at construction and at release; it is null afterwards.
	/// </summary>
	private Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject;

	/// <summary>
	/// Native engine passed to every UpdatePalette call; it is zeroed on release.
	/// </summary>
	private unsafe global::CRasterService* rasterService;

	/// <summary>
	/// Backing delegate of UpdateRequired; it is null while nobody listens.
	/// </summary>
	private EventHandler<ValueTuple<ushort, ModuleChangeIdentity>>? updateRequired;

	/// <summary>
	/// Follows the project's knitting elements: the collection and, for each element, its regions,
	/// its meta data and the element (the counterpart of ReleaseManagedResources).
	/// </summary>
	public unsafe ModulePaletteMapper(Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject, global::CRasterService* rasterService)
	{
		this.patternProject = patternProject;
		this.rasterService = rasterService;
		patternProject.ModuleCollection.CollectionChanged += OnCollectionChanged;
		// The collection is iterated as region hosts; the mapper always works with the module
		// behind each host.
		foreach (Phx.Components.Data.PatternData.KnittingElements.IModuleRegionHost moduleRegionHost in patternProject.ModuleCollection.ModuleRegionHosts)
		{
			Register(moduleRegionHost.Module);
		}
	}

	private void Register(Phx.Components.Data.PatternData.KnittingElements.IModuleData module)
	{
		// Regions are read from the module's state data at registration time; Unregister and
		// ReleaseManagedResources walk the same Regions list to remove the handlers.
		foreach (Phx.Components.Data.PatternData.State.IModuleRegionData region in module.StateData.Regions)
		{
			region.Changed += OnRegionChanged;
		}
		module.MetaData.Changed += OnModuleMetaDataChanged;
		module.Changed += OnModuleChanged;
	}

	private void Unregister(Phx.Components.Data.PatternData.KnittingElements.IModuleData module)
	{
		foreach (Phx.Components.Data.PatternData.State.IModuleRegionData region in module.StateData.Regions)
		{
			region.Changed -= OnRegionChanged;
		}
		module.MetaData.Changed -= OnModuleMetaDataChanged;
		module.Changed -= OnModuleChanged;
	}

	/// <summary>
	/// An added or removed element is followed or left and reported with its key; the engine
	/// takes its palette entry.
	/// </summary>
	private unsafe void OnCollectionChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleCollectionChangeType, Phx.Components.Data.PatternData.KnittingElements.IModuleRegionHost> e)
	{
		Phx.Components.Data.PatternData.KnittingElements.IModuleData module = e.SecondArgument.Module;
		ModuleChangeIdentity identity;
		// Anything other than Removed counts as an addition and registers the module.
		if (e.FirstArgument == Phx.Components.Data.PatternData.KnittingElements.ModuleCollectionChangeType.Removed)
		{
			Unregister(module);
			identity = ModuleChangeIdentity.Removed;
		}
		else
		{
			Register(module);
			identity = ModuleChangeIdentity.Added;
		}
		// The key belongs to the host's module: for module 12 being added, UpdatePalette(…, 12)
		// runs before listeners get (12, Added).
		Module1.CRasterService.UpdatePalette(rasterService, module.Key.Key);
		raise_UpdateRequired(this, new ValueTuple<ushort, ModuleChangeIdentity>(module.Key.Key, identity));
	}

	/// <summary>
	/// A region's colour is drawn; other region changes are not reported.
	/// </summary>
	private unsafe void OnRegionChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.State.ModuleRegionDataProperties> e)
	{
		if (e.Argument == Phx.Components.Data.PatternData.State.ModuleRegionDataProperties.Color)
		{
			// A region reaches its module's key through its state data, so colour changes on two
			// regions of module 8 give two palette updates and two reports of (8, ColorChanged).
			ushort key = ((Phx.Components.Data.PatternData.State.IModuleRegionData)sender).ModuleStateData.Module.Key.Key;
			Module1.CRasterService.UpdatePalette(rasterService, key);
			raise_UpdateRequired(this, new ValueTuple<ushort, ModuleChangeIdentity>(key, ModuleChangeIdentity.ColorChanged));
		}
	}

	/// <summary>
	/// Only the element's colour is drawn; other meta data changes are not reported.
	/// </summary>
	private unsafe void OnModuleMetaDataChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleMetaDataProperties> e)
	{
		if (e.Argument == Phx.Components.Data.PatternData.KnittingElements.ModuleMetaDataProperties.Color)
		{
			// The outcome is the same as for a region colour change: the module's key is reported
			// with ColorChanged.
			ushort key = ((Phx.Components.Data.PatternData.KnittingElements.IModuleMetaData)sender).Module.Key.Key;
			Module1.CRasterService.UpdatePalette(rasterService, key);
			raise_UpdateRequired(this, new ValueTuple<ushort, ModuleChangeIdentity>(key, ModuleChangeIdentity.ColorChanged));
		}
	}

	private unsafe void ReleaseManagedResources()
	{
		Phx.Components.Data.PatternData.KnittingElements.IModuleCollection moduleCollection = patternProject.ModuleCollection;
		moduleCollection.CollectionChanged -= new EventHandler<System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleCollectionChangeType, Phx.Components.Data.PatternData.KnittingElements.IModuleRegionHost>>(OnCollectionChanged);
		// The release mirrors Unregister for each module present now; both enumerators are
		// disposed in finally blocks even if a removal throws.
		System.Collections.Generic.IEnumerator<Phx.Components.Data.PatternData.KnittingElements.IModuleRegionHost> enumerator = patternProject.ModuleCollection.ModuleRegionHosts.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Phx.Components.Data.PatternData.KnittingElements.IModuleData module = enumerator.Current.Module;
				// State data and meta data are fetched before the region loop; the meta data and
				// module handlers are removed after it.
				Phx.Components.Data.PatternData.State.IModuleStateData stateData = module.StateData;
				Phx.Components.Data.PatternData.KnittingElements.IModuleMetaData metaData = module.MetaData;
				System.Collections.Generic.IEnumerator<Phx.Components.Data.PatternData.State.IModuleRegionData> enumerator2 = stateData.Regions.GetEnumerator();
				try
				{
					while (enumerator2.MoveNext())
					{
						enumerator2.Current.Changed -= new EventHandler<System.EventArgs<Phx.Components.Data.PatternData.State.ModuleRegionDataProperties>>(OnRegionChanged);
					}
				}
				finally
				{
					if (enumerator2 != null)
					{
						enumerator2.Dispose();
					}
				}
				metaData.Changed -= new EventHandler<System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleMetaDataProperties>>(OnModuleMetaDataChanged);
				module.Changed -= new EventHandler<System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleDataProperties>>(OnModuleChanged);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
		patternProject = null;
		rasterService = (global::CRasterService*)0;
	}

	public event EventHandler<ValueTuple<ushort, ModuleChangeIdentity>> UpdateRequired
	{
		// Synchronized locks on this instance, so concurrent listener changes are applied one at a
		// time.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			updateRequired = (EventHandler<ValueTuple<ushort, ModuleChangeIdentity>>)Delegate.Combine(updateRequired, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			updateRequired = (EventHandler<ValueTuple<ushort, ModuleChangeIdentity>>)Delegate.Remove(updateRequired, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_UpdateRequired(object sender, ValueTuple<ushort, ModuleChangeIdentity> change)
	{
		// The local copy keeps a listener removed after the null check from causing a null
		// invocation.
		EventHandler<ValueTuple<ushort, ModuleChangeIdentity>>? handler = updateRequired;
		if (handler != null)
		{
			handler.Invoke(sender, change);
		}
	}

	/// <summary>
	/// Register subscribes this handler and Unregister removes it; it takes no action, so changes
	/// to the module's own properties raise nothing.
	/// </summary>
	private void OnModuleChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleDataProperties> e)
	{
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Only the disposing path releases the subscriptions.
		if (disposing)
		{
			ReleaseManagedResources();
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		// Tells the runtime not to finalize this object after Dispose.
		GC.SuppressFinalize((object)this);
		GC.KeepAlive(this);
	}
}
