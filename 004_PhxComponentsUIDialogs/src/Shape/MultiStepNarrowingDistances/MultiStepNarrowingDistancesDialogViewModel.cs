/*
 * A view model for a dialog that edits multistep narrowing distances of shape lines on a left and
 * a right side. It builds two combo lists, narrowing looks and overlap width narrowings, each
 * starting with a default entry whose Value is null, and preselects the initial shape line's own
 * values. It overrides hooks of the base class: it copies steps from one side to the other and
 * writes the chosen presets into every line before the base initialises step positions. It also
 * wraps the base apply in a transaction. Changing the current left or right step commits any open
 * row edit in the old step's grid first.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI;
using Phx.Components.UI.VmControls.Shape.MultiStepNarrowingDistance;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

namespace Phx.Components.UI.Dialogs.Shape.MultiStepNarrowingDistances
{
  /// <summary>
  /// View model for MultiStepNarrowingDistancesDialog
  /// </summary>
  [HelpTopic(HelpTopicId.MultiStepNarrowingDistancesDialog)]
  public class MultiStepNarrowingDistancesDialogViewModel
    : MultiStepDistancesDialogViewModelBase<MultiStepNarrowingDistanceViewModel>
  {
    #region Fields

    /// <summary>
    /// Null stands for the default entry, whose Value is null.
    /// </summary>
    private ShapeNarrowingLook? shapeNarrowingLook;

    private ShapeOverlapWidthNarrowing? shapeOverlapWidthNarrowing;

    private MultiStepNarrowingDistanceViewModel leftCurrentViewModel;

    private MultiStepNarrowingDistanceViewModel rightCurrentViewModel;

    #endregion

    #region Constructors

    public MultiStepNarrowingDistancesDialogViewModel( ITableItemShapeLineViewModel shapeLineTableItemViewModel )
      : base( shapeLineTableItemViewModel )
    {
      // The lists are filled before the selections are set; a null selection from the line matches
      // the default entry.
      InitShapeNarrowingLookItems();
      InitShapeOverlapWidthNarrowingItems();
      ShapeNarrowingLook = InitialTableItemShapeLineViewModel.MultiStepNarrowingViewModel.ShapeNarrowingLook;
      ShapeOverlapWidthNarrowing =
        InitialTableItemShapeLineViewModel.MultiStepNarrowingViewModel.ShapeOverlapWidthNarrowing;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Array of <see cref="ShapeNarrowingLookItemWrapperViewModel"/>
    /// </summary>
    public ObservableCollection<ShapeNarrowingLookItemWrapperViewModel> NarrowingLookItems { get; } =
      new ObservableCollection<ShapeNarrowingLookItemWrapperViewModel>();

    /// <summary>
    /// Array of Overlap Width narrowing coefficients
    /// </summary>
    public ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel> ShapeOverlapWidthNarrowingItems
    {
      get;
    } =
      new ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel>();

    /// <summary>
    /// Selected <see cref="ShapeNarrowingLook"/> in the combo box
    /// </summary>
    public ShapeNarrowingLook? ShapeNarrowingLook
    {
      get => shapeNarrowingLook;
      set
      {
        // Notification is raised only on a real change; two nulls compare equal, so re-selecting
        // the default entry raises nothing.
        if ( ShapeNarrowingLook != value )
        {
          shapeNarrowingLook = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Selected <see cref="ShapeOverlapWidthNarrowing"/> in the combo box
    /// </summary>
    public ShapeOverlapWidthNarrowing? ShapeOverlapWidthNarrowing
    {
      get => shapeOverlapWidthNarrowing;
      set
      {
        if ( ShapeOverlapWidthNarrowing != value )
        {
          shapeOverlapWidthNarrowing = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <inheritdoc />
    public override MultiStepNarrowingDistanceViewModel LeftCurrentViewModel
    {
      get => leftCurrentViewModel;
      set
      {
        if ( LeftCurrentViewModel != value )
        {
          // Commits an edit still open in the old step's current row to that step's item before
          // another step becomes current; the null-conditionals cover the first assignment and a
          // step without a grid.
          leftCurrentViewModel?.CurrentDataGrid?.CommitEdit( DataGridEditingUnit.Row, true );
          leftCurrentViewModel = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <inheritdoc />
    public override MultiStepNarrowingDistanceViewModel RightCurrentViewModel
    {
      get => rightCurrentViewModel;
      set
      {
        if ( RightCurrentViewModel != value )
        {
          // Same commit-before-switch rule as on the left side.
          rightCurrentViewModel?.CurrentDataGrid?.CommitEdit( DataGridEditingUnit.Row, true );
          rightCurrentViewModel = value;
          OnAutoPropertyChanged();
        }
      }
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    protected override void ApplyDistanceToOtherSide( bool toLeft )
    {
      // Steps are paired by index, left step i with right step i, so unequal counts leave both
      // sides unchanged.
      if ( LeftMultiStepShapeLines.Count != RightMultiStepShapeLines.Count )
      {
        // data mismatch, should not happen;
        return;
      }

      for ( int i = 0; i < LeftMultiStepShapeLines.Count; i++ )
      {
        var leftStep = LeftMultiStepShapeLines[i];
        var rightStep = RightMultiStepShapeLines[i];
        // The target side's items are cleared and replaced by copies. For example, with three
        // items on the left and two on the right, toLeft leaves the left with two new items. Each
        // copy is a new data item created by the target line's narrowing data and filled by
        // CopyTo, so after copying the two sides hold separate item objects.
        if ( toLeft )
        {
          leftStep.MultiStepNarrowingItems
            .Clear();
          foreach ( var itemWrapperViewModel in rightStep.MultiStepNarrowingItems )
          {
            var newMultiStepNarrowingItem =
              leftStep.TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DataItem
                .CreateMultiStepNarrowingItem();
            itemWrapperViewModel.DataItem
              .CopyTo( newMultiStepNarrowingItem );
            var multiStepNarrowingDistanceItemWrapperViewModel =
              new MultiStepNarrowingDistanceItemWrapperViewModel( leftStep,
                newMultiStepNarrowingItem );
            leftStep.MultiStepNarrowingItems
              .Add( multiStepNarrowingDistanceItemWrapperViewModel );
          }
        }
        else
        {
          // Mirror of the branch above: the right side is rebuilt from copies of the left side's
          // items.
          rightStep.MultiStepNarrowingItems
            .Clear();
          foreach ( var itemWrapperViewModel in leftStep.MultiStepNarrowingItems )
          {
            var newMultiStepNarrowingItem =
              rightStep.TableItemShapeLineViewModel.MultiStepNarrowingViewModel.DataItem
                .CreateMultiStepNarrowingItem();
            itemWrapperViewModel.DataItem
              .CopyTo( newMultiStepNarrowingItem );
            var multiStepNarrowingDistanceItemWrapperViewModel =
              new MultiStepNarrowingDistanceItemWrapperViewModel( rightStep,
                newMultiStepNarrowingItem );
            rightStep.MultiStepNarrowingItems
              .Add( multiStepNarrowingDistanceItemWrapperViewModel );
          }
        }
      }
    }

    /// <inheritdoc />
    protected override void OnInitPositionsOfAllStepsExecute()
    {
      // Writes the current combo selections, null included, into the calculation narrowing of each
      // line on both sides.
      void SetPresets( ITableItemShapeLineViewModel tableItemShapeLineViewModel )
      {
        var multiStepNarrowingModel = tableItemShapeLineViewModel.DataItem.MultiStepNarrowingForCalculation;
        multiStepNarrowingModel.ShapeNarrowingLook = ShapeNarrowingLook;
        multiStepNarrowingModel.ShapeOverlapWidthNarrowing = ShapeOverlapWidthNarrowing;
      }
      foreach ( var viewModel in LeftMultiStepShapeLines )
      {
        SetPresets( viewModel.TableItemShapeLineViewModel );
      }

      foreach ( var viewModel in RightMultiStepShapeLines )
      {
        SetPresets( viewModel.TableItemShapeLineViewModel );
      }

      // Called last, so the base step runs only after every line carries the presets.
      base.OnInitPositionsOfAllStepsExecute();
    }

    /// <inheritdoc />
    protected override MultiStepNarrowingDistanceViewModel CreateMultiStepDistanceViewModel(
      ITableItemShapeLineViewModel shapeLineViewModel )
    {
      return new MultiStepNarrowingDistanceViewModel(shapeLineViewModel );
    }

    /// <summary>
    /// The base apply runs inside a TransactionUnit, so its narrowing changes are grouped under one
    /// transaction id; the unit is disposed even if the base throws.
    /// </summary>
    protected override void OnApplyCommandExecute()
    {
      // multistep narrowings have possibly been changed
      using ( new TransactionUnit( TransactionId
          .MultiStepNarrowingsInMultiStepNarrowingsDistancesDialogChanged ) )
      {
        base.OnApplyCommandExecute();
      }
    }

    private void InitShapeNarrowingLookItems()
    {
      var shapeNarrowingLookViewModel = Phx.Components.ViewModelFactory.ViewModel.Factory
        .GetShapeNarrowingLookViewModel();
      // The repository's first item only seeds the constructor and is replaced below. First throws
      // InvalidOperationException if the repository is empty.
      var defaultLookItemWrapperViewModel = new ShapeNarrowingLookItemWrapperViewModel(
        shapeNarrowingLookViewModel.Items
          .First() )
      {
        IsDefaultValue = true,
         Value = null
      };
      NarrowingLookItems.Add( defaultLookItemWrapperViewModel );

      foreach ( var shapeNarrowingLookItemViewModel in shapeNarrowingLookViewModel.Items )
      {
        // Width and combined narrowing are offered only when the main line is a knitted gore
        // shape; every other look is always listed.
        // Knitted gore shapes and the width/combined narrowing looks are another version's (no
        // such curve type or looks here): the test reads never true.
        if ( ( true /* other version: InitialTableItemShapeLineViewModel.ShapeCurveTypeForMainLine
               != ShapeCurveType.KnittedGoreShape */ )
             && ( ( false /* other version: shapeNarrowingLookItemViewModel.Value
                    == Phx.Components.Data.PatternData.Shape.ShapeNarrowingLook.WidthNarrowing */ )
                  || ( false /* other version: shapeNarrowingLookItemViewModel.Value
                       == Phx.Components.Data.PatternData.Shape.ShapeNarrowingLook.CombinedNarrowing */ ) ) )
        {
          // width and combined narrowing only for knitted gore shapes => skip

          continue;
        }

        // Each repository item gets its own non-default wrapper carrying that item's value.
        var lookItemWrapperViewModel = new ShapeNarrowingLookItemWrapperViewModel( shapeNarrowingLookItemViewModel )
        {
          Value = shapeNarrowingLookItemViewModel.Value, IsDefaultValue = false
        };
        NarrowingLookItems.Add( lookItemWrapperViewModel );
      }

      // set IsDefaultValue to true on that item having the value InitialTableItemShapeLineViewModel.DefaultShapeNarrowingLook as Value
      var defaultValueItemWrapperViewModel = NarrowingLookItems.First( itm => itm.IsDefaultValue );
      // The default entry keeps Value null but now holds the repository item equal to the line's
      // DefaultShapeNarrowingLook. First throws if no repository item has that value.
      var shapeNarrowingDefaultValue =
        InitialTableItemShapeLineViewModel.MultiStepNarrowingViewModel.DefaultShapeNarrowingLook;
      defaultValueItemWrapperViewModel.ShapeNarrowingLookItemViewModel = shapeNarrowingLookViewModel.Items.First(
        itm => itm.Value == shapeNarrowingDefaultValue );
    }

    private void InitShapeOverlapWidthNarrowingItems()
    {
      // Uses the line's own filling knitting action, or the default one when that is null.
      var kaVm =
        InitialTableItemShapeLineViewModel.MultiStepNarrowingViewModel
          .FillingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel
        ?? InitialTableItemShapeLineViewModel.MultiStepNarrowingViewModel
          .FillingKnittingActionIdentifierWithInheritanceViewModel.DefaultKnittingActionViewModel;
      // For a knitting action that is not a module, the overlap list stays empty, without even a
      // default entry.
      if ( !( kaVm is Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.IModuleViewModelBase
            moduleKaViewModel ) )
      {
        return;
      }

      // Only the first regionized module is consulted; if there is none or it offers no items, the
      // list stays empty.
      var regionizedModuleViewModel = moduleKaViewModel.RegionizedModuleViewModels
        .FirstOrDefault();
      if ( ( regionizedModuleViewModel != null )
           && regionizedModuleViewModel.ModuleNarrowingInfoViewModel
             .PossibleShapeOverlapWidthNarrowingItemViewModels.Any() )
      {
        var shapeOverlapWidthNarrowingViewModel =
          Phx.Components.ViewModelFactory.ViewModel.Factory.GetShapeOverlapWidthNarrowingViewModel();

        // add the default item wrapper
        var defaultValueItemWrapperViewModel = new ShapeOverlapWidthNarrowingItemWrapperViewModel(
          shapeOverlapWidthNarrowingViewModel.Items
            .First() )
        {
          IsDefaultValue = true,
           Value = null,
           ShapeOverlapWidthNarrowingItemViewModel =
             shapeOverlapWidthNarrowingViewModel.Items.First(
               itm => itm.Value
                      == InitialTableItemShapeLineViewModel.MultiStepNarrowingViewModel
                        .DefaultShapeOverlapWidthNarrowing )
        };
        ShapeOverlapWidthNarrowingItems.Add( defaultValueItemWrapperViewModel );

        // add the possible overlap width narrowing items
        foreach ( var shapeOverlapWidthNarrowingItemViewModel in regionizedModuleViewModel
          .ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowingItemViewModels )
        {
          // Only the module's possible items follow the default, not the whole repository; a
          // module offering two items gives a list of three entries.
          var lookItemWrapperViewModel = new ShapeOverlapWidthNarrowingItemWrapperViewModel(
            shapeOverlapWidthNarrowingItemViewModel )
          {
            Value = shapeOverlapWidthNarrowingItemViewModel.Value, IsDefaultValue = false
          };
          ShapeOverlapWidthNarrowingItems.Add( lookItemWrapperViewModel );
        }
      }
    }

    #endregion
  }
}
