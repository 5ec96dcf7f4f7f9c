/*
 * Binds one grading definition model to the UI and routes edits back to it. Each value property
 * reads straight from the model, and its setter writes only when the value differs, inside a
 * TransactionManagerHelper transaction, without raising a property change itself. Notifications
 * come back through the model's Changed event: OnGradingDefinitionChanged turns each change into
 * the affected bindings and then forwards the same args to ItemChanged subscribers. Customer
 * fields are copied once into a local observable list. After that, the add, delete and rename
 * commands change that list, the name list behind NameValidation and the model together. Cleanup
 * ends the coupling to the model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Translation;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading
{
    /// <summary>
    /// Wraps the grading definition of a grading data model (the order and article data of the
    /// shape project, its images, company logo and customer fields). Edits are undoable, and model
    /// changes are passed on to bindings and ItemChanged subscribers.
    /// </summary>
    public class GradingDefinitionViewModel : BindingBase, IGradingDefinitionViewModel, ICustomerFieldService
    {
        /// <summary>
        /// Backs the ItemChanged event. Handlers are added and removed only through the event
        /// accessors, and Cleanup drops all of them at once.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// The writable list behind CustomerFields. Only this class adds or removes items, and the
        /// UI sees the list only through the read-only wrapper created in the constructor.
        /// </summary>
        private readonly ObservableCollection<ICustomerFieldItemViewModel> customerFieldsInternal = new ObservableCollection<ICustomerFieldItemViewModel>();

        /// <summary>
        /// Backing field for AlreadyUsedNames. Assigning a new list raises notifications, but the
        /// add, delete and rename commands edit this same list in place, and those edits raise
        /// none.
        /// </summary>
        private List<string> alreadyUsedNames;

        /// <summary>
        /// Requires a non-null model, because the subscription line dereferences it at once. The
        /// model is stored first, since the subscription, the customer field load and every
        /// property getter read GradingDefinitionData.
        /// </summary>
        public GradingDefinitionViewModel(GradingDataViewModel parentViewModel, IGradingDefinition gradingDefinition)
        {
            ParentViewModel = parentViewModel;
            GradingDefinitionData = gradingDefinition;

            // Changes made to the model from outside, including undo and redo, reach the UI only
            // through this subscription, which Cleanup removes.
            GradingDefinitionData.Changed += OnGradingDefinitionChanged;

            // Starts as an empty list rather than null, so NameValidation denies only empty names
            // until the add or rename commands fill it.
            AlreadyUsedNames = new List<string>();
            // The wrapper is a view over customerFieldsInternal, so items added later by the
            // commands appear in CustomerFields without replacing the collection.
            CustomerFields = new ReadOnlyObservableCollection<ICustomerFieldItemViewModel>(customerFieldsInternal);
            // Runs once. Each item receives this instance, which implements ICustomerFieldService,
            // as its last constructor argument.
            LoadCustomerFields();

            AddItemCommand = new ActionRibbonCommand(OnAddItemCommandExecute);
            // Delete and rename receive the item they act on as the command parameter. Both
            // handlers return early on a null parameter, so a command run without an item does
            // nothing.
            DeleteItemCommand = new ActionRibbonCommand<ICustomerFieldItemViewModel>(OnDeleteItemCommandExecute, null, true)
            {
                ImageSourceSmallKey = "Delete16",
                LabelTranslationKey = "ShapeProperties_DeleteCustomDefinedField"
            };
            RenameItemCommand = new ActionRibbonCommand<ICustomerFieldItemViewModel>(OnRenameCommandExecute, null, true)
            {
                LabelTranslationKey = "LayoutManagementDialog_Rename"
            };
            // Both logo commands write only through ImageCompanyLogoAsData, so a browse or clear
            // goes through the same transaction path as any other setter.
            CompanyLogoBrowseCommand = new ActionCommand(OnCompanyLogoBrowseExecute);
            CompanyLogoClearCommand = new ActionCommand(OnCompanyLogoClearExecute);
        }

        /// <summary>
        /// Every value property below reads from this model on each access. The view model keeps no
        /// copy of the values.
        /// </summary>
        public IGradingDefinition GradingDefinitionData { get; }

        internal GradingDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Read-only view over customerFieldsInternal. Changes reach the UI as collection change
        /// notifications, not as a new property value.
        /// </summary>
        public ReadOnlyObservableCollection<ICustomerFieldItemViewModel> CustomerFields { get; }

        public ActionRibbonCommand AddItemCommand { get; }

        public ActionRibbonCommand<ICustomerFieldItemViewModel> RenameItemCommand { get; }

        public ActionRibbonCommand<ICustomerFieldItemViewModel> DeleteItemCommand { get; }

        public ActionCommand CompanyLogoBrowseCommand { get; }

        public ActionCommand CompanyLogoClearCommand { get; }

        /// <summary>
        /// Built anew on every read: empty names are denied, and so are the names of
        /// <see cref="AlreadyUsedNames"/> when a list is set.
        /// </summary>
        public Validator NameValidation
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());

                // Example: with AlreadyUsedNames holding "Field 1", both an empty name and "Field
                // 1" fail, while "Field 2" passes. A null list leaves only the empty-name rule.
                if (AlreadyUsedNames != null)
                {
                    validator.AddRule(new DenyValuesRule { DeniedValues = AlreadyUsedNames });
                }

                return validator;
            }
        }

        public List<string> AlreadyUsedNames
        {
            get => alreadyUsedNames;
            set
            {
                // Equals on two lists compares references. A new list with the same contents still
                // notifies, while assigning the list that is already set does nothing.
                if (!Equals(AlreadyUsedNames, value))
                {
                    alreadyUsedNames = value;
                    // NameValidation is announced first, so bindings that read it fetch a
                    // validator built from the new list.
                    OnPropertyChanged(() => NameValidation);
                    OnAutoPropertyChanged(nameof(AlreadyUsedNames));
                }
            }
        }

        public DateTime DeliverDate
        {
            get => GradingDefinitionData.DeliverDate;
            set
            {
                // Like every setter below, this compares with the model first, so an unchanged
                // value opens no transaction. Bindings are refreshed later, when the model's
                // Changed event reaches OnGradingDefinitionChanged, not by this setter.
                if (DeliverDate != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.DeliverDate = value);
                }
            }
        }
        public byte GaugeId
        {
            get => GradingDefinitionData.GaugeId;
            set
            {
                // GaugeId is a byte, so only values from 0 to 255 can be passed to the model from
                // here.
                if (GaugeId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.GaugeId = value);
                }
            }
        }
        public KnittingTechnology KnittingTechnology
        {
            get => GradingDefinitionData.KnittingTechnology;
            set
            {
                if (KnittingTechnology != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.KnittingTechnology = value);
                }
            }
        }
        public string ArticleDescription
        {
            get => GradingDefinitionData.ArticleDescription;
            set
            {
                // Strings are compared with !=, which compares values. A null and an empty string
                // count as different, so replacing null with an empty text still starts a
                // transaction.
                if (ArticleDescription != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.ArticleDescription = value);
                }
            }
        }
        public string Comment
        {
            get => GradingDefinitionData.Comment;
            set
            {
                if (Comment != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.Comment = value);
                }
            }
        }
        public string Customer
        {
            get => GradingDefinitionData.Customer;
            set
            {
                if (Customer != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.Customer = value);
                }
            }
        }
        public string CustomerNumber
        {
            get => GradingDefinitionData.CustomerNumber;
            set
            {
                if (CustomerNumber != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.CustomerNumber = value);
                }
            }
        }
        public string LinkingGauge
        {
            get => GradingDefinitionData.LinkingGauge;
            set
            {
                if (LinkingGauge != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.LinkingGauge = value);
                }
            }
        }
        public string LinkingMaterial
        {
            get => GradingDefinitionData.LinkingMaterial;
            set
            {
                if (LinkingMaterial != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.LinkingMaterial = value);
                }
            }
        }
        public string Retailer
        {
            get => GradingDefinitionData.Retailer;
            set
            {
                if (Retailer != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.Retailer = value);
                }
            }
        }
        public string Season
        {
            get => GradingDefinitionData.Season;
            set
            {
                if (Season != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.Season = value);
                }
            }
        }
        public string StyleNumber
        {
            get => GradingDefinitionData.StyleNumber;
            set
            {
                if (StyleNumber != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.StyleNumber = value);
                }
            }
        }
        public string Technician
        {
            get => GradingDefinitionData.Technician;
            set
            {
                if (Technician != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.Technician = value);
                }
            }
        }
        /// <summary>
        /// Image1 and Image2 get their binding updates from the Image1AsData and Image2AsData cases
        /// of the model event, which also refresh ImageSource1 and ImageSource2.
        /// </summary>
        public Bitmap Image1
        {
            get => GradingDefinitionData.Image1;
            set
            {
                // Compared by reference, so an equal copy still starts a transaction.
                if (!ReferenceEquals(Image1, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.Image1 = value);
                }
            }
        }
        public Bitmap Image2
        {
            get => GradingDefinitionData.Image2;
            set
            {
                // Compared by reference, so an equal copy still starts a transaction.
                if (!ReferenceEquals(Image2, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.Image2 = value);
                }
            }
        }
        [CanBeNull]
        public Bitmap ImageCompanyLogo
        {
            get => GradingDefinitionData.ImageCompanyLogo;
            set
            {
                // Compared by reference, so an equal copy still starts a transaction.
                if (!ReferenceEquals(ImageCompanyLogo, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.ImageCompanyLogo = value);
                }
            }
        }
        /// <summary>
        /// The browse and clear commands set the logo only through this byte property. The model's
        /// ImageCompanyLogoAsData change then refreshes this property, the bitmap property and the
        /// logo source together.
        /// </summary>
        [CanBeNull]
        public byte[] ImageCompanyLogoAsData
        {
            get => GradingDefinitionData.ImageCompanyLogoAsData;
            set
            {
                // Compared by reference, so an equal copy still starts a transaction.
                if (!ReferenceEquals(ImageCompanyLogoAsData, value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () => GradingDefinitionData.ImageCompanyLogoAsData = value);
                }
            }
        }

        /// <summary>
        /// Read-only and taken from the model. It has no change check of its own and is announced
        /// whenever Image1AsData changes.
        /// </summary>
        public ImageSource ImageSource1 => GradingDefinitionData.ImageSource1;

        public ImageSource ImageSource2 => GradingDefinitionData.ImageSource2;

        [CanBeNull]
        public BitmapSource ImageCompanyLogoSource => GradingDefinitionData.ImageCompanyLogoSource;

        /// <summary>
        /// Subscribers receive the same event args the model raised, and only after this view model
        /// has refreshed its own bindings for that change.
        /// </summary>
        public event EventHandler<EventArgs<GradingDefinitionProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Call once when the view model is discarded. Afterwards, model changes such as undo and
        /// redo no longer update its bindings, and no ItemChanged subscriber is called again.
        /// </summary>
        public void Cleanup()
        {
            GradingDefinitionData.Changed -= OnGradingDefinitionChanged;
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Only the Translation binding is refreshed, so that texts show in the new language.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// These three service methods call the model directly, without TransactionManagerHelper.
        /// They change neither customerFieldsInternal nor AlreadyUsedNames.
        /// </summary>
        public void RenameCustomerField(string oldName, string newName)
        {
            GradingDefinitionData.RenameCustomerField(oldName, newName);
        }

        public void SetCustomerField(string fieldName, string value)
        {
            GradingDefinitionData.SetCustomerField(fieldName, value);
        }

        public bool RemoveCustomerField(string fieldName)
        {
            return GradingDefinitionData.RemoveCustomerField(fieldName);
        }

        /// <summary>
        /// One item per customer field of the model, in the model's order; the last one carries
        /// IsLastItem. Later changes go through the commands, which keep both lists in step.
        /// </summary>
        private void LoadCustomerFields()
        {
            // Reads the model's array once. An empty array adds nothing and leaves no item
            // flagged. Example: with three fields, only the item at index 2 is created with
            // IsLastItem true.
            var customerFields = GradingDefinitionData.CustomerFields;
            for (var i = 0; i < customerFields.Length; i++)
            {
                customerFieldsInternal.Add(new CustomerFieldItemViewModel(customerFields[i].FieldName, customerFields[i].FieldValue, i == customerFields.Length - 1, this));
            }
        }

        /// <summary>
        /// Adds a field named after the translated field label with the next free number
        /// ("Field 1", "Field 2", ...) and an empty value.
        /// </summary>
        private void OnAddItemCommandExecute()
        {
            // Example: if the label translates to "Field" and the items "Field 1" and "Field 3"
            // exist, their last words parse to 1 and 3, so maxNumber becomes 3 and the new name is
            // "Field 4". A name such as "My Field", whose last word is not a number, is ignored.
            var fieldString = TranslationManager.Translation["ShapeProperties_LabelField"].ToString();
            var maxNumber = 0;

            foreach (var item in customerFieldsInternal.Where(x => x.FieldName.Contains(fieldString)))
            {
                if (int.TryParse(item.FieldName.Split(' ').Last(), out var itemNumber))
                {
                    maxNumber = Math.Max(maxNumber, itemNumber);
                }
            }

            // The previous last item loses its flag before the new item, created with IsLastItem
            // true, is appended, so the flag moves to the new item.
            var lastItem = customerFieldsInternal.LastOrDefault();
            if (lastItem != null)
            {
                lastItem.IsLastItem = false;
            }

            var newFieldName = $"{fieldString} {maxNumber + 1}";
            customerFieldsInternal.Add(new CustomerFieldItemViewModel(newFieldName, string.Empty, true, this));
            // The name is recorded as used and then written to the model with an empty value. The
            // model call goes through SetCustomerField and therefore outside a transaction.
            AlreadyUsedNames.Add(newFieldName);
            SetCustomerField(newFieldName, "");
        }

        private void OnDeleteItemCommandExecute(ICustomerFieldItemViewModel customerFieldViewModel)
        {
            if (customerFieldViewModel == null)
            {
                return;
            }

            // After removal, the new last item, if any, gets the flag. Removing a middle item
            // leaves the flags as they were, and removing the only item leaves none flagged.
            customerFieldsInternal.Remove(customerFieldViewModel);
            var lastItem = customerFieldsInternal.LastOrDefault();
            if (lastItem != null)
            {
                lastItem.IsLastItem = true;
            }

            // The name the item holds at this moment is used both to drop it from the used names
            // and to remove the field from the model.
            AlreadyUsedNames.Remove(customerFieldViewModel.FieldName);
            RemoveCustomerField(customerFieldViewModel.FieldName);
        }

        /// <summary>
        /// The names of the other fields are denied while the field is renamed.
        /// </summary>
        private void OnRenameCommandExecute(ICustomerFieldItemViewModel customerFieldViewModel)
        {
            if (customerFieldViewModel == null)
            {
                return;
            }

            // Example: with fields A, B and C and B being renamed, the list becomes A and C, so B
            // may keep its name but cannot take A or C.
            AlreadyUsedNames.Clear();
            AlreadyUsedNames.AddRange(customerFieldsInternal.Select(x => x.FieldName));
            AlreadyUsedNames.Remove(customerFieldViewModel.FieldName);

            // The command only prepares the name list and switches the item into renaming mode. It
            // does not change the model.
            customerFieldViewModel.IsRenamingActive = true;
        }

        /// <summary>
        /// Asks for a picture file and takes it as the company logo.
        /// </summary>
        private void OnCompanyLogoBrowseExecute()
        {
            var dialog = new CommonOpenFileDialog();
            // Only files with the listed extensions are offered, and the filter label comes from
            // the translation table.
            dialog.Filters.Add(new CommonFileDialogFilter(Translation["Properties_Pictures"].ToString(), "*.bmp; *.gif; *.exif; *.jpg; *.png; *.tif"));

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                try
                {
                    // The picture is loaded from the chosen absolute path and turned into bytes
                    // with ToByteArray. Assigning the bytes, not the BitmapImage, sends the change
                    // through the ImageCompanyLogoAsData setter and its transaction.
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(dialog.FileName, UriKind.Absolute);
                    bitmap.CreateOptions = BitmapCreateOptions.None;
                    bitmap.CacheOption = BitmapCacheOption.Default;
                    bitmap.EndInit();

                    ImageCompanyLogoAsData = bitmap.ToByteArray();
                }
                catch (NotSupportedException)
                {
                    // A picture format that cannot be read leaves the logo as it was.
                }
            }
        }

        private void OnCompanyLogoClearExecute()
        {
            // Because the setter compares references, clearing a logo that is already null starts
            // no transaction.
            ImageCompanyLogoAsData = null;
        }

        private void OnGradingDefinitionChanged(object sender, EventArgs<GradingDefinitionProperties> e)
        {
            // Image changes arrive as the byte-data kinds and refresh both the bitmap and the
            // derived image source. A kind that is not listed refreshes no binding but is still
            // forwarded to ItemChanged below.
            switch (e.Argument)
            {
                case GradingDefinitionProperties.DeliverDate:
                    OnPropertyChanged(() => DeliverDate);
                    break;
                case GradingDefinitionProperties.KnittingTechnology:
                    OnPropertyChanged(() => KnittingTechnology);
                    break;
                case GradingDefinitionProperties.GaugeId:
                    OnPropertyChanged(() => GaugeId);
                    break;
                case GradingDefinitionProperties.ArticleDescription:
                    OnPropertyChanged(() => ArticleDescription);
                    break;
                case GradingDefinitionProperties.Comment:
                    OnPropertyChanged(() => Comment);
                    break;
                case GradingDefinitionProperties.Customer:
                    OnPropertyChanged(() => Customer);
                    break;
                case GradingDefinitionProperties.CustomerNumber:
                    OnPropertyChanged(() => CustomerNumber);
                    break;
                case GradingDefinitionProperties.LinkingGauge:
                    OnPropertyChanged(() => LinkingGauge);
                    break;
                case GradingDefinitionProperties.LinkingMaterial:
                    OnPropertyChanged(() => LinkingMaterial);
                    break;
                case GradingDefinitionProperties.Retailer:
                    OnPropertyChanged(() => Retailer);
                    break;
                case GradingDefinitionProperties.Season:
                    OnPropertyChanged(() => Season);
                    break;
                case GradingDefinitionProperties.StyleNumber:
                    OnPropertyChanged(() => StyleNumber);
                    break;
                case GradingDefinitionProperties.Technician:
                    OnPropertyChanged(() => Technician);
                    break;
                case GradingDefinitionProperties.Image1AsData:
                    OnPropertyChanged(() => Image1);
                    OnPropertyChanged(() => ImageSource1);
                    break;
                case GradingDefinitionProperties.Image2AsData:
                    OnPropertyChanged(() => Image2);
                    OnPropertyChanged(() => ImageSource2);
                    break;
                case GradingDefinitionProperties.ImageCompanyLogoAsData:
                    OnPropertyChanged(() => ImageCompanyLogoAsData);
                    OnPropertyChanged(() => ImageCompanyLogo);
                    OnPropertyChanged(() => ImageCompanyLogoSource);
                    break;
            }

            // The original event args are passed on unchanged, after the bindings have been
            // refreshed.
            itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }
}
