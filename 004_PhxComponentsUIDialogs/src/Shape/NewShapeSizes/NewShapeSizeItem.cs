/*
 * Represents one shape size row that either wraps an existing size data view model or holds its
 * own name, description and id. Name, Description and Id go to the wrapped object when there is
 * one, and to local fields otherwise. All rows can share one Sizes collection. Changes to that
 * collection refresh the first/last flag, and NameValidation rejects names already used by other
 * rows in it. Cleanup unhooks the row from the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Shape.NewShapeSizes
{
    public class NewShapeSizeItem : BindingBase, ICleanup
    {
        #region Fields

        /// <summary>
        /// When set, Name, Description and Id read and write through this object instead of the
        /// local fields, and IsItemAlreadyExists is true.
        /// </summary>
        private readonly IShapeSizeDataViewModel shapeSizeDataViewModel;

        private string description;

        /// <summary>
        /// Starts true, so a row counts as marked for insertion until something clears it.
        /// </summary>
        private bool doInsert = true;

        private Guid id;

        private bool isNotYetSupported;

        private string name;

        private ObservableCollection<NewShapeSizeItem> sizes;

        #endregion

        /// <summary>
        /// Wraps an existing size, so the local name, description and id fields stay unused.
        /// </summary>
        public NewShapeSizeItem(IShapeSizeDataViewModel shapeSizeDataViewModel)
        {
            this.shapeSizeDataViewModel = shapeSizeDataViewModel;
        }

        /// <summary>
        /// Creates a standalone row; with no wrapped view model, the Name setter stores the value
        /// locally and raises NameChange.
        /// </summary>
        public NewShapeSizeItem(string name)
        {
            Name = name;
        }

        #region Events

        public event EventHandler NameChange;

        #endregion

        #region Properties

        public string Description
        {
            get => shapeSizeDataViewModel != null ? shapeSizeDataViewModel.Description : description;
            set
            {
                if (Description != value)
                {
                    if (shapeSizeDataViewModel != null)
                        shapeSizeDataViewModel.Description = value;
                    else
                        description = value;

                    OnAutoPropertyChanged();
                }
            }
        }

        public string DescriptionValidationErrorText => TranslationManager.Translation["Table_ShapeMeasurement_ColumnDescription_ErrorText"].ToString();

        public bool DoInsert
        {
            get => doInsert;
            set
            {
                if (DoInsert != value)
                {
                    doInsert = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public Guid Id
        {
            get => shapeSizeDataViewModel != null ? shapeSizeDataViewModel.Id : id;
            set
            {
                if (Id != value)
                {
                    if (shapeSizeDataViewModel != null)
                        shapeSizeDataViewModel.Id = value;
                    else
                        id = value;

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// IndexOf returns -1 for an item not in Sizes, so such an item matches only when Sizes is
        /// empty and Count - 1 is also -1. With 3 items, indexes 0 and 2 give true and index 1
        /// gives false.
        /// </summary>
        public bool IsFirstOrLastItem => Sizes.IndexOf(this) == 0 || Sizes.IndexOf(this) == Sizes.Count - 1;

        public bool IsItemAlreadyExists => shapeSizeDataViewModel != null;

        public bool IsNotYetSupported
        {
            get => isNotYetSupported;
            set
            {
                if (IsNotYetSupported != value)
                {
                    isNotYetSupported = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public string Name
        {
            get => shapeSizeDataViewModel != null ? shapeSizeDataViewModel.Name : name;
            set
            {
                if (Name != value)
                {
                    if (shapeSizeDataViewModel != null)
                        shapeSizeDataViewModel.Name = value;
                    else
                        name = value;

                    // Raised before the property change notification, with null event args.
                    NameChange?.Invoke(this, null);

                    OnAutoPropertyChanged();
                }
            }
        }

        public Validator NameValidation
        {
            get
            {
                // A fresh validator is built on every read, so the denied list reflects the names
                // currently in Sizes.
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());
                var rule = new BannedStringRule {BannedChars = "+-*/%&()[]={}!(\"§$`´@<>|;,:._#'~^°"};
                validator.AddRule(rule);

                var denyValues = new DenyValuesRule();
                // Remove drops only the first entry equal to this row's own name, so a name shared
                // with another row stays denied. Example: names A, B, A read from a row named A
                // leave B and A denied.
                var deniedList = Sizes.Select(size => size.Name).ToList();
                deniedList.Remove(Name);
                denyValues.DeniedValues = deniedList;
                validator.AddRule(denyValues);

                return validator;
            }
        }

        public ObservableCollection<NewShapeSizeItem> Sizes
        {
            get => sizes;
            set
            {
                sizes = value;
                // Unsubscribing first keeps the handler attached only once when the same
                // collection is assigned again.
                sizes.CollectionChanged -= SizesOnCollectionChanged;
                sizes.CollectionChanged += SizesOnCollectionChanged;
            }
        }

        #endregion

        public void Cleanup()
        {
            // The null check covers a row whose Sizes was never set.
            if (Sizes != null)
                Sizes.CollectionChanged -= SizesOnCollectionChanged;
        }

        public void OnNamesChanged()
        {
            // Raising a change for NameValidation makes bound controls fetch a new validator built
            // from the current sibling names.
            OnPropertyChanged(() => NameValidation);
        }

        private void SizesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Adding, removing or moving items can change this row's index, so the first/last flag
            // is re-announced.
            OnPropertyChanged(() => IsFirstOrLastItem);
        }
    }
}
