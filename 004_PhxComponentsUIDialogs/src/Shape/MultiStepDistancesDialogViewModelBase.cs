using System.Collections.ObjectModel;
using System.Windows.Input;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Shape.MultiStepNarrowingDistance;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.Dialogs.Shape
{
  /// <summary>
  /// Base of the multi-step distances dialogs (declared nowhere; written from the narrowing
  /// dialog's view model): the steps of the line the dialog is opened for and of its mirrored line,
  /// one distance view model per step (the main line, then its sub lines in sort order), on the
  /// side each line lies on. Each step's view model edits copies of its items and writes them back
  /// on <see cref="IMultiStepDistanceBaseViewModel.Apply"/>.
  /// </summary>
  public abstract class MultiStepDistancesDialogViewModelBase<T> : DialogViewModelBase
    where T : class, IMultiStepDistanceBaseViewModel
  {
    #region Constructors

    protected MultiStepDistancesDialogViewModelBase( ITableItemShapeLineViewModel shapeLineTableItemViewModel )
    {
      InitialTableItemShapeLineViewModel = shapeLineTableItemViewModel;

      // The line's side decides the list it goes to; its mirrored line (if any) fills the other.
      var mirroredLine = shapeLineTableItemViewModel.ShapeLineMirroredViewModel;
      bool isLeft = shapeLineTableItemViewModel.LineLocationForMainLine == LineLocation.LeftHalf;
      AddSteps( LeftMultiStepShapeLines, isLeft ? shapeLineTableItemViewModel : mirroredLine );
      AddSteps( RightMultiStepShapeLines, isLeft ? mirroredLine : shapeLineTableItemViewModel );

      ApplyCommand = new ActionCommand( OnApplyCommandExecute );
      InitPositionsOfAllStepsCommand = new ActionCommand( OnInitPositionsOfAllStepsExecute );
      ApplyDistanceToLeftCommand = new ActionCommand( () => ApplyDistanceToOtherSide( true ) );
      ApplyDistanceToRightCommand = new ActionCommand( () => ApplyDistanceToOtherSide( false ) );
    }

    #endregion

    #region Properties

    /// <summary>
    /// The (main) line the dialog was opened for.
    /// </summary>
    public ITableItemShapeLineViewModel InitialTableItemShapeLineViewModel { get; }

    public ObservableCollection<T> LeftMultiStepShapeLines { get; } = new ObservableCollection<T>();

    public ObservableCollection<T> RightMultiStepShapeLines { get; } = new ObservableCollection<T>();

    /// <summary>
    /// The step selected on the left side.
    /// </summary>
    public abstract T LeftCurrentViewModel { get; set; }

    /// <summary>
    /// The step selected on the right side.
    /// </summary>
    public abstract T RightCurrentViewModel { get; set; }

    public ActionCommand ApplyCommand { get; }

    public ActionCommand InitPositionsOfAllStepsCommand { get; }

    public ActionCommand ApplyDistanceToLeftCommand { get; }

    public ActionCommand ApplyDistanceToRightCommand { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Copies the distances of one side to the other (to the left when <paramref name="toLeft"/>).
    /// </summary>
    protected abstract void ApplyDistanceToOtherSide( bool toLeft );

    protected abstract T CreateMultiStepDistanceViewModel( ITableItemShapeLineViewModel shapeLineViewModel );

    /// <summary>
    /// Calculates the positions of the steps of every line of both sides.
    /// </summary>
    protected virtual void OnInitPositionsOfAllStepsExecute()
    {
      foreach ( var viewModel in LeftMultiStepShapeLines.Concat( RightMultiStepShapeLines ) )
      {
        viewModel.InitPositionsOfAllSteps();
      }
    }

    /// <summary>
    /// Writes the edited distances of every line of both sides back to the lines.
    /// </summary>
    protected virtual void OnApplyCommandExecute()
    {
      foreach ( var viewModel in LeftMultiStepShapeLines.Concat( RightMultiStepShapeLines ) )
      {
        viewModel.Apply();
      }
    }

    /// <summary>
    /// OK applies the distances, then closes.
    /// </summary>
    protected override bool OnOk()
    {
      OnApplyCommandExecute();
      return true;
    }

    /// <summary>
    /// The selected steps' tables take their keys (copy, paste, delete rows) first.
    /// </summary>
    public override bool HandleHotKey( KeyEventArgs e )
    {
      return ( LeftCurrentViewModel?.HandleHotKey( e ) ?? false )
             || ( RightCurrentViewModel?.HandleHotKey( e ) ?? false )
             || base.HandleHotKey( e );
    }

    public override void Cleanup()
    {
      foreach ( var viewModel in LeftMultiStepShapeLines.Concat( RightMultiStepShapeLines ) )
      {
        viewModel.Cleanup();
      }

      base.Cleanup();
    }

    private void AddSteps( ObservableCollection<T> steps, ITableItemShapeLineViewModel mainLine )
    {
      if ( mainLine is null )
      {
        return;
      }

      steps.Add( CreateMultiStepDistanceViewModel( mainLine ) );
      foreach ( var subLine in mainLine.SubTableItemShapeLineCollection.OrderBy( line => line.SortIndex ) )
      {
        steps.Add( CreateMultiStepDistanceViewModel( subLine ) );
      }
    }

    #endregion
  }
}
