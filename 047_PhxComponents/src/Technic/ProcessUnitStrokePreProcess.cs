using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;

namespace Phx.Components.Technic
{
    //----------------------------------------------------------------

    /// <summary>
    /// ProcessUnit Stroke Pre-Process
    /// </summary>
    public class ProcessUnitStrokePreProcess : ProcessUnitTechnicBase, IProcessUnitStrokePreProcess
    {
        #region IProcessUnitTechnicBase Members

        public override string UnitAbbreviation
        {
            get { return EvidenceMessageKind.STP.ToString (); }
        }

        #endregion IProcessUnitTechnicBase Members

        /// <summary>
        /// Covers every row, 0 to NrOfRows - 1 inclusive. With zero rows the range passed on is 0
        /// to -1.
        /// </summary>
        public override void Start ()
        {
            // Start the preprocess for all available rows
            Start (0, State.NrOfRows - 1);
        }

        /// <summary>
        /// The inclusive row range is handed to ExecuteStrokePreProcessing unchanged, with no
        /// bounds check here.
        /// </summary>
        public void Start (int fromRowIndex, int toRowIndex)
        {
            // Only a Failed status produces a message. Any other status returns without recording
            // anything.
            try
            {
                // start the pre processing
                ProcessingAndErrorState processingAndErrorState = StrokePreProcessing.ExecuteStrokePreProcessing (fromRowIndex, toRowIndex, State, this);

                // check the result
                if (processingAndErrorState.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                {
                    // Evaluate ErrorNumber
                    EvidenceMessage evidenceMessage = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration> ().BuildErrorMessage (State, processingAndErrorState);

                    // log the error
                    if (evidenceMessage != null)
                    {
                        // A message is recorded only when BuildErrorMessage returns one. A null
                        // result is silently dropped.
                        AddMessage (evidenceMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                // do not create an Exceptinon message in this case,
                // this could happen if the user chooses to switch between RecipeEditMode and Automatic production. At the moment
                // of switching the vision system write thread is aborted. When opening the new recipe in automatic mode the Preprocess
                // unit is started with exactly the same params but will not have the ThreadAbort Exception
                // to prevent creating this error/evidnence message, the the exception is ignored/handled this way
                if (!(exception is System.Threading.ThreadAbortException))
                {
                    // A new state is used because the one from ExecuteStrokePreProcessing is
                    // unavailable once it throws. Every non-abort exception is therefore reported
                    // as the same internal error, whatever its type.
                    ProcessingAndErrorState processingAndErrorState = new ProcessingAndErrorState ();
                    // This reuses the stroke generation message kind, so the stroke generation
                    // unit builds the report for both the failure and the exception path.
                    processingAndErrorState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_InternalError;

                    // Evaluate ErrorNumber
                    EvidenceMessage evidenceMessage = DependencyInjectionFactory.GetInstance<IProcessUnitStrokeGeneration> ().BuildErrorMessage (State, processingAndErrorState);

                    // log the error
                    if (evidenceMessage != null)
                    {
                        AddMessage (evidenceMessage);
                    }
                }
            }
        }
    }

    //----------------------------------------------------------------
}
