namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef
{
	using System;
	using System.Collections.Generic;
	using JetBrains.Annotations;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData.State;
	using Phx.Components.Data.PatternData.Tables;
	using Phx.Components.ViewModelFactory.Base.Table.TableItem;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
	using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;
	using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;

	/// <summary>
	/// Interface for view model for table items with ref.
	/// </summary>
	public interface ITableItemPlatingColorViewModel
		: ITableItemRefBaseViewModel<ITableItemRefPlatingColor>
	{
		/// <summary>
		/// Event that indicates that a table item with ref was changed.
		/// </summary>
		public event EventHandler<EventArgs<TableItemRefPlatingColorProperties>>? ItemChanged;

		/// <summary>Gets or sets the color key 1.</summary>
		public Key16 Color1Key { get; set; }

		/// <summary>Gets the color 1 view model.</summary>
		public ITableItemColorViewModel Color1ViewModel { get; }

		/// <summary>Gets or sets the color key 2.</summary>
		public Key16 Color2Key { get; set; }

		/// <summary>Gets the color 2 view model.</summary>
		public ITableItemColorViewModel Color2ViewModel { get; }

		/// <summary>Gets or sets the color key 3.</summary>
		public Key16 Color3Key { get; set; }

		/// <summary>Gets the color 3 view model.</summary>
		public ITableItemColorViewModel Color3ViewModel { get; }

		/// <summary>Gets or sets the color key 4.</summary>
		public Key16 Color4Key { get; set; }

		/// <summary>Gets the color 4 view model.</summary>
		public ITableItemColorViewModel Color4ViewModel { get; }

		/// <summary>Gets or sets the color key 5.</summary>
		public Key16 Color5Key { get; set; }

		/// <summary>Gets the color 5 view model.</summary>
		public ITableItemColorViewModel Color5ViewModel { get; }

		/// <summary>Gets or sets the color key 6.</summary>
		public Key16 Color6Key { get; set; }

		/// <summary>Gets the color 6 view model.</summary>
		public ITableItemColorViewModel Color6ViewModel { get; }

		/// <summary>Gets or sets the color key 7.</summary>
		public Key16 Color7Key { get; set; }

		/// <summary>Gets the color 7 view model.</summary>
		public ITableItemColorViewModel Color7ViewModel { get; }

		/// <summary>Gets or sets the color key 8.</summary>
		public Key16 Color8Key { get; set; }

		/// <summary>Gets the color 8 view model.</summary>
		public ITableItemColorViewModel Color8ViewModel { get; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { [NotNull] get; set; }

		/// <summary>Gets the colors keys.</summary>
		public IEnumerable<Key16> ColorKeys { get; }

		/// <summary>Gets the table item color view model.</summary>
		public ITableItemColorViewModel TableItemColorViewModel { get; }

		/// <summary>Gets or sets the yarn key 1.</summary>
		public Key16 Ypi1Key { get; set; }

		/// <summary>Gets the color table item view model.</summary>
		public ITableItemYpiViewModel Ypi1ViewModel { get; }

		/// <summary>Gets or sets the yarn key 2.</summary>
		public Key16 Ypi2Key { get; set; }

		/// <summary>Gets the color table item view model.</summary>
		public ITableItemYpiViewModel Ypi2ViewModel { get; }

		/// <summary>Gets or sets the yarn key 3.</summary>
		public Key16 Ypi3Key { get; set; }

		/// <summary>Gets the color table item view model.</summary>
		public ITableItemYpiViewModel Ypi3ViewModel { get; }

		/// <summary>Gets or sets the yarn key 4.</summary>
		public Key16 Ypi4Key { get; set; }

		/// <summary>Gets the color table item view model.</summary>
		public ITableItemYpiViewModel Ypi4ViewModel { get; }

		/// <summary>Gets or sets the yarn key 5.</summary>
		public Key16 Ypi5Key { get; set; }

		/// <summary>Gets the color table item view model.</summary>
		public ITableItemYpiViewModel Ypi5ViewModel { get; }

		/// <summary>Gets or sets the yarn key 6.</summary>
		public Key16 Ypi6Key { get; set; }

		/// <summary>Gets the color table item view model.</summary>
		public ITableItemYpiViewModel Ypi6ViewModel { get; }

		/// <summary>Gets or sets the yarn key 7.</summary>
		public Key16 Ypi7Key { get; set; }

		/// <summary>Gets the color table item view model.</summary>
		public ITableItemYpiViewModel Ypi7ViewModel { get; }

		/// <summary>Gets or sets the yarn key 8.</summary>
		public Key16 Ypi8Key { get; set; }

		/// <summary>Gets the color table item view model.</summary>
		public ITableItemYpiViewModel Ypi8ViewModel { get; }

		/// <summary>Gets the yarn colors keys.</summary>
		public IEnumerable<Key16> YpiKeys { get; }

		/// <summary>Gets or sets the yarn flags 1.</summary>
		public WeftYarnFlags WeftYarnFlags1 { get; set; }

		/// <summary>Gets or sets the yarn flags 2.</summary>
		public WeftYarnFlags WeftYarnFlags2 { get; set; }

		/// <summary>Gets or sets the yarn flags 3.</summary>
		public WeftYarnFlags WeftYarnFlags3 { get; set; }

		/// <summary>Gets or sets the yarn flags 4.</summary>
		public WeftYarnFlags WeftYarnFlags4 { get; set; }

		/// <summary>Gets or sets the yarn flags 5.</summary>
		public WeftYarnFlags WeftYarnFlags5 { get; set; }

		/// <summary>Gets or sets the yarn flags 6.</summary>
		public WeftYarnFlags WeftYarnFlags6 { get; set; }

		/// <summary>Gets or sets the yarn flags 7.</summary>
		public WeftYarnFlags WeftYarnFlags7 { get; set; }

		/// <summary>Gets or sets the yarn flags 8.</summary>
		public WeftYarnFlags WeftYarnFlags8 { get; set; }

		/// <summary>Gets the model 1 weft yarn flags.</summary>
		public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel1 { get; }

		/// <summary>Gets the model 2 weft yarn flags.</summary>
		public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel2 { get; }

		/// <summary>Gets the model 3 weft yarn flags.</summary>
		public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel3 { get; }

		/// <summary>Gets the model 4 weft yarn flags.</summary>
		public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel4 { get; }

		/// <summary>Gets the model 5 weft yarn flags.</summary>
		public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel5 { get; }

		/// <summary>Gets the model 6 weft yarn flags.</summary>
		public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel6 { get; }

		/// <summary>Gets the model 7 weft yarn flags.</summary>
		public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel7 { get; }

		/// <summary>Gets the model 8 weft yarn flags.</summary>
		public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel8 { get; }

		/// <summary>Gets the name for the plating color table.</summary>
		public string PlatingColorName { get; }

		/// <summary>Gets or sets a value indicating whether this instance is ikat plating.</summary>
		public bool IsIkatPlating { get; set; }

		/// <summary>Gets or sets a value indicating whether this instance is an automatic plating color.</summary>
		public bool IsAutomaticPlatingColor { get; set; }

		/// <summary>Gets or sets the type of the presser foot.</summary>
		public PresserFootTypeKind? PresserFootType { get; set; }

		/// <summary>Gets or sets the presser foot.</summary>
		[CanBeNull]
		public IPresserFootTypeKindItemViewModel? SelectedPresserFoot { get; set; }

		/// <summary>
		/// Gets the presser foot collection.
		/// </summary>
		public IEnumerable<IPresserFootTypeKindItemViewModel> PresserFootCollection { get; }

		/// <summary>
		/// Gets the Index in section Plating Colors
		/// </summary>
		public ushort Index { get; }

		/// <summary>
		/// Gets the color item view model.
		/// </summary>
		/// <param name="slotNumber">The slot number.</param>
		/// <returns>Color item view model.</returns>
		public ITableItemColorViewModel GetColorViewModel(int slotNumber);

		/// <summary>
		/// Gets the yarn item view model.
		/// </summary>
		/// <param name="slotNumber">The slot number.</param>
		/// <returns>Yarn item view model.</returns>
		public ITableItemYpiViewModel GetYpiViewModel(int slotNumber);
	}
}
