using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.Base.Table
{
    /// <summary>
    /// Stellt ein TableViewModelBase-Objekt zur Verfügung, welches für die grundlegenden Tabellenmethoden und die Kommunikation zuständig ist.
    /// </summary>
    public abstract class TableRefBaseViewModel : RepositoryBase, ITableRefBaseViewModel
    {
        public abstract TableKind TableKind { get; }

        public abstract IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Untyped item collection; MyItems keeps only the entries that are
        /// TableItemRefBaseViewModel.
        /// </summary>
        protected System.Collections.ICollection internalItems;

        #region Events

        internal abstract void FireIsUsedChangeEvent(ITableItemRefBaseViewModel tableItemRefBaseViewModel);

        internal abstract void FireIsReferencedChangeEvent(ITableItemRefBaseViewModel tableItemRefBaseViewModel);

        #endregion

        /// <summary>
        /// Gets the items.
        /// </summary>
        protected IEnumerable<ITableItemRefBaseViewModel> MyItems => internalItems.OfType<TableItemRefBaseViewModel>().Cast<ITableItemRefBaseViewModel>();

        /// <summary>
        /// Calls the <see cref="RepositoryBase.SetBaseInformation"/> Method.
        /// </summary>
        protected TableRefBaseViewModel() : base()
        {
            // The base information is set in the constructor, so it exists before any derived
            // constructor body runs.
            SetBaseInformation();
        }
    }


}
