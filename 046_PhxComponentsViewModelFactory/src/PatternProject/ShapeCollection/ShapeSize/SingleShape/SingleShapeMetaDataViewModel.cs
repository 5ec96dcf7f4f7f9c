/*
 * Wraps one shape's metadata record for binding: getters read straight from it, setters write to
 * it, and its Changed event is turned back into property notifications and passed on to
 * DataChanged subscribers. Thumbnails in four fixed sizes are rendered from the parent view
 * model's shape on first request and cached per size until the record reports new thumbnail data.
 * IsUsed and IsReferenced are the only state kept here rather than on the record, and they are set
 * through the internal update methods. Cleanup detaches from the record and drops subscribers and
 * cached images.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape
{
   public class SingleShapeMetaDataViewModel : RepositoryBindingBase, ISingleShapeMetaDataViewModel
   {
      bool isUsed;
      bool isReferenced;

      /// <summary>
      /// Backs DataChanged; every change reported by the record is forwarded through it after the
      /// matching property notification.
      /// </summary>
      readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent(@"SingleShapeMetaData - ItemChanged");

      /// <summary>
      /// Cache of rendered images keyed by requested size, filled by GetThumbnail and emptied
      /// whenever the record's thumbnail data changes so that images from old data are not
      /// returned.
      /// </summary>
      readonly Dictionary<Dimension<int>, byte[]> Thumbnails = new Dictionary<Dimension<int>, byte[]>();

      public SingleShapeMetaDataViewModel(SingleShapeDataViewModel parentViewModel, ISingleShapeMetaData singleShapeMetaData)
      {
         ParentViewModel      = parentViewModel;
         SingleShapeMetaData  = singleShapeMetaData;

         // Stays subscribed until Cleanup removes the handler; until then the record's event holds
         // a reference to this instance.
         SingleShapeMetaData.Changed += OnShapeMetaDataChanged;
      }

      public Position<double> GradingViewPosition
      {
         get => SingleShapeMetaData.GradingViewPosition;
         set
         {
            // Unlike IsChecked and IsValid, the new position is written straight to the record
            // without a transaction; the equality check skips writes that would change nothing.
            if (GradingViewPosition != value)
            {
               SingleShapeMetaData.GradingViewPosition = value;
            }
         }
      }

      public bool IsChecked
      {
         get => SingleShapeMetaData.IsChecked;
         set
         {
            if (IsChecked != value)
            {
               // This setter raises no notification itself; it arrives through
               // OnShapeMetaDataChanged when the record reports the change.
               TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShapeMetaData.IsChecked = value);
            }
         }
      }

      public bool IsValid
      {
         get => SingleShapeMetaData.IsValid;
         set
         {
            if (IsValid != value)
            {
               TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeDataViewModel, () => SingleShapeMetaData.IsValid = value);
            }
         }
      }

      public SingleShapeDataViewModel ParentViewModel { get; }

      public ISingleShapeMetaData SingleShapeMetaData { get; }

      public byte[] Thumbnail => SingleShapeMetaData.ThumbnailData;

      public byte[] ThumbnailStream128X168
      {
         get
         {
            var size = new Dimension<int>(128, 168);
            return GetThumbnail(size);
         }
      }

      public byte[] ThumbnailStream16X16
      {
         get
         {
            var size = new Dimension<int>(16, 16);
            return GetThumbnail(size);
         }
      }

      public byte[] ThumbnailStream32X32
      {
         get
         {
            var size = new Dimension<int>(32, 32);
            return GetThumbnail(size);
         }
      }

      public byte[] ThumbnailStream64X64
      {
         get
         {
            var size = new Dimension<int>(64, 64);
            return GetThumbnail(size);
         }
      }

      public event EventHandler<EventArgs<SingleShapeMetaDataProperties>> DataChanged
      {
         add => itemChangedUiWeakEvent.Add(value);
         remove => itemChangedUiWeakEvent.Remove(value);
      }

      public override void Cleanup()
      {
         SingleShapeMetaData.Changed -= OnShapeMetaDataChanged;
         itemChangedUiWeakEvent.Clear();
         Thumbnails.Clear();
      }

      public override void ChangeLanguage()
      {
         OnPropertyChanged(() => Translation);
      }

      void OnShapeMetaDataChanged(object sender, EventArgs<SingleShapeMetaDataProperties> e)
      {
         switch (e.Argument)
         {
            case SingleShapeMetaDataProperties.IsChecked:
               OnPropertyChanged(() => IsChecked);
               break;
            case SingleShapeMetaDataProperties.IsValid:
               OnPropertyChanged(() => IsValid);
               break;
            case SingleShapeMetaDataProperties.GradingViewPosition:
               OnPropertyChanged(() => GradingViewPosition);
               break;
            case SingleShapeMetaDataProperties.ThumbnailData:
               // The cached images were built from the old data, so they are discarded before the
               // size-specific properties are announced and read again.
               Thumbnails.Clear();
               OnPropertyChanged(() => ThumbnailStream64X64);
               OnPropertyChanged(() => ThumbnailStream128X168);
               OnPropertyChanged(() => ThumbnailStream32X32);
               OnPropertyChanged(() => ThumbnailStream16X16);
               OnPropertyChanged(() => Thumbnail);
               break;
         }

         // Fires for every argument, including values the switch does not handle.
         itemChangedUiWeakEvent.FireEvent(this, e);
      }

      public bool IsUsed
      {
         get => isUsed;
         set
         {
            if (IsUsed != value)
            {
               isUsed = value;
               OnAutoPropertyChanged();
            }
         }
      }

      public bool IsReferenced
      {
         get => isReferenced;
         set
         {
            if (IsReferenced != value)
            {
               isReferenced = value;
               OnAutoPropertyChanged();
            }
         }
      }

      /// <summary>
      /// Assigning through the property keeps its no-change check and its notification.
      /// </summary>
      internal void UpdateUsedFlag(bool used)
      {
         IsUsed = used;
      }

      internal void UpdateReferencedFlag(bool referenced)
      {
         IsReferenced = referenced;
      }

      /// <summary>
      /// Renders on the first request for a size, e.g. 64x64: if the parent's shape returns no
      /// image, raster information is calculated for the parent and rendering is tried once more
      /// before the bytes are stored; later calls for 64x64 return the same cached array.
      /// </summary>
      byte[] GetThumbnail(Dimension<int> size)
      {
         if (!Thumbnails.ContainsKey(size))
         {
            var bitmapSource = ParentViewModel.SingleShape.CreateThumbnail(size);
            if (bitmapSource is null)
            {
               DependencyInjectionFactory.GetInstance<Business.IShapingGrading>().SingleShapeBusiness.CalculateRasterInformation(ParentViewModel);
               bitmapSource = ParentViewModel.SingleShape.CreateThumbnail(size);
            }

            Thumbnails[size] = bitmapSource.ToByteArray();
         }

         return Thumbnails[size];
      }
   }
}
