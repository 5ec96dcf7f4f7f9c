/*
 * Supplies a second set of layer bitmaps, drawn by a separate raster image that copies the zoom
 * and display modes of another image. The constructor resolves that image from the
 * dependency-injection factory. Create copies six settings into it inside a BeginInit/EndInit pair
 * and then reads its bitmaps into fields that the properties expose. Disposal disposes the inner
 * image and marks the echo as disposed.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace Phx.Components.Native;

/// <summary>
/// The eleven bitmaps are those of the echo's own raster image, taken by Create; each reads null
/// until then.
/// </summary>
public class RasterImageCursorEcho : IRasterImageCursorEcho
{
	private WriteableBitmap ndAreaBackgroundBitmap;

	private WriteableBitmap ndAreaSymbolsBitmap;

	private WriteableBitmap ndAreaSystemModificationBitmap;

	private WriteableBitmap ndAreaFormSymbolsBitmap;

	private WriteableBitmap ndAreaRasterFormSymbolsBitmap;

	private WriteableBitmap ndAreaFormOutsideBitmap;

	private WriteableBitmap ndAreaSelectionBitmap;

	private WriteableBitmap cdAreaBackgroundBitmap;

	private WriteableBitmap cdAreaSymbolsBitmap;

	private WriteableBitmap ndBarAreaBackgroundBitmap;

	private WriteableBitmap ndBarAreaSymbolsBitmap;

	/// <summary>
	/// Owned by the echo: it is created in the constructor and disposed in ReleaseManagedResources,
	/// after which it is null.
	/// </summary>
	private RasterImage imageForThumbnail;

	/// <summary>
	/// Set only by ReleaseManagedResources; ReleaseOnFinalize checks it to tell whether Dispose
	/// already ran.
	/// </summary>
	private bool isDisposed;

	public virtual WriteableBitmap NdAreaBackgroundBitmap => ndAreaBackgroundBitmap;

	public virtual WriteableBitmap NdAreaSymbolsBitmap => ndAreaSymbolsBitmap;

	public virtual WriteableBitmap NdAreaSystemModificationBitmap => ndAreaSystemModificationBitmap;

	public virtual WriteableBitmap NdAreaFormSymbolsBitmap => ndAreaFormSymbolsBitmap;

	public virtual WriteableBitmap NdAreaRasterFormSymbolsBitmap => ndAreaRasterFormSymbolsBitmap;

	public virtual WriteableBitmap NdAreaFormOutsideBitmap => ndAreaFormOutsideBitmap;

	public virtual WriteableBitmap NdAreaSelectionBitmap => ndAreaSelectionBitmap;

	public virtual WriteableBitmap NdBarAreaBackgroundBitmap => ndBarAreaBackgroundBitmap;

	public virtual WriteableBitmap NdBarAreaSymbolsBitmap => ndBarAreaSymbolsBitmap;

	public virtual WriteableBitmap CdAreaBackgroundBitmap => cdAreaBackgroundBitmap;

	public virtual WriteableBitmap CdAreaSymbolsBitmap => cdAreaSymbolsBitmap;

	public RasterImageCursorEcho()
	{
		isDisposed = false;
		// The cast to the concrete RasterImage throws InvalidCastException if the factory returns
		// another IRasterImage implementation.
		imageForThumbnail = (RasterImage)Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Native.IRasterImage>();
		GC.KeepAlive(this);
	}

	/// <summary>
	/// The echo is drawn by its own raster image in the display modes of the image it is shown on;
	/// its bitmaps are that image's.
	/// </summary>
	public virtual void Create(IRasterImage rasterImageInterface, Phx.Components.Business.IDrawingAttribute.IDictionaryDrawingAttributes drawingAttributes, Phx.Components.Business.IDrawingAttribute.IDrawingAttributeInsertMode insertMode)
	{
		// The settings are set between BeginInit and EndInit, and the bitmaps are read only after
		// EndInit has run.
		imageForThumbnail.BeginInit();
		imageForThumbnail.Zoom = rasterImageInterface.Zoom;
		imageForThumbnail.DesignViewImageMode = rasterImageInterface.DesignViewImageMode;
		imageForThumbnail.BackgroundMode = rasterImageInterface.BackgroundMode;
		imageForThumbnail.ForegroundMode = rasterImageInterface.ForegroundMode;
		imageForThumbnail.SymbolMode = rasterImageInterface.SymbolMode;
		imageForThumbnail.ShapeSymbolMode = rasterImageInterface.ShapeSymbolMode;
		imageForThumbnail.EndInit();
		// Calling Create again reads each bitmap from the inner image once more and replaces the
		// previous references.
		ndAreaBackgroundBitmap = imageForThumbnail.NdAreaBackgroundBitmap;
		ndAreaSymbolsBitmap = imageForThumbnail.NdAreaSymbolsBitmap;
		ndAreaSystemModificationBitmap = imageForThumbnail.NdAreaSystemModificationBitmap;
		ndAreaFormSymbolsBitmap = imageForThumbnail.NdAreaFormSymbolsBitmap;
		ndAreaRasterFormSymbolsBitmap = imageForThumbnail.NdAreaRasterFormSymbolsBitmap;
		ndAreaFormOutsideBitmap = imageForThumbnail.NdAreaFormOutsideBitmap;
		ndAreaSelectionBitmap = imageForThumbnail.NdAreaSelectionBitmap;
		ndBarAreaBackgroundBitmap = imageForThumbnail.NdBarAreaBackgroundBitmap;
		ndBarAreaSymbolsBitmap = imageForThumbnail.NdBarAreaSymbolsBitmap;
		cdAreaBackgroundBitmap = imageForThumbnail.CdAreaBackgroundBitmap;
		cdAreaSymbolsBitmap = imageForThumbnail.CdAreaSymbolsBitmap;
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Disposes the inner image through IDisposable, clears the field and then marks the echo
	/// disposed.
	/// </summary>
	private void ReleaseManagedResources()
	{
		RasterImage? obj = imageForThumbnail;
		if (obj != null)
		{
			((IDisposable)obj).Dispose();
		}
		imageForThumbnail = null;
		isDisposed = true;
	}

	private void ReleaseOnFinalize()
	{
		// When Dispose never ran, a trace line records this and the public Dispose is called,
		// which takes the disposing path.
		if (!isDisposed)
		{
			Trace.WriteLine("RasterImageCursorEcho::Finalizer() without previous Dispose() !!!!!");
			if (this != null)
			{
				((IDisposable)this).Dispose();
			}
		}
		GC.KeepAlive(this);
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// true releases the inner image; false goes through ReleaseOnFinalize, which ends in
		// Dispose(true) if the echo is not yet disposed.
		if (disposing)
		{
			ReleaseManagedResources();
			return;
		}
		ReleaseOnFinalize();
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		// Tells the runtime not to finalize this object after the explicit release.
		GC.SuppressFinalize((object)this);
		GC.KeepAlive(this);
	}
}
