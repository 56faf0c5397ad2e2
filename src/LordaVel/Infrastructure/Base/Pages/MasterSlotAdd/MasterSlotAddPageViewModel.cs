/*
 * Creates a new time slot on a date received through navigation. The constructor proposes a start
 * at the current time of day and an end one hour later. Changing either time raises a change for
 * the computed Duration label, and changing SelectedDate rebuilds FormattedDate. CreateNewSlot
 * joins the date with both times, posts an active slot and navigates back once the response
 * carries an id, passing any failure to WrapException.
 */
using System.Windows.Input;
using Beauty;
using LordaVel.Infrastructure.Base.ViewModels;

namespace LordaVel.Infrastructure.Base.Pages.MasterSlotAdd;

public class MasterSlotAddPageViewModel : BaseViewModel
{
      public MasterSlotAddPageViewModel()
      {
            StartTime = DateTime.Now.TimeOfDay;
            // TimeSpan.Add does not wrap at midnight: opened at 23:30, EndTime becomes one day and
            // 0:30, and the request's DateEnd then falls at 00:30 of the following day.
            EndTime = StartTime.Add(TimeSpan.FromHours(1)); 
            SaveCommand = new Command(CreateNewSlot);
      }
      protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
      {
            // The key is "selectedDate" with a lower-case s, and the caller must use the same
            // spelling.
            SelectedDate = ReadParam<DateTime>("selectedDate");
      }

      public DateTime SelectedDate
      {
            get => field;
            set
            {
                  // FormattedDate is rebuilt only when SetProperty reports a change; month and
                  // weekday names come from the current culture because no culture is passed.
                  if (SetProperty(ref field, value))
                  {
                        FormattedDate = field.ToString("dd MMMM yyyy, dddd");
                  }
            }
      }

      public string FormattedDate { get => field; set => SetProperty(ref field, value); } = string.Empty;

      public TimeSpan StartTime
      {
            get;
            set
            {
                  if (!SetProperty(ref field , value))
                        return;

                  // Duration is computed and has no setter, so each time setter announces it.
                  OnPropertyChanged(nameof(Duration));
            }
      }
      public TimeSpan EndTime
      {
            get;
            set
            {

                  if (!SetProperty(ref field, value))
                        return;

                  OnPropertyChanged(nameof(Duration));
            }
      }

      public string Duration => Helper.FormatDuration(EndTime - StartTime);

      public ICommand SaveCommand { get; }

      private async void CreateNewSlot()
      {
            try
            {
                  IsLoading = true;
                  // Only the date part of SelectedDate is used, so any time it carries is dropped
                  // before the chosen times are added.
                  var createRequest = new Mobile_Slot_Create_Model
                  {
                        DateStart = SelectedDate.Date + StartTime,
                        DateEnd = SelectedDate.Date + EndTime,
                        Active = true
                  };

                  var response = await CallApiPost<Mobile_Slot_Create_Result>("/api/slot/create", createRequest);
                  var data = response.Data;

                  if (data is not null && data.Id.HasValue)
                  {

                        await Navigation.NavigationService.Instance.NavigateBack(true,true);
                  }
                  else
                  {
                        throw new Exception("Не удалось создать слот.");
                  }
            }
            catch (Exception ex)
            {

                  await WrapException(ex, true);
            }
            finally
            {
                  IsLoading = false;
            }
      }
}
