/*
 * Keeps the native raster engine's palette and its listeners in step with one table of the
 * project, chosen by TableKind. Every table change updates the palette at once with the item's
 * key. UpdateRequired is raised at once only outside a transaction. Inside one, a flag is set
 * instead, and a single event with key 0 follows when the transaction manager reports the
 * transaction closed. Dispose unsubscribes from both the manager and the table.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Native;

public partial class TablePaletteMapper : IDisposable
{
	private TableKind tableKind;

	private Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject;

	private unsafe global::CRasterService* rasterService;

	private IModuleData knittingElement;

	private IPatternElementData patternElement;

	private IColorArrangementData colorArrangement;

	private ISinglePatternData singlePattern;

	private Phx.Components.Data.ITransactionManager manager;

	/// <summary>
	/// Set by a table change while a transaction is open; cleared after the one deferred event has
	/// been raised.
	/// </summary>
	private bool isChangeDetectedInTransaction;

	private EventHandler<ushort>? updateRequired;

	public TableKind Kind => tableKind;

	/// <summary>
	/// Follows one table of the project and the transactions, which fold its changes.
	/// </summary>
	public unsafe TablePaletteMapper(TableKind tableKind, Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject, global::CRasterService* rasterService)
	{
		this.tableKind = tableKind;
		this.patternProject = patternProject;
		this.rasterService = rasterService;
		// The transaction manager is resolved from the dependency-injection factory; its
		// TransactionClosed event drives the deferred report.
		manager = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Data.ITransactionManager>();
		manager.TransactionClosed += OnTransactionClosed;
		patternProject.GetTable(tableKind).TableCollectionChanged += OnTableCollectionChanged;
	}

	/// <summary>
	/// A change inside a transaction is noted and reported when the transaction closes; outside
	/// one it is reported at once with the item's key. The engine takes the item's palette entry.
	/// </summary>
	private unsafe void OnTableCollectionChanged(object sender, System.EventArgs<Enum, ITableItemRefBase> e)
	{
		// An event without an item uses key 0 for both the palette update and the report.
		ushort key = (e.SecondArgument != null) ? e.SecondArgument.Key.Key : (ushort)0;
		Module1.CRasterService.UpdatePalette(rasterService, key);
		// For example, changes to items 4, 7 and 9 in one transaction give three UpdatePalette
		// calls and, at close, one UpdateRequired with 0.
		if (manager.IsTransactionOpened)
		{
			isChangeDetectedInTransaction = true;
		}
		else
		{
			raise_UpdateRequired(this, key);
		}
	}

	private unsafe void ReleaseManagedResources()
	{
		manager.TransactionClosed -= OnTransactionClosed;
		// The table is looked up again by kind and skipped when the lookup returns null.
		ITableRefBase table = patternProject.GetTable(tableKind);
		if (table != null)
		{
			table.TableCollectionChanged -= OnTableCollectionChanged;
		}
		patternProject = null;
		rasterService = (global::CRasterService*)0;
	}

	public event EventHandler<ushort>? UpdateRequired
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			updateRequired = (EventHandler<ushort>)Delegate.Combine(updateRequired, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			updateRequired = (EventHandler<ushort>)Delegate.Remove(updateRequired, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_UpdateRequired(object value0, ushort value1)
	{
		EventHandler<ushort>? handler = updateRequired;
		if (handler != null)
		{
			handler.Invoke(value0, value1);
		}
	}

	private void OnTransactionClosed(object sender, System.EventArgs<Phx.Components.Data.TransactionId> e)
	{
		if (isChangeDetectedInTransaction)
		{
			EventHandler<ushort>? handler = updateRequired;
			if (handler != null)
			{
				// The folded report always carries 0, not the key of any changed item.
				handler.Invoke(this, (ushort)0);
			}
			isChangeDetectedInTransaction = false;
		}
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			ReleaseManagedResources();
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize((object)this);
		GC.KeepAlive(this);
	}
}
