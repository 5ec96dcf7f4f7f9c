/*
 * Binds a background image and its offset to the offset editor window. X and Y read the mid-bottom
 * offset to the shape origin straight from the table item. Writing one of them builds a new
 * position that keeps the other coordinate, inside a transaction unit. The constructor subscribes
 * to the table item's ItemChanged so that offset changes made elsewhere refresh X and Y. Cleanup
 * removes that subscription and is called by the controller before the window closes. The close
 * command goes back through the controller.
 */
using System;
using System.Windows.Input;
using System.Windows.Media; 

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.PopupWindows.BackgroundImageOffsetEditor
{
    public class BackgroundImageOffsetEditorViewModel : ViewModelBase
    {
        private ICommand closeCommand;

        public BackgroundImageOffsetEditorViewModel(BackgroundImageViewModel backgroundImageViewModel)
        {
            BackgroundImageViewModel = backgroundImageViewModel;
            var imagePool = BackgroundImageViewModel.GksSingleShapeViewModel.SingleShape.ShapeCollection.ImagePool;
            // The image is looked up in the shape collection's pool by its key once, at
            // construction. Nothing in this class reloads it later.
            Image = imagePool.GetImage(BackgroundImageViewModel.TableItemBackgroundImageViewModel.ImageKey);
            // This subscription keeps the view model reachable from the table item until Cleanup
            // removes it.
            BackgroundImageViewModel.TableItemBackgroundImageViewModel.ItemChanged += TableItemBackgroundImageViewModelOnItemChanged;
        } //eof#ctor()

        /// <summary>
        ///     get the BackgroundImageViewModel
        /// </summary>
        public BackgroundImageViewModel BackgroundImageViewModel { get; }

        /// <summary>
        ///     close command
        /// </summary>
        public ICommand CloseCommand => closeCommand ?? (closeCommand = new ActionCommand(Close, _ => Close_CanExecute()));

        /// <summary>
        ///     get / set
        /// </summary>
        public ImageSource Image { get; set; }

        /// <summary>
        /// get/set the x-coord
        /// </summary>
        public double X
        {
            get => BackgroundImageViewModel.TableItemBackgroundImageViewModel.MidBottomOffsetToSingleShapeOriginPoint.X;
            set
            {
                const double allowedDiff = 0.001d;
                // Changes smaller than 0.001 are ignored. Setting 5.0004 while X is 5.0 returns
                // without a transaction or a notification.
                if (System.Math.Abs(X - value) < allowedDiff)
                {
                    return;
                }
                using (new Data.TransactionUnit(Data.TransactionId.UnNamed))
                {
                    // The whole position is replaced with a new one, so Y is read again and
                    // carried over unchanged.
                    BackgroundImageViewModel.TableItemBackgroundImageViewModel.MidBottomOffsetToSingleShapeOriginPoint =
                        new Data.Position<double>(value, BackgroundImageViewModel.TableItemBackgroundImageViewModel.MidBottomOffsetToSingleShapeOriginPoint.Y);
                }

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// get/set the y-coord
        /// </summary>
        public double Y
        {
            get => BackgroundImageViewModel.TableItemBackgroundImageViewModel.MidBottomOffsetToSingleShapeOriginPoint.Y;
            set
            {
                // Same tolerance as X: a difference under 0.001 is treated as no change.
                const double allowedDiff = 0.001d;
                if (System.Math.Abs(Y - value) < allowedDiff)
                {
                    return;
                }

                using (new Data.TransactionUnit(Data.TransactionId.UnNamed))
                {
                    // The current X is carried over, and only Y takes the new value.
                    BackgroundImageViewModel.TableItemBackgroundImageViewModel.MidBottomOffsetToSingleShapeOriginPoint =
                        new Data.Position<double>(BackgroundImageViewModel.TableItemBackgroundImageViewModel.MidBottomOffsetToSingleShapeOriginPoint.X, value);
                }

                OnAutoPropertyChanged();
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // The ItemChanged handler is detached only here. A view model that is dropped without
            // Cleanup stays subscribed.
            BackgroundImageViewModel.TableItemBackgroundImageViewModel.ItemChanged -= TableItemBackgroundImageViewModelOnItemChanged;
        }

        private void Close()
        {
            BackgroundImageOffsetEditorController.Close();
        }

        private bool Close_CanExecute()
        {
            // The close command is always enabled.
            return true;
        }

        private void TableItemBackgroundImageViewModelOnItemChanged(object sender, EventArgs<TableItemRefBackgroundImageProperties> e)
        {
            // Only the offset property matters here. Both X and Y are raised because one event
            // covers the whole point.
            if (e.Argument == TableItemRefBackgroundImageProperties.MidBottomOffsetToSingleShapeOriginPoint)
            {
                OnPropertyChanged(() => X);
                OnPropertyChanged(() => Y);
            }
        }
    }
}
