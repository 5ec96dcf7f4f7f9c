/*
 * Holds thumbnail image data for a pattern element as raw byte arrays: four size-named arrays plus
 * a fabric thumbnail. Replacing an array notifies bound views, and Cleanup drops the four
 * size-named arrays.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using System;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultThumbnailViewModel : BindingBase, IThumbnailViewModel
{
	#region Fields

	private byte[] thumbnailStream128X168;

	private byte[] thumbnailStream16X16;

	private byte[] thumbnailStream64X64;

	private byte[] thumbnailStream32X32;

	private byte[] fabricThumbnailStream;

	#endregion

	#region IThumbnailViewModel Members

	public void ChangeLanguage()
	{
	}

	public bool IsUserDefined
	{
		get;
		set;
	}

	public byte[] FabricThumbnailStream
	{
		get
		{
			return this.fabricThumbnailStream;
		}
		set
		{
			// Object.Equals on arrays compares references, so only a reassignment of the same
			// array is skipped; a new array with identical bytes still notifies.
			if (Object.Equals(value, this.fabricThumbnailStream))
			{
				return;
			}
			this.fabricThumbnailStream = value;
			OnPropertyChanged<byte[]>(() => this.FabricThumbnailStream);
		}
	}

	public byte[] ThumbnailStream128X168
	{
		get
		{
			return this.thumbnailStream128X168;
		}
		set
		{
			// The size-named setters notify on every assignment, even when the same array is
			// assigned again.
			this.thumbnailStream128X168 = value;
			OnAutoPropertyChanged("ThumbnailStream128X168");
		}
	}

	public byte[] ThumbnailStream16X16
	{
		get
		{
			return this.thumbnailStream16X16;
		}
		set
		{
			this.thumbnailStream16X16 = value;
			OnAutoPropertyChanged("ThumbnailStream16X16");
		}
	}

	public byte[] ThumbnailStream64X64
	{
		get
		{
			return this.thumbnailStream64X64;
		}
		set
		{
			this.thumbnailStream64X64 = value;
			OnAutoPropertyChanged("ThumbnailStream64X64");
		}
	}

	public byte[] ThumbnailStream32X32
	{
		get
		{
			return this.thumbnailStream32X32;
		}
		set
		{
			this.thumbnailStream32X32 = value;
			OnAutoPropertyChanged("ThumbnailStream32X32");
		}
	}

	public event EventHandler<EventArgs<ThumbnailProperties>> Changed;

	#endregion

	/// <summary>
	/// Copies Changed to a local before the null check, so a concurrent unsubscribe cannot null it
	/// between the check and the call.
	/// </summary>
	protected virtual void OnChanged(EventArgs<ThumbnailProperties> e)
	{
		EventHandler<EventArgs<ThumbnailProperties>> handler = this.Changed;
		if (handler != null)
		{
			handler(this, e);
		}
	}

	#region ICleanup Members

	public void Cleanup()
	{
		// Writes the fields directly, so clearing them raises no notifications, and
		// fabricThumbnailStream is left as it is.
		this.thumbnailStream128X168 = null;
		this.thumbnailStream16X16 = null;
		this.thumbnailStream64X64 = null;
		this.thumbnailStream32X32 = null;
	}

	#endregion
}
