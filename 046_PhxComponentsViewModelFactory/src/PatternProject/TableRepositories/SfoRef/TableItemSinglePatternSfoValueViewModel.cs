/*
 * Presents one SFO table item's values as they apply to a single pattern, with nothing cached.
 * Each getter reads the parent item's data item, keyed by the current pattern, on every access.
 * The three corrections are stored as shorts in tenths and come back as doubles. The add and
 * remove overrides attach and detach NodeChanged on the node view models they receive. NodeChanged
 * then turns each changed node property into property-changed notifications, and adding or
 * removing a node refreshes all eight values at once.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef {

    public class
      TableItemSinglePatternSfoValueViewModel : TableItemSinglePatternValuesViewModelBase<TableItemSfoViewModel,
                                                  TableSfoViewModel, ITableItemRefSfo, ITableItemNodeSfoViewModel, ITableItemRefNodeSfo>, ITableItemSinglePatternValueSfoViewModel {

        #region constructor
        public TableItemSinglePatternSfoValueViewModel( TableItemSfoViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel )
          : base( parentViewModel, singlePatternDataViewModel ) {
        }
        #endregion

        #region ITableItemSinglePatternValueSfoViewModel Members


        public string Description {
            // The data item yields a text GID for this pattern, and TranslationManager resolves it
            // to text on every read.
            get { return TranslationManager.GetTextByGID( ParentViewModel.DataItem.GetDescription( SinglePatternDataViewModel.SinglePattern ) ); }
        }


        public double? WorkingCorrection {
            get {
                // Stored in tenths, so 25 gives 2.5 and -3 gives -0.3. A missing value stays null
                // rather than becoming 0.
                short? erg = ParentViewModel.DataItem.GetWorkingCorrection( SinglePatternDataViewModel.SinglePattern );
                return ( erg == null ) ? null : erg / 10D;

            }
        }

        public double? LoweringCorrection {
            get {
                // Same tenths conversion as WorkingCorrection, e.g. 12 gives 1.2.
                short? erg = ParentViewModel.DataItem.GetLoweringCorrection( SinglePatternDataViewModel.SinglePattern );
                return ( erg == null ) ? null : erg / 10D;
            }
        }


        public double? CommuteCorrection {
            get {
                // Same tenths conversion as WorkingCorrection, e.g. 7 gives 0.7.
                short? erg = ParentViewModel.DataItem.GetCommuteCorrection( SinglePatternDataViewModel.SinglePattern );
                return ( erg == null ) ? null : erg / 10D;
            }
        }


        public OperationModeSfo? OperationMode => ParentViewModel.DataItem.GetOperationMode( SinglePatternDataViewModel.SinglePattern );

        
        /// <summary>
        /// Every non-null OperationMode needs a matching entry in the factory's operation-mode
        /// list, or First throws InvalidOperationException. OperationMode is read twice here, and
        /// each read queries the data item again.
        /// </summary>
        public StaticRepositories.OperationMode.IOperationModeItemViewModel SelectedOperationMode => OperationMode != null ?
            ( ViewModel.Factory.GetOperationModeViewModel().Items.First( x => x.Value == OperationMode ) ) : null;


        public short? REC => ParentViewModel.DataItem.GetREC( SinglePatternDataViewModel.SinglePattern );


        public byte? PREC => ParentViewModel.DataItem.GetPREC( SinglePatternDataViewModel.SinglePattern );



        /// <summary>
        /// returns the parent table item
        /// </summary>
        public ITableItemSfoViewModel TableItemSfoViewModel {
            get { return ParentViewModel; }
        }


        #endregion

        #region private method


        /// <summary>
        /// Must stay symmetric with RemoveChangeHandler, so that a detached node stops raising
        /// notifications on this view model.
        /// </summary>
        protected override void AddChangeHandler( ITableItemNodeSfoViewModel item ) {
            item.NodeChanged += NodeChanged;
        }


        protected override void RemoveChangeHandler( ITableItemNodeSfoViewModel item ) {
            item.NodeChanged -= NodeChanged;
        }


        /// <summary>
        /// Adding or removing a node can change any of the pattern-specific values, so every
        /// exposed property is re-announced, including the derived SelectedOperationMode.
        /// </summary>
        protected override void UpdateAfterNodeAddOrRemove() {
            OnPropertyChanged( () => Description );
            OnPropertyChanged( () => WorkingCorrection );
            OnPropertyChanged( () => LoweringCorrection );
            OnPropertyChanged( () => CommuteCorrection );
            OnPropertyChanged( () => OperationMode );
            OnPropertyChanged( () => SelectedOperationMode );
            OnPropertyChanged( () => REC );
            OnPropertyChanged( () => PREC );
        }


        /// <summary>
        /// Each node property maps to exactly one notification. The exception is OperationMode,
        /// which also refreshes SelectedOperationMode because that property is derived from it.
        /// Enum values not listed here raise nothing.
        /// </summary>
        private void NodeChanged( object sender, EventArgs<TableItemRefNodeSfoProperties> e ) {
            switch( e.Argument ) {
                case TableItemRefNodeSfoProperties.Description:
                    OnPropertyChanged( () => Description );
                    break;
                case TableItemRefNodeSfoProperties.WorkingCorrection:
                    OnPropertyChanged( () => WorkingCorrection );
                    break;
                case TableItemRefNodeSfoProperties.LoweringCorrection:
                    OnPropertyChanged( () => LoweringCorrection );
                    break;
                case TableItemRefNodeSfoProperties.CommuteCorrection:
                    OnPropertyChanged( () => CommuteCorrection );
                    break;
                case TableItemRefNodeSfoProperties.OperationMode:
                    OnPropertyChanged( () => OperationMode );
                    OnPropertyChanged( () => SelectedOperationMode );
                    break;
                case TableItemRefNodeSfoProperties.REC:
                    OnPropertyChanged( () => REC );
                    break;
                case TableItemRefNodeSfoProperties.PREC:
                    OnPropertyChanged( () => PREC );
                    break;
            }
        }
        #endregion

    }
}
