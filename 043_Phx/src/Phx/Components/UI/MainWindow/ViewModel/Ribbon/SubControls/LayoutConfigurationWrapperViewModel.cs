/*
 * Wraps one layout configuration item for display. It supplies a resolved display name and a
 * debugger summary, and forwards the item's user-name changes as Name notifications.
 */
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.Layout.Enum;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls
{
   [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
   public class LayoutConfigurationWrapperViewModel : BindingBase, ICleanup
   {
      public LayoutConfigurationWrapperViewModel(ILayoutConfigurationItemViewModel layoutConfigurationItemViewModel)
      {
         LayoutConfigurationItemViewModel = layoutConfigurationItemViewModel;
         LayoutConfigurationItemViewModel.ItemChanged += OnLayoutConfigurationItemChanged;
      }

      public string DebuggerDisplay => $"{nameof(LayoutConfigurationWrapperViewModel)} \t {nameof(LayoutConfigurationItemViewModel.Id)} : { LayoutConfigurationItemViewModel.Id} \t {nameof(LayoutConfigurationItemViewModel.Type)} : {LayoutConfigurationItemViewModel.Type}";
      /// <summary>
      /// Items of type Current represent the entry used to add a new layout.
      /// </summary>
      public bool IsAddNewItem => LayoutConfigurationItemViewModel.Type == LayoutType.Current;

      public ILayoutConfigurationItemViewModel LayoutConfigurationItemViewModel
      {
         get;
      }

      /// <summary>
      /// The name is resolved in order: a translation key if one is set, then a translated default
      /// label for a Current item without a user name, and otherwise the user name, which may be
      /// null. The setter compares against this resolved name, so assigning the text already shown
      /// changes nothing.
      /// </summary>
      public string Name
      {
         get
         {
            if (!string.IsNullOrEmpty(LayoutConfigurationItemViewModel.TranslationNameKey))
            {
               return Translation[LayoutConfigurationItemViewModel.TranslationNameKey].ToString();
            }
            if (LayoutConfigurationItemViewModel.UserDefinedName is null && LayoutConfigurationItemViewModel.Type == LayoutType.Current)
            {
               return Translation["LayoutManagement_CurrentItem"].ToString();
            }

            return LayoutConfigurationItemViewModel.UserDefinedName;
         }
         set
         {
            if (Name != value)
            {
               LayoutConfigurationItemViewModel.UserDefinedName = value;
               OnAutoPropertyChanged();
            }
         }
      }

      #region Members of ICleanup
      public void Cleanup()
      {
         LayoutConfigurationItemViewModel.ItemChanged -= OnLayoutConfigurationItemChanged;
      }
      #endregion
      #region Members of ITranslationService
      /// <summary>
      /// Every property is re-raised because Name may come from the translation table.
      /// </summary>
      public void ChangeLanguage()
      {
         OnAllPropertiesChanged();
      }
      #endregion
      private void OnLayoutConfigurationItemChanged(object sender, System.EventArgs<LayoutConfigurationItemProperties> e)
      {
         // Only UserDefinedName changes affect Name; other item properties are ignored here.
         if (e.Argument == LayoutConfigurationItemProperties.UserDefinedName)
         {
            OnPropertyChanged(() => Name);
         }
      }
      }
}
