/*
 * Presents one shape collection's metadata to the UI, with edits written back to the data model.
 * Each editable property reads straight from the wrapped metadata object. A setter ignores a value
 * equal to the current one and otherwise makes the change inside a SetShapeCollectionMetaData
 * transaction. The view model subscribes to the model's Changed event in its constructor and maps
 * each change to a PropertyChanged notification before forwarding it through DataChanged. Cleanup
 * must be called to detach from the model and drop all DataChanged subscribers.
 */
using Phx.Components.ViewModelFactory.Base;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

public class ShapeCollectionMetaDataViewModel : RepositoryBase, IShapeCollectionMetaDataViewModel
{
    /// <summary>
    /// Holds the DataChanged subscribers; every model change is forwarded through it, whatever
    /// property it names.
    /// </summary>
    private readonly Infrastructure.UiWeakEvent itemChangedUiWeakEvent = new();

    public ShapeCollectionMetaDataViewModel(ShapeCollectionViewModel parentViewModel,
        Data.PatternData.Shape.IShapeCollectionMetaData shapeCollectionMetaData)
    {
        ParentViewModel = parentViewModel;
        ShapeCollectionMetaData = shapeCollectionMetaData;
        // Subscribing here means changes made by other editors or by undo also reach the UI, not
        // just edits made through these setters.
        ShapeCollectionMetaData.Changed += OnShapeMetaDataChanged;

        SetBaseInformation();
    }

    public string Description
    {
        get => ShapeCollectionMetaData.Description;
        set
        {
            // The early return keeps an unchanged value from opening a transaction.
            if (Description == value)
            {
                return;
            }

            // The setter raises no notification itself; the UI refreshes when the model's Changed
            // event arrives in OnShapeMetaDataChanged.
            Data.TransactionManagerHelper.UseTransaction(Data.TransactionId.SetShapeCollectionMetaData, () => ShapeCollectionMetaData.Description = value);
        }
    }

    public Data.PatternData.FabricType FabricType
    {
        get => ShapeCollectionMetaData.FabricType;
        set
        {
            if (FabricType == value)
            {
                return;
            }

            Data.TransactionManagerHelper.UseTransaction(Data.TransactionId.SetShapeCollectionMetaData, () => ShapeCollectionMetaData.FabricType = value);
        }
    }

    public string FilePath
    {
        get => ShapeCollectionMetaData.FilePath;
        set
        {
            if (FilePath == value)
            {
                return;
            }

            Data.TransactionManagerHelper.UseTransaction(Data.TransactionId.SetShapeCollectionMetaData, () => ShapeCollectionMetaData.FilePath = value);
        }
    }

    /// <summary>
    /// Not stored per collection; it is read through the parent chain from the project's metadata
    /// view model.
    /// </summary>
    public string LoadedSchemaVersion => ParentViewModel.PatternProjectDataViewModel.PatternProjectMetaDataViewModel.LoadedSchemaVersion;

    public Data.PatternData.ModificationHistory.IModificationHistoryItem[] ModificationHistory => ShapeCollectionMetaData.ModificationHistory;

    public string Name
    {
        get => ShapeCollectionMetaData.Name;
        set
        {
            if (Name == value)
            {
                return;
            }

            Data.TransactionManagerHelper.UseTransaction(Data.TransactionId.SetShapeCollectionMetaData, () => ShapeCollectionMetaData.Name = value);
        }
    }

    public ShapeCollectionViewModel ParentViewModel { get; }

    public Data.PatternData.Shape.IShapeCollectionMetaData ShapeCollectionMetaData { get; }

    public byte[] ThumbnailData
    {
        get => ShapeCollectionMetaData.Thumbnail.ThumbnailData;
        set
        {
            // For byte arrays this compares references, so a new array holding the same bytes
            // still goes through the transaction.
            if (ThumbnailData == value)
            {
                return;
            }

            Data.TransactionManagerHelper.UseTransaction(Data.TransactionId.SetShapeCollectionMetaData, () => ShapeCollectionMetaData.Thumbnail.ThumbnailData = value);
        }
    }

    public event EventHandler<EventArgs<Data.PatternData.Shape.ShapeCollectionMetaDataProperties>> DataChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    public override void Cleanup()
    {
        // Detaches from the model, which would otherwise keep calling this handler.
        ShapeCollectionMetaData.Changed -= OnShapeMetaDataChanged;
        itemChangedUiWeakEvent.Clear();
    }

    protected sealed override void SetBaseInformation()
    {
        // empty
    }

    private void OnShapeMetaDataChanged(object sender, EventArgs<Data.PatternData.Shape.ShapeCollectionMetaDataProperties> e)
    {
        // Only the four properties listed get a PropertyChanged; any other value, thumbnail
        // changes for example, reaches listeners only through DataChanged.
        switch (e.Argument)
        {
            case Data.PatternData.Shape.ShapeCollectionMetaDataProperties.Name:
                OnPropertyChanged<string>(() => Name);

                break;

            case Data.PatternData.Shape.ShapeCollectionMetaDataProperties.FilePath:
                OnPropertyChanged<string>(() => FilePath);

                break;

            case Data.PatternData.Shape.ShapeCollectionMetaDataProperties.FabricType:
                OnPropertyChanged<Data.PatternData.FabricType>(() => FabricType);

                break;

            case Data.PatternData.Shape.ShapeCollectionMetaDataProperties.Description:
                OnPropertyChanged<string>(() => Description);

                break;
        }

        // Runs after the switch, so DataChanged fires for every change, including unmapped ones.
        itemChangedUiWeakEvent.FireEvent(this, e);
    }
}
