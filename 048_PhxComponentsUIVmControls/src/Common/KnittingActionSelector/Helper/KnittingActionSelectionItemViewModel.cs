/*
 * Base class for every entry in the selector list. It holds the parent helper, a Type set only by
 * subclasses, and three flags that raise change notifications. Subclasses supply the key,
 * local/non-local status and their own visibility rule. The template and style selectors use Type
 * to decide how an entry is drawn.
 */
using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper
{
	public abstract class KnittingActionSelectionItemViewModel : BindingBase, IRepositoryItem
	{
		#region fields

		private bool isEnable = true;
		private bool isError;
		private bool isVisible = true;
		#endregion fields

		#region ctor.

		protected KnittingActionSelectionItemViewModel(KnittingActionSelectorHelper parentViewModel)
		{
			ParentViewModel = parentViewModel;
		}
		#endregion ctor.

		#region public properties

		public bool IsEnable
		{
			get => isEnable;
			set
			{
				// A notification is raised only on a real change, so setting the same value again
				// does not trigger bindings.
				if(IsEnable != value)
				{
					isEnable = value;

					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsError
		{
			get => isError;
			set
			{
				if (IsError != value)
				{
					isError = value;

					OnAutoPropertyChanged();
				}
			}
		}

		public bool IsVisible
		{
			get => isVisible;
			set
			{
				if (IsVisible != value)
				{
					isVisible = value;

					OnAutoPropertyChanged();
				}
			}
		}

		public KnittingActionSelectorHelper ParentViewModel { get; }

		/// <summary>
		/// The protected setter means only subclass constructors or members set the entry kind. The
		/// selectors switch on this value.
		/// </summary>
		public KnittingActionSelectionItemType Type { get; protected set; }

		#endregion public properties

		#region public methods

		public abstract UnionKeKeyOrId? KeyOrId { get; set; }

		public abstract bool IsLocalElement { get; }

		public abstract void UpdateVisibility();

		/// <summary>
		/// Raises a change for Translation so that bindings re-read translated text. Overrides set
		/// their own Text first and then call this.
		/// </summary>
		public virtual void ChangeLanguage() => OnPropertyChanged(() => Translation);

		#region ICleanup

		public virtual void Cleanup()
		{
		}
		#endregion ICleanup

		#endregion public methods
	}
}
