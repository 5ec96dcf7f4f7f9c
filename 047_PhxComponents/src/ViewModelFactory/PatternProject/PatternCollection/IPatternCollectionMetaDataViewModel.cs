using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

/// <summary>
/// Collection metadata, including the same customer field members as ICustomerFieldsViewModel.
/// </summary>
public interface IPatternCollectionMetaDataViewModel: IRepositoryBindingBase
{
	string Name { get; set; }

	/// <summary>
	/// Gets or sets the file path. The start value of this property is the same as the
	/// original file path. If you want to know the original file path use the another
	/// property <see cref="OriginalFilePath"/>.
	/// </summary>
	string FilePath { get; set; }

	/// <summary>
	/// Holds the path the collection was loaded from, while FilePath may be changed.
	/// </summary>
	string OriginalFilePath { get; set; }

	byte[] PatternThumbnailData { get; set; }

	/// <summary>
	/// Read-only, so the custom flag follows from the thumbnail data and is not set directly.
	/// </summary>
	bool IsCustomPatternThumbnail { get; }

	IModificationHistoryItem[] ModificationHistory { get; }

	string Description { get; set; }

	string Customer { get; set; }

	string CustomerNumber { get; set; }

	string ArticleDescription { get; set; }

	/// <summary>
	/// A DateTime, so the delivery date is never null.
	/// </summary>
	DateTime DeliverDate { get; set; }

	Bitmap Image1 { get; set; }

	Bitmap Image2 { get; set; }

	/// <summary>
	/// Read-only WPF image sources for binding, kept apart from the System.Drawing bitmaps Image1
	/// and Image2.
	/// </summary>
	ImageSource ImageSource1 { get; }

	ImageSource ImageSource2 { get; }

	/// <summary>
	/// Contains a company logo if valid, otherwise <c>null</c>. A company logo will be saved
	/// in a pattern file.
	/// </summary>
	[CanBeNull]
	Bitmap ImageCompanyLogo { get; set; }
	
	/// <summary>
	/// Contains a company logo if valid, otherwise <c>null</c>. The data source will be
	/// used to do save an loading operations for ui repesenting.
	/// That is the reason why its own property is used to avoid unnecessary conversions.
	/// </summary>
	[CanBeNull]
	byte[] ImageCompanyLogoAsData { get; set; }

	/// <summary>
	/// Contains a company logo if valid, otherwise <c>null</c>. The loaded image will be
	/// buffered. After a pattern is loaded or saved, the buffer munst be reset.
	/// </summary>
	[CanBeNull]
	BitmapSource ImageCompanyLogoSource { get; }
	
	string Retailer { get; set; }

	string Season { get; set; }

	string StyleNumber { get; set; }

	string Technician { get; set; }

	/// <summary>
	/// Same members as ICustomerFieldsViewModel, so both can bind to the same customer field views.
	/// </summary>
	ReadOnlyObservableCollection<ICustomerFieldItemViewModel> CustomerFields { get; }

	Validator NameValidation { get; }

	List<string> AlreadyUsedNames { get; set; }

	ActionRibbonCommand AddItemCommand { get; }

	ActionRibbonCommand<ICustomerFieldItemViewModel> RenameItemCommand { get; }

	ActionRibbonCommand<ICustomerFieldItemViewModel> DeleteItemCommand { get; }

	/// <summary>
	/// The data object these metadata properties stand on.
	/// </summary>
	IPatternCollectionMetaData PatternCollectionMetaData { get; }
}
