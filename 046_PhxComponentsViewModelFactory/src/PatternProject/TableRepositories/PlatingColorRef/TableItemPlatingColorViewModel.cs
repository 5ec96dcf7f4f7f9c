/*
 * Wraps one plating-color table row for the UI: eight colour-key slots, eight YPI-key slots, eight
 * weft yarn flag slots, plus IKAT, automatic-colour, presser-foot and description values. All of
 * these are read straight from DataItem and written through undoable transactions. Changes come
 * back from the data item through OnTableItemChanged, which raises PropertyChanged for the raw
 * value and its resolved view model, drops stale cached lookups, and forwards the change to this
 * item's own ItemChanged listeners and to the parent table. When automatic plating colour is on,
 * MixColors averages the visible slot colours and writes the result into the colour-table entry
 * that shares this item's key. The constructor subscribes to both the data item and the colour
 * table, and Cleanup undoes those subscriptions and clears the caches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind;
using Phx.Components.ViewModelFactory.StaticRepositories.WeftYarnFlags;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef
{
    /// <summary>
    /// The table item plating color view model.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemPlatingColorViewModel : TableItemRefBaseViewModel<TablePlatingColorViewModel, ITableItemRefPlatingColor>, ITableItemPlatingColorViewModel
    {
        #region Fields
        /// <summary>
        /// Backing store for the public ItemChanged event; listeners are held through UiWeakEvent,
        /// and Cleanup clears all of them at once.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        /// <summary>
        /// Lazily filled cache for Color1ViewModel; it is reset to null whenever the Color1Key
        /// change arrives, so the next read repeats the colour-table lookup with the new key.
        /// </summary>
        private ITableItemColorViewModel color1ViewModel;
        private ITableItemColorViewModel color2ViewModel;
        private ITableItemColorViewModel color3ViewModel;
        private ITableItemColorViewModel color4ViewModel;
        private ITableItemColorViewModel color5ViewModel;
        private ITableItemColorViewModel color6ViewModel;
        private ITableItemColorViewModel color7ViewModel;
        private ITableItemColorViewModel color8ViewModel;
        /// <summary>
        /// Built once in the constructor and never rebuilt: the editable presser-foot items from
        /// the factory, followed by one extra entry constructed from null. SelectedPresserFoot
        /// searches this list.
        /// </summary>
        private readonly IList<IPresserFootTypeKindItemViewModel> availablePresserFoots;
        /// <summary>
        /// Cache for the colour-table entry whose key equals this plating item's own Key; MixColors
        /// writes the averaged colour into it, and a Description change or Cleanup resets it.
        /// </summary>
        private ITableItemColorViewModel tableItemColorViewModel;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemPlatingColorViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">
        /// The parent view model.
        /// </param>
        /// <param name="tableDataItem">
        /// The table data item.
        /// </param>
        public TableItemPlatingColorViewModel([NotNull] TablePlatingColorViewModel parentViewModel, [NotNull] ITableItemRefPlatingColor tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // Every data-side change reaches the view model only through this subscription. The
            // property setters raise no PropertyChanged themselves, so bindings see a new value
            // once this handler has run.
            DataItem.TableItemChanged += this.OnTableItemChanged;
            // Listening to the whole colour table lets an automatic plating colour follow edits to
            // any referenced colour, not just changes to this item's own slot keys. Cleanup must
            // detach this handler, because the colour table would otherwise keep this item
            // reachable.
            ParentViewModel.PatternProjectDataViewModel.TableColorViewModel.ItemChanged += this.TableColorViewModelOnItemChanged;
            // The entry built from null is appended after the editable items, so it sits last in
            // availablePresserFoots.
            var nonDefinedEntry = new PresserFootTypeKindItemViewModel(null);
            // ToList copies the factory's editable items into a new list, so adding the extra
            // entry below leaves the factory's collection untouched.
            this.availablePresserFoots = ViewModel.Factory.GetPresserFootTypeKindViewModel().GetEditAbleItems().ToList();
            this.availablePresserFoots.Add(nonDefinedEntry);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The text is the literal class name, "Key :", the numeric key and a trailing tab;
        /// ToString returns the same string.
        /// </summary>
        public string DebuggerDisplay => $"{"TableItemPlatingColorViewModel"} {"Key"} : {Key.Key} \t";

        /// <summary>
        /// Gets the indicator text.
        /// </summary>
        /// <value>
        /// The indicator text.
        /// </value>
        /// <inheritdoc />
        public string IndicatorText => string.Empty;

        /// <summary>
        /// Gets or sets the color 1 key.
        /// </summary>
        /// <value>
        /// The color 1 key.
        /// </value>
        /// <inheritdoc />
        public Key16 Color1Key
        {
            // Nothing is stored here; each read goes straight to DataItem, so the getter is always
            // as current as the data item.
            get => DataItem.Color1Key;

            set
            {
                // Writing the current value again is a no-op: without this guard every such
                // assignment, for example a binding echoing its value back, would open a
                // transaction and add an empty undo step.
                if (!Color1Key.Equals(value))
                {
                    // The write runs inside a transaction tagged with this slot's id, which groups
                    // it as one undoable step. The matching PropertyChanged comes later, from
                    // OnTableItemChanged.
                    TransactionManagerHelper.UseTransaction(TransactionId.SetColorTableColor1Key, () => DataItem.Color1Key = value);
                }
            }
        }

        /// <summary>
        /// Gets the color 1 ViewModel.
        /// </summary>
        /// <value>
        /// The color 1  ViewModel.
        /// </value>
        /// <inheritdoc />
        public ITableItemColorViewModel Color1ViewModel => this.color1ViewModel ?? (this.color1ViewModel = ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Color1Key)));

        /// <summary>
        /// Gets the color 2 ViewModel.
        /// </summary>
        /// <value>
        /// The color 2 ViewModel.
        /// </value>
        /// <inheritdoc />
        public ITableItemColorViewModel Color2ViewModel => this.color2ViewModel ?? (this.color2ViewModel = ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Color2Key)));

        /// <summary>
        /// Gets the color 3 ViewModel.
        /// </summary>
        /// <value>
        /// The color 3 ViewModel.
        /// </value>
        /// <inheritdoc />
        public ITableItemColorViewModel Color3ViewModel => this.color3ViewModel ?? (this.color3ViewModel = ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Color3Key)));

        /// <summary>
        /// Gets the color 4 ViewModel.
        /// </summary>
        /// <value>
        /// The color 4 ViewModel.
        /// </value>
        /// <inheritdoc />
        public ITableItemColorViewModel Color4ViewModel => this.color4ViewModel ?? (this.color4ViewModel = ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Color4Key)));

        /// <summary>
        /// Same cached lookup as the first four slots, keyed by Color5Key; the Color6 to Color8
        /// properties below follow the same pattern with their own key and cache field.
        /// </summary>
        public ITableItemColorViewModel Color5ViewModel => this.color5ViewModel ?? (this.color5ViewModel = ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Color5Key)));

        public ITableItemColorViewModel Color6ViewModel => this.color6ViewModel ?? (this.color6ViewModel = ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Color6Key)));

        public ITableItemColorViewModel Color7ViewModel => this.color7ViewModel ?? (this.color7ViewModel = ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Color7Key)));

        public ITableItemColorViewModel Color8ViewModel => this.color8ViewModel ?? (this.color8ViewModel = ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Color8Key)));

        /// <summary>
        /// Gets the table item color view model.
        /// </summary>
        /// <value>
        /// The table item color view model.
        /// </value>
        /// <inheritdoc />
        public ITableItemColorViewModel TableItemColorViewModel => this.tableItemColorViewModel ?? (this.tableItemColorViewModel = ParentViewModel.ParentViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(Key)));

        /// <summary>
        /// Gets or sets the color 2 key.
        /// </summary>
        /// <value>
        /// The color 2 key.
        /// </value>
        /// <inheritdoc />
        public Key16 Color2Key
        {
            // Slots 2 to 4 mirror slot 1: read through to DataItem, and write only on a real
            // change, inside a transaction with the slot's own id.
            get => DataItem.Color2Key;

            set
            {
                if (!Color2Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetColorTableColor2Key, () => DataItem.Color2Key = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color 3 key.
        /// </summary>
        /// <value>
        /// The color 3 key.
        /// </value>
        /// <inheritdoc />
        public Key16 Color3Key
        {
            get => DataItem.Color3Key;

            set
            {
                if (!Color3Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetColorTableColor3Key, () => DataItem.Color3Key = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color 4 key.
        /// </summary>
        /// <value>
        /// The color 4 key.
        /// </value>
        /// <inheritdoc />
        public Key16 Color4Key
        {
            get => DataItem.Color4Key;

            set
            {
                if (!Color4Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetColorTableColor4Key, () => DataItem.Color4Key = value);
                }
            }
        }

        public Key16 Color5Key
        {
            // Slots 5 to 8 follow the same guarded, transactional pattern as slots 1 to 4; only
            // the transaction ids differ.
            get => DataItem.Color5Key;
            set
            {
                if (!Color5Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorColor5, () => DataItem.Color5Key = value);
                }
            }
        }

        public Key16 Color6Key
        {
            get => DataItem.Color6Key;

            set
            {
                if (!Color6Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorColor6, () => DataItem.Color6Key = value);
                }
            }
        }

        public Key16 Color7Key
        {
            get => DataItem.Color7Key;

            set
            {
                if (!Color7Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorColor7, () => DataItem.Color7Key = value);
                }
            }
        }

        public Key16 Color8Key
        {
            get => DataItem.Color8Key;
            set
            {
                if (!Color8Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorColor8, () => DataItem.Color8Key = value);
                }
            }
        }

        /// <summary>
        /// Gets the color keys.
        /// </summary>
        /// <value>
        /// The color keys.
        /// </value>
        /// <inheritdoc />
        public IEnumerable<Key16> ColorKeys => DataItem.ColorKeys;
        /// <summary>
        /// Name and number are both derived from Key on each read, so neither can drift from the
        /// key.
        /// </summary>
        public string PlatingColorName => Key.GetPlatingColorName();

        public ushort Index => Key.GetPlatingColorNumber();

        /// <summary>
        /// Gets or sets the ypi 1 key.
        /// </summary>
        /// <value>
        /// The ypi 1 key.
        /// </value>
        /// <inheritdoc />
        public Key16 Ypi1Key
        {
            // The YPI slots use the same read-through getter and guarded transactional setter as
            // the colour slots.
            get => DataItem.Ypi1Key;

            set
            {
                if (!Ypi1Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetColorTableYpi1Key, () => DataItem.Ypi1Key = value);
                }
            }
        }

        /// <summary>
        /// Gets the ypi 1 ViewModel.
        /// </summary>
        /// <value>
        /// The ypi 1 ViewModel.
        /// </value>
        /// <inheritdoc />
        public ITableItemYpiViewModel Ypi1ViewModel => ParentViewModel?.ParentViewModel?.TableYpiViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(Ypi1Key));

        /// <summary>
        /// Gets or sets the ypi 2 key.
        /// </summary>
        /// <value>
        /// The ypi 2 key.
        /// </value>
        /// <inheritdoc />
        public Key16 Ypi2Key
        {
            get => DataItem.Ypi2Key;

            set
            {
                if (!Ypi2Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetColorTableYpi2Key, () => DataItem.Ypi2Key = value);
                }
            }
        }

        /// <summary>
        /// Gets the ypi 2 ViewModel.
        /// </summary>
        /// <value>
        /// The ypi 2 ViewModel.
        /// </value>
        /// <inheritdoc />
        public ITableItemYpiViewModel Ypi2ViewModel => ParentViewModel?.ParentViewModel?.TableYpiViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(Ypi2Key));

        /// <summary>
        /// Gets or sets the ypi 3 key.
        /// </summary>
        /// <value>
        /// The ypi 3 key.
        /// </value>
        /// <inheritdoc />
        public Key16 Ypi3Key
        {
            get => DataItem.Ypi3Key;

            set
            {
                if (!Ypi3Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetColorTableYpi3Key, () => DataItem.Ypi3Key = value);
                }
            }
        }

        /// <summary>
        /// Gets the ypi 3 ViewModel.
        /// </summary>
        /// <value>
        /// The ypi 3 ViewModel.
        /// </value>
        /// <inheritdoc />
        public ITableItemYpiViewModel Ypi3ViewModel => ParentViewModel?.ParentViewModel?.TableYpiViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(Ypi3Key));

        /// <summary>
        /// Gets or sets the ypi 4 key.
        /// </summary>
        /// <value>
        /// The ypi 4 key.
        /// </value>
        /// <inheritdoc />
        public Key16 Ypi4Key
        {
            get => DataItem.Ypi4Key;

            set
            {
                if (!Ypi4Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetColorTableYpi4Key, () => DataItem.Ypi4Key = value);
                }
            }
        }

        /// <summary>
        /// Gets the ypi 4 ViewModel.
        /// </summary>
        /// <value>
        /// The ypi 4 ViewModel.
        /// </value>
        /// <inheritdoc />
        public ITableItemYpiViewModel Ypi4ViewModel => ParentViewModel?.ParentViewModel?.TableYpiViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(Ypi4Key));

        /// <summary>
        /// Slots 5 to 8 of the YPI keys repeat the pattern of slots 1 to 4 with their own
        /// transaction ids.
        /// </summary>
        public Key16 Ypi5Key
        {
            get => DataItem.Ypi5Key;
            set
            {
                if (!Ypi5Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorYpi5Key, () => DataItem.Ypi5Key = value);
                }
            }
        }

        /// <summary>
        /// Recomputed on every read, like Ypi1ViewModel to Ypi4ViewModel; OnTableItemChanged raises
        /// it together with Ypi5Key so bindings refetch it.
        /// </summary>
        public ITableItemYpiViewModel Ypi5ViewModel => ParentViewModel?.ParentViewModel?.TableYpiViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(Ypi5Key));

        public Key16 Ypi6Key
        {
            get => DataItem.Ypi6Key;

            set
            {
                if (!Ypi6Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorYpi6Key, () => DataItem.Ypi6Key = value);
                }
            }
        }

        public ITableItemYpiViewModel Ypi6ViewModel => ParentViewModel?.ParentViewModel?.TableYpiViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(Ypi6Key));

        public Key16 Ypi7Key
        {
            get => DataItem.Ypi7Key;

            set
            {
                if (!Ypi7Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorYpi7Key, () => DataItem.Ypi7Key = value);
                }
            }
        }

        public ITableItemYpiViewModel Ypi7ViewModel => ParentViewModel?.ParentViewModel?.TableYpiViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(Ypi7Key));

        public Key16 Ypi8Key
        {
            get => DataItem.Ypi8Key;
            set
            {
                if (!Ypi8Key.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorYpi8Key, () => DataItem.Ypi8Key = value);
                }
            }
        }

        public ITableItemYpiViewModel Ypi8ViewModel => ParentViewModel?.ParentViewModel?.TableYpiViewModel?.Items.FirstOrDefault(itm => itm.Key.Equals(Ypi8Key)); 

        /// <summary>
        /// Gets or sets the weft yarn flags 1.
        /// </summary>
        /// <value>
        /// The weft yarn flags 1.
        /// </value>
        /// <inheritdoc />
        public WeftYarnFlags WeftYarnFlags1
        {
            // Flags are read from DataItem each time; the setter below compares with Equals before
            // opening a transaction, as the key setters do.
            get =>
                DataItem.WeftYarnFlags1;

            set
            {
                if (!WeftYarnFlags1.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetPlatingColorWeftYarnFlags1, () => DataItem.WeftYarnFlags1 = value);
                }
            }
        }

        /// <summary>
        /// Gets the weft yarn flags view model.
        /// </summary>
        /// <value>
        /// The weft yarn flags view model collection.
        /// </value>
        /// <inheritdoc />
        public IWeftYarnFlagsViewModel WeftYarnFlagsViewModel => ViewModel.Factory.GetWeftYarnFlagsViewModel();
        /// <summary>
        /// Finds the factory item whose Value equals the stored flag value, giving null when none
        /// matches; slots 2 to 8 below do the same for their own flag.
        /// </summary>
        public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel1 => WeftYarnFlagsViewModel.Items.FirstOrDefault(itm => itm.Value == WeftYarnFlags1);

        /// <summary>
        /// Gets or sets the weft yarn flags 2.
        /// </summary>
        /// <value>
        /// The weft yarn flags 2.
        /// </value>
        /// <inheritdoc />
        public WeftYarnFlags WeftYarnFlags2
        {
            get => DataItem.WeftYarnFlags2;

            set
            {
                if (!WeftYarnFlags2.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetPlatingColorWeftYarnFlags2, () => DataItem.WeftYarnFlags2 = value);
                }
            }
        }

        public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel2 => WeftYarnFlagsViewModel.Items.FirstOrDefault(itm => itm.Value == WeftYarnFlags2);

        /// <summary>
        /// Gets or sets the weft yarn flags 3.
        /// </summary>
        /// <value>
        /// The weft yarn flags 3.
        /// </value>
        /// <inheritdoc />
        public WeftYarnFlags WeftYarnFlags3
        {
            get => DataItem.WeftYarnFlags3;

            set
            {
                if (!WeftYarnFlags3.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetPlatingColorWeftYarnFlags3, () => DataItem.WeftYarnFlags3 = value);
                }
            }
        }

        public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel3 => WeftYarnFlagsViewModel.Items.FirstOrDefault(itm => itm.Value == WeftYarnFlags3);

        /// <summary>
        /// Gets or sets the weft yarn flags 4.
        /// </summary>
        /// <value>
        /// The weft yarn flags 4.
        /// </value>
        /// <inheritdoc />
        public WeftYarnFlags WeftYarnFlags4
        {
            get => DataItem.WeftYarnFlags4;

            set
            {
                if (!WeftYarnFlags4.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetPlatingColorWeftYarnFlags4, () => DataItem.WeftYarnFlags4 = value);
                }
            }
        }

        public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel4 => WeftYarnFlagsViewModel.Items.FirstOrDefault(itm => itm.Value == WeftYarnFlags4);

        /// <summary>
        /// Slots 5 to 8 of the weft yarn flags follow the same guarded transactional setter as
        /// slots 1 to 4, with their own transaction ids.
        /// </summary>
        public WeftYarnFlags WeftYarnFlags5
        {
            get => DataItem.WeftYarnFlags5;
            set
            {
                if (!WeftYarnFlags5.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorWeftYarnFlags5, () => DataItem.WeftYarnFlags5 = value);
                }
            }
        }

        public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel5 => WeftYarnFlagsViewModel.Items.FirstOrDefault(itm => itm.Value == WeftYarnFlags5);

        public WeftYarnFlags WeftYarnFlags6
        {
            get => DataItem.WeftYarnFlags6;

            set
            {
                if (!WeftYarnFlags6.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorWeftYarnFlags6, () => DataItem.WeftYarnFlags6 = value);
                }
            }
        }

        public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel6 => WeftYarnFlagsViewModel.Items.FirstOrDefault(itm => itm.Value == WeftYarnFlags6);

        public WeftYarnFlags WeftYarnFlags7
        {
            get => DataItem.WeftYarnFlags7;

            set
            {
                if (!WeftYarnFlags7.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorWeftYarnFlags7, () => DataItem.WeftYarnFlags7 = value);
                }
            }
        }

        public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel7 => WeftYarnFlagsViewModel.Items.FirstOrDefault(itm => itm.Value == WeftYarnFlags7);

        public WeftYarnFlags WeftYarnFlags8
        {
            get => DataItem.WeftYarnFlags8;
            set
            {
                if (!WeftYarnFlags8.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddPlatingColorWeftYarnFlags8, () => DataItem.WeftYarnFlags8 = value);
                }
            }
        }

        public IWeftYarnFlagsItemViewModel WeftYarnFlagsViewModel8 => WeftYarnFlagsViewModel.Items.FirstOrDefault(itm => itm.Value == WeftYarnFlags8);

        /// <summary>
        /// Gets the collection of YPI keys
        /// </summary>
        public IEnumerable<Key16> YpiKeys => DataItem.YpiKeys;

        /// <summary>
        /// Gets or sets a value indicating whether this is an IKAT plating.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the plating is an IKAT plating, <see langword="false" /> otherwise.
        /// </value>
        /// <inheritdoc />
        public bool IsIkatPlating
        {
            // Stored on the data item; the change notification for bindings comes back through
            // OnTableItemChanged's IsIkatPlating case.
            get => DataItem.IsIkatPlating;
            set
            {
                if (!IsIkatPlating.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetPlatingTableIsIkatPlating, () => DataItem.IsIkatPlating = value);
                }
            }
        }

        /// <summary>
        /// Switches MixColors on or off. Turning it on triggers an immediate re-mix through
        /// OnTableItemChanged; turning it off leaves the last mixed colour in place, because
        /// MixColors then does nothing.
        /// </summary>
        public bool IsAutomaticPlatingColor
        {
            get
            {
                return DataItem.IsAutomaticPlatingColor;
            }

            set
            {
                if (!IsAutomaticPlatingColor.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddIsAutomaticPlatingColor, () => DataItem.IsAutomaticPlatingColor = value);
                }
            }
        }

        /// <summary>
        /// A nullable value: null means no presser foot type is stored, and SelectedPresserFoot
        /// then reports no selection.
        /// </summary>
        public PresserFootTypeKind? PresserFootType
        {
            get => DataItem.PresserFootType;
            set
            {
                if (!PresserFootType.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetPlatingColorPresserFootType, () => DataItem.PresserFootType = value);
                }
            }
        }

        /// <summary>
        /// Gets or sets PressserFoot
        /// </summary>
        [CanBeNull]
        public IPresserFootTypeKindItemViewModel SelectedPresserFoot
        {
            // With no stored type the selection is null. Otherwise it is the first entry in
            // availablePresserFoots whose Value equals the stored type.
            get => this.PresserFootType.HasValue
                        ? this.availablePresserFoots.First(itm => itm.Value == this.PresserFootType)
                        : null;
            // Choosing null stores a null type; otherwise the chosen entry's Value is stored
            // through PresserFootType's guarded, transactional setter.
            set => this.PresserFootType = value?.Value;
        }

        public IEnumerable<IPresserFootTypeKindItemViewModel> PresserFootCollection
        {
            get
            {
                if (false /* ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.LargeEblckType: other version */ ||
                    false /* ParentViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.IkatType: other version */)
                {
                    return this.availablePresserFoots.OrderBy(m => m.Value);
                }

                return new List<IPresserFootTypeKindItemViewModel>();
            }
        }

        public string Description
        {
            // The data item holds a text id, not display text; the getter resolves it through
            // TranslationManager on every read.
            get => TranslationManager.GetTextByGID(DataItem.Description);
            set
            {
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.AddIsAutomaticPlatingColor, () => DataItem.Description = value);
                }
            }
        }
        #endregion

        #region Public Methods and Operators
        /// <summary>
        /// Two plating items sort by their numeric key. For example, keys 3 and 7 give 3 - 7 = -4,
        /// so key 3 comes first. Any other kind of object falls back to the base comparison.
        /// </summary>
        public override int CompareTo(object obj)
        {
            var local = obj as TableItemPlatingColorViewModel;
            if (local != null)
            {
                return (Key.Key - local.Key.Key);
            }

            return base.CompareTo(obj);
        }

        /// <summary>
        /// Occurs when [item changed].
        /// </summary>
        /// <inheritdoc />
        public event EventHandler<EventArgs<TableItemRefPlatingColorProperties>> ItemChanged
        {
            // Adding and removing handlers is delegated to the UiWeakEvent; OnTableItemChanged
            // raises the event after its own property notifications.
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Slot numbers here are zero-based, so 0 returns Color1ViewModel and 7 returns
        /// Color8ViewModel. Any other number returns null rather than throwing. GetColor below uses
        /// one-based indexes instead.
        /// </summary>
        public ITableItemColorViewModel GetColorViewModel(int slotNumber)
        {
            switch (slotNumber)
            {
                case 0: return Color1ViewModel;
                case 1: return Color2ViewModel;
                case 2: return Color3ViewModel;
                case 3: return Color4ViewModel;
                case 4: return Color5ViewModel;
                case 5: return Color6ViewModel;
                case 6: return Color7ViewModel;
                case 7: return Color8ViewModel;
                default: return null;
            }
        }

        /// <summary>
        /// Same zero-based mapping as GetColorViewModel, over the uncached YPI lookups; numbers
        /// outside 0 to 7 return null.
        /// </summary>
        public ITableItemYpiViewModel GetYpiViewModel(int slotNumber)
        {
            switch (slotNumber)
            {
                case 0: return Ypi1ViewModel;
                case 1: return Ypi2ViewModel;
                case 2: return Ypi3ViewModel;
                case 3: return Ypi4ViewModel;
                case 4: return Ypi5ViewModel;
                case 5: return Ypi6ViewModel;
                case 6: return Ypi7ViewModel;
                case 7: return Ypi8ViewModel;
                default: return null;
            }
        }

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        /// <inheritdoc />
        public override void Cleanup()
        {
            // Detaches both handlers the constructor attached. This must mirror the constructor
            // exactly, so adding a subscription there means removing it here too.
            DataItem.TableItemChanged -= this.OnTableItemChanged;
            ParentViewModel.PatternProjectDataViewModel.TableColorViewModel.ItemChanged -= this.TableColorViewModelOnItemChanged;
            
            // Dropping the cached colour-table references lets a later read, if any, do a fresh
            // lookup.
            this.tableItemColorViewModel = null;
            this.color1ViewModel = null;
            this.color2ViewModel = null;
            this.color3ViewModel = null;
            this.color4ViewModel = null;
            this.color5ViewModel = null;
            this.color6ViewModel = null;
            this.color7ViewModel = null;
            this.color8ViewModel = null;

            // Removes every ItemChanged listener, so nothing is notified after cleanup.
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return DebuggerDisplay;
        }
        #endregion

        /// <summary>
        /// Tables the color view model on item changed.
        /// </summary>
        private void TableColorViewModelOnItemChanged(object sender, EventArgs<ITableItemColorViewModel, TableItemRefColorProperties> e)
        {
            // Only a change of a colour entry's actual colour is relevant here; other colour-table
            // property changes are ignored. MixColors itself checks IsAutomaticPlatingColor, so
            // this also runs for items that do not mix.
            if (e.SecondArgument == TableItemRefColorProperties.ItemColor && true /* e.FirstArgument.ColorType != TableColorTypes.PlatingColorViewer: other version */)
            {
                MixColors();
            }
        }

        /// <summary>
        /// Averages the colours of slots 1 to 8, skipping slots with no resolved colour and slots
        /// whose alpha is 0. Slots with alpha 255 at (200,100,0) and (101,50,51) plus one slot at
        /// alpha 0 give sums 301, 150, 51 over a count of 2, so integer division yields (150, 75,
        /// 25).
        /// </summary>
        private void MixColors()
        {
            if (this.IsAutomaticPlatingColor)
            {
                var redSum = 0;
                var greenSum = 0;
                var blueSum = 0;
                var slotColorCount = 0;

                // GetColor is one-based, which is why this loop runs from 1 to 8 inclusive.
                for (var slot = 1; slot <= 8; slot++)
                {
                    var localDataColor = this.GetColor(slot);
                    // A colour slot that resolves to nothing or is fully transparent neither adds
                    // to the sums nor raises the count.
                    if (localDataColor == null || localDataColor.Alpha == 0)
                    {
                        continue;
                    }

                    slotColorCount++;
                    redSum += localDataColor.Red;
                    greenSum += localDataColor.Green;
                    blueSum += localDataColor.Blue;
                }

                // When every slot is empty or transparent the count stays 0, so no division
                // happens and the target colour keeps its previous value.
                if (slotColorCount != 0)
                {
                    redSum /= slotColorCount;
                    greenSum /= slotColorCount;
                    blueSum /= slotColorCount;
                    // Each average lies within 0 to 255 because it is a mean of byte channels, so
                    // the byte casts never wrap. The result carries no alpha argument, and it goes
                    // to the colour-table entry sharing this item's key.
                    this.TableItemColorViewModel.ItemColor = new DataColor((byte)redSum, (byte)greenSum, (byte)blueSum);
                }
            }
        }

        /// <summary>
        /// Maps a one-based slot index to that slot's current colour, resolving through the cached
        /// slot view models. Any index other than 1 to 8, or a slot whose view model is null,
        /// yields null, which MixColors skips.
        /// </summary>
        private DataColor GetColor(int index)
        {
            if (index == 1)
            {
                return this.Color1ViewModel?.ItemColor;
            }

            if (index == 2)
            {
                return this.Color2ViewModel?.ItemColor;
            }

            if (index == 3)
            {
                return this.Color3ViewModel?.ItemColor;
            }

            if (index == 4)
            {
                return this.Color4ViewModel?.ItemColor;
            }

            if (index == 5)
            {
                return this.Color5ViewModel?.ItemColor;
            }

            if (index == 6)
            {
                return this.Color6ViewModel?.ItemColor;
            }

            if (index == 7)
            {
                return this.Color7ViewModel?.ItemColor;
            }

            if (index == 8)
            {
                return this.Color8ViewModel?.ItemColor;
            }

            return null;
        }

        /// <summary>
        /// Called when [item changed].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        private void OnTableItemChanged([NotNull] object sender, [NotNull] EventArgs<TableItemRefPlatingColorProperties> eventArgs)
        {
            // Each handled case announces the changed value and any property derived from it.
            // Colour cases clear their cache before announcing the view model, so a binding that
            // re-reads it triggers a fresh lookup by the new key.
            switch (eventArgs.Argument)
            {
                case TableItemRefPlatingColorProperties.Description:
                    OnPropertyChanged(() => Key);
                    
                    // The cache is reset before TableItemColorViewModel is announced, so readers
                    // reach the colour-table entry by a new lookup.
                    this.tableItemColorViewModel = null;
                    OnPropertyChanged(() => TableItemColorViewModel);
                    break;
                case TableItemRefPlatingColorProperties.Color1Key:
                    OnPropertyChanged(() => Color1Key);
                    this.color1ViewModel = null;
                    OnPropertyChanged(() => Color1ViewModel);
                    // A changed slot key can point at a different colour, so the average is
                    // recomputed right after the new slot view model becomes reachable.
                    this.MixColors();
                    break;
                case TableItemRefPlatingColorProperties.Color2Key:
                    OnPropertyChanged(() => Color2Key);
                    this.color2ViewModel = null;
                    OnPropertyChanged(() => Color2ViewModel);
                    this.MixColors();
                    break;
                case TableItemRefPlatingColorProperties.Color3Key:
                    OnPropertyChanged(() => Color3Key);
                    this.color3ViewModel = null;
                    OnPropertyChanged(() => Color3ViewModel);
                    this.MixColors();
                    break;
                case TableItemRefPlatingColorProperties.Color4Key:
                    OnPropertyChanged(() => Color4Key);
                    this.color4ViewModel = null;
                    OnPropertyChanged(() => Color4ViewModel);
                    this.MixColors();
                    break;
                case TableItemRefPlatingColorProperties.Color5Key:
                    OnPropertyChanged(() => Color5Key);
                    this.color5ViewModel = null;
                    OnPropertyChanged(() => Color5ViewModel);
                    this.MixColors();
                    break;
                case TableItemRefPlatingColorProperties.Color6Key:
                    OnPropertyChanged(() => Color6Key);
                    this.color6ViewModel = null;
                    OnPropertyChanged(() => Color6ViewModel);
                    this.MixColors();
                    break;
                case TableItemRefPlatingColorProperties.Color7Key:
                    OnPropertyChanged(() => Color7Key);
                    this.color7ViewModel = null;
                    OnPropertyChanged(() => Color7ViewModel);
                    this.MixColors();
                    break;
                case TableItemRefPlatingColorProperties.Color8Key:
                    OnPropertyChanged(() => Color8Key);
                    this.color8ViewModel = null;
                    OnPropertyChanged(() => Color8ViewModel);
                    this.MixColors();
                    break;
                case TableItemRefPlatingColorProperties.Ypi1Key:
                    // YPI view models are not cached, so announcing both names is enough for
                    // bindings to pick up the new entry.
                    OnPropertyChanged(() => Ypi1Key);
                    OnPropertyChanged(() => Ypi1ViewModel);
                    break;
                case TableItemRefPlatingColorProperties.Ypi2Key:
                    OnPropertyChanged(() => Ypi2Key);
                    OnPropertyChanged(() => Ypi2ViewModel);
                    break;
                case TableItemRefPlatingColorProperties.Ypi3Key:
                    OnPropertyChanged(() => Ypi3Key);
                    OnPropertyChanged(() => Ypi3ViewModel);
                    break;
                case TableItemRefPlatingColorProperties.Ypi4Key:
                    OnPropertyChanged(() => Ypi4Key);
                    OnPropertyChanged(() => Ypi4ViewModel);
                    break;
                case TableItemRefPlatingColorProperties.Ypi5Key:
                    OnPropertyChanged(() => Ypi5Key);
                    OnPropertyChanged(() => Ypi5ViewModel);
                    break;
                case TableItemRefPlatingColorProperties.Ypi6Key:
                    OnPropertyChanged(() => Ypi6Key);
                    OnPropertyChanged(() => Ypi6ViewModel);
                    break;
                case TableItemRefPlatingColorProperties.Ypi7Key:
                    OnPropertyChanged(() => Ypi7Key);
                    OnPropertyChanged(() => Ypi7ViewModel);
                    break;
                case TableItemRefPlatingColorProperties.Ypi8Key:
                    OnPropertyChanged(() => Ypi8Key);
                    OnPropertyChanged(() => Ypi8ViewModel);
                    break;
                case TableItemRefPlatingColorProperties.IsIkatPlating:
                    OnPropertyChanged(() => IsIkatPlating);
                    break;
                case TableItemRefPlatingColorProperties.IsAutomaticPlatingColor:
                    OnPropertyChanged(() => IsAutomaticPlatingColor);
                    // Re-mixing here means switching automatic colour on refreshes the target
                    // colour at once, without waiting for a slot or colour edit.
                    this.MixColors();
                    break;
                case TableItemRefPlatingColorProperties.PresserFootType:
                    OnPropertyChanged(() => PresserFootType);
                    // SelectedPresserFoot is computed from PresserFootType, so it has to be
                    // announced alongside it.
                    OnPropertyChanged(() => SelectedPresserFoot);
                    break;
                case TableItemRefPlatingColorProperties.WeftYarnFlags1:
                    OnPropertyChanged(() => WeftYarnFlags1);
                    // WeftYarnFlagsViewModel1 is computed from WeftYarnFlags1 on each read, so it
                    // is announced with it.
                    OnPropertyChanged(() => WeftYarnFlagsViewModel1);
                    UpdatePresserFoot(WeftYarnFlags1);
                    break;
                case TableItemRefPlatingColorProperties.WeftYarnFlags2:
                    OnPropertyChanged(() => WeftYarnFlags2);
                    OnPropertyChanged(() => WeftYarnFlagsViewModel2);
                    UpdatePresserFoot(WeftYarnFlags2);
                    break;
                case TableItemRefPlatingColorProperties.WeftYarnFlags3:
                    OnPropertyChanged(() => WeftYarnFlags3);
                    OnPropertyChanged(() => WeftYarnFlagsViewModel3);
                    UpdatePresserFoot(WeftYarnFlags3);
                    break;
                case TableItemRefPlatingColorProperties.WeftYarnFlags4:
                    OnPropertyChanged(() => WeftYarnFlags4);
                    OnPropertyChanged(() => WeftYarnFlagsViewModel4);
                    UpdatePresserFoot(WeftYarnFlags4);
                    break;
                case TableItemRefPlatingColorProperties.WeftYarnFlags5:
                    OnPropertyChanged(() => WeftYarnFlags5);
                    OnPropertyChanged(() => WeftYarnFlagsViewModel5);
                    UpdatePresserFoot(WeftYarnFlags5);
                    break;
                case TableItemRefPlatingColorProperties.WeftYarnFlags6:
                    OnPropertyChanged(() => WeftYarnFlags6);
                    OnPropertyChanged(() => WeftYarnFlagsViewModel6);
                    UpdatePresserFoot(WeftYarnFlags6);
                    break;
                case TableItemRefPlatingColorProperties.WeftYarnFlags7:
                    OnPropertyChanged(() => WeftYarnFlags7);
                    OnPropertyChanged(() => WeftYarnFlagsViewModel7);
                    UpdatePresserFoot(WeftYarnFlags7);
                    break;
                case TableItemRefPlatingColorProperties.WeftYarnFlags8:
                    OnPropertyChanged(() => WeftYarnFlags8);
                    OnPropertyChanged(() => WeftYarnFlagsViewModel8);
                    UpdatePresserFoot(WeftYarnFlags8);
                    break;
                // case TableItemRefPlatingColorProperties.Decription: (other version)
                //     OnPropertyChanged(() => Description);
                //     break;
            }

            // Both notifications are sent after the switch for every argument, including values
            // the switch does not handle, so the item's own listeners and the parent table see
            // each change once property notifications are done.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefPlatingColorProperties>(eventArgs.Argument));
            // The parent table receives the same argument, which lets table-level listeners react
            // without subscribing to each row.
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefPlatingColorProperties>(eventArgs.Argument));
        }

        /// <summary>
        /// Only a change to Slit or Cutter (another version's weft yarn flags) could touch the presser
        /// foot; every weft yarn flag of this version leaves PresserFootType as it is.
        /// </summary>
        private void UpdatePresserFoot([NotNull] WeftYarnFlags updatedWeftYarnFlags)
        {
            // (other version: WeftYarnFlags holds no Slit or Cutter, so no weft flag touches the presser foot here)
            // if (updatedWeftYarnFlags is WeftYarnFlags.Slit or WeftYarnFlags.Cutter)
            // {
            //     // This takes the first mounted presser foot type id other than NotDefined. If
            //     // PatternCollectionViewModel is null, the whole chain yields null, and null also
            //     // counts as "not NotDefined" in the check below.
            //     var mode =
            //         ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?
            //         .MachineDataViewModel
            //         .MachineData
            //         .Attrib
            //         .PresserFoot
            //         .PossibleMountedTypeIDs()
            //         .FirstOrDefault(x => x != PresserFootTypeId.NotDefined);

            //     if (mode != PresserFootTypeId.NotDefined)
            //     {
            //         // Assigning through the property means the equality guard and a separate undo
            //         // transaction both apply, and the data item then raises PresserFootType, which
            //         // refreshes SelectedPresserFoot.
            //         PresserFootType = PresserFootTypeKind.NoPresserFoot;
            //     }
            // }
        }
    }
}
