/*
 * Keeps the native raster engine's palette and its listeners in step with the project's colour
 * arrangements. The constructor subscribes to the arrangement collection and to every arrangement
 * already in it. Later additions and removals subscribe or unsubscribe that arrangement through
 * Register and Unregister. A colour change, an addition or a removal first calls UpdatePalette
 * with the arrangement's 16-bit key and then raises UpdateRequired with that key and a change
 * kind. A change to the start design rows raises the event without touching the palette. Dispose
 * undoes the subscriptions and drops the project and the engine pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Phx.Components.Native;

public partial class ColorArrangementPaletteMapper : IDisposable
{
	/// <summary>
	/// Used to reach the arrangement collection both at construction and at release; it is null
	/// once released.
	/// </summary>
	private Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject;

	/// <summary>
	/// Native engine passed to each UpdatePalette call; release sets it to zero but does not free
	/// it.
	/// </summary>
	private unsafe global::CRasterService* rasterService;

	/// <summary>
	/// Backing delegate of UpdateRequired; it is null while nobody listens.
	/// </summary>
	private EventHandler<ValueTuple<ushort, ColorArrangementChangeIdentity>>? updateRequired;

	/// <summary>
	/// Follows the project's colour arrangements: the collection and each arrangement with its
	/// meta data (the counterpart of ReleaseManagedResources).
	/// </summary>
	public unsafe ColorArrangementPaletteMapper(Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject, global::CRasterService* rasterService)
	{
		this.patternProject = patternProject;
		this.rasterService = rasterService;
		patternProject.ColorArrangementCollection.CollectionChanged += OnCollectionChanged;
		foreach (Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData colorArrangement in patternProject.ColorArrangementCollection.ColorArrangements)
		{
			Register(colorArrangement);
		}
	}

	/// <summary>
	/// Subscribes two handlers, one on the meta data and one on the arrangement itself; Unregister
	/// removes exactly these two, so the pair stays balanced.
	/// </summary>
	private void Register(Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData colorArrangement)
	{
		colorArrangement.MetaData.Changed += OnColorArrangementMetaDataChanged;
		colorArrangement.Changed += OnColorArrangementChanged;
	}

	private void Unregister(Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData colorArrangement)
	{
		colorArrangement.MetaData.Changed -= OnColorArrangementMetaDataChanged;
		colorArrangement.Changed -= OnColorArrangementChanged;
	}

	/// <summary>
	/// An added or removed arrangement is followed or left and reported with its key; the engine
	/// takes its palette entry.
	/// </summary>
	private unsafe void OnCollectionChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ColorArrangementsCollectionChangeType, Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData> e)
	{
		ColorArrangementChangeIdentity identity;
		// Any change type other than Removed is treated as an addition and subscribes the
		// arrangement.
		if (e.FirstArgument == Phx.Components.Data.PatternData.KnittingElements.ColorArrangementsCollectionChangeType.Removed)
		{
			Unregister(e.SecondArgument);
			identity = ColorArrangementChangeIdentity.Removed;
		}
		else
		{
			Register(e.SecondArgument);
			identity = ColorArrangementChangeIdentity.Added;
		}
		// In both cases the palette is updated before listeners are told: for key 5 being removed,
		// the engine gets UpdatePalette(…, 5) and listeners then get (5, Removed).
		Module1.CRasterService.UpdatePalette(rasterService, e.SecondArgument.Key.Key);
		raise_UpdateRequired(this, new ValueTuple<ushort, ColorArrangementChangeIdentity>(e.SecondArgument.Key.Key, identity));
	}

	/// <summary>
	/// Only the arrangement's colour is drawn; other meta data changes are not reported.
	/// </summary>
	private unsafe void OnColorArrangementMetaDataChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ColorArrangementMetaDataProperties> e)
	{
		if (e.Argument == Phx.Components.Data.PatternData.KnittingElements.ColorArrangementMetaDataProperties.Color)
		{
			// The sender is the meta data object, not the arrangement, so the key is read through
			// the meta data's owning arrangement.
			ushort key = ((Phx.Components.Data.PatternData.KnittingElements.IColorArrangementMetaData)sender).ColorArrangement.Key.Key;
			Module1.CRasterService.UpdatePalette(rasterService, key);
			raise_UpdateRequired(this, new ValueTuple<ushort, ColorArrangementChangeIdentity>(key, ColorArrangementChangeIdentity.ColorChanged));
		}
	}

	private unsafe void ReleaseManagedResources()
	{
		Phx.Components.Data.PatternData.KnittingElements.IColorArrangementCollection colorArrangementCollection = patternProject.ColorArrangementCollection;
		colorArrangementCollection.CollectionChanged -= new EventHandler<System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ColorArrangementsCollectionChangeType, Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData>>(OnCollectionChanged);
		// Walks the arrangements present at release time; any arrangement removed earlier already
		// lost its handlers in OnCollectionChanged.
		System.Collections.Generic.IEnumerator<Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData> enumerator = patternProject.ColorArrangementCollection.ColorArrangements.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData current = enumerator.Current;
				Phx.Components.Data.PatternData.KnittingElements.IColorArrangementMetaData metaData = current.MetaData;
				metaData.Changed -= new EventHandler<System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ColorArrangementMetaDataProperties>>(OnColorArrangementMetaDataChanged);
				current.Changed -= new EventHandler<System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ColorArrangementDataProperties>>(OnColorArrangementChanged);
			}
		}
		finally
		{
			// The enumerator is disposed even if an unsubscription inside the loop throws.
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
		// Nulling the project and the native pointer is the last step, since the loop above still
		// reads the project; Dispose skips this once the project is null.
		patternProject = null;
		rasterService = (global::CRasterService*)0;
	}

	public event EventHandler<ValueTuple<ushort, ColorArrangementChangeIdentity>> UpdateRequired
	{
		// Synchronized locks on this instance, so concurrent additions and removals of listeners
		// do not overwrite each other's result.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			updateRequired = (EventHandler<ValueTuple<ushort, ColorArrangementChangeIdentity>>)Delegate.Combine(updateRequired, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			updateRequired = (EventHandler<ValueTuple<ushort, ColorArrangementChangeIdentity>>)Delegate.Remove(updateRequired, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_UpdateRequired(object sender, ValueTuple<ushort, ColorArrangementChangeIdentity> change)
	{
		// Copying the field first means a listener removed on another thread after the null check
		// cannot lead to invoking a null delegate.
		EventHandler<ValueTuple<ushort, ColorArrangementChangeIdentity>>? handler = updateRequired;
		if (handler != null)
		{
			handler.Invoke(sender, change);
		}
	}

	private void OnColorArrangementChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.KnittingElements.ColorArrangementDataProperties> e)
	{
		// A change to the number of start design rows is reported as NumberDesignRowsForStart with
		// no UpdatePalette call; every other arrangement property is ignored.
		if (e.Argument == Phx.Components.Data.PatternData.KnittingElements.ColorArrangementDataProperties.NumberDesignRowsForStart)
		{
			EventHandler<ValueTuple<ushort, ColorArrangementChangeIdentity>>? handler = updateRequired;
			Phx.Components.Data.Key16 key = ((Phx.Components.Data.PatternData.KnittingElements.IColorArrangementData)sender).Key;
			ValueTuple<ushort, ColorArrangementChangeIdentity> arg = new ValueTuple<ushort, ColorArrangementChangeIdentity>(key.Key, ColorArrangementChangeIdentity.NumberDesignRowsForStart);
			if (handler != null)
			{
				// The sender passed on is this mapper, not the arrangement that changed, the same
				// as on the other raise paths.
				handler.Invoke(this, arg);
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// U1 marshals the flag as a single byte; only the disposing path does any work, and false
	/// releases nothing.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing && patternProject != null)
		{
			ReleaseManagedResources();
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		// Tells the runtime not to run a finalizer for this object once it has been disposed.
		GC.SuppressFinalize((object)this);
		GC.KeepAlive(this);
	}
}
