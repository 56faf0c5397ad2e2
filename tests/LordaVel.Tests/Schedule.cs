/*
 * Exercises the master's slot schedule pages, with MasterApp supplying the open app, its server
 * calls and its waits. Slot creates slots directly on the server, and ChooseDay reaches the list
 * through Profile when it is not already shown, then selects a day. The list, add and edit view
 * models are driven by executing their commands and are read once the expected page is visible.
 * Each test works on its own offsets from Day (0 and 1, 7, 14, 21 and 22 days), so no test's slots
 * appear in another test's list.
 */
using Beauty;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Pages.MasterAppointmentEdit;
using LordaVel.Infrastructure.Base.Pages.MasterContactEdit;
using LordaVel.Infrastructure.Base.Pages.MasterSlotAdd;
using LordaVel.Infrastructure.Base.Pages.MasterSlotEdit;
using LordaVel.Infrastructure.Base.Pages.MasterSlotList;
using Maui.Stub;

/// <summary>The master's schedule (issue 8): the day's slots, from Profile on; each test on days of its own.</summary>
[Collection("App")]
public class Schedule(Phone phone)
{
    /// <summary>
    /// Base day; each test adds its own whole-day offset so that tests keep to separate days.
    /// </summary>
    private static readonly DateTime Day = new(2031, 3, 10);

    /// <summary>
    /// from and to are hours after midnight of day, so 12 and 13.5 give a slot from 12:00 to 13:30;
    /// the slot is created active and its new id is returned.
    /// </summary>
    private static async Task<Guid> Slot(MasterApp app, DateTime day, double from, double to) =>
        (await app.Post<Mobile_Slot_Create_Result>("/api/slot/create", new Mobile_Slot_Create_Model
        {
            DateStart = day.AddHours(from), DateEnd = day.AddHours(to), Active = true
        })).Id!.Value;

    /// <summary>From Profile to the schedule, then the day chosen in its date picker.</summary>
    private static async Task<MasterSlotListPageViewModel> ChooseDay(MasterApp app, DateTime day)
    {
        // The list is reached through Profile only when it is not already on screen, so later
        // calls within a test just change the day.
        if (PhoneHost.VisiblePage?.BindingContext is not MasterSlotListPageViewModel)
            await app.FromProfile(profile => profile.MasterSlotListCommand);
        var list = await app.Shown<MasterSlotListPageViewModel>();
        list.SelectedDate = day;
        return await app.Shown<MasterSlotListPageViewModel>();
    }

    [Fact]
    public async Task DaySchedule()
    {
        await using var app = await MasterApp.Open(phone);
        var slot = await Slot(app, Day, 10, 11);
        var next = await Slot(app, Day.AddDays(1), 12, 13.5);
        // the list sends no MasterId: the server takes the master from the device
        var list = await ChooseDay(app, Day);
        // Only the chosen day's slot is listed, not the one created for the next day.
        Assert.Equal([slot], list.Collection.Select(s => s.SlotId));
        list.NextDayCommand.Execute(null);
        await Phone.Until(() => list.Collection.Select(s => s.SlotId).SequenceEqual([next]));
        // The 12-to-13.5 slot shows as 12:00 - 13:30, lasting 1 ч 30 мин, and free because nothing
        // books it.
        Assert.Equal(("12:00 - 13:30", "1 ч 30 мин", "Свободно"), (list.Collection[0].TimeRange, list.Collection[0].DurationDescription, list.Collection[0].StatusText));
        // a chosen slot tells the view its colour
        var changed = new List<string?>();
        list.Collection[0].PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        list.Collection[0].IsSelected = true;
        // Setting IsSelected also raises a change for SelectionBackgroundColor, which a bound view
        // needs in order to repaint.
        Assert.Contains("SelectionBackgroundColor", changed);
        await app.Shown<MasterSlotListPageViewModel>();
        list.PreviousDayCommand.Execute(null);
        await Phone.Until(() => list.Collection.Select(s => s.SlotId).SequenceEqual([slot]));

        list.SelectedItemCommand.Execute(list.Collection[0]);
        var edit = await app.Shown<MasterSlotEditPageViewModel>();
        // The edit page splits the slot into its date plus start and end times within that day,
        // here 10 and 11 hours.
        Assert.Equal((Day, TimeSpan.FromHours(10), TimeSpan.FromHours(11), true), (edit.SlotDate, edit.TimeStart, edit.TimeEnd, edit.IsActive));
    }

    [Fact]
    public async Task AddSlot()
    {
        await using var app = await MasterApp.Open(phone);
        var day = Day.AddDays(7);
        var list = await ChooseDay(app, day);
        list.AddCommand.Execute(null);
        var add = await app.Shown<MasterSlotAddPageViewModel>();
        // The add page opens on the day chosen in the list.
        Assert.Equal(day, add.SelectedDate.Date);
        // an end before the start: the server refuses it, the page says so and stays
        add.StartTime = TimeSpan.FromHours(15);
        add.EndTime = TimeSpan.FromHours(14);
        add.SaveCommand.Execute(null);
        await Phone.Until(() => phone.Asked.Any(q => q.Message == "Не удалось создать слот."));
        // The same view model is still visible, so the page stayed put after the refusal.
        Assert.Same(add, PhoneHost.VisiblePage!.BindingContext);
        add.EndTime = TimeSpan.FromHours(16.5);
        add.SaveCommand.Execute(null);
        // Back gets the list and a condition the reloaded list must reach: only the new 15:00 to
        // 16:30 slot.
        await MasterApp.Back(list, () => list.Collection.Select(s => s.TimeRange).SequenceEqual(["15:00 - 16:30"]));
    }

