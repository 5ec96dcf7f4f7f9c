/*
 * Fills a caller-supplied list with the entries of one pattern-data source and records that source
 * in the shared Repository property, reading every source from PatternProjectDataViewModel.
 * Table-backed sources (Ypi, Ydi, Yci, take-down main and auxiliary, stitch length) copy the
 * table's current Items and hook OnRepositoryChanged to that collection. Control-data sources take
 * whatever CreateNewEditableItems returns and hook nothing. The list is only appended to, never
 * cleared, so whatever the caller put in it stays in front. Each method assigns Repository as its
 * last step, after the list is filled.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Stroke;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownAuxiliary;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownFabricSensor;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferCastingOffCombine;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

public partial class SearchOrReplaceCategoryViewModel : BindingBase, ICleanup
{
    #region INIT METHODS TO CREATE NEW

    /// <summary>
    /// Combines two sources into one list: every row of the Ypi table first, then the Ypi
    /// additional control-data items, in that order, while Repository and the change subscription
    /// point only at the table.
    /// </summary>
    private void InitYpi(ICollection<IRepositoryBindingBase> list)
    {
        ITableYpiViewModel ypiRepository = PatternProjectDataViewModel.TableYpiViewModel;
        foreach (var repositoryBindingTableItem in ypiRepository.Items)
        {
            list.Add(repositoryBindingTableItem);
        }

        // The additional items are only listed here, not subscribed to, so changes to them after
        // this call do not trigger OnRepositoryChanged through this method.
        foreach (IControlDataItemYpiAdditionalViewModel bindingAdditionalItem in
                 PatternProjectDataViewModel.ControlDataYpiAdditionalViewModel.CreateNewEditableItems())
        {
            // An additional item whose DisplayText is exactly the literal "Key" is left out; any
            // other text, including a differently cased "key", is added.
            if (bindingAdditionalItem.DisplayText != "Key")
            {
                list.Add(bindingAdditionalItem);
            }
        }

        // Detaching before attaching keeps a single OnRepositoryChanged subscription on this Items
        // collection even when the same init runs again for the same table.
        ypiRepository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        ypiRepository.Items.AddCollectionChanged(OnRepositoryChanged);
        // Repository is the table view model, not the additional control data, so anything that
        // reads Repository later sees only the table.
        Repository = ypiRepository;
    }

    /// <summary>
    /// Same table-backed pattern as Ypi but with no extra items: copy the Ydi rows, subscribe to
    /// their changes, then set Repository.
    /// </summary>
    private void InitYdi(ICollection<IRepositoryBindingBase> list)
    {
        ITableYdiViewModel ydiRepository = PatternProjectDataViewModel.TableYdiViewModel;
        foreach (var repositoryBindingTableItem in ydiRepository.Items)
        {
            list.Add(repositoryBindingTableItem);
        }

        ydiRepository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        ydiRepository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = ydiRepository;
    }

    /// <summary>
    /// Yci follows the same table-backed pattern as Ydi, with the list holding exactly the table's
    /// rows at the moment of the call.
    /// </summary>
    private void InitYci(ICollection<IRepositoryBindingBase> list)
    {
        ITableYciViewModel yciRepository = PatternProjectDataViewModel.TableYciViewModel;
        foreach (var repositoryBindingTableItem in yciRepository.Items)
        {
            list.Add(repositoryBindingTableItem);
        }

        yciRepository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        yciRepository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = yciRepository;
    }

    /// <summary>
    /// Control-data pattern: the list gets the items returned by CreateNewEditableItems, and no
    /// collection-changed handler is attached, so the list is not linked to later edits of the
    /// repository through OnRepositoryChanged.
    /// </summary>
    private void InitTransferSurrounding(ICollection<IRepositoryBindingBase> list)
    {
        IControlDataTransferSurroundingViewModel transferSurroundingRepository =
            PatternProjectDataViewModel.ControlDataTransferSurroundingViewModel;
        foreach (IControlDataItemTransferSurroundingViewModel bindingAdditionalItem in
                 transferSurroundingRepository.CreateNewEditableItems())
        {
            list.Add(bindingAdditionalItem);
        }

        // Set after the loop so Repository names the source whose items were just appended.
        Repository = transferSurroundingRepository;
    }

    /// <summary>
    /// Same control-data pattern as the transfer surrounding init, applied to the multi-system
    /// transfer repository.
    /// </summary>
    private void InitTransferMultiSystem(ICollection<IRepositoryBindingBase> list)
    {
        IControlDataTransferMultiSystemViewModel transferMultiSystemRepository =
            PatternProjectDataViewModel.ControlDataTransferMultiSystemViewModel;
        foreach (IControlDataItemTransferMultiSystemViewModel bindingAdditionalItem in
                 transferMultiSystemRepository.CreateNewEditableItems())
        {
            list.Add(bindingAdditionalItem);
        }

        Repository = transferMultiSystemRepository;
    }

    /// <summary>
    /// Same control-data pattern, applied to the casting-off/combine transfer repository.
    /// </summary>
    private void InitTransferCastingOffCombine(ICollection<IRepositoryBindingBase> list)
    {
        IControlDataTransferCastingOffCombineViewModel transferCastingOffCombineRepository =
            PatternProjectDataViewModel.ControlDataTransferCastingOffCombineViewModel;
        foreach (IControlDataItemTransferCastingOffCombineViewModel bindingAdditionalItem in
                 transferCastingOffCombineRepository.CreateNewEditableItems())
        {
            list.Add(bindingAdditionalItem);
        }

        Repository = transferCastingOffCombineRepository;
    }

    /// <summary>
    /// Same control-data pattern, applied to the open take-down main repository; no table rows are
    /// involved.
    /// </summary>
    private void InitTakeDownMainOpen(ICollection<IRepositoryBindingBase> list)
    {
        IControlDataTakeDownMainOpenViewModel takeDownMainOpenRepository =
            PatternProjectDataViewModel.ControlDataTakeDownMainOpenViewModel;
        foreach (IControlDataItemTakeDownMainOpenViewModel bindingAdditionalItem in
                 takeDownMainOpenRepository.CreateNewEditableItems())
        {
            list.Add(bindingAdditionalItem);
        }

        Repository = takeDownMainOpenRepository;
    }

    /// <summary>
    /// Mixed source: every take-down main table row is appended first, then one further entry is
    /// appended from the take-down main additional control data.
    /// </summary>
    private void InitTakeDownMain(ICollection<IRepositoryBindingBase> list)
    {
        ITableTakeDownMainViewModel takeDownMainRepository = PatternProjectDataViewModel.TableTakeDownMainViewModel;
        foreach (ITableItemTakeDownMainViewModel tableItemTakeDownMainViewModel in takeDownMainRepository.Items)
        {
            list.Add(tableItemTakeDownMainViewModel);
        }

        list.Add(PatternProjectDataViewModel
            .ControlDataTakeDownMainAdditionalViewModel.CreateNewEditableItems()
            .FirstOrDefault(itm => false /* other version: itm.TakeDownMainInstruction == IControlDataEnums.TakeDownMain.Individual */)
        );
        // As in the other table-backed inits, only the table's Items are watched; the extra entry
        // appended above is not.
        takeDownMainRepository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        takeDownMainRepository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = takeDownMainRepository;
    }

    /// <summary>
    /// Same control-data pattern, applied to the take-down fabric sensor repository.
    /// </summary>
    private void InitTakeDownFabricSensor(ICollection<IRepositoryBindingBase> list)
    {
        IControlDataTakeDownFabricSensorViewModel takeDownFabricSensorRepository =
            PatternProjectDataViewModel.ControlDataTakeDownFabricSensorViewModel;
        foreach (IControlDataItemTakeDownFabricSensorViewModel bindingAdditionalItem in
                 takeDownFabricSensorRepository.CreateNewEditableItems())
        {
            list.Add(bindingAdditionalItem);
        }

        Repository = takeDownFabricSensorRepository;
    }

    /// <summary>
    /// Table-backed pattern for the auxiliary take-down table: all rows are copied in table order
    /// and changes are routed to OnRepositoryChanged.
    /// </summary>
    private void InitTakeDownAuxiliary(ICollection<IRepositoryBindingBase> list)
    {
        ITableTakeDownAuxiliaryViewModel takeDownAuxiliaryRepository =
            PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel;
        foreach (ITableItemTakeDownAuxiliaryViewModel repositoryItem in takeDownAuxiliaryRepository.Items)
        {
            list.Add(repositoryItem);
        }

        takeDownAuxiliaryRepository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        takeDownAuxiliaryRepository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = takeDownAuxiliaryRepository;
    }

    /// <summary>
    /// Same control-data pattern, applied to the stroke repository.
    /// </summary>
    private void InitStroke(ICollection<IRepositoryBindingBase> list)
    {
        IControlDataStrokeViewModel strokeRepository = PatternProjectDataViewModel.ControlDataStrokeViewModel;
        foreach (IControlDataItemStrokeViewModel bindingAdditionalItem in strokeRepository.CreateNewEditableItems())
        {
            list.Add(bindingAdditionalItem);
        }

        Repository = strokeRepository;
    }

    /// <summary>
    /// Reads the same TableStitchLengthSecondViewModel as the front variant below and runs
    /// identical steps, so in this file rear and front give the same list contents and the same
    /// Repository.
    /// </summary>
    private void InitStitchLengthSecondRear(ICollection<IRepositoryBindingBase> list)
    {
        ITableStitchLengthSecondViewModel stitchLengthSecondRepository =
            PatternProjectDataViewModel.TableStitchLengthSecondViewModel;
        foreach (ITableItemStitchLengthSecondViewModel repositoryItem in stitchLengthSecondRepository.Items)
        {
            list.Add(repositoryItem);
        }

        stitchLengthSecondRepository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        stitchLengthSecondRepository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = stitchLengthSecondRepository;
    }

    /// <summary>
    /// Identical to the rear variant above; both subscribe through the remove-then-add pair, so
    /// running both for one table still leaves one OnRepositoryChanged subscription on it.
    /// </summary>
    private void InitStitchLengthSecondFront(ICollection<IRepositoryBindingBase> list)
    {
        ITableStitchLengthSecondViewModel stitchLengthSecondRepository =
            PatternProjectDataViewModel.TableStitchLengthSecondViewModel;
        foreach (ITableItemStitchLengthSecondViewModel repositoryItem in stitchLengthSecondRepository.Items)
        {
            list.Add(repositoryItem);
        }

        stitchLengthSecondRepository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        stitchLengthSecondRepository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = stitchLengthSecondRepository;
    }

    /// <summary>
    /// Rear and front for the first stitch length table share TableStitchLengthViewModel and the
    /// same steps, just as the second stitch length pair does.
    /// </summary>
    private void InitStitchLengthRear(ICollection<IRepositoryBindingBase> list)
    {
        ITableStitchLengthViewModel stitchLengthRepository = PatternProjectDataViewModel.TableStitchLengthViewModel;
        foreach (ITableItemStitchLengthViewModel repositoryItem in stitchLengthRepository.Items)
        {
            list.Add(repositoryItem);
        }

        stitchLengthRepository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        stitchLengthRepository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = stitchLengthRepository;
    }

    /// <summary>
    /// Like its rear counterpart, this appends every stitch length row, hooks OnRepositoryChanged
    /// to the table's Items, and sets Repository to the table last.
    /// </summary>
    private void InitStitchLengthFront(ICollection<IRepositoryBindingBase> list)
    {
        ITableStitchLengthViewModel stitchLengthRepository = PatternProjectDataViewModel.TableStitchLengthViewModel;
        foreach (ITableItemStitchLengthViewModel repositoryItem in stitchLengthRepository.Items)
        {
            list.Add(repositoryItem);
        }

        stitchLengthRepository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        stitchLengthRepository.Items.AddCollectionChanged(OnRepositoryChanged);
        Repository = stitchLengthRepository;
    }

    #endregion
}
