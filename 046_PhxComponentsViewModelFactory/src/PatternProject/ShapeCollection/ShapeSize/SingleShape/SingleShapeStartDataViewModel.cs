/*
 * Exposes a shape's start data for binding: each setter writes to the wrapped record inside a
 * transaction only when the value differs, and the record's Changed event is turned back into
 * PropertyChanged for the matching property. Cleanup detaches the handler attached in the
 * constructor.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape
{
   public class SingleShapeStartDataViewModel : RepositoryBindingBase, ISingleShapeStartDataViewModel
   {
      public SingleShapeStartDataViewModel(ISingleShapeStartData singleShapeStartData)
      {
         SingleShapeStartData = singleShapeStartData;

         SingleShapeStartData.Changed += OnSingleShapeStartChanged;
      }

      public int OffsetStitchesForStartInGradingView
      {
         get => SingleShapeStartData.OffsetStitchesForStartInGradingView;
         set
         {
            if (OffsetStitchesForStartInGradingView != value)
            {
               // No notification is raised here; it arrives through OnSingleShapeStartChanged once
               // the record reports the change.
               TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeStartDataViewModel, () => SingleShapeStartData.OffsetStitchesForStartInGradingView = value);
            }
         }
      }

      public ISingleShapeStartData SingleShapeStartData { get; }

      public ushort? Rs1
      {
         get => SingleShapeStartData.Rs1;
         set
         {
            // The comparison is on the nullable value, so switching between null and a number
            // counts as a change and goes through the transaction.
            if (SingleShapeStartData.Rs1 != value)
            {
               TransactionManagerHelper.UseTransaction(TransactionId.SingleShapeStartDataViewModel, () => SingleShapeStartData.Rs1 = value);
            }
         }
      }

      public override void Cleanup()
      {
         SingleShapeStartData.Changed -= OnSingleShapeStartChanged;
      }

      public override void ChangeLanguage()
      {
         OnPropertyChanged(() => Translation);
      }

      void OnSingleShapeStartChanged(object sender, EventArgs<SingleShapeStartDataProperties> e)
      {
         // Arguments other than the two listed raise no notification.
         switch (e.Argument)
         {
            case SingleShapeStartDataProperties.Rs1:
               OnPropertyChanged(() => Rs1);
               break;
            case SingleShapeStartDataProperties.OffsetStitchesForStartInGradingView:
               OnPropertyChanged(() => OffsetStitchesForStartInGradingView);
               break;
         }
      }
   }
}
