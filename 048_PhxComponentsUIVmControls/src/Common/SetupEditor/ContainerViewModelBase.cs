namespace Phx.Components.UI.VmControls.Common.SetupEditor
{
	using System;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData;
	using Phx.Components.UI.BasicControls.BaseClasses;

	/// <summary>
	/// Base of the setup editor's tabs and sub-tabs. The editor lists them in a collection view
	/// that shows only the visible ones (VisibilityFilter, live filtering on IsVisible) sorted by
	/// SortIndex; the active one makes its DataContract the target of undo and redo.
	/// </summary>
	public abstract class ContainerViewModelBase : ViewModelBase
	{
		private bool isVisible = true;
		private string name;
		private string iconResource;
		private string tooltip;
		private string title;
		private bool showTitle;
		private bool showSeparator;

		/// <summary>
		/// Whether the tab is shown; the editor hides tabs the machine or project kind does not use.
		/// </summary>
		public bool IsVisible
		{
			get { return this.isVisible; }
			set
			{
				if (this.isVisible != value)
				{
					this.isVisible = value;
					this.OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// The translated caption of the tab, set again by ChangeLanguage.
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set
			{
				this.name = value;
				this.OnAutoPropertyChanged();
			}
		}

		public string IconResource
		{
			get { return this.iconResource; }
			set
			{
				this.iconResource = value;
				this.OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// The tab's tool tip: the command text with its hotkey.
		/// </summary>
		public string Tooltip
		{
			get { return this.tooltip; }
			set
			{
				this.tooltip = value;
				this.OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// A group heading shown above the tab when ShowTitle is set.
		/// </summary>
		public string Title
		{
			get { return this.title; }
			set
			{
				this.title = value;
				this.OnAutoPropertyChanged();
			}
		}

		public bool ShowTitle
		{
			get { return this.showTitle; }
			set
			{
				this.showTitle = value;
				this.OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Whether a separator line is drawn above the tab.
		/// </summary>
		public bool ShowSeparator
		{
			get { return this.showSeparator; }
			set
			{
				this.showSeparator = value;
				this.OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Position of the tab in the sorted list.
		/// </summary>
		public abstract int SortIndex { get; }

		/// <summary>
		/// The data that undo and redo work on while the tab is active.
		/// </summary>
		public abstract IDataContract DataContract { get; }

		/// <summary>
		/// Sets the translated texts of the tab again.
		/// </summary>
		public abstract void ChangeLanguage();

		/// <summary>
		/// Commits a cell edit still open in the tab's table, so it is not lost when the tab is left.
		/// </summary>
		internal abstract void CommitTableEditBeforeClose();

		/// <summary>
		/// Makes the tab's data the target of undo and redo.
		/// </summary>
		public void SetActiveDataContractInTransactionManager()
		{
			DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = this.DataContract;
		}

		/// <summary>
		/// Filter of the tab lists: only containers that are visible pass; anything else, null
		/// slots included, is hidden.
		/// </summary>
		public static bool VisibilityFilter(object item)
		{
			return item is ContainerViewModelBase containerViewModel && containerViewModel.IsVisible;
		}
	}

	/// <summary>
	/// A tab or sub-tab that stands for one value of its tab enum.
	/// </summary>
	public abstract class ContainerViewModelBase<TEnum> : ContainerViewModelBase where TEnum : Enum
	{
		protected ContainerViewModelBase(TEnum containerValue)
		{
			this.ContainerValue = containerValue;
		}

		public TEnum ContainerValue { get; }
	}
}
