using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;
using System;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

/// <summary>
/// Implements wrapper around <see cref="IPatternElementData"/> object.
/// </summary>
public class PatternElementLocalViewModel : PatternElementViewModelBase, IPatternElementLocalViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PatternElementLocalViewModel"/> class.
    /// </summary>
    public PatternElementLocalViewModel(PatternElementCollectionViewModel parentViewModel, IPatternElementData patternElementData)
    {
        // The parent is assigned before any child view model is built, because the metadata view
        // model reads it back at once to create its thumbnail view model.
        ParentViewModel = parentViewModel;
        PatternElementData = patternElementData;
        // This subscription is removed in Cleanup; without that, the data object keeps this view
        // model alive and keeps raising change notifications into it.
        PatternElementData.Changed += OnDataChanged;
        // Each child view model gets this instance as its owner, so their notifications can be
        // routed back up through this element.
        TableFormMarksViewModel = new TableFormMarksViewModel(this, PatternElementData.TableFormMarks);
        TableFormBorderColorViewModel = new TableFormBorderColorViewModel(this, PatternElementData.TableFormBorderColor);
        TableFormPieceViewModel = new TableFormPieceViewModel(this, PatternElementData.TableFormPiece);
        MetaDataViewModel = new PatternElementMetaDataViewModel(this, PatternElementData.MetaData);
        StateViewModel = new PatternElementStateViewModel(this, PatternElementData.StateData);
        // KeyOrId is captured once from the key at construction time and is not rebuilt when Key
        // changes later, so it keeps the original key.
        KeyOrId = new UnionKeKeyOrId(Key);
    }

    #region Implementation of IPatternElementViewModelBase

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public override string Name => MetaDataViewModel.Name;

    /// <summary>
    /// Gets the pattern project data view model.
    /// </summary>
    /// <value>The pattern project data view model.</value>
    public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.PatternProjectDataViewModel;

    /// <summary>
    /// Gets the key or id.
    /// </summary>
    /// <value>The key or id.</value>
    public override UnionKeKeyOrId KeyOrId { get; }


    /// <summary>
    /// Gets a value indicating whether this instance is from firmware.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is from firmware; otherwise, <c>false</c>.
    /// </value>
    public override bool IsFirmware => MetaDataViewModel.IsFirmware;

    /// <summary>
    /// Gets a value indicating whether this instance is new compatible pattern.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is new compatible pattern; otherwise, <c>false</c>.
    /// </value>
    public override bool IsFileVersionIncompatible => false;

    /// <summary>
    /// Gets a value indicating whether this instance is from database.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is from database; otherwise, <c>false</c>.
    /// </value>
    public override bool IsFromDb => MetaDataViewModel.IsFromDb;

    /// <summary>
    /// Gets a value indicating whether this instance is a jacquard symbol.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is jacquard symbol; otherwise, <c>false</c>.
    /// </value>
    public override bool IsJacquardSymbol => false;

    /// <summary>
    /// Gets a value indicating whether this instance is hidden.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is hidden; otherwise, <c>false</c>.
    /// </value>
    public override bool IsHidden => false;

    /// <summary>
    /// Gets the type of the symbol.
    /// </summary>
    /// <value>The type of the symbol.</value>
    public override KnittingActionKind KnittingActionKind => KnittingActionKind.LocalPatternElement;

    /// <summary>
    /// Gets the parent folder.
    /// </summary>
    /// <value>The parent folder.</value>
    public override IKnittingActionFolderViewModel? ParentFolder { get; set; }

    /// <summary>
    /// Gets the id.
    /// </summary>
    /// <value>The id.</value>
    public override Guid Id => PatternElementData.Id;

    /// <summary>
    /// Gets the color.
    /// </summary>
    /// <value>The color.</value>
    public override DataColor DataColor => MetaDataViewModel.DataColor;

    public Key16 Key
    {
        // Reads straight through to the data object, so the value is never cached here.
        get => PatternElementData.Key;
        set
        {
            // Setting an equal key is a no-op, so no empty transaction enters the undo history.
            if (!Key.Equals(value))
            {
                // The write goes through the transaction helper so the key change can be undone.
                // The view is told through the data object's Changed event, not here.
                TransactionManagerHelper.UseTransaction((TransactionId)90001, () => PatternElementData.Key = value);
            }
        }
    }

    #endregion

    #region Implementation of IPatternElementLocalViewModel

    /// <summary>
    /// Gets the meta data view model.
    /// </summary>
    /// <value>The meta data view model.</value>
    public IPatternElementMetaDataViewModel MetaDataViewModel { get; }

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    /// <value>The parent view model.</value>
    public PatternElementCollectionViewModel ParentViewModel { get; }

    /// <summary>
    /// Gets the knitting collection presenter view model.
    /// </summary>
    /// <value>The knitting collection presenter view model.</value>
    public IPatternElementCollectionViewModel PatternElementCollectionViewModel => ParentViewModel;

    /// <summary>
    /// Gets the pattern element data.
    /// </summary>
    /// <value>The pattern data.</value>
    public sealed override IPatternElementData PatternElementData { get; }

    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <value>The state.</value>
    public IPatternElementStateData State => PatternElementData.StateData;

    /// <summary>
    /// Gets the state view model.
    /// </summary>
    /// <value>The state view model.</value>
    public IPatternElementStateViewModel StateViewModel { get; }


    /// <summary>
    /// Gets the form marks ref view model.
    /// </summary>
    /// <value>The form marks ref.</value>
    public ITableFormMarksViewModel TableFormMarksViewModel { get; }

    /// <summary>
    /// Gets the form border color view model.
    /// </summary>
    /// <value>The form border color view model.</value>
    public ITableFormBorderColorViewModel TableFormBorderColorViewModel { get; }

    /// <summary>
    /// Gets the form piece view model.
    /// </summary>
    /// <value>The form piece view model.</value>
    public ITableFormPieceViewModel TableFormPieceViewModel { get; }

    #endregion

    /// <summary>
    /// Frees the resources.
    /// </summary>
    public override void Cleanup()
    {
        // Unsubscribing first means nothing that fires during the child cleanups can reach this
        // half-released instance.
        PatternElementData.Changed -= OnDataChanged;
        ((StateBaseViewModel)StateViewModel).Cleanup();
        ((PatternElementMetaDataViewModel)MetaDataViewModel).Cleanup();
    }

    /// <summary>
    /// Exchanges data.
    /// </summary>
    /// <param name="eSecondArgument">The e second argument.</param>
    public void ExchangeData(IPatternElementData eSecondArgument)
    {
        ((StateBaseViewModel)StateViewModel).UpdateAllProperties();
    }

    /// <summary>
    /// Changes the language.
    /// </summary>
    public override void ChangeLanguage()
    {
        ((PatternElementStateViewModel)StateViewModel).ChangeLanguage();
        ((PatternElementStateViewModel)StateViewModel).UpdateTitle();
        ((PatternElementMetaDataViewModel)MetaDataViewModel).ChangeLanguage();
        // The base call runs last, after the state and metadata view models have refreshed their
        // own translated text.
        base.ChangeLanguage();
    }

    /// <summary>
    /// Gets the thumbnail view model.
    /// </summary>
    /// <value>The thumbnail view model.</value>
    public override IThumbnailViewModel ThumbnailViewModel =>
        ((PatternElementMetaDataViewModel)MetaDataViewModel).ThumbnailViewModel;

    /// <summary>
    /// Only Id and Key changes are forwarded to the view. Other data property changes are ignored
    /// here.
    /// </summary>
    private void OnDataChanged(object sender, EventArgs<PatternElementDataProperties> e)
    {
        switch (e.Argument)
        {
            case PatternElementDataProperties.Id:
                OnPropertyChanged<Guid>(() => Id);
                break;

            case PatternElementDataProperties.Key:
                OnPropertyChanged<Key16>(() => Key);
                break;
        }
    }

    /// <summary>
    /// This passes the flag on to the metadata view model, which holds it and notifies the view.
    /// </summary>
    internal void UpdateUsedFlag(bool used) => ((PatternElementMetaDataViewModel)MetaDataViewModel).UpdateUsedFlag(used);

    internal void UpdateReferencedFlag(bool isReferenced) => ((PatternElementMetaDataViewModel)MetaDataViewModel).UpdateReferencedFlag(isReferenced);

    /// <summary>
    /// Called by the metadata view model after it handles a data change. It re-raises the
    /// properties that this class exposes as its own.
    /// </summary>
    internal void OnMetaDataChanged(PatternElementMetaDataProperties changeProperty)
    {
        switch (changeProperty)
        {
            // A name change also refreshes the state view model's title, because that title is
            // built from the name.
            case PatternElementMetaDataProperties.Name:
                OnPropertyChanged<string>(() => Name);
                ((PatternElementStateViewModel)StateViewModel).UpdateTitle();
                break;
            case PatternElementMetaDataProperties.Color:
                OnPropertyChanged<DataColor>(() => DataColor);
                break;
            case PatternElementMetaDataProperties.IsFirmware:
                OnPropertyChanged<bool>(() => IsFirmware);
                break;
        }
    }
}
