/*
 * Bindable view model for one schedule slot. Time, booking, client and activity setters
 * re-announce the computed display properties that read them: time range, status text and colour,
 * client info and selection colour. UpdateFromModel copies a server slot result inside a batch
 * bracket. Status checks the booking first and activity second, so a booked slot shows as busy
 * even when it is inactive.
 */
using Beauty;
using LordaVel.Infrastructure.Base.ViewModels;
using Microsoft.Maui.Graphics;

namespace LordaVel.Models
{
    public class TimeSlotViewModel : BasePropertyChanged
    {
        private DateTime _startTime;
        private DateTime _endTime;
        private bool _isBooked;
        private Guid _bookingId;
        private string? _clientName;
        private string? _serviceName;
        private bool _isSelected;
        /// <summary>
        /// Starts true, so a slot that has not been loaded shows as free rather than inactive.
        /// </summary>
        private bool _isActive = true;
        private Guid _slotId;

        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                if (SetProperty(ref _startTime, value))
                {
                    OnPropertyChanged(nameof(TimeRange));
                }
            }
        }

        public DateTime EndTime
        {
            get => _endTime;
            set
            {
                if (SetProperty(ref _endTime, value))
                {
                    OnPropertyChanged(nameof(TimeRange));
                }
            }
        }

        public bool IsBooked
        {
            get => _isBooked;
            set
            {
                // These four dependents are re-announced whenever the booking state flips.
                if (SetProperty(ref _isBooked, value))
                {
                    // Обновляем связанные свойства
                    OnPropertyChanged(nameof(StatusText));
                    OnPropertyChanged(nameof(StatusColor));
                    OnPropertyChanged(nameof(ClientInfo));
                    OnPropertyChanged(nameof(HasClient));
                }
            }
        }

        public Guid BookingId
        {
            get => _bookingId;
            set => SetProperty(ref _bookingId, value);
        }

        public string? ClientName
        {
            get => _clientName;
            set
            {
                if (SetProperty(ref _clientName, value))
                {
                    OnPropertyChanged(nameof(ClientInfo));
                    OnPropertyChanged(nameof(HasClient));
                }
            }
        }

        public string? ServiceName
        {
            get => _serviceName;
            set
            {
                if (SetProperty(ref _serviceName, value))
                {
                    OnPropertyChanged(nameof(ClientInfo));
                }
            }
        }

        /// <summary>
        /// 24-hour clock with the date dropped, so a slot from 09:00 to 10:30 renders as "09:00 -
        /// 10:30".
        /// </summary>
        public string TimeRange => $"{StartTime:HH:mm} - {EndTime:HH:mm}";

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    OnPropertyChanged(nameof(SelectionBackgroundColor));
                }
            }
        }

        public Color SelectionBackgroundColor => IsSelected ? Colors.Green : Colors.Transparent;
        /// <summary>
        /// Booking takes priority over activity: IsBooked true with IsActive false still gives the
        /// booked text and red colour.
        /// </summary>
        public string StatusText => IsBooked ? "Занято" : IsActive ? "Свободно" : "Неактивно";
        public Color StatusColor => IsBooked ? Colors.Red : IsActive ? Colors.Green : Colors.Gray;
        /// <summary>
        /// Empty unless ClientName has text; with a null ServiceName, a client named X gives "X -
        /// ".
        /// </summary>
        public string ClientInfo => !string.IsNullOrEmpty(ClientName) ? $"{ClientName} - {ServiceName}" : string.Empty;
        public bool HasClient => !string.IsNullOrEmpty(ClientName);
        public bool HasNoClient => !HasClient;

        public string DurationDescription => Helper.FormatDuration(EndTime - StartTime);

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (SetProperty(ref _isActive, value))
                {
                    OnPropertyChanged(nameof(StatusText));
                    OnPropertyChanged(nameof(StatusColor));
                }
            }
        }

        public Guid SlotId { get => _slotId; set => SetProperty(ref _slotId, value); }

        /// <summary>
        /// Обновляет это представление данными из модели слота
        /// </summary>
        /// <param name="slotResult">Данные слота для обновления</param>
        public void UpdateFromModel(Mobile_Slot_List_Result slotResult)
        {
            try
            {
                // StartBatchUpdate and EndBatchUpdate are paired through try/finally, so the batch
                // is closed even if a setter throws part way through.
                StartBatchUpdate();

                // SlotId and the two times are overwritten only when the server sends them; a null
                // keeps the current value.
                if (slotResult.SlotId != null)
                {
                    SlotId = slotResult.SlotId.Value;
                }

                // Update time properties if they have values
                if (slotResult.DateStart != null)
                {
                    StartTime = slotResult.DateStart.Value;
                }

                if (slotResult.DateEnd != null)
                {
                    EndTime = slotResult.DateEnd.Value;
                }

                // Update booking status
                IsBooked = slotResult.IsBooking.GetValueOrDefault();

                // Update client information if available
                ClientName = slotResult.UserName;

                // The booking flag and client name are replaced unconditionally, so a missing
                // value clears them, and a missing Active counts as active. ServiceName and
                // BookingId are not touched here.
                IsActive = slotResult.Active.GetValueOrDefault(true);
            }
            finally
            {
                EndBatchUpdate();
            }
        }
    }
}
