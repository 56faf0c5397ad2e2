/*
 * Shows one slot for editing its times and active flag or deleting it, with links to the booked
 * client and booking when there is one. LoadData reads the slot, fills the bound properties,
 * records the loaded times and active flag as originals and clears CanSave. Each edit of
 * TimeStart, TimeEnd or IsActive runs FieldUpdate, which recomputes CanSave against those
 * originals and rebuilds the duration label. CanSave in turn refreshes SaveChangesCommand's
 * enabled state. Save and delete post to the slot endpoints and navigate back when the response
 * carries an id, and failures go to WrapException.
 */
using System.Windows.Input;
using Beauty;
using LordaVel.Infrastructure.Base.ViewModels;

namespace LordaVel.Infrastructure.Base.Pages.MasterSlotEdit;

public class MasterSlotEditPageViewModel : BaseViewModel
{
      private Guid _slotId;
      /// <summary>
      /// Filled only when the loaded slot has a booked user; these feed the client and booking
      /// commands.
      /// </summary>
      private Guid? _clientId;
      private Guid? _bookingCartId;
      /// <summary>
      /// Loaded values that FieldUpdate compares against, captured at the end of LoadData.
      /// </summary>
      private TimeSpan _originalTimeStart = TimeSpan.Zero;
      private TimeSpan _originalTimeEnd = TimeSpan.Zero;
      private bool _originalIsActive = false;

      public DateTime SlotDate
      {
            get => field;
            // Passes SlotDateFormat's name to SetProperty so the derived date text can be
            // announced along with the date.
            set => SetProperty(ref field, value, nameof(SlotDateFormat));
      }
      public string SlotDateFormat => Helper.FormatDate(SlotDate);
      public TimeSpan TimeStart { get => field; set => SetProperty(ref field, value, FieldUpdate); } = TimeSpan.Zero;
      public TimeSpan TimeEnd { get => field; set => SetProperty(ref field, value, FieldUpdate); } = TimeSpan.Zero;
      public bool IsActive { get => field; set => SetProperty(ref field, value, FieldUpdate); } = false;
      public string ClientName { get => field; set => SetProperty(ref field, value); }= string.Empty;
      public string DurationFormat { get => field; set => SetProperty(ref field, value); } = string.Empty;
      public bool HasClient { get => field; set => SetProperty(ref field, value); } = false;
      /// <summary>
      /// The callback re-queries SaveChangesCommand's can-execute. The initializer writes the
      /// backing field directly, so the setter and its cast do not run before the constructor
      /// creates the command.
      /// </summary>
      public bool CanSave { get => field; set => SetProperty(ref field, value, ((Command)SaveChangesCommand).ChangeCanExecute); } = false;

      private void FieldUpdate()
      {
            // Example: loaded 10:00 to 11:00, user moves the end to 11:30; TimeEnd differs,
            // CanSave becomes true and the label is rebuilt from a 1:30 span.
            CanSave = _originalIsActive != IsActive || _originalTimeStart != TimeStart || _originalTimeEnd != TimeEnd;

            // Обновляем продолжительность
            var duration = TimeEnd - TimeStart;
            DurationFormat = Helper.FormatDuration(duration);
      }

      public ICommand SaveChangesCommand { get; }
      public ICommand DeleteCommand { get; }
      public ICommand ViewClientCommand { get; }
      public ICommand ViewBookingCommand { get; }

      public MasterSlotEditPageViewModel()
      {
            // The save command is enabled only while CanSave is true, so OnSaveChanges does not
            // check it again.
            SaveChangesCommand = new Command(OnSaveChanges, () => CanSave);
            DeleteCommand = new Command(OnDeleteSlot);
            ViewClientCommand = new Command(OnViewClient);
            ViewBookingCommand = new Command(OnViewBooking);
      }

      private async void OnViewBooking()
      {
            // Without a booking there is nothing to open, so the tap is ignored.
            if (_bookingCartId is null)
                  return;

            await Navigation.NavigationService.Instance.NavigateTo(
                  "MasterAppointmentEditPage",
                  new Dictionary<string, object>
                  {
                        { "BookingCartId", _bookingCartId }
                  });
      }

      private async void OnViewClient()
      {
            await Navigation.NavigationService.Instance.NavigateTo(
                  "MasterContactEditPage",
                  new Dictionary<string, object>
                  {
                        { "UserId", _clientId }
                  });
      }

      protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
      {
            _slotId = ReadParam<Guid>("SlotId");
      }

      protected override async Task LoadData()
      {
            try
            {
                  var request = new Mobile_Slot_Read4Master_Model
                  {
                        SlotId = _slotId
                  };


                  var response = await CallApiPost<Mobile_Slot_Read4Master_Result>("/api/slot/read", request);
                  var data = response.Data;

                  // A response lacking data or an id becomes an exception so it is shown through
                  // WrapException.
                  if (data is not null && data.Id.HasValue)
                  {
                        // Заполняем UI
                        SlotDate = data.DateStart!.Value.Date;
                        // Each assignment runs FieldUpdate against the current originals and may
                        // set CanSave; it is cleared after both branches.
                        TimeStart = data.DateStart!.Value.TimeOfDay;
                        TimeEnd = data.DateEnd!.Value.TimeOfDay;


                        DurationFormat = Helper.FormatDuration(TimeEnd - TimeStart);


                        // For a booked slot the date and times are replaced by SlotDateStart and
                        // SlotDateEnd, IsActive is set to false and the client name is built as
                        // first name, space, last name.
                        if (data.UserId is not null)
                        {
                              HasClient = true;
                              ClientName = data.UserFirstName + " " + data.UserLastName;
                              _clientId = data.UserId.Value;
                              _bookingCartId = data.BookingCartId;
                              IsActive = false;
                              TimeStart = data.SlotDateStart!.Value.TimeOfDay;
                              TimeEnd = data.SlotDateEnd!.Value.TimeOfDay;
                              SlotDate = data.SlotDateStart!.Value.Date;
                        }
                        else
                        {
                              HasClient = false;
                              ClientName = string.Empty;
                              IsActive = true;
                              // The loaded Active value becomes both the original and the
                              // displayed state, so it does not count as an edit.
                              _originalIsActive = data.Active!.Value;
                              IsActive = data.Active!.Value;
                        }

                        // Originals are captured from the final property values, after the booked
                        // branch may have replaced them. CanSave is cleared because the
                        // assignments above ran FieldUpdate against older originals.
                        _originalTimeStart = TimeStart;
                        _originalTimeEnd = TimeEnd;
                        CanSave = false;
                  }
                  else
                  {
                        throw new Exception("Не удалось загрузить слот.");
                  }
            }
            catch (Exception ex)
            {
                  await WrapException(ex, true);
            }
      }

      private async void OnSaveChanges()
      {
            try
            {
                  // The date part of SlotDate plus each time gives the full start and end sent to
                  // the server.
                  var request = new Mobile_Slot_Update_Model
                  {
                        SlotId = _slotId,
                        DateStart = SlotDate.Date + TimeStart,
                        DateEnd = SlotDate.Date + TimeEnd,
                        Active = IsActive
                  };

                  var response = await CallApiPost<Mobile_Slot_Update_Result>("/api/slot/update", request);
                  var data = response.Data;

                  if (data is not null && data.Id.HasValue)
                  {

                        await Navigation.NavigationService.Instance.NavigateBack(true, true);
                  }
                  else
                  {
                        throw new Exception("Не удалось сохранить изменения.");
                  }
            }
            catch (Exception ex)
            {
                  await WrapException(ex, true);
            }
      }

      private async void OnDeleteSlot()
      {
            try
            {
                  // Подтверждение удаления
                  var result = await ShowAlertYesNo("Удалить слот", "Вы уверены, что хотите удалить этот слот? Это действие нельзя отменить.");
                  // Declining the confirmation returns before any request is made.
                  if (!result)
                        return;

                  var request = new Mobile_Slot_Delete_Model
                  {
                        SlotId = _slotId
                  };

                  var response = await CallApiPost<Mobile_Slot_Delete_Result>("/api/slot/delete", request);
                  var data = response.Data;
                  // Success requires data with an id; otherwise the exception below reports the
                  // failure.
                  if (data is not null && data.Id.HasValue)
                  {

                        await Navigation.NavigationService.Instance.NavigateBack(true, true);
                  }
                  else
                  {
                        throw new Exception("Не удалось удалить слот.");
                  }
            }
            catch (Exception ex)
            {
                  await WrapException(ex, true);
            }
      }
}
