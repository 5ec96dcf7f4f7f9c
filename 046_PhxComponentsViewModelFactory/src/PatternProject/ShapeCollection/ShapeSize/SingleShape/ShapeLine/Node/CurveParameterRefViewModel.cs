/*
 * Wraps an ICurveParameterRef for binding and routes edits through transactions. Each settable
 * property reads from the wrapped object; its setter writes only when the value differs, always
 * inside TransactionManagerHelper.UseTransaction with TransactionId.ModifyNode. Setters raise no
 * notification themselves. The constructor subscribes to the object's Changed event, and
 * OnCurveParameterChanged turns each reported property into a change notification for the matching
 * property here. It then re-raises the same arguments through ItemChanged. Cleanup undoes the
 * subscription and drops ItemChanged listeners, so it has to run before the view model is
 * discarded.
 */
#region Using directives

using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;

public class CurveParameterRefViewModel : BindingBase, ICurveParameterRefViewModel
{
   /// <summary>
   /// Backing store for the ItemChanged event. Its custom add and remove accessors put handlers
   /// here instead of in a delegate field, and Cleanup calls Clear on it to drop every listener at
   /// once.
   /// </summary>
   private readonly UiWeakEvent itemChangedUiWeakEvent = new();

   #region Constructor

   /// <summary>
   /// Both arguments are stored before subscribing. A null curveParameter throws a
   /// NullReferenceException on the subscription line. From here on, the wrapped object holds a
   /// handler pointing back at this instance until Cleanup removes it.
   /// </summary>
   public CurveParameterRefViewModel(TableItemShapeLineViewModel parentViewModel, ICurveParameterRef curveParameter)
   {
      ParentViewModel = parentViewModel;
      CurveParameter = curveParameter;
      CurveParameter.Changed += OnCurveParameterChanged;
   }

   #endregion

   #region Properties

   internal TableItemShapeLineViewModel ParentViewModel { get; }

