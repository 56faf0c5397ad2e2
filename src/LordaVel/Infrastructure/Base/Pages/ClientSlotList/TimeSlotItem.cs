/*
 * Represents one bookable slot row, with a 24-hour time range and formatted date derived from its
 * start and end.
 */
using LordaVel.Infrastructure.Base.ViewModels;

namespace LordaVel.Infrastructure.Base.Pages.ClientSlotList;

public class TimeSlotItem : BasePropertyChanged
{
    public Guid SlotId { get; set; }
    public DateTime DateStart { get; set; }
    public DateTime DateEnd { get; set; }
    public string DisplayTime => $"{DateStart:HH:mm} - {DateEnd:HH:mm}";
    public string DisplayDate => Helper.FormatDate( DateStart );
    /// <summary>
    /// Only IsSelected raises change notification, so the selection highlight can update in place.
    /// </summary>
    public bool IsSelected { get; set => SetProperty( ref field, value ); }
}
