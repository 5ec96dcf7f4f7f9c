/*
 * Take-down tool window covering main and auxiliary tables, each with parameterless, keyed and
 * IfVisible Show forms. Unlike the setup data window, it has no MainItems variants.
 */
namespace Phx.Components.UI.ApplicationService.Services;

using Phx.Components.Data;

public interface IToolWindowTakeDownConfigurationViewModel : IToolWindowViewModel
{
   void ShowTakeDownAuxiliary();
   void ShowTakeDownAuxiliary(Key16[] takeDownAuxiliaryKeys);
   void ShowTakeDownAuxiliaryIfVisible(Key16[] takeDownAuxiliaryKeys);
   void ShowTakeDownMain(Key16[] takeDownMainKeys);
   void ShowTakeDownMain();
   void ShowTakeDownMainIfVisible(Key16[] takeDownMainKeys);
}
