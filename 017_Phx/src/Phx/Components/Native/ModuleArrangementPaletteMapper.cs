/*
 * Keeps the native raster engine's palette and its listeners in step with the project's module
 * arrangements. Only the collection and each arrangement's meta data are subscribed; the
 * arrangement objects themselves are not. Additions, removals and colour changes each call
 * UpdatePalette with the arrangement's 16-bit key before raising UpdateRequired with that key and
 * a change kind. Dispose removes the subscriptions and drops the project and the engine pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Phx.Components.Native;

public partial class ModuleArrangementPaletteMapper : IDisposable
{
	/// <summary>
	/// Read again at release to reach the same collection; it is set to null at the end of
	/// ReleaseManagedResources.
	/// </summary>
	private Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject;

	/// <summary>
	/// Native engine passed to every UpdatePalette call; it is zeroed on release.
	/// </summary>
	private unsafe global::CRasterService* rasterService;

	private EventHandler<ValueTuple<ushort, ModuleArrangementChangeIdentity>>? updateRequired;

	/// <summary>
	/// Follows the project's module arrangements: the collection and each arrangement's meta data
	/// (the counterpart of ReleaseManagedResources).
	/// </summary>
	public unsafe ModuleArrangementPaletteMapper(Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject, global::CRasterService* rasterService)
	{
		this.patternProject = patternProject;
		this.rasterService = rasterService;
		patternProject.ModuleArrangementCollection.CollectionChanged += OnCollectionChanged;
		// Arrangements present now are subscribed here; later ones are subscribed when the
		// collection reports them as added.
		foreach (Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementData moduleArrangement in patternProject.ModuleArrangementCollection.ModuleArrangements)
		{
			moduleArrangement.MetaData.Changed += OnModuleArrangementMetaDataChanged;
		}
	}

	/// <summary>
	/// An added or removed arrangement is followed or left and reported with its key; the engine
	/// takes its palette entry.
	/// </summary>
	private unsafe void OnCollectionChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleArrangementsCollectionChangeType, Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementData> e)
	{
		ModuleArrangementChangeIdentity identity;
		// Every change type except Removed is handled as an addition, so the arrangement's meta
		// data receives the handler.
		if (e.FirstArgument == Phx.Components.Data.PatternData.KnittingElements.ModuleArrangementsCollectionChangeType.Removed)
		{
			e.SecondArgument.MetaData.Changed -= OnModuleArrangementMetaDataChanged;
			identity = ModuleArrangementChangeIdentity.Removed;
		}
		else
		{
			e.SecondArgument.MetaData.Changed += OnModuleArrangementMetaDataChanged;
			identity = ModuleArrangementChangeIdentity.Added;
		}
		// The palette comes first and listeners second: for an added arrangement with key 3,
		// UpdatePalette(…, 3) runs and listeners then receive (3, Added).
		Module1.CRasterService.UpdatePalette(rasterService, e.SecondArgument.Key.Key);
		raise_UpdateRequired(this, new ValueTuple<ushort, ModuleArrangementChangeIdentity>(e.SecondArgument.Key.Key, identity));
	}

	/// <summary>
	/// Only the arrangement's colour is drawn; other meta data changes are not reported.
	/// </summary>
	private unsafe void OnModuleArrangementMetaDataChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleArrangementMetaDataProperties> e)
	{
		if (e.Argument == Phx.Components.Data.PatternData.KnittingElements.ModuleArrangementMetaDataProperties.Color)
		{
			// The sender is the meta data; its owning arrangement supplies the key.
			ushort key = ((Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementMetaData)sender).ModuleArrangement.Key.Key;
			Module1.CRasterService.UpdatePalette(rasterService, key);
			raise_UpdateRequired(this, new ValueTuple<ushort, ModuleArrangementChangeIdentity>(key, ModuleArrangementChangeIdentity.ColorChanged));
		}
	}

	private unsafe void ReleaseManagedResources()
	{
		Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementCollection moduleArrangementCollection = patternProject.ModuleArrangementCollection;
		moduleArrangementCollection.CollectionChanged -= new EventHandler<System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleArrangementsCollectionChangeType, Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementData>>(OnCollectionChanged);
		// Only arrangements still in the collection are visited; any removed before release were
		// unsubscribed when they left.
		System.Collections.Generic.IEnumerator<Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementData> enumerator = patternProject.ModuleArrangementCollection.ModuleArrangements.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Phx.Components.Data.PatternData.KnittingElements.IModuleArrangementMetaData metaData = enumerator.Current.MetaData;
				metaData.Changed -= new EventHandler<System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ModuleArrangementMetaDataProperties>>(OnModuleArrangementMetaDataChanged);
			}
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
		// Both fields are cleared only after the loop, because the loop still reads
		// patternProject.
		patternProject = null;
		rasterService = (global::CRasterService*)0;
	}

	public event EventHandler<ValueTuple<ushort, ModuleArrangementChangeIdentity>> UpdateRequired
	{
		// Synchronized takes a lock on this instance, so listener additions and removals do not
		// race.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			updateRequired = (EventHandler<ValueTuple<ushort, ModuleArrangementChangeIdentity>>)Delegate.Combine(updateRequired, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			updateRequired = (EventHandler<ValueTuple<ushort, ModuleArrangementChangeIdentity>>)Delegate.Remove(updateRequired, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_UpdateRequired(object value0, ValueTuple<ushort, ModuleArrangementChangeIdentity> value1)
	{
		// The handler is copied to a local before the null check, so a concurrent removal cannot
		// leave a null delegate to invoke.
		EventHandler<ValueTuple<ushort, ModuleArrangementChangeIdentity>>? handler = updateRequired;
		if (handler != null)
		{
			handler.Invoke(value0, value1);
		}
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Only disposing set to true releases anything; with false the subscriptions stay in
		// place.
		if (disposing)
		{
			ReleaseManagedResources();
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		// Suppresses finalization for this object, which has already been disposed.
		GC.SuppressFinalize((object)this);
		GC.KeepAlive(this);
	}
}
