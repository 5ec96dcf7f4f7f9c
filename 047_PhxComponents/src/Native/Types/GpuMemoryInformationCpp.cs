/*
 * Holds four GPU memory byte counters as bindable properties, each with a read-only megabyte view.
 * Every setter ignores an unchanged value. Otherwise it notifies both the byte property and its
 * megabyte counterpart, since the megabyte value is computed from the bytes on each read.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.Native.Types
{
    public class GpuMemoryInformationCpp : BindingBase
    {
        private ulong budget;

        public ulong Budget
        {
            get => budget;
            set
            {
                // Returning early avoids raising change notifications when the same value is
                // assigned again.
                if (value == budget) return;
                budget = value;
                OnPropertyChanged(() => Budget);
                OnPropertyChanged(() => BudgetInMegaByte);
            }
        }

        /// <summary>
        /// The byte count is multiplied by 1/1048576 as a double and then converted to decimal. For
        /// example, 1,073,741,824 bytes give 1024 and 1,572,864 bytes give 1.5. Precision is
        /// therefore limited by double, not by decimal.
        /// </summary>
        public decimal BudgetInMegaByte => (decimal)(Budget * (1.0 / 1024 / 1024));

        private ulong currentUsage;

        public ulong CurrentUsage
        {
            get => currentUsage;
            set
            {
                if (value == currentUsage) return;
                currentUsage = value;
                OnPropertyChanged(() => CurrentUsage);
                OnPropertyChanged(() => CurrentUsageInMegaByte);
            }
        }

        public decimal CurrentUsageInMegaByte => (decimal)(CurrentUsage * (1.0 / 1024 / 1024));

        private ulong availableForReservation;

        public ulong AvailableForReservation
        {
            get => availableForReservation;
            set
            {
                if (value == availableForReservation) return;
                availableForReservation = value;
                OnPropertyChanged(() => AvailableForReservation);
                OnPropertyChanged(() => AvailableForReservationInMegaByte);
            }
        }

        public decimal AvailableForReservationInMegaByte => (decimal)(AvailableForReservation * (1.0 / 1024 / 1024));

        private ulong currentReservation;

        public ulong CurrentReservation
        {
            get => currentReservation;
            set
            {
                if (value == currentReservation) return;
                currentReservation = value;
                OnPropertyChanged(() => CurrentReservation);
                OnPropertyChanged(() => CurrentReservationInMegaByte);
            }
        }

        public decimal CurrentReservationInMegaByte => (decimal)(CurrentReservation * (1.0 / 1024 / 1024));

        public GpuMemoryInformationCpp()
        {
        }
    }
}
