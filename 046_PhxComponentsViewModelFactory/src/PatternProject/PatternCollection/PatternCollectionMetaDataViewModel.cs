using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Translation;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection
{
    /// <summary>
    /// Represents the view model of the pattern collection metadata, which is an interface between the View and the model.
    /// </summary>
    public class PatternCollectionMetaDataViewModel : BindingBase, ICleanup, IPatternCollectionMetaDataViewModel, ICustomerFieldService
    {
        #region PublicProperties

        /// <summary>
        /// Gets the command for adding a new custom field.
        /// </summary>
        public ActionRibbonCommand AddItemCommand { get; }

        /// <summary>
        /// Gets the command for renaming a custom field.
        /// </summary>
        public ActionRibbonCommand<ICustomerFieldItemViewModel> RenameItemCommand { get; }

        /// <summary>
        /// Gets the command for deleting a custom field.
        /// </summary>
        public ActionRibbonCommand<ICustomerFieldItemViewModel> DeleteItemCommand { get; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get
            {
                return PatternCollectionMetaData.Description;
            }
            set
            {
                // The guard skips the transaction when nothing changed, so no empty undo step is
                // recorded. The view gets its notification only from the model's Changed event,
                // through OnDataChanged.
                if (Description != value)
                {
                    // PatternCollectionMetaDataProperties.Description of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.Description = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value>The file path.</value>
        public string FilePath
        {
            get
            {
                return PatternCollectionMetaData.FilePath;
            }
            set
            {
                if (FilePath != value)
                {
                    // PatternCollectionMetaDataProperties.FilePath of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.FilePath = value);
                }
            }
        }

        /// <summary>
        /// Returns true if the user defined a thumbnail, or false if the default thumbnail is used.
        /// </summary>
        public bool IsCustomPatternThumbnail => PatternCollectionMetaData.Thumbnail.IsUserDefined;

        /// <summary>
        /// Gets or sets the name of the pattern.
        /// </summary>
        /// <value>The pattern name.</value>
        public string Name
        {
            get
            {
                return PatternCollectionMetaData.Name;
            }
            set
            {
                if (Name != value)
                {
                    // PatternCollectionMetaDataProperties.Name of the setter will become propagated as an event by the model.

                    /* Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                    Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.Name = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the original pattern.
        /// </summary>
        /// <value>The name of the original pattern.</value>
        public string OriginalFilePath
        {
            get
            {
                return PatternCollectionMetaData.OriginalFilePath;
            }
            set
            {
                if (OriginalFilePath != value)
                {
                    // PatternCollectionMetaDataProperties.OriginalFilePath of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.OriginalFilePath = value);
                }
            }
        }

        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        /// <value>The parent view model.</value>
        public PatternCollectionViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the pattern collection meta data.
        /// </summary>
        /// <value>The pattern meta data.</value>
        public IPatternCollectionMetaData PatternCollectionMetaData { get; }

        /// <summary>
        /// Gets or sets the pattern thumbnail data.
        /// </summary>
        /// <value>Binary data of the thumbnail.</value>
        public byte[] PatternThumbnailData
        {
            get
            {
                return PatternCollectionMetaData.Thumbnail.ThumbnailData;
            }
            set
            {
                // Arrays are compared by reference. A new array with identical bytes is still
                // written to the model and raises a change.
                if (PatternThumbnailData != value)
                {
                    // ThumbnailProperties.ThumbnailImage of the setter will become propagated as an event by the model.
                    /*
                        Transaction Description: *Thumbnail* property of ProductOrderData or PatternData is modified by the user or programmatically
                        Usecase: Canceling a pattern dialog (pattern import), LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.Thumbnail.ThumbnailData = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the customer.
        /// </summary>
        /// <value>The name of the customer.</value>
        public string Customer
        {
            get
            {
                return PatternCollectionMetaData.Customer;
            }
            set
            {
                if (Customer != value)
                {
                    // PatternCollectionMetaDataProperties.Customer of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.Customer = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the customer number.
        /// </summary>
        /// <value>The customer number.</value>
        public string CustomerNumber
        {
            get
            {
                return PatternCollectionMetaData.CustomerNumber;
            }
            set
            {
                if (CustomerNumber != value)
                {
                    //PatternCollectionMetaDataProperties.CustomerNumber of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.CustomerNumber = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the deliver date.
        /// </summary>
        /// <value>The deliver date.</value>
        public DateTime DeliverDate
        {
            get
            {
                return PatternCollectionMetaData.DeliverDate;
            }
            set
            {
                // DateTime equality compares ticks only. Two dates that differ only in Kind are
                // treated as equal, and no transaction is started.
                if (DeliverDate != value)
                {
                    // PatternCollectionMetaDataProperties.DeliverDate of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.DeliverDate = value);
                }
            }
        }

        /// <summary>
        /// Gets the image1.
        /// </summary>
        /// <value>Silhouette image.</value>
        public Bitmap Image1
        {
            get
            {
                return PatternCollectionMetaData.Image1;
            }
            set
            {
                // Bitmaps are compared by reference, so an equal copy of the same image still
                // starts a transaction.
                if (!ReferenceEquals(Image1, value))
                {
                    // PatternCollectionMetaDataProperties.Image1AsData of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.Image1 = value);
                }
            }
        }

        /// <summary>
        /// Gets the image2.
        /// </summary>
        /// <value>Technical block-line drawing.</value>
        public Bitmap Image2
        {
            get
            {
                return PatternCollectionMetaData.Image2;
            }
            set
            {
                if (!ReferenceEquals(Image2, value))
                {
                    // PatternCollectionMetaDataProperties.Image2AsData of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.Image2 = value);
                }
            }
        }

        /// <summary>
        /// Gets the image1 as WPF compatible ImageSource.
        /// </summary>
        public ImageSource ImageSource1 => PatternCollectionMetaData.ImageSource1;

        /// <summary>
        /// Gets the image2 as WPF compatible ImageSource.
        /// </summary>
        public ImageSource ImageSource2 => PatternCollectionMetaData.ImageSource2;

        /// <summary>
        /// Gets a bitmap version of the user's company logo, which should be used, when exporting an image.
        /// </summary>
        [CanBeNull]
        public Bitmap ImageCompanyLogo
        {
            get
            {
                return PatternCollectionMetaData.ImageCompanyLogo;
            }
            set
            {
                if (!ReferenceEquals(ImageCompanyLogo, value))
                {
                    // PatternCollectionMetaDataProperties.ImageCompanyLogo of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.ImageCompanyLogo = value);
                }
            }
        }

        /// <summary>
        /// Sets or gets the ImageCompanyLogo as binary data.
        /// </summary>
        /// <value>Binary data of the user's company logo.</value>
        [CanBeNullAttribute]
        public byte[] ImageCompanyLogoAsData
        {
            get
            {
                return PatternCollectionMetaData.ImageCompanyLogoAsData;
            }
            set
            {
                // As with the thumbnail, the byte arrays are compared by reference and not by
                // content.
                if (ImageCompanyLogoAsData != value)
                {
                    // PatternCollectionMetaDataProperties.ImageCompanyLogoAsData of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.ImageCompanyLogoAsData = value);
                }
            }
        }

        /// <summary>
        /// Gets the user company logo's image source, which can be used as a WPF picture source, renderer by rhe ApplicationDesign.
        /// </summary>
        [CanBeNull]
        public BitmapSource ImageCompanyLogoSource => PatternCollectionMetaData.ImageCompanyLogoSource;

        /// <summary>
        /// Gets or sets the retailer.
        /// </summary>
        /// <value>The name of the retailer.</value>
        public string Retailer
        {
            get
            {
                return PatternCollectionMetaData.Retailer;
            }
            set
            {
                if (Retailer != value)
                {
                    // PatternCollectionMetaDataProperties.Retailer of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.Retailer = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the season.
        /// </summary>
        /// <value>The season.</value>
        public string Season
        {
            get
            {
                return PatternCollectionMetaData.Season;
            }
            set
            {
                if (Season != value)
                {
                    // PatternCollectionMetaDataProperties.Season of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.Season = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the style number.
        /// </summary>
        /// <value>The style number.</value>
        public string StyleNumber
        {
            get
            {
                return PatternCollectionMetaData.StyleNumber;
            }
            set
            {
                if (StyleNumber != value)
                {
                    // PatternCollectionMetaDataProperties.StyleNumber of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.StyleNumber = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the technician.
        /// </summary>
        /// <value>The name of the technician.</value>
        public string Technician
        {
            get
            {
                return PatternCollectionMetaData.Technician;
            }
            set
            {
                if (Technician != value)
                {
                    //PatternCollectionMetaDataProperties.Technician of the setter will become propagated as an event by the model.

                    /*
                        Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                        Usecase: OpenProductOrderDialog, LoadPattern (unknown example) */
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.Technician = value);
                }
            }
        }

        /// <summary>
        /// If true then the list-view of CustomerFieldViewModels will be scrolled to the bottom,
        /// when the list-view or one of its items change.
        /// </summary>
        /// <value><c>true</c> if scroll to bottom; otherwise, <c>false</c>.</value>
        public bool AutoScrollCustomerFields
        {
            get
            {
                return scrollToBottom;
            }
            set
            {
                if (AutoScrollCustomerFields != value)
                {
                    scrollToBottom = value;
                    // This flag is view state only. It is not stored in the model and does not
                    // create a transaction.
                    OnAutoPropertyChanged(nameof(AutoScrollCustomerFields));
                }
            }
        }

        /// <summary>
        /// Gets the modification history grid.
        /// </summary>
        /// <value>The modification history grid.</value>
        public IModificationHistoryItem[] ModificationHistory
        {
            get
            {
                return PatternCollectionMetaData.ModificationHistory;
            }
        }

        /// <summary>
        /// Gets an instance of the name validator.
        /// </summary>
        public Validator NameValidation
        {
            // A new Validator is built on every read. The view must re-read this property after
            // AlreadyUsedNames changes, which is why its setter raises a change for
            // NameValidation.
            get
            {
                var v = new Validator();
                v.AddRule(new DenyEmptyValueRule());

                // Without a list, only empty names are rejected. Duplicate names then pass.
                if (AlreadyUsedNames != null)
                {
                    // The rule holds a reference to the list itself. Later Clear, AddRange and
                    // Remove calls therefore change what it denies without building a new
                    // validator.
                    var rule = new DenyValuesRule {DeniedValues = AlreadyUsedNames};
                    v.AddRule(rule);
                }

                return v;
            }
        }

        /// <summary>
        /// Gets or sets the already used names.
        /// </summary>
        /// <value>
        /// The already used names.
        /// </value>
        public List<string> AlreadyUsedNames
        {
            get
            {
                return alreadyUsedNames;
            }
            set
            {
                // Equals compares references. Assigning a different list with the same contents
                // still counts as a change and raises the notification.
                if (!Equals(AlreadyUsedNames, value))
                {
                    alreadyUsedNames = value;
                    // NameValidation is raised before AlreadyUsedNames, so bound validation is
                    // refreshed for the new list.
                    OnPropertyChanged(() => NameValidation);
                    OnAutoPropertyChanged(nameof(AlreadyUsedNames));
                }
            }
        }

        /// <summary>
        /// Customer data for the pattern collection document data.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyObservableCollection<ICustomerFieldItemViewModel> CustomerFields { get; }

        /// <summary>
        /// Gets or sets the article description.
        /// </summary>
        public string ArticleDescription
        {
            get
            {
                return PatternCollectionMetaData.ArticleDescription;
            }
            set
            {
                if (ArticleDescription != value)
                {
                    // PatternCollectionMetaDataProperties.ArticleDescription of the setter will become propagated as an event by the model.

                    // Transaction Description: ProductOrderData or PatternData, PatternCollectionMetaData properties are modified by the user or programmatically
                    // Usecase: OpenProductOrderDialog, LoadPattern (unknown example)
                    TransactionManagerHelper.UseTransaction(TransactionId.LoadLastPattern, () => PatternCollectionMetaData.ArticleDescription = value);
                }
            }
        }

        #endregion
        #region PrivateProperties

        private bool scrollToBottom;
        private List<string> alreadyUsedNames;

        private readonly ObservableCollection<ICustomerFieldItemViewModel> CustomerFieldsInternal = new ObservableCollection<ICustomerFieldItemViewModel>();

        #endregion
        #region ConstructorsAndFinalizers

        /// <summary>
        /// Initializes a new instance of the <see cref="PatternCollectionMetaDataViewModel" /> class.
        /// </summary>
        /// <param name="parentViewModel">Parent document data view model.</param>
        /// <param name="patternMetaData">The pattern meta data.</param>
        public PatternCollectionMetaDataViewModel(PatternCollectionViewModel parentViewModel, IPatternCollectionMetaData patternMetaData)
        {
            ParentViewModel = parentViewModel;
            PatternCollectionMetaData = patternMetaData;

            // These subscriptions tie this instance to the model's lifetime. Cleanup detaches them
            // and must be called to release this view model.
            PatternCollectionMetaData.Changed += OnDataChanged;
            PatternCollectionMetaData.Thumbnail.Changed += OnThumbnailChanged;

            // The list is created here so that the rename, add and delete handlers can call its
            // members without checking for null.
            AlreadyUsedNames = new List<string>();

            // The read-only wrapper is exposed so that views cannot add or remove fields directly.
            // All changes go through the commands, which keep IsLastItem and AlreadyUsedNames in
            // step.
            CustomerFields = new ReadOnlyObservableCollection<ICustomerFieldItemViewModel>(CustomerFieldsInternal);
            // The handler is attached before the initial fields are added. Loading therefore
            // already toggles the auto-scroll flag once per field.
            CustomerFieldsInternal.CollectionChanged += CustomerFieldsOnCollectionChanged;
            var customFields = patternMetaData.CustomerFields.ToList();
            // The model's fields are copied into a list first, so that Last() and the loop both
            // read one snapshot. For an empty model the loop does not run, and no item is flagged
            // as last.
            foreach (var (key, value) in customFields)
            {
                // The last tuple is looked up on every pass, and an entry counts as last when both
                // key and value match it. If an earlier entry has the same key and value as the
                // last one, it is also flagged as last, so the flag depends on the contents and
                // not on the position.
                var last = customFields.Last();
                var isLastItem = last.Item1 == key && last.Item2 == value;
                CustomerFieldsInternal.Add(new CustomerFieldItemViewModel(key, value, isLastItem, this));
            }

            AddItemCommand = new ActionRibbonCommand(OnAddItemCommandExecute);

            // A null item is accepted by the command. The handler returns early for it.
            DeleteItemCommand = new ActionRibbonCommand<ICustomerFieldItemViewModel>(OnDeleteItemCommandExecute, null, true)
            {
                ImageSourceSmallKey = "Delete16",
                LabelTranslationKey = "ShapeProperties_DeleteCustomDefinedField",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CustomData_Delete, typeof(IHotkeyInformationPaneViewModel))
            };

            RenameItemCommand = new ActionRibbonCommand<ICustomerFieldItemViewModel>(OnRenameCommandExecute, null, true)
            {
                LabelTranslationKey = "LayoutManagementDialog_Rename",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.CustomData_Rename, typeof(IHotkeyInformationPaneViewModel))
            };
        } // PatternCollectionMetaDataViewModel

        private void OnRenameCommandExecute(ICustomerFieldItemViewModel customerFieldViewModel)
        {
            // A call without a selected item does nothing, and the denied names are left as they
            // are.
            if (customerFieldViewModel == null)
            {
                return;
            }

            // The list is rebuilt in place from the current fields on every rename. The field
            // being renamed is then removed from it, so keeping its own name unchanged does not
            // fail validation. Clearing in place keeps the same List instance that the validator
            // rules were given.
            AlreadyUsedNames.Clear();
            AlreadyUsedNames.AddRange(CustomerFieldsInternal.Select(x => x.FieldName));
            // Remove drops only the first match. If two fields share this name, the other one
            // still blocks it.
            AlreadyUsedNames.Remove(customerFieldViewModel.FieldName);

            // Renaming is only switched on here. The new name reaches the model through
            // RenameCustomerField.
            customerFieldViewModel.IsRenamingActive = true;
        }
        #endregion
        #region PublicMethods

        private void OnAddItemCommandExecute()
        {
            // The label comes from the current translation. Fields created under another language
            // are not matched, so numbering for them starts again at 1.
            var fieldString = TranslationManager.Translation["ShapeProperties_LabelField"].ToString();
            var maxNumber = 0;

            // Only names that contain the translated "field" label count. For each one, the text
            // after the last space is parsed as a number. With "Field 1", "Field 4" and "Field x",
            // maxNumber becomes 4 and the new field is named "Field 5". A name the user renamed to
            // a non-numeric suffix is skipped.
            foreach (var item in CustomerFieldsInternal.Where(x => x.FieldName.Contains(fieldString)))
            {
                // Any name without a space yields the whole name from Split().Last(). That parse
                // fails unless the whole name is a number.
                if (int.TryParse(item.FieldName.Split(' ').Last(), out var itemNumber))
                {
                    maxNumber = Math.Max(maxNumber, itemNumber);
                }
            }

            // Exactly one item should carry IsLastItem. The current last item gives up the flag
            // before the new item is added with the flag set to true.
            var lastItem = CustomerFieldsInternal.LastOrDefault();
            if (lastItem != null)
            {
                lastItem.IsLastItem = false;
            }

            // If no existing name matches, maxNumber stays 0, so the first generated field is
            // "<label> 1".
            var newFieldName = $"{fieldString} {maxNumber + 1}";
            // The view-model list is updated before the model. The CollectionChanged handler
            // therefore toggles the scroll flag before SetCustomerField runs.
            CustomerFieldsInternal.Add(new CustomerFieldItemViewModel(newFieldName, string.Empty, true, this));
            // The generated name is recorded so that NameValidation rejects it as a duplicate
            // during a later rename.
            AlreadyUsedNames.Add(newFieldName);
            // The new field starts with an empty value in the model. SetCustomerField adds the key
            // when it does not exist.
            SetCustomerField(newFieldName, "");
        }

        private void OnDeleteItemCommandExecute(ICustomerFieldItemViewModel customerFieldViewModel)
        {
            // A call without a selected item does nothing.
            if (customerFieldViewModel == null)
            {
                return;
            }

            // The item is removed before the new tail is looked up, so the flag moves to the item
            // that is now last. If the list becomes empty, no item carries the flag.
            CustomerFieldsInternal.Remove(customerFieldViewModel);
            var lastItem = CustomerFieldsInternal.LastOrDefault();
            if (lastItem != null)
            {
                lastItem.IsLastItem = true;
            }

            // The name is dropped from the denied names, so it can be reused by a rename or by the
            // next added field.
            AlreadyUsedNames.Remove(customerFieldViewModel.FieldName);
            // The model removal runs last. Its boolean result is ignored here, so a name missing
            // from the model leaves the view-model list already shortened.
            RemoveCustomerField(customerFieldViewModel.FieldName);
        }

        /// <summary>
        /// Makes the CustomerFieldViewModels be scrolled to the bottom.
        /// </summary>
        private void CustomerFieldsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions trigger scrolling. The flag is toggled rather than set, so every add
            // is a value change that raises PropertyChanged. A binding reacting to the change, not
            // to true, scrolls each time.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                AutoScrollCustomerFields = !AutoScrollCustomerFields;
            }
        }

        /// <summary>
        /// Cleans up the internal references this instance.
        /// </summary>
        public void Cleanup()
        {
            // Both handlers are detached from the same objects they were attached to in the
            // constructor. If Thumbnail is replaced in the meantime, the old instance keeps its
            // handler.
            PatternCollectionMetaData.Changed -= OnDataChanged;
            PatternCollectionMetaData.Thumbnail.Changed -= OnThumbnailChanged;
        }

        /// <summary>
        /// Renames a customer field.
        /// </summary>
        /// <param name="oldName">The old name.</param>
        /// <param name="newName">The new name.</param>
        public void RenameCustomerField(string oldName, string newName)
        {
            PatternCollectionMetaData.RenameCustomerField(oldName, newName);
        }

        /// <summary>
        /// Sets or adds the customer field for the key to the passed value.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="value">The value.</param>
        public void SetCustomerField(string fieldName, string value)
        {
            PatternCollectionMetaData.SetCustomerField(fieldName, value);
        }

        /// <summary>
        /// Removes the customer field for the key.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        /// <returns>True if the field name was successfully removed, or false otherwise.</returns>
        public bool RemoveCustomerField(string fieldName)
        {
            return PatternCollectionMetaData.RemoveCustomerField(fieldName);
        }

        #endregion
        #region Events

        private void OnDataChanged(object sender, EventArgs<PatternCollectionMetaDataProperties> e)
        {
            switch (e.Argument)
            {
                case PatternCollectionMetaDataProperties.Name:
                    OnPropertyChanged(() => Name);
                    break;

                case PatternCollectionMetaDataProperties.FilePath:
                    OnPropertyChanged(() => FilePath);
                    break;

                case PatternCollectionMetaDataProperties.OriginalFilePath:
                    OnPropertyChanged(() => OriginalFilePath);
                    break;
                case PatternCollectionMetaDataProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;

                case PatternCollectionMetaDataProperties.DeliverDate:
                    OnPropertyChanged(() => DeliverDate);
                    break;

                case PatternCollectionMetaDataProperties.Season:
                    OnPropertyChanged(() => Season);
                    break;

                case PatternCollectionMetaDataProperties.StyleNumber:
                    OnPropertyChanged(() => StyleNumber);
                    break;

                case PatternCollectionMetaDataProperties.CustomerNumber:
                    OnPropertyChanged(() => CustomerNumber);
                    break;

                case PatternCollectionMetaDataProperties.Customer:
                    OnPropertyChanged(() => Customer);
                    break;

                case PatternCollectionMetaDataProperties.ArticleDescription:
                    OnPropertyChanged(() => ArticleDescription);
                    break;

                case PatternCollectionMetaDataProperties.Retailer:
                    OnPropertyChanged(() => Retailer);
                    break;

                case PatternCollectionMetaDataProperties.Technician:
                    OnPropertyChanged(() => Technician);
                    break;

                case PatternCollectionMetaDataProperties.Image1AsData:
                    OnPropertyChanged(() => Image1);
                    // The ImageSource is derived from the bitmap, so both are raised together.
                    OnPropertyChanged(() => ImageSource1);
                    break;

                case PatternCollectionMetaDataProperties.Image2AsData:
                    OnPropertyChanged(() => Image2);
                    OnPropertyChanged(() => ImageSource2);
                    break;

                // A change to the raw logo bytes refreshes the Bitmap and the WPF source as well,
                // because both are read from the model.
                case PatternCollectionMetaDataProperties.ImageCompanyLogoAsData:
                    OnPropertyChanged(() => ImageCompanyLogoAsData);
                    OnPropertyChanged(() => ImageCompanyLogo);
                    OnPropertyChanged(() => ImageCompanyLogoSource);
                    break;
                // These values raise nothing here. A logo change is reported to the view only
                // through the ImageCompanyLogoAsData case, and thumbnail changes arrive through
                // OnThumbnailChanged.
                // case PatternCollectionMetaDataProperties.ImageCompanyLogo: (other version)
                // case PatternCollectionMetaDataProperties.T_ThumbnailData: (other version)
                //     break;
                default:
                    break;
            }
        }

        private void OnThumbnailChanged(object sender, EventArgs<ThumbnailProperties> e)
        {
            switch (e.Argument)
            {
                case ThumbnailProperties.ThumbnailImage:
                    OnPropertyChanged(() => PatternThumbnailData);
                    break;

                // A change of the user-defined flag raises only PatternThumbnailData.
                // IsCustomPatternThumbnail gets no notification of its own.
                case ThumbnailProperties.IsUserDefined:
                    OnPropertyChanged(() => PatternThumbnailData);
                    break;
            }
        }

        #endregion
    } // PatternCollectionMetaDataViewModel
}
