/*
 * Holds a stitch length key that may be null, Key16.Empty or a real key, together with a default
 * key. Each key is resolved to the first matching item view model in
 * TableStitchLengthViewModel.Items. Setting a different key reruns its Update method, which
 * recomputes the flags and the looked-up view model before announcing the key itself. A lookup is
 * done once per update, so items added to the table later are found only when a key changes or an
 * Update method is called again.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

namespace Phx.Components.ViewModelFactory.Base
{
    public class StitchLengthUsageWithInheritanceViewModel : BindingBase, IStitchLengthUsageWithInheritanceViewModel
    {
        #region Instance variables

        private bool isNull;
        private bool isEmpty;
        private bool isDefaultEmpty;
        private Key16? stitchLengthKey;
        private Key16 defaultStitchLengthKey;
        private ITableItemStitchLengthViewModel stitchLengthItemViewModel;
        private ITableItemStitchLengthViewModel defaultStitchLengthViewModel;

        #endregion


        #region Constructor

        public StitchLengthUsageWithInheritanceViewModel(ITableStitchLengthViewModel tableStitchLengthViewModel, Key16? stitchLengthKey, Key16 defaultStitchLengthKey)
        {
            TableStitchLengthViewModel = tableStitchLengthViewModel;
            StitchLengthKey = stitchLengthKey;
            DefaultStitchLengthKey = defaultStitchLengthKey;
            // A non-null key has already been resolved by the StitchLengthKey setter; a null key
            // leaves the field unchanged, so the setter skips and the null state must be set here.
            // Setting the default key runs the default lookup unless it already equals the field's
            // default value, so the default lookup is run here as well.
            UpdateDefaultKnittingElement();
            if (!StitchLengthKey.HasValue)
            {
                UpdateKnittingElement();
            }
        }

        #endregion


        #region public properties


        /// <summary>
        /// This is null when the default key is Key16.Empty and also when no table item has that
        /// key. IsDefaultEmpty tells the two cases apart.
        /// </summary>
        public ITableItemStitchLengthViewModel DefaultStitchLengthViewModel
        {
            get
            {
                return defaultStitchLengthViewModel;
            }
            private set
            {
                if (DefaultStitchLengthViewModel != value)
                {
                    defaultStitchLengthViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Example: for a default key equal to Key16.Empty, IsDefaultEmpty becomes true and the
        /// view model null, with no table scan. For any other key, IsDefaultEmpty becomes false and
        /// the first item with an equal Key is used, or null if none matches.
        /// </summary>
        internal void UpdateDefaultKnittingElement()
        {
            IsDefaultEmpty = DefaultStitchLengthKey.Equals(Key16.Empty);

            DefaultStitchLengthViewModel = IsDefaultEmpty ? null :
            TableStitchLengthViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(DefaultStitchLengthKey));
        }

        /// <summary>
        /// IsNull and IsEmpty have public setters, so outside code can change them without changing
        /// the key. The next UpdateKnittingElement overwrites them.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return isNull;
            }
            set
            {
                if (IsNull != value)
                {
                    isNull = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }
            set
            {
                if (IsEmpty != value)
                {
                    isEmpty = value;
                    OnAutoPropertyChanged();
                }
            }
        }


        public ITableItemStitchLengthViewModel StitchLengthViewModel
        {
            get
            {
                return stitchLengthItemViewModel;
            }
            private set
            {
                if (StitchLengthViewModel != value)
                {
                    stitchLengthItemViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// There are three states. A null key gives IsNull true, IsEmpty false and no view model.
        /// Key16.Empty gives IsNull false, IsEmpty true and no view model. Any other key gives both
        /// flags false and the first table item with that key, or null if it is not in the table.
        /// </summary>
        internal void UpdateKnittingElement()
        {
            if (StitchLengthKey != null)
            {
                IsNull = false;
                IsEmpty = StitchLengthKey.Value.Equals(Key16.Empty);

                StitchLengthViewModel = IsEmpty ? null :
                TableStitchLengthViewModel.Items
                    .FirstOrDefault(itm =>
                    {
                        var k = itm.Key;
                        return k.Equals(StitchLengthKey.Value);
                    });
            }
            else
            {
                IsNull = true;
                IsEmpty = false;
                StitchLengthViewModel = null;
            }
        }

        public bool IsDefaultEmpty
        {
            get
            {
                return isDefaultEmpty;
            }
            private set
            {
                if (IsDefaultEmpty != value)
                {
                    isDefaultEmpty = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableStitchLengthViewModel TableStitchLengthViewModel { get; }

        public Key16? StitchLengthKey
        {
            get
            {
                return stitchLengthKey;
            }

            set
            {
                // Nullable Equals treats two nulls as equal. Assigning null while the key is
                // already null therefore runs no update.
                if (!StitchLengthKey.Equals(value))
                {
                    stitchLengthKey = value;
                    // The flags and the view model are updated and announced before the key's own
                    // notification, so a listener reacting to the key sees them already
                    // consistent.
                    UpdateKnittingElement();
                    OnAutoPropertyChanged();
                }
            }
        }

        public Key16 DefaultStitchLengthKey
        {
            get
            {
                return defaultStitchLengthKey;
            }

            set
            {
                // Assigning a key equal to the current default does nothing, including no fresh
                // table lookup. Call UpdateDefaultKnittingElement directly to rescan.
                if (!DefaultStitchLengthKey.Equals(value))
                {
                    defaultStitchLengthKey = value;
                    UpdateDefaultKnittingElement();
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion
    }
}
