using System.Collections.Generic;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using JetBrains.Annotations;
using System;
using System.Windows.Media.Imaging;
using Phx.Components.Data;


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef
{
	/// <summary>
	/// Exposes one colour schema table item: its yarn, whether it may serve as ground or second
	/// colour, and which other schema items it cannot be combined with. Mouse-over highlighting
	/// comes from IHighlightMouseOverInformation.
	/// </summary>
	public interface ITableItemColorSchemaViewModel: ITableItemRefBaseViewModel<ITableItemRefColorSchema>, IHighlightMouseOverInformation
	{
		/// <summary>
		/// A key of the yarns.
		/// </summary>
		YarnKey YarnKey
		{
			get;
			set;
		}

		/// <summary>
		/// Yarn element viewmodel.
		/// </summary>
		IYarnElementViewModel YarnElementViewModel
		{
			get;
		}

		/// <summary>
		/// Yarn color combination viewmodel.
		/// </summary>
		IYarnColorCombinationViewModel YarnColorCombinationViewModel
		{
			get;
		}


		/// <summary>
		/// Yarn element preview.
		/// </summary>
		BitmapSource YarnElementPreview
		{
			get;
		}

		/// <summary>
		/// Indicates whether the item can be used as ground color.
		/// </summary>
		bool CanBeUsedAsGroundColor
		{
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the item can be used as second color.
		/// </summary>
		bool CanBeUsedAsSecondColor
		{
			get;
			set;
		}


		/// The keys of the not combinable items.
		[NotNull]
		Key16[] SchemaItemKeysNotCombinable
		{
			get;
			set;
		}
		/// <summary>
		/// The view models for the keys in SchemaItemKeysNotCombinable.
		/// </summary>
		IEnumerable<ITableItemColorSchemaViewModel> NotCombinableItems
		{
			get;
		}
		/// <summary>
		/// Fills NotCombinableItems from SchemaItemKeysNotCombinable.
		/// </summary>
		void InitNotCombinableItems();
		event EventHandler<EventArgs<TableItemRefColorSchemaProperties>> ItemChanged;
	}
}
