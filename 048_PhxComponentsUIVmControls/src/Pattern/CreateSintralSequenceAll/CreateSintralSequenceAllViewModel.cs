/*
 * Runs technical processing and Sintral generation for every single pattern of the current order
 * in the background, then saves a machine sequence built from the patterns that succeeded. The
 * constructor creates one status item per pattern and starts the worker at once. For each item,
 * OnWork sets up a new processing instance, starts its workflow and blocks on doneEvent until
 * Handle gets a Completed status message from the event aggregator. Meanwhile,
 * OnCurrentProcessUnitChanged reports percentages. The first failure or a cancellation stops the
 * loop, and RunStatusChanged then fires with false.
 */
using System.ComponentModel;
using System.Threading;
using ActiproSoftware.Windows.Controls;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.Technic;

namespace Phx.Components.UI.VmControls.Pattern.CreateSintralSequenceAll;

public class CreateSintralSequenceAllViewModel : ViewModelBase,
  IEventAggregatorConsumer<TechnicalProcessingStatusMessage>,
  IDisposable
{
  /// <summary>
  /// Set by Handle when a workflow completes and reset by OnWork after each wait, so every item
  /// needs its own completion message.
  /// </summary>
  private readonly ManualResetEvent doneEvent = new ManualResetEvent(false);

  private readonly List<RegionStatusItem> items = new List<RegionStatusItem>();

  private readonly BackgroundWorker worker = new BackgroundWorker();

  private RegionStatusItem currentRunningItem;

  private bool disposed;

  /// <summary>
  /// Stays at int.MaxValue until OnWork knows the real unit count, so any percentage computed
  /// earlier comes out as 0.
  /// </summary>
  private int unitsToRun = int.MaxValue;

  private readonly WeakEvent runStatus = new WeakEvent();

  /// <summary>
  /// Null until the worker starts its first item, and Cancel does nothing while it is null.
  /// </summary>
  private ITechnicalProcessing? processing;

  public CreateSintralSequenceAllViewModel(
    IPatternCollectionViewModel patternCollectionViewModel)
  {
    EventAggregator.Subscribe(this);
    this.PatternCollectionViewModel = patternCollectionViewModel;
    // The order comes from the first single pattern marked as current.
    ISinglePatternDataViewModel currentSinglePattern = patternCollectionViewModel.AllSinglePatternCollection.FirstOrDefault<ISinglePatternDataViewModel>((Func<ISinglePatternDataViewModel, bool>) (itm => itm.IsCurrent));
    if (currentSinglePattern != null)
      this.CurrentOrderDataViewModel = currentSinglePattern.OrderDataViewModel;
    foreach (ISinglePatternDataViewModel singlePatternDataViewModel in this.CurrentOrderDataViewModel.SinglePatternCollection)
    {
      // Uses the first pending form's shape thumbnail when the pattern has any pending forms, and
      // the design thumbnail otherwise.
      byte[] thumbnail = singlePatternDataViewModel.PendingFormCollection.Any<IPendingFormDataViewModel>() ? singlePatternDataViewModel.PendingFormCollection.First<IPendingFormDataViewModel>().SingleShapeDataViewModel.MetaDataViewModel.ThumbnailStream64X64 : singlePatternDataViewModel.DesignThumbnail.ThumbnailStream64X64;
      this.items.Add(new RegionStatusItem(singlePatternDataViewModel.Name, thumbnail, singlePatternDataViewModel));
    }
    this.worker.WorkerReportsProgress = true;
    this.worker.WorkerSupportsCancellation = true;
    this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnWorkerCompleted);
    this.worker.ProgressChanged += new ProgressChangedEventHandler(this.OnWorkerProgressChanged);
    this.worker.DoWork += new DoWorkEventHandler(this.OnWork);
    // Processing starts as soon as the view model is constructed.
    this.worker.RunWorkerAsync();
  }

  public IPatternCollectionViewModel PatternCollectionViewModel { get; }

  public IOrderDataViewModel CurrentOrderDataViewModel { get; }

  public IEnumerable<RegionStatusItem> Items => (IEnumerable<RegionStatusItem>) this.items;

  public event EventHandler<EventArgs<bool>> RunStatusChanged
  {
    add => this.runStatus.Add((Delegate) value);
    remove => this.runStatus.Remove((Delegate) value);
  }

  public void Dispose() => this.Dispose(true);

  /// <summary>
  /// Ignores every status except Completed, and ignores all messages once cancellation is pending.
  /// A missing IsFailed value counts as a failure. Any Completed message releases the wait in
  /// OnWork.
  /// </summary>
  public void Handle(TechnicalProcessingStatusMessage message)
  {
    if (this.worker.CancellationPending || message.StatusInfo != TechnicalProcessingStatusMessage.Status.Completed)
      return;
    if (!message.IsFailed.HasValue || message.IsFailed.Value)
      this.currentRunningItem.Status = RegionStatusItem.ProgressStatus.Failed;
    this.doneEvent.Set();
  }

  /// <summary>
  /// Marks the running item failed, stops its workflow, requests worker cancellation and tells
  /// listeners the run has ended.
  /// </summary>
  public void Cancel()
  {
    if (this.processing == null)
      return;
    this.currentRunningItem.Status = RegionStatusItem.ProgressStatus.Failed;
    this.processing.CancelWorkflow();
    this.worker.CancelAsync();
    this.runStatus.FireEvent((object) this, (object) new EventArgs<bool>(false));
  }

  /// <summary>
  /// Only the disposing path releases the worker and event and sets the disposed flag, so a call
  /// with false changes nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
    if (this.disposed)
      return;
    if (disposing)
    {
      this.worker.Dispose();
      this.doneEvent.Dispose();
      this.disposed = true;
    }
  }

  /// <summary>
  /// Runs on the worker thread and handles items strictly in list order.
  /// </summary>
  private void OnWork(object sender, DoWorkEventArgs doWorkEventArgs)
  {
    foreach (RegionStatusItem item in this.items)
    {
      this.unitsToRun = int.MaxValue;
      this.currentUnit = 0;
      this.currentRunningItem = item;
      item.Status = RegionStatusItem.ProgressStatus.InProgress;
      this.processing = DependencyInjectionFactory.GetInstance<ITechnicalProcessing>();
      this.processing.InstanceId = InstanceIdentification.Standard;
      this.processing.PatternData = this.PatternCollectionViewModel.PatternCollection.PatternProject;
      this.processing.SinglePattern = item.SinglePatternDataViewModel.SinglePattern;
      this.processing.WorkingMode = ProcessingWorkingMode.SequenceAll;
      // Projects of kind PatternKw load Default-kw.xml, and all others load Default.xml, both from
      // the application's Workflow folder.
      if (this.processing.PatternData.ProjectKind == PatternProjectKind.PatternKw)
        this.processing.LoadWorkflow(ApplicationSettings.Directories.ApplicationDirectory + "Workflow\\Default-kw.xml");
      else
        this.processing.LoadWorkflow(ApplicationSettings.Directories.ApplicationDirectory + "Workflow\\Default.xml");
      this.processing.ProcessUnitChanged += new EventHandler<EventArgs<IProcessUnitItemWrapper>>(this.OnCurrentProcessUnitChanged);
      // For example, 3 auto-expand units plus 7 auto-technic units give 10, so each unit change
      // advances the bar by 10 percent.
      this.unitsToRun = this.processing.AutoExpandProcess.ProcessUnits.Count + this.processing.AutoTechnicProcess.ProcessUnits.Count;
      this.processing.StartWorkflow();
      this.doneEvent.WaitOne();
      this.doneEvent.Reset();
      if (this.worker.CancellationPending)
        break;
      // The item is in the Error state when Handle marked it Failed.
      if (item.CurrentState == OperationState.Error)
      {
        item.IsValid = false;
        this.currentRunningItem.Status = RegionStatusItem.ProgressStatus.Failed;
        break;
      }
      ICreateSintral instance = DependencyInjectionFactory.GetInstance<ICreateSintral>();
      if (!instance.Generate(item.SinglePatternDataViewModel.TechnicState, false))
      {
        this.currentRunningItem.Status = RegionStatusItem.ProgressStatus.Failed;
        break;
      }
      item.IsValid = true;
      this.worker.ReportProgress(100, (object) item);
    }
    // IsValid becomes true only after a fully successful item, and the loop stops at the first
    // failure, so the valid items are a leading run of the list.
    if (this.items.Any<RegionStatusItem>((Func<RegionStatusItem, bool>) (i => i.IsValid)))
    {
      ISequenceManager instance = DependencyInjectionFactory.GetInstance<ISequenceManager>();
      instance.Description = "Auto Generated";
      foreach (RegionStatusItem regionStatusItem in this.items)
      {
        // Each file name is the machine-compatible order name, an underscore, and the knit
        // program's Sintral, jacquard or setup file name.
        if (regionStatusItem.IsValid)
          instance.AddSequenceElement(this.CurrentOrderDataViewModel.Name.MakeMachineCompatibleFilename(false) + "_" + regionStatusItem.SinglePatternDataViewModel.KnitProgramDataViewModel.SintralFileName, this.CurrentOrderDataViewModel.Name.MakeMachineCompatibleFilename(false) + "_" + regionStatusItem.SinglePatternDataViewModel.KnitProgramDataViewModel.JacquardFileName, this.CurrentOrderDataViewModel.Name.MakeMachineCompatibleFilename(false) + "_" + regionStatusItem.SinglePatternDataViewModel.KnitProgramDataViewModel.SetupFileName, regionStatusItem.SinglePatternDataViewModel.NumberOfPiecesToKnit);
      }
      // The path is joined by plain concatenation, so WorkingDirectory must already end with a
      // separator.
      instance.SaveSequenceAsSetup2($"{this.PatternCollectionViewModel.PatternCollection.PatternProject.WorkingDirectory}sequence_{this.CurrentOrderDataViewModel.Key}.seqx");
    }
    this.runStatus.FireEvent((object) this, (object) new EventArgs<bool>(false));
  }

  /// <summary>
  /// Counts units even after reporting stops. For example, unit 4 of 10 reports 40 percent.
  /// </summary>
  private void OnCurrentProcessUnitChanged(object sender, EventArgs<IProcessUnitItemWrapper> e)
  {
    ++this.currentUnit;
    if (this.currentRunningItem.IsValid || this.worker.CancellationPending)
      return;
    this.worker.ReportProgress(this.currentUnit * 100 / this.unitsToRun, (object) this.currentRunningItem);
  }

  private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
  {
    // Rethrows any exception from OnWork so it does not go unnoticed.
    if (e.Error != null)
      throw e.Error;
  }

  private void OnWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
  {
    if (this.worker.CancellationPending)
      return;
    RegionStatusItem userState = (RegionStatusItem) e.UserState;
    if (userState == null)
      return;
    userState.Status = RegionStatusItem.ProgressStatus.InProgress;
    userState.CurrentPercent = e.ProgressPercentage;
  }

  private int currentUnit;
}
