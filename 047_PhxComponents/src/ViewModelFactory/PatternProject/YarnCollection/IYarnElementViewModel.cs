/*
 * Declares the contract all yarn element view models share: their data, identity as Guid, YarnId
 * and YarnKey, element kind, metadata, a large preview bitmap and mouse-over highlighting.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using WMI = System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IYarnElementViewModel
	: IRepositoryBindingBase, INotifyPropertyChanged, IHighlightMouseOverInformation
{
	/// <summary>
	/// Marked CanBeNull, so callers must check for null before using the owning collection.
	/// </summary>
	[CanBeNull] IYarnElementCollectionViewModel YarnCollectionViewModel { get; }
	IYarnBaseElementData YarnDataBaseElement { get; }

	Guid Id { get; }
	YarnId YarnId { get; }
	WMI.BitmapSource LargePreview { get; }
	bool IsOutOfDate { get; }
	IYarnElementMetaDataViewModel YarnElementMetaDataViewModel { get; }
	YarnElementKind ElementKind { get; }
	YarnKey YarnKey { get; }

	void UpdateBitmapForStandalone();
	void CleanupForStandalone();
}
