/*
 * Exposes a shape line's two stepping lists as Point arrays for binding, converting from the
 * model's position types on each read and back on each write. Writes run inside a transaction. The
 * model's Changed event then raises PropertyChanged and re-fires ItemChanged, and Cleanup detaches
 * from the model.
 */
using System;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Extensions.UI;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine
{
   public class RasterizeInformationViewModel : BindingBase, IRasterizeInformationViewModel
   {
      private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

      public RasterizeInformationViewModel([NotNull] TableItemShapeLineViewModel parentViewModel, [NotNull] IRasterizeInformation rasterizeInformation)
      {
         ParentViewModel           = parentViewModel;
         RasterizeInformation      = rasterizeInformation;
         RasterizeInformation.Changed += OnRasterizeInformationChanged;
      }

      #region Properties

      public TableItemShapeLineViewModel ParentViewModel { get; }

      public IRasterizeInformation RasterizeInformation { get; }

      #region IRasterizeInformationViewModel

      [NotNull]
      public Point[] SteppingsInCm
      {
         // Converted on every read. The != in the setter compares array references, not points, so
         // a write goes through unless the caller passes the same array instance the getter
         // returned.
         get => RasterizeInformation.SteppingsInCm.ToPoints();
         set
         {
            if(SteppingsInCm != value)
            {
               TransactionManagerHelper.UseTransaction(TransactionId.TableItemShapeLineViewModelTransaction, () => RasterizeInformation.SteppingsInCm = value.ToPositions());
            }
         }
      }

      [NotNull]
      public Point[] SteppingsInStitches
      {
         get => RasterizeInformation.SteppingsInStitches.ToPoints();
         set
         {
            if(SteppingsInStitches != value)
            {
               // The stitch steppings are stored through ToPositionInts, while the other list uses
               // ToPositions.
               TransactionManagerHelper.UseTransaction(TransactionId.TableItemShapeLineViewModelTransaction, () => RasterizeInformation.SteppingsInStitches = value.ToPositionInts());
            }
         }
      }

      #endregion

      #endregion

      #region Methods

      #region ICleanup

      public void Cleanup()
      {
         RasterizeInformation.Changed -= OnRasterizeInformationChanged;
         itemChangedUiWeakEvent.Clear();
      }

      #endregion
      
      public event EventHandler<EventArgs<RasterizeInformationProperties>> ItemChanged
      {
         add => itemChangedUiWeakEvent.Add(value); remove => itemChangedUiWeakEvent.Remove(value);
      }

      #region ILanguageChanged

      /// <summary>
      /// Only refreshes bindings to Translation; neither stepping getter depends on language.
      /// </summary>
      public void ChangeLanguage()
      {
         OnPropertyChanged(() => Translation);
      }

      #endregion

      private void OnRasterizeInformationChanged(object sender, EventArgs<RasterizeInformationProperties> e)
      {
         switch(e.Argument)
         {
            case RasterizeInformationProperties.SteppingsInStitches:
               OnPropertyChanged(() => SteppingsInStitches);
               break;
            case RasterizeInformationProperties.SteppingsInCm:
               OnPropertyChanged(() => SteppingsInCm);
               break;
         }

         // Forwarded for every argument, including ones that are not mapped to a property above.
         itemChangedUiWeakEvent.FireEvent(this, e);
      }

      #endregion
   }
}
