/*
 * Dialog view model with two commands that adjust the Argyle configuration of the pattern project
 * held in global status. Each command's can-execute asks the order-management service whether its
 * split is possible for that project. Each execute passes the same project data to
 * PresetArgyleConfigurationData with its own pair of flags, then shows a translated confirmation
 * message. The project is read from global status on every call rather than kept, so the commands
 * act on whichever project is current at that moment.
 */
using DevExpress.Xpf.Printing;

using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.ActionCommands;
using System.Windows.Annotations;
using System.Windows;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory;

namespace Phx.Components.UI.Dialogs.Pattern.Argyle
{
    [HelpTopic(HelpTopicId.ColorParameterTableWindow)]
    public class ArgyleConfigurationDialogViewModel : DialogViewModelBase
    {
        private readonly IFactory factory = DependencyInjectionFactory.GetInstance<IFactory>();
        private readonly IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
        public ArgyleConfigurationDialogViewModel() : base()
        {
        }

        #region CommandProperties
        public ActionCommand AdjustColorParameterTablePropertiesCommand
        {
            // A new ActionCommand is built on each read of this property, so a binding that reads
            // it once keeps that instance; nothing is cached in the view model.
            get => new ActionCommand(OnAdjustColorParameterTablePropertiesCommand_Execute, OnAdjustColorParameterTablePropertiesCommand_CanExecute, true);
        }

        public ActionCommand AdjustSystemFunctionTakeSplitPropertiesCommand
        {
            get => new ActionCommand(OnAdjustSystemFunctionTakeSplitCommand_Execute, AdjustSystemFunctionTakeSplitProperties_CanExecute, true);
        }
        #endregion

        /// <summary>
        /// Accepting the dialog does no work here; the adjustments are applied when the commands
        /// run, so OK only closes.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }

        #region Helpers

        /// <summary>
        /// Enables the take-split command only when order management reports that the system
        /// function set of the current project can be split.
        /// </summary>
        private bool AdjustSystemFunctionTakeSplitProperties_CanExecute(object obj)
        {
            var patternProjectData = globalStatus.PatternProjectDataViewModel.PatternProjectData;
            return DependencyInjectionFactory.GetInstance<IOrderManagement>().CanSplitSystemfunctionSet(patternProjectData);
        }

        /// <summary>
        /// Enables the color parameter table command from CanSplitModulInFPTableSet, evaluated on
        /// the current project each time the command state is queried.
        /// </summary>
        private bool OnAdjustColorParameterTablePropertiesCommand_CanExecute(object obj)
        {
            var patternProjectData = globalStatus.PatternProjectDataViewModel.PatternProjectData;
            return DependencyInjectionFactory.GetInstance<IOrderManagement>().CanSplitModulInFPTableSet(patternProjectData);
        }

        private void OnAdjustColorParameterTablePropertiesCommand_Execute()
        {
            var patternProjectData = globalStatus.PatternProjectDataViewModel.PatternProjectData;
            // The flags (false, true) select the color parameter table adjustment; the take-split
            // command passes the opposite pair (true, false).
            DependencyInjectionFactory.GetInstance<IOrderManagement>().PresetArgyleConfigurationData(patternProjectData, false, true);

            PhxMessageBox.Show(Translation["Dialog_Argyle_OnAdjustColorParameterTablePropertiesCommand"].ToString());
        }

        private void OnAdjustSystemFunctionTakeSplitCommand_Execute()
        {
            var patternProjectData = globalStatus.PatternProjectDataViewModel.PatternProjectData;
            DependencyInjectionFactory.GetInstance<IOrderManagement>().PresetArgyleConfigurationData(patternProjectData, true, false);

            PhxMessageBox.Show(Translation["Dialog_Argyle_OnAdjustSystemFunctionTakeSplitCommand"].ToString());
        }
        #endregion
    }
}
