/*
 * Base view model for one yarn element. The constructor takes an IYarnBaseElementData, fixes a
 * YarnId and a YarnKey by pairing the data's id and key with its element kind, and wraps the
 * data's metadata in a YarnElementMetaDataViewModel owned by this instance. The thumbnail and
 * texture services are looked up through the dependency injection factory on each read rather than
 * stored. Referenced and used flags go to the metadata view model first; texture and type elements
 * then pass them, with the key, on to their color collections. Subclasses supply the preview,
 * Cleanup and UpdateYarn.
 */
using JetBrains.Annotations;
using Phx;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using System;
using System.Windows.Media.Imaging;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection
{
	public abstract class YarnElementViewModel : BindingBase, IYarnElementViewModel, ICleanup
	{
		/// <summary>
		/// Fetched from the factory on every access; the view model keeps no reference of its own.
		/// </summary>
		[NotNull]
		public IYarnThumbnailGenerator2 LargeThumbnailGenerator => DependencyInjectionFactory.GetInstance<IYarnThumbnailGenerator2>();
		[NotNull]
		public IYarnTextureCoordinator YarnTextureCoordinator => DependencyInjectionFactory.GetInstance<IYarnTextureCoordinator>();
		[NotNull]
		public abstract BitmapSource LargePreview { get; }
		[NotNull]
		public IYarnBaseElementData YarnDataBaseElement { get; }
		public Guid Id => YarnId.Guid;
		public YarnElementKind ElementKind => YarnDataBaseElement.ElementKind;
		[NotNull]
		public YarnId YarnId { get; }
		public YarnKey YarnKey { get; }
		IYarnElementMetaDataViewModel IYarnElementViewModel.YarnElementMetaDataViewModel => this.YarnElementMetaDataViewModel;
		public IYarnElementCollectionViewModel YarnCollectionViewModel => this.ParentViewModel;
		[CanBeNull]
		public YarnElementCollectionViewModel ParentViewModel { get; }
		[NotNull]
		public YarnElementMetaDataViewModel YarnElementMetaDataViewModel { get; }
		[UsedImplicitly]
		public bool IsOutOfDate => this.YarnDataBaseElement.MetaData.IsOutOfDate;

		protected YarnElementViewModel([CanBeNull] YarnElementCollectionViewModel parentViewModel,
			[NotNull] IYarnBaseElementData yarnDataBaseElement)
		{
			this.ParentViewModel = parentViewModel;
			this.YarnDataBaseElement = yarnDataBaseElement;
			// Both identifiers are built once from the data's id or key plus its element kind, and
			// are never reassigned afterwards.
			this.YarnId = new YarnId(yarnDataBaseElement.Id, yarnDataBaseElement.ElementKind);
			this.YarnKey = new YarnKey(yarnDataBaseElement.Key, yarnDataBaseElement.ElementKind);
			// The metadata view model gets this instance as its owner, so it can reach the element
			// it describes.
			this.YarnElementMetaDataViewModel = new YarnElementMetaDataViewModel(this, this.YarnDataBaseElement.MetaData);
		}

		public void UpdateBitmapForStandalone()
		{
			this.UpdatePreview();
		}

		/// <summary>
		/// Frees the thumbnail generator's resources for this element's data before running the
		/// subclass Cleanup.
		/// </summary>
		public void CleanupForStandalone()
		{
			this.LargeThumbnailGenerator.FreeResources(this.YarnDataBaseElement);
			this.Cleanup();
		}

		public abstract void Cleanup();

		public void UpdatePreview()
		{
			this.LargeThumbnailGenerator.UpdateBitmap(this.YarnDataBaseElement);
		}

		internal abstract void UpdateYarn(Action action);

		/// <summary>
		/// The metadata flag is always set; only texture and type elements also push the flag and
		/// key into their color collections, and other kinds stop after the metadata.
		/// </summary>
		internal void UpdateReferencedFlag(bool referenced, [NotNull] YarnKey yarnKey)
		{
			this.YarnElementMetaDataViewModel.UpdateReferencedFlag(referenced);

			switch (this)
			{
				case YarnTextureViewModel yarnTextureViewModel:
				{
					yarnTextureViewModel.YarnColorCollectionViewModelInternal.UpdateReferencedFlag(referenced, yarnKey);
					break;
				}
				case YarnTypeViewModel yarnTypeViewModel:
				{
					yarnTypeViewModel.YarnColorCollectionViewModelInternal.UpdateReferencedFlag(referenced, yarnKey);
					break;
				}
			}
		}

		/// <summary>
		/// Follows the same dispatch as UpdateReferencedFlag, but for the used flag.
		/// </summary>
		internal void UpdateUsedFlag(bool used, [NotNull] YarnKey yarnKey)
		{
			this.YarnElementMetaDataViewModel.UpdateUsedFlag(used);

			switch (this)
			{
				case YarnTextureViewModel yarnTextureViewModel:
				{
					yarnTextureViewModel.YarnColorCollectionViewModelInternal.UpdateUsedFlag(used, yarnKey);
					break;
				}
				case YarnTypeViewModel yarnTypeViewModel:
				{
					yarnTypeViewModel.YarnColorCollectionViewModelInternal.UpdateUsedFlag(used, yarnKey);
					break;
				}
			}
		}

		public void OnLanguageChanged()
		{
			// Translation is declared outside this class; raising the notification makes bindings
			// read it again in the new language.
			this.OnPropertyChanged(() => this.Translation);
		}

		private bool hasHighlightMouseOver;

		public bool HasHighlightMouseOver
		{
			get => this.hasHighlightMouseOver;
			set
			{
				// Only a real change stores the value and raises a notification, so setting the
				// same value twice stays silent.
				if (this.HasHighlightMouseOver != value)
				{
					this.hasHighlightMouseOver = value;

					this.OnAutoPropertyChanged();
				}
			}
		}

		public void SetHighlightMouseOver(bool value)
		{
			this.HasHighlightMouseOver = value;
		}
	}
}
