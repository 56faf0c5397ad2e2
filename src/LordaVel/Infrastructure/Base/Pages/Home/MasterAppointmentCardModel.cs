/*
 * Holds one booking card on the home screen. It is filled from the booking list response, and its
 * read-only properties turn the raw values into display text through Helper.
 */
using System;
using LordaVel.Infrastructure.Base.ViewModels;

namespace LordaVel.Infrastructure.Base.Pages.Home;

public class MasterAppointmentCardModel
{
    public Guid BookingCartId { get; set; }
    public DateTime DateStart { get; set; }
    public float Price { get; set; }
    public TimeSpan Duration { get; set; }
    public string ServiceName { get; set; }
    public bool IsMaster { get; set; }
    public string UserName { get; set; }

    /// <summary>
    /// A null, empty or whitespace name shows "??" instead of calling FormatInitials.
    /// </summary>
    public string Initials => string.IsNullOrWhiteSpace( UserName ) ? "??" : Helper.FormatInitials( UserName );
    public string FormattedDate => Helper.FormatDate( DateStart );
    public string FormattedTime => Helper.FormatTime( DateStart );
    public string FormattedDuration => Helper.FormatDuration( Duration );
    /// <summary>
    /// Chooses between two fixed label texts according to IsMaster.
    /// </summary>
    public string NameLabel => IsMaster ? "Клиент:" : "Мастер:";
}
