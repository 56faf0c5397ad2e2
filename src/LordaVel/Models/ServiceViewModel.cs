/*
 * Bindable view model for one service offering. Name, price, duration and the optional id raise
 * change notifications, and each real change of selection is pushed to OnSelectionChanged
 * subscribers with the new state.
 */
using LordaVel.Infrastructure.Base.ViewModels;
using System;

namespace LordaVel.Models
{
    public class ServiceViewModel : BasePropertyChanged
    {
        private string _name = string.Empty;
        private float _price;
        private TimeSpan _duration;
        private bool _isSelected;
        private Guid? _id = null;

        public event Action<ServiceViewModel, bool>? OnSelectionChanged;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public float Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }

        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                // DurationText is computed from Duration, so it is re-announced whenever the
                // duration changes.
                if (SetProperty(ref _duration, value))
                {
                    // Update the DurationText when Duration changes
                    OnPropertyChanged(nameof(DurationText));
                }
            }
        }

        /// <summary>
        /// Custom TimeSpan format with no days part, so 1 day 2 h 30 min renders as 02:30.
        /// </summary>
        public string DurationText => $"{Duration:hh\\:mm}";

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    // Fires only when SetProperty reports a change, so assigning the same value
                    // twice notifies once.
                    OnSelectionChanged?.Invoke(this, value);
                }
            }
        }

        public Guid? Id { get => _id; set => SetProperty(ref _id, value); }
    }
}
