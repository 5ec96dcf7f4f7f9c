using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef
{
	/// <summary>
	/// Interface for view model for table items with ref.
	/// </summary>
	public interface ITableItemMultiSystemColorViewModel : ITableItemRefBaseViewModel<ITableItemRefMultiSystemColor>
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefMultiSystemColorProperties>>? ItemChanged;

		/// <summary>
		/// Gets the table item color view model.
		/// </summary>
		public ITableItemColorViewModel TableItemColorViewModel { get; }

		/// <summary>
		/// Gets or sets the color key 1.
		/// </summary>
		public Key16 Color1Key { get; set; }

		/// <summary>
		/// Gets the multi system color name.
		/// </summary>
		public string MultiSystemColorName { get; }

		/// <summary>Gets the color 1 view model.</summary>
		public ITableItemColorViewModel Color1ViewModel { get; }

		/// <summary>
		/// Gets or sets the color key 2.
		/// </summary>
		public Key16 Color2Key { get; set; }

		/// <summary>Gets the color 2 view model.</summary>
		public ITableItemColorViewModel Color2ViewModel { get; }

		/// <summary>
		/// Gets or sets the color key 3.
		/// </summary>
		public Key16 Color3Key { get; set; }

		/// <summary>Gets the color 3 view model.</summary>
		public ITableItemColorViewModel Color3ViewModel { get; }

		/// <summary>
		/// Gets or sets the color key 4.
		/// </summary>
		public Key16 Color4Key { get; set; }

		/// <summary>
		/// Gets or sets the color key 5.
		/// </summary>
		public Key16 Color5Key { get; set; }

		/// <summary>
		/// Gets or sets the color key 6.
		/// </summary>
		public Key16 Color6Key { get; set; }

		/// <summary>
		/// Gets the color 4 view model.
		/// </summary>
		public ITableItemColorViewModel Color4ViewModel { get; }

		/// <summary>
		/// Gets the color 5 view model.
		/// </summary>
		public ITableItemColorViewModel Color5ViewModel { get; }

		/// <summary>
		/// Gets the color 6 view model.
		/// </summary>
		public ITableItemColorViewModel Color6ViewModel { get; }

		/// <summary>
		/// Gets the color keys.
		/// </summary>
		public IEnumerable<Key16> ColorKeys { get; }

		/// <summary>Gets or sets the multi system knitting.</summary>
		public MultiSystem MultiSystemKnitting { get; set; }

		/// <summary>Gets or sets a value indicating whether this instance is optimized sequence of application.</summary>
		public bool IsOptimizedSequence { get; set; }

		/// <summary>
		/// Gets the index in section Colors
		/// </summary>
		public ushort Index { get; }

		/// <summary>
		/// Gets or sets the Description
		/// </summary>
		public string Description { [NotNull] get; set; }
	}
}
