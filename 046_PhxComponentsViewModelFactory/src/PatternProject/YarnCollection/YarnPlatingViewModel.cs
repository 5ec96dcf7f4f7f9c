/*
 * View model for a yarn plating element, which has no large preview and exposes a read-only view
 * of a carrier view model list. The constructor subscribes to the plating data's Changed and
 * carrier-guid collection events. Data property changes are re-raised through this object's own
 * weak Changed event, and changes to the guid list become a YarnCarrierGuids property
 * notification. A carrier bitmap change invalidates this element's texture, fires BitmapChanged
 * and notifies the parent collection. Cleanup removes those subscriptions.
 */
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Native;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection
{
	public class YarnPlatingViewModel : YarnElementViewModel, IYarnPlatingViewModel
	{
		/// <summary>
		/// Hold the handlers behind the BitmapChanged and Changed event accessors below.
		/// </summary>
		private readonly UiWeakEvent bitmapChanged = new UiWeakEvent();
		private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();

		public ReadOnlyObservableCollection<IYarnCarrierViewModel> YarnCarrierCollection { get; }
		public ObservableCollection<IYarnCarrierViewModel> YarnCarrierItems { get; }
		[NotNull]
		public IYarnPlatingData YarnPlating { get; }
		public IReadOnlyList<Guid> YarnCarrierGuids => this.YarnPlating.YarnCarrierGuids;
		/// <summary>
		/// A plating supplies no large preview image of its own.
		/// </summary>
		public override BitmapSource LargePreview => null;

		public YarnPlatingViewModel(YarnElementCollectionViewModel parentViewModel, IYarnPlatingData yarnPlating) : base(parentViewModel, yarnPlating)
		{
			this.YarnPlating = yarnPlating;
			this.YarnPlating.Changed += this.YarnPlatingOnChanged;
			this.YarnPlating.YarnCarrierGuidsCollectionChanged += this.YarnPlatingOnCollectionChanged;
			this.YarnCarrierItems = new ObservableCollection<IYarnCarrierViewModel>();
			// Wraps YarnCarrierItems, so consumers see its changes but cannot alter the list
			// themselves.
			this.YarnCarrierCollection = new ReadOnlyObservableCollection<IYarnCarrierViewModel>(this.YarnCarrierItems);
		}

		public override void Cleanup()
		{
			this.YarnPlating.Changed -= this.YarnPlatingOnChanged;
			this.YarnPlating.YarnCarrierGuidsCollectionChanged -= this.YarnPlatingOnCollectionChanged;

			// Only carriers still in the list when Cleanup runs are unsubscribed.
			foreach (var yarnCarrierViewModel in this.YarnCarrierItems)
			{
				yarnCarrierViewModel.BitmapChanged -= this.OnYarnCarrierBitmapChanged;
			}
		}

		/// <summary>
		/// Plating elements do nothing here, and the action passed in is not run.
		/// </summary>
		internal override void UpdateYarn(Action action)
		{
		}

		public event EventHandler<EventArgs> BitmapChanged
		{
			add => this.bitmapChanged.Add(value);
			remove => this.bitmapChanged.Remove(value);
		}

		public event EventHandler<EventArgs<YarnPlatingDataProperties>> Changed
		{
			add => this.changedUiWeakEvent.Add(value);
			remove => this.changedUiWeakEvent.Remove(value);
		}

		private void OnYarnCarrierBitmapChanged(object sender, EventArgs e)
		{
			this.UpdateBitmap();
		}

		private void UpdateBitmap()
		{
			// The texture is invalidated first, so subscribers notified next can rebuild from a
			// fresh texture; the parent collection hears last.
			this.YarnTextureCoordinator.InvalidateYarnTexture(this);

			this.bitmapChanged.FireEvent(this, EventArgs.Empty);
			this.ParentViewModel.FireBitmapChangedEvent(this);
		}

		private void YarnPlatingOnCollectionChanged(object sender, EventArgs<YarnPlatingDataYarnCarrierGuidsCollectionChangeType, Guid> e)
		{
			// Only raises a property notification; YarnCarrierItems is not rebuilt here.
			this.OnPropertyChanged(() => this.YarnCarrierGuids);
		}

		private void YarnPlatingOnChanged(object sender, EventArgs<YarnPlatingDataProperties> e)
		{
			// Re-raised with this view model as the sender, carrying the same changed property.
			this.changedUiWeakEvent.FireEvent(this, new EventArgs<YarnPlatingDataProperties>(e.Argument));
		}
	}
}
