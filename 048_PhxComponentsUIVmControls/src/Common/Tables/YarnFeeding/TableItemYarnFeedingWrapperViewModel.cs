/*
 * Presents one row of a yarn feeding table to the view by wrapping an item view model. Each row
 * property reads straight from the item and writes to it only when the value differs. Change
 * notices come back through the item's ItemChanged event, which OnItemChanged maps to
 * PropertyChanged for the matching wrapper property. The constructor subscribes to that event and
 * Cleanup unsubscribes, so Cleanup is what detaches a row from its item. The row list and the sort
 * index maximum come from the parent table view model.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.Key16Helpers;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Bindings.Factory;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnFeedingDirection;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnFeeding
{
    public class TableItemYarnFeedingWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefYarnFeeding, ITableItemYarnFeedingViewModel>
    {
        /// <summary>
        /// Visibility is held by the wrapper alone and is not passed to the item; it starts true,
        /// so a new row is shown.
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// The parent supplies the row list and the maximum sort index that the base class
        /// overrides below return.
        /// </summary>
        public TableItemYarnFeedingWrapperViewModel(TableYarnFeedingControlViewModel parentViewModel,
            ITableItemYarnFeedingViewModel itemViewModel)
            : base(itemViewModel, true)
        {
            this.ParentViewModel = parentViewModel;

            // Subscription is skipped for a null item; Cleanup checks the same condition, so
            // subscribing and unsubscribing stay paired.
            if (this.ItemViewModel != null)
            {
                this.ItemViewModel.ItemChanged += this.OnItemChanged;
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                // Notification fires only on a real change, so setting the same value twice raises
                // one event.
                if (this.IsVisible != value)
                {
                    this.isVisible = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public string FeedWheelFirstName
        {
            get => this.ItemViewModel.FeedWheelFirstName;

            set
            {
                // This setter and the ones below raise no notification of their own; the view
                // learns of a change only when the item reports it through ItemChanged.
                if (this.FeedWheelFirstName != value)
                {
                    this.ItemViewModel.FeedWheelFirstName = value;
                }
            }
        }

        public string Direction
        {
            // The enum is exposed as its member name, so the view binds a plain string.
            get => this.ItemViewModel.Direction.ToString();

            set
            {
                // Text that fails to parse is dropped silently and the item keeps its value;
                // Enum.TryParse also accepts numeric text, not just member names.
                if (this.Direction != value && System.Enum.TryParse(value, out YarnFeedingDirection parsedDirection))
                {
                    this.ItemViewModel.Direction = parsedDirection;
                }
            }
        }

        public string ByPass
        {
            get => this.ItemViewModel.ByPass;

            set
            {
                if (this.ByPass != value)
                {
                    this.ItemViewModel.ByPass = value;
                }
            }
        }

        public string FKENumber
        {
            get => this.ItemViewModel.FKENumber;

            set
            {
                if (this.FKENumber != value)
                {
                    this.ItemViewModel.FKENumber = value;
                }
            }
        }

        public string FKEBrake
        {
            get => this.ItemViewModel.FKEBrake;

            set
            {
                if (this.FKEBrake != value)
                {
                    this.ItemViewModel.FKEBrake = value;
                }
            }
        }

        public short? FKEBackStrength
        {
            get => this.ItemViewModel.FKEBackStrength;

            set
            {
                // Comparing nullable shorts treats null and a number as different, so clearing the
                // value is passed through to the item.
                if (this.FKEBackStrength != value)
                {
                    this.ItemViewModel.FKEBackStrength = value;
                }
            }
        }

        public string FeedWheelSecondName
        {
            get => this.ItemViewModel.FeedWheelSecondName;

            set
            {
                if (this.FeedWheelSecondName != value)
                {
                    this.ItemViewModel.FeedWheelSecondName = value;
                }
            }
        }

        public string BrakeValue
        {
            get => this.ItemViewModel.BrakeValue;

            set
            {
                if (this.BrakeValue != value)
                {
                    this.ItemViewModel.BrakeValue = value;
                }
            }
        }

        public short? BrakeBackWay
        {
            get => this.ItemViewModel.BrakeBackWay;

            set
            {
                if (this.BrakeBackWay != value)
                {
                    this.ItemViewModel.BrakeBackWay = value;
                }
            }
        }

        public double? BrakeBackStrength
        {
            get => this.ItemViewModel.BrakeBackStrength;

            set
            {
                if (this.BrakeBackStrength != value)
                {
                    this.ItemViewModel.BrakeBackStrength = value;
                }
            }
        }

        public string Comment
        {
            get => this.ItemViewModel.Comment;

            set
            {
                if (this.Comment != value)
                {
                    this.ItemViewModel.Comment = value;
                }
            }
        }

        public Key16 YarnKey
        {
            get => this.ItemViewModel.YarnKey;

            set
            {
                // Keys are compared by their Key member alone, so a value with the same Key leaves
                // the item untouched.
                if (this.YarnKey.Key != value.Key)
                {
                    this.ItemViewModel.YarnKey = value;
                }
            }
        }

        public TableYarnFeedingControlViewModel ParentViewModel { get; }

        /// <summary>
        /// The factory is asked again on each read; no instance is kept here.
        /// </summary>
        public IYarnFeedingDirectionViewModel YarnFeedingDirectionViewModel => Factory.GetYarnFeedingDirectionViewModel();

        /// <summary>
        /// Color and sort index live on the wrapper as plain properties, not on the item.
        /// </summary>
        public override DataColor ItemColor { get; set; }

        public override ushort SortIndex { get; set; }

        /// <summary>
        /// Removing the handler stops the item from holding this wrapper through its event and from
        /// raising notices on it.
        /// </summary>
        public override void Cleanup()
        {
            if (this.ItemViewModel != null)
            {
                this.ItemViewModel.ItemChanged -= this.OnItemChanged;
            }
        }

        /// <summary>
        /// Returning the parent's rows lets base class logic work across the whole table, not just
        /// this row.
        /// </summary>
        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefYarnFeeding, ITableItemYarnFeedingViewModel>> GetInternalItems()
        {
            return this.ParentViewModel.InternalItems;
        }

        /// <summary>
        /// The maximum sort index is taken across all of the parent's rows.
        /// </summary>
        protected override int GetMaxSortIndex()
        {
            return this.ParentViewModel.GetMaxSortIndex();
        }

        private void OnItemChanged(object sender, EventArgs<TableItemRefYcReportProperties> e)
        {
            if (this.ItemViewModel != null)
            {
                // Each reported property raises PropertyChanged for the wrapper property of the
                // same meaning; values not listed in the switch are ignored.
                switch (e.Argument)
                {
                    // Direction is announced on the string property, so the view rereads the new
                    // member name through ToString.
                    case TableItemRefYcReportProperties.Direction:
                        this.OnPropertyChanged(() => this.Direction);
                        break;
                    case TableItemRefYcReportProperties.FeedWheelFirstName:
                        this.OnPropertyChanged(() => this.FeedWheelFirstName);
                        break;
                    case TableItemRefYcReportProperties.ByPass:
                        this.OnPropertyChanged(() => this.ByPass);
                        break;
                    case TableItemRefYcReportProperties.YarnKey:
                        this.OnPropertyChanged(() => this.YarnKey);
                        break;
                    case TableItemRefYcReportProperties.FKENumber:
                        this.OnPropertyChanged(() => this.FKENumber);
                        break;
                    case TableItemRefYcReportProperties.FKEBrake:
                        this.OnPropertyChanged(() => this.FKEBrake);
                        break;
                    case TableItemRefYcReportProperties.FKEBackStrength:
                        this.OnPropertyChanged(() => this.FKEBackStrength);
                        break;
                    case TableItemRefYcReportProperties.FeedWheelSecondName:
                        this.OnPropertyChanged(() => this.FeedWheelSecondName);
                        break;
                    case TableItemRefYcReportProperties.BrakeValue:
                        this.OnPropertyChanged(() => this.BrakeValue);
                        break;
                    case TableItemRefYcReportProperties.BrakeBackWay:
                        this.OnPropertyChanged(() => this.BrakeBackWay);
                        break;
                    case TableItemRefYcReportProperties.BrakeBackStrength:
                        this.OnPropertyChanged(() => this.BrakeBackStrength);
                        break;
                    case TableItemRefYcReportProperties.Comment:
                        this.OnPropertyChanged(() => this.Comment);
                        break;
                }
            }
        }
    }
}
