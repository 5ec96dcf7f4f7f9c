/*
 * Container view model bases: the plain one holds a display name and icon resource, and the
 * generic one adds a fixed enum tab value, child containers and an abstract active sub-tab.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer
{
	using System;
	using System.Collections.Generic;
	using BasicControls.BaseClasses;

	public abstract class BaseContainerViewModel : ViewModelBase
	{
		/// <summary>
		/// Sort comparers return the negation of this value, -1, to put the left item first, and
		/// the value itself, 1, to put it after.
		/// </summary>
		protected const int LeftItemToUpper = 1;

		protected const int LeftItemToLower = -1;

		public string IconResource { get; set; }

		public string Name { get; set; }
	}

	public abstract class BaseContainerViewModel<TEnum> : BaseContainerViewModel where TEnum : Enum
	{
		protected BaseContainerViewModel(TEnum containerValue)
		{
			this.ContainerValue = containerValue;
		}

		public TEnum ContainerValue { get; }

		public List<BaseContainerViewModel<TEnum>> SubContainers { get; set; }

		public abstract int ActiveSubTab { get; }
	}
}