   /// <summary>
   /// All settable properties below follow this pattern. The getter reads the wrapped object
   /// directly, so the view model keeps no copy of its own. The setter compares against the current
   /// model value, and an equal value opens no transaction and writes nothing. The UI hears about a
   /// real change only after the model raises Changed and OnCurveParameterChanged maps it back to
   /// this property.
   /// </summary>
   public Int32 BindOffWidthInStitches
   {
      get => CurveParameter.BindOffWidthInStitches;
      set
      {
         if (BindOffWidthInStitches != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.BindOffWidthInStitches = value; });
         }
      }
   }

   public Int32 CountStepMarksFairIsle
   {
      get => CurveParameter.CountStepMarksFairIsle;
      set
      {
         if (CountStepMarksFairIsle != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.CountStepMarksFairIsle = value; });
         }
      }
   }

   public Int32 CountStepsFairIsle
   {
      get => CurveParameter.CountStepsFairIsle;
      set
      {
         if (CountStepsFairIsle != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.CountStepsFairIsle = value; });
         }
      }
   }

   public ShapeMultiStepCountType CountTypeFairIsle
   {
      get => CurveParameter.CountTypeFairIsle;
      set
      {
         if (CountTypeFairIsle != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.CountTypeFairIsle = value; });
         }
      }
   }

   /// <summary>
   /// The wrapped model that every property reads and writes. It is fixed for the object's lifetime
   /// and is the source of the Changed events handled in OnCurveParameterChanged.
   /// </summary>
   public ICurveParameterRef CurveParameter { get; }

   public HeightCalculationKind HeightCalculationKind
   {
      get => CurveParameter.HeightCalculationKind;
      set
      {
         if (HeightCalculationKind != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.HeightCalculationKind = value; });
         }
      }
   }

   /// <summary>
   /// Byte-typed, so binding code must supply values in 0 to 255. The comparison and write behave
   /// like the Int32 properties.
   /// </summary>
   public Byte HeightFactor
   {
      get => CurveParameter.HeightFactor;
      set
      {
         if (HeightFactor != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.HeightFactor = value; });
         }
      }
   }

   public Byte HeightOffset
   {
      get => CurveParameter.HeightOffset;
      set
      {
         if (HeightOffset != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.HeightOffset = value; });
         }
      }
   }

   public Boolean IsBindOffAndNarrowingInOneRow
   {
      get => CurveParameter.IsBindOffAndNarrowingInOneRow;
      set
      {
         if (IsBindOffAndNarrowingInOneRow != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.IsBindOffAndNarrowingInOneRow = value; });
         }
      }
   }

   public Boolean IsCurveBindOffAllowed
   {
      get => CurveParameter.IsCurveBindOffAllowed;
      set
      {
         if (IsCurveBindOffAllowed != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.IsCurveBindOffAllowed = value; });
         }
      }
   }

   public Boolean IsFixedBindOffWidthInStitches
   {
      get => CurveParameter.IsFixedBindOffWidthInStitches;
      set
      {
         if (IsFixedBindOffWidthInStitches != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.IsFixedBindOffWidthInStitches = value; });
         }
      }
   }

   public Int32 MinStepHeightAtEnd
   {
      get => CurveParameter.MinStepHeightAtEnd;
      set
      {
         if (MinStepHeightAtEnd != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.MinStepHeightAtEnd = value; });
         }
      }
   }

   public Int32 MinStepHeightNarrowing
   {
      get => CurveParameter.MinStepHeightNarrowing;
      set
      {
         if (MinStepHeightNarrowing != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.MinStepHeightNarrowing = value; });
         }
      }
   }

   public Int32 MinStepHeightWidening
   {
      get => CurveParameter.MinStepHeightWidening;
      set
      {
         if (MinStepHeightWidening != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.MinStepHeightWidening = value; });
         }
      }
   }

   /// <summary>
   /// Uses Double.Equals instead of != for the comparison. The two differ only for NaN:
   /// NaN.Equals(NaN) is true, so assigning NaN when the model already holds NaN is skipped, while
   /// != would have opened a transaction.
   /// </summary>
   public Double PercentualBindOffWidth
   {
      get => CurveParameter.PercentualBindOffWidth;
      set
      {
         if (!PercentualBindOffWidth.Equals(value))
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.PercentualBindOffWidth = value; });
         }
      }
   }

   /// <summary>
   /// The inequality check on an array compares references, not contents. Assigning a new array
   /// with the same elements still runs a transaction. Changing the current array in place and
   /// assigning the same reference back is skipped, and no write reaches the model.
   /// </summary>
   public Position<Int32>[] PredefinedStepsBasePoints
   {
      get => CurveParameter.PredefinedStepsBasePoints;
      set
      {
         if (PredefinedStepsBasePoints != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.PredefinedStepsBasePoints = value; });
         }
      }
   }

   public RibType RibType
   {
      get => CurveParameter.RibType;
      set
      {
         if (RibType != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.RibType = value; });
         }
      }
   }

   /// <summary>
   /// Read-only here, with no setter and no transaction. It still gets a change notification in
   /// OnCurveParameterChanged when the model reports RibWidth.
   /// </summary>
   public Int32 RibWidth => CurveParameter.RibWidth;

   public SteppingHeight SteppingHeightOption
   {
      get => CurveParameter.SteppingHeightOption;
      set
      {
         if (SteppingHeightOption != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.SteppingHeightOption = value; });
         }
      }
   }

   public Int32 StepWidthNarrowing
   {
      get => CurveParameter.StepWidthNarrowing;
      set
      {
         if (StepWidthNarrowing != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.StepWidthNarrowing = value; });
         }
      }
   }

   public Int32 StepWidthNarrowingMax
   {
      get => CurveParameter.StepWidthNarrowingMax;
      set
      {
         if (StepWidthNarrowingMax != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.StepWidthNarrowingMax = value; });
         }
      }
   }

   public Int32 StepWidthNarrowingUpperLimit
   {
      get => CurveParameter.StepWidthNarrowingUpperLimit;
      set
      {
         if (StepWidthNarrowingUpperLimit != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.StepWidthNarrowingUpperLimit = value; });
         }
      }
   }

   public Int32 StepWidthWidening
   {
      get => CurveParameter.StepWidthWidening;
      set
      {
         if (StepWidthWidening != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.StepWidthWidening = value; });
         }
      }
   }

   public Int32 StepWidthWideningMax
   {
      get => CurveParameter.StepWidthWideningMax;
      set
      {
         if (StepWidthWideningMax != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.StepWidthWideningMax = value; });
         }
      }
   }

   public Int32 StepWidthWideningUpperLimit
   {
      get => CurveParameter.StepWidthWideningUpperLimit;
      set
      {
         if (StepWidthWideningUpperLimit != value)
         {
            TransactionManagerHelper.UseTransaction(TransactionId.ModifyNode, () => { CurveParameter.StepWidthWideningUpperLimit = value; });
         }
      }
   }

   #endregion

   #region Methods

   /// <summary>
   /// After this call, model changes no longer reach PropertyChanged or ItemChanged listeners of
   /// this instance. The wrapped object also no longer references it through the Changed handler.
   /// ParentViewModel and CurveParameter stay set.
   /// </summary>
   public void Cleanup()
   {
      CurveParameter.Changed -= OnCurveParameterChanged;
      this.itemChangedUiWeakEvent.Clear();
   }

   /// <summary>
   /// Adding and removing handlers goes through itemChangedUiWeakEvent. Every handler added here is
   /// therefore affected by the Clear in Cleanup, and callers need no explicit remove before the
   /// view model is cleaned up.
   /// </summary>
   public event EventHandler<EventArgs<CurveParameterRefProperties>> ItemChanged
   {
      add => this.itemChangedUiWeakEvent.Add(value);
      remove => this.itemChangedUiWeakEvent.Remove(value);
   }

   /// <summary>
   /// Only raises a notification for the inherited Translation member, so bindings to it re-read
   /// the text. None of the curve parameter properties are touched.
   /// </summary>
   public void ChangeLanguage()
   {
      OnPropertyChanged(() => Translation);
   }

   /// <summary>
   /// The single path from model changes to the UI. For example, a transaction that sets
   /// StepWidthWidening makes the model raise Changed with
   /// CurveParameterRefProperties.StepWidthWidening. The matching case then raises a notification
   /// for the StepWidthWidening property, and the same event args go out through ItemChanged.
   /// </summary>
   private void OnCurveParameterChanged(Object sender, EventArgs<CurveParameterRefProperties> e)
   {
      // Each case maps one enum value to the property of the same name. An enum value with no case
      // raises no property notification here, but it still falls through to the ItemChanged call
      // below.
      switch (e.Argument)
      {
         case CurveParameterRefProperties.HeightCalculationKind:
            OnPropertyChanged(() => HeightCalculationKind);
            break;
         case CurveParameterRefProperties.HeightFactor:
            OnPropertyChanged(() => HeightFactor);
            break;
         case CurveParameterRefProperties.HeightOffset:
            OnPropertyChanged(() => HeightOffset);
            break;
         case CurveParameterRefProperties.CountStepMarksFairIsle:
            OnPropertyChanged(() => CountStepMarksFairIsle);
            break;
         case CurveParameterRefProperties.CountStepsFairIsle:
            OnPropertyChanged(() => CountStepsFairIsle);
            break;
         case CurveParameterRefProperties.IsBindOffAndNarrowingInOneRow:
            OnPropertyChanged(() => IsBindOffAndNarrowingInOneRow);
            break;
         case CurveParameterRefProperties.IsCurveBindOffAllowed:
            OnPropertyChanged(() => IsCurveBindOffAllowed);
            break;
         case CurveParameterRefProperties.MinStepHeightAtEnd:
            OnPropertyChanged(() => MinStepHeightAtEnd);
            break;
         case CurveParameterRefProperties.MinStepHeightNarrowing:
            OnPropertyChanged(() => MinStepHeightNarrowing);
            break;
         case CurveParameterRefProperties.MinStepHeightWidening:
            OnPropertyChanged(() => MinStepHeightWidening);
            break;
         case CurveParameterRefProperties.PercentualBindOffWidth:
            OnPropertyChanged(() => PercentualBindOffWidth);
            break;
         case CurveParameterRefProperties.BindOffWidthInStitches:
            OnPropertyChanged(() => BindOffWidthInStitches);
            break;
         case CurveParameterRefProperties.IsFixedBindOffWidthInStitches:
            OnPropertyChanged(() => IsFixedBindOffWidthInStitches);
            break;
         case CurveParameterRefProperties.PredefinedStepsBasePoints:
            OnPropertyChanged(() => PredefinedStepsBasePoints);
            break;
         case CurveParameterRefProperties.RibType:
            OnPropertyChanged(() => RibType);
            break;
         // Notified even though this class cannot set RibWidth, because the model can change it by
         // itself or as a side effect of other settings.
         case CurveParameterRefProperties.RibWidth:
            OnPropertyChanged(() => RibWidth);
            break;
         case CurveParameterRefProperties.StepWidthNarrowing:
            OnPropertyChanged(() => StepWidthNarrowing);
            break;
         case CurveParameterRefProperties.StepWidthNarrowingMax:
            OnPropertyChanged(() => StepWidthNarrowingMax);
            break;
         case CurveParameterRefProperties.StepWidthNarrowingUpperLimit:
            OnPropertyChanged(() => StepWidthNarrowingUpperLimit);
            break;
         case CurveParameterRefProperties.StepWidthWidening:
            OnPropertyChanged(() => StepWidthWidening);
            break;
         case CurveParameterRefProperties.StepWidthWideningMax:
            OnPropertyChanged(() => StepWidthWideningMax);
            break;
         case CurveParameterRefProperties.StepWidthWideningUpperLimit:
            OnPropertyChanged(() => StepWidthWideningUpperLimit);
            break;
         case CurveParameterRefProperties.SteppingHeightOption:
            OnPropertyChanged(() => SteppingHeightOption);
            break;
         case CurveParameterRefProperties.CountTypeFairIsle:
            OnPropertyChanged(() => CountTypeFairIsle);
            break;
      }

      // Runs after the property notification for every argument, matched or not. Listeners receive
      // this view model as sender, not the wrapped object, together with the unmodified event args
      // from the model.
      this.itemChangedUiWeakEvent.FireEvent(this, e);
   }

   #endregion
}