    [Fact]
    public async Task EditSlot()
    {
        await using var app = await MasterApp.Open(phone);
        var day = Day.AddDays(14);
        var free = await Slot(app, day, 9, 10);
        var booked = await Slot(app, day, 11, 12);
        // Books the second slot for a client known by phone and alias, so the list shows it as
        // taken.
        await app.Post<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/master", new Mobile_BookingCart_Create_Model
        {
            SlotId = booked, Phone = "89990000801", Alias = "Ирина", ServiceIds = []
        });
        var list = await ChooseDay(app, day);
        list.SelectedItemCommand.Execute(list.Collection.Single(s => s.SlotId == free));
        var edit = await app.Shown<MasterSlotEditPageViewModel>();
        // a change lets the Save button run
        var canSave = false;
        // CanExecute is recorded each time it changes, so canSave ends true only if the last
        // change enabled saving.
        edit.SaveChangesCommand.CanExecuteChanged += (_, _) => canSave = edit.SaveChangesCommand.CanExecute(null);
        edit.TimeEnd = TimeSpan.FromHours(10.5);
        edit.IsActive = false;
        Assert.True(canSave);
        edit.SaveChangesCommand.Execute(null);
        // The saved slot now ends at 10:30 and is inactive.
        await MasterApp.Back(list, () => list.Collection.Any(s => s is { TimeRange: "09:00 - 10:30", StatusText: "Неактивно" }));

        list.SelectedItemCommand.Execute(list.Collection.Single(s => s.SlotId == free));
        edit = await app.Shown<MasterSlotEditPageViewModel>();
        // The delete confirmation is answered with yes.
        app.Answer = "Да";
        edit.DeleteCommand.Execute(null);
        // After the deletion only the booked slot remains on that day.
        await MasterApp.Back(list, () => list.Collection.Select(s => s.SlotId).SequenceEqual([booked]));

        // a booked slot opens its client and its booking
        Assert.Equal(("Занято", "Ирина"), (list.Collection[0].StatusText, list.Collection[0].ClientName));
        list.SelectedItemCommand.Execute(list.Collection[0]);
        edit = await app.Shown<MasterSlotEditPageViewModel>();
        // The booked slot's edit page knows its client, and both the client and the booking pages
        // open with that client's alias.
        Assert.True(edit.HasClient);
        edit.ViewClientCommand.Execute(null);
        Assert.Equal("Ирина", (await app.Shown<MasterContactEditPageViewModel>()).Alias);
        await NavigationService.Instance.NavigateBack();
        edit.ViewBookingCommand.Execute(null);
        Assert.Equal("Ирина", (await app.Shown<MasterAppointmentEditViewModel>()).ClientName);
    }

    [Fact]
    public async Task CopyPasteAndClearADay()
    {
        await using var app = await MasterApp.Open(phone);
        var day = Day.AddDays(21);
        await Slot(app, day, 9, 10);
        await Slot(app, day, 14, 15);
        // The list opens on the following day first, before anything has been copied.
        var list = await ChooseDay(app, day.AddDays(1));
        // paste with nothing copied: nothing is asked or posted
        phone.Asked.Clear();
        phone.Log.Clear();
        list.PasteScheduleCommand.Execute(null);
        // With no copied schedule, paste neither prompts nor posts to the copy endpoint.
        Assert.Empty(phone.Asked);
        Assert.DoesNotContain(phone.Log, line => line.Contains("/api/slot/copy"));

        // From here on, every confirmation is answered yes.
        app.Answer = "Да";
        list = await ChooseDay(app, day);
        list.CopyScheduleCommand.Execute(null);
        // A success prompt after copying means the day's slots were captured.
        await Phone.Until(() => phone.Asked.Any(q => q.Title == "Успех"));
        list.NextDayCommand.Execute(null);
        await app.Shown<MasterSlotListPageViewModel>();
        Assert.True(list.HasCopiedData);
        list.PasteScheduleCommand.Execute(null);
        // Pasting recreates both slots, with the same times, on the following day.
        await Phone.Until(() => list.Collection.Select(s => s.TimeRange).SequenceEqual(["09:00 - 10:00", "14:00 - 15:00"])
                                && list.Collection.All(s => s.StartTime.Date == day.AddDays(1)));

        await app.Shown<MasterSlotListPageViewModel>();
        list.ClearScheduleCommand.Execute(null);
        await Phone.Until(() => list.Collection.Count == 0);
        // Asked directly, the server still lists 2 slots on the source day, so the clear touched
        // only the pasted day.
        Assert.Equal(2, (await app.Post<Mobile_Slot_List_Result[]>("/api/slot/list", new Mobile_Slot_List_Model { Date = day })).Length);
    }
}
