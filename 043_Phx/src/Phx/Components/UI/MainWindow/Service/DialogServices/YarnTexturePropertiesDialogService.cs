/*
 * Creates yarn texture properties dialogs for MultipleDialogServiceBase, whose Dialogs map is
 * keyed by texture view model. CreateAndInitDialog resolves a dialog from the dependency injection
 * factory and initialises it with the texture plus fixed extra arguments. OnDialogClosed
 * unsubscribes itself, finds the closed dialog's entry by value, calls DialogClosed and then
 * removes the entry. DialogClosed runs the dialog's ICleanup.Cleanup.
 */
using System;
using System.Linq;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.YarnElement.YarnTextureProperties;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using static Phx.DependencyInjectionFactory;
using Phx.Components.Infrastructure;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    public class YarnTexturePropertiesDialogService : MultipleDialogServiceBase<IYarnTexturePropertiesDialog, IYarnTextureViewModel>, IYarnTexturePropertiesDialogService
    {
        /// <summary>
        /// Constr
        /// </summary>
        /// <param name="dialogContainerService"></param>
        public YarnTexturePropertiesDialogService(DialogContainerService dialogContainerService)
        {
            DialogContainerService = dialogContainerService;
        }

        public DialogContainerService DialogContainerService { get; }

        /// <summary>
        /// Creates a Dialog instance and initializes it.
        /// </summary>
        /// <returns>IYarnTexturePropertiesDialog</returns>
        protected override IYarnTexturePropertiesDialog CreateAndInitDialog(IYarnTextureViewModel data)
        {
            IYarnTexturePropertiesDialog yarnPropertiesDialog = GetInstance<IYarnTexturePropertiesDialog>();
            // Both flags are false and the last argument is null for every dialog from this
            // service.
            yarnPropertiesDialog.Init(data, false, false, null);
            return yarnPropertiesDialog;
        }

        /// <summary>
        /// Eventhandler for manage window closings.
        /// </summary>
        /// <param name="sender">System object which raised the event</param>
        /// <param name="e">EventArgs for that event</param>
        private void OnDialogClosed(object sender, EventArgs e)
        {
            if (sender is IYarnTexturePropertiesDialog dialog)
            {
                dialog.Closed -= OnDialogClosed;

                // Dialogs is keyed by view model, so the entry is found by its value. Checking
                // ContainsValue first keeps First from throwing when the dialog is not tracked.
                if (Dialogs.ContainsValue(dialog))
                {
                    var yarnTextureViewModel = Dialogs.First(itm => itm.Value.Equals(dialog));
                    // The hook gets the key and dialog before the entry is removed from Dialogs.
                    DialogClosed(yarnTextureViewModel.Key, yarnTextureViewModel.Value);
                    Dialogs.Remove(yarnTextureViewModel.Key);
                }
            }
        }

        /// <summary>
        /// The cast assumes every texture dialog implements ICleanup; a dialog that does not throws
        /// InvalidCastException here.
        /// </summary>
        protected override void DialogClosed(IYarnTextureViewModel data, IYarnTexturePropertiesDialog dialog)
        {
            ((ICleanup)dialog).Cleanup();
        }
    }
}
