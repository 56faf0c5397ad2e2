/*
 * Lists a master's time slots for one selected day and lets the user step between days, add or
 * edit a slot, clear a day, and copy one day's schedule onto another. SelectedDate's setter passes
 * StartLoadData to SetProperty as its change callback, and CollectionLoadData posts the master id
 * and date to the slot list endpoint, then merges the results into Collection. The master id
 * arrives through navigation parameters, so it holds its default value until OnSetNavigationParams
 * runs. Copying only remembers the source date in _copiedDate. Pasting later asks the server to
 * copy slots from that date to the selected one, and reloads if any come back.
 */
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Models;
using LordaVel.Infrastructure.Base.Pages.MasterSlotAdd;
using LordaVel.Infrastructure.Base.Pages.MasterSlotEdit;
using LordaVel.Infrastructure.Base.ViewModels;
using Beauty;

namespace LordaVel.Infrastructure.Base.Pages.MasterSlotList
{
    public class MasterSlotListPageViewModel : RefreshingCollectionViewModel<TimeSlotViewModel>
    {
        #region Поля и свойства
        
        // 📌 ID мастера
        private Guid _masterId;

        // 📌 Выбранная дата
        private DateTime selectedDate;
        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                // StartLoadData is the change callback, so a new date reloads the list. The day
                // label and HasCopiedData are refreshed only when SetProperty reports a change,
                // because HasCopiedData compares the copied date with SelectedDate.
                if (SetProperty(ref selectedDate, value, StartLoadData))
                {
                    // "ddd" gives the abbreviated weekday name in the current culture.
                    SelectedDay = selectedDate.ToString("ddd");
                    OnPropertyChanged(nameof(HasCopiedData));
                }
            }
        }

        // 📌 Выбранный день
        private string selectedDay = string.Empty;

        public string SelectedDay
        {
            get => selectedDay;
            set => SetProperty(ref selectedDay, value);
        }

        #endregion

        #region Поля и свойства для копирования

        // 📌 Скопированная дата
        private DateTime? _copiedDate = null;

        // 📌 Есть ли скопированные данные
        public bool HasCopiedData => _copiedDate.HasValue && _copiedDate.Value.Date != SelectedDate.Date;

        // 📌 Отображение информации о скопированных данных
        public string CopiedDateText => _copiedDate.HasValue ? _copiedDate.Value.ToString("dd.MM.yyyy") : string.Empty;
        
        #endregion
        
        #region Команды

        public ICommand AddCommand { get; }
        public ICommand CopyScheduleCommand { get; }
        public ICommand ClearScheduleCommand { get; }
        public ICommand PasteScheduleCommand { get; }

        // 📌 Команда для показа модального окна
        public ICommand ShowCustomModalCommand { get; }

        public ICommand PreviousDayCommand { get; }
        public ICommand NextDayCommand { get; }
        
        #endregion

        #region Конструктор

        public MasterSlotListPageViewModel()
        {
            AddCommand = new Command(GoToAdd);
            CopyScheduleCommand = new Command(CopySchedule);
            ClearScheduleCommand = new Command(ClearSchedule);
            PasteScheduleCommand = new Command(PasteSchedule);

            // Runs the same PasteSchedule handler as PasteScheduleCommand.
            ShowCustomModalCommand = new Command(PasteSchedule);

            // AddDays keeps the time of day. Each step assigns SelectedDate, so its setter's
            // reload path runs for the new day.
            PreviousDayCommand = new Command(() => SelectedDate = SelectedDate.AddDays(-1));
            NextDayCommand = new Command(() => SelectedDate = SelectedDate.AddDays(1));

            // Assigned after all commands exist. Going through the setter means its load callback
            // can already run here, while _masterId still holds its default.
            SelectedDate = DateTime.Now;
        }

        protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
        {
            // Expects a Guid under the "MasterId" key. Later list loads and the clear request both
            // send this value.
            _masterId = this.ReadParam<Guid>("MasterId");
        }

        protected override async Task CollectionLoadData()
        {
            IsLoading = true;

            // Sends the full SelectedDate, time of day included, together with the master id.
            var response = await CallApiPost<Mobile_Slot_List_Result[]>(
                "/api/slot/list", new Mobile_Slot_List_Model()
                {
                    MasterId = _masterId,
                    Date = SelectedDate,
                });

            // The lambda copies each Mobile_Slot_List_Result into its TimeSlotViewModel through
            // UpdateFromModel.
            Helper.UpdateCollection(response.Data, Collection,
                (TimeSlotViewModel slot, Mobile_Slot_List_Result slotResult) =>
                {
                    slot.UpdateFromModel(slotResult);
                });

            IsLoading = false;
        }

        private async void GoToAdd()
        {
            // Passes the date under the lowercase "selectedDate" key, so the add page must read
            // that exact spelling.
            await NavigationService.Instance.NavigateTo("MasterSlotAddPage", new Dictionary<string, object>
            {
                { "selectedDate", SelectedDate }
            }, PageNavigationMode.Normal, true, true);
        }

        /// <summary>
        /// Only the slot's SlotId is passed to the edit page.
        /// </summary>
        protected override async void OnSelectItemCommand(TimeSlotViewModel slot)
        {
            // 📌 Переход на страницу редактирования слота
            await NavigationService.Instance.NavigateTo(
                "MasterSlotEditPage",
                new Dictionary<string, object>
                {
                    { "SlotId", slot.SlotId }
                },
                PageNavigationMode.Normal,
                true);
        }

        /// <summary>
        /// 📋 Скопировать расписание на текущую дату
        /// </summary>
        public async void CopySchedule()
        {
            // Copying is client-side only. No request is sent; the selected date is just
            // remembered as the source for a later paste. Example: copy on day D and HasCopiedData
            // stays false while D is shown. Step to D+1 and it becomes true, because the dates now
            // differ.
            try
            {
                var result =
                    await ShowAlertYesNo("Копировать расписание",
                        "Вы действительно хотите скопировать текущее расписание?");
                // Declining leaves any earlier copied date untouched.
                if (result == false)
                {
                    return;
                }

                // 📌 Сохраняем дату для копирования
                _copiedDate = SelectedDate;

                // HasCopiedData and CopiedDateText are computed properties, so their change has to
                // be raised by hand once _copiedDate is set.
                OnPropertyChanged(nameof(HasCopiedData));
                OnPropertyChanged(nameof(CopiedDateText));

                await ShowAlertOk("Успех",
                    $"Расписание на {SelectedDate:dd.MM.yyyy} скопировано. Теперь вы можете вставить его на другую дату.");
            }
            catch (Exception ex)
            {
                // Dialog or other failures go to WrapException, since this async void handler
                // cannot pass exceptions back to the command.
                await WrapException(ex);
            }
        }

        /// <summary>
        /// 🗑️ Очистить расписание на текущую дату
        /// </summary>
        public async void ClearSchedule()
        {
            try
            {
                // 📌 Подтверждение действия
                var result = await ShowAlertYesNo("Очистить расписание",
                    "Вы действительно хотите очистить все слоты на текущую дату?");

                // DateStart is SelectedDate.Date, which is midnight, whereas the list request
                // sends the full timestamp.
                if (result)
                {
                    var deleteResponse = await CallApiPost<Mobile_Slot_Clear4Master_Result[]>(
                        "/api/slot/clear/4/master", new Mobile_Slot_Clear4Master_Model()
                        {
                            MasterId = _masterId,
                            DateStart = SelectedDate.Date,
                        });

                    // Any non-null Data array triggers a reload, even an empty one. A null Data
                    // leaves the shown slots unchanged.
                    if (deleteResponse.Data != null)
                    {
                        StartLoadData();
                    }
                }
            }
            catch (Exception ex)
            {
                await WrapException(ex);
            }
        }

        /// <summary>
        /// 📥 Вставить скопированное расписание на текущую дату
        /// </summary>
        public async void PasteSchedule()
        {
            // If nothing was copied, _copiedDate.Value throws InvalidOperationException while the
            // prompt is being built. The catch then hands it to WrapException, and no request is
            // made.
            try
            {
                // 📌 Подтверждение действия
                var result = await ShowAlertYesNo("Вставить расписание",
                    $"Вы действительно хотите вставить расписание с {_copiedDate.Value:dd.MM.yyyy} на текущую дату {SelectedDate:dd.MM.yyyy}?");

                if (result)
                {
                    // FromDate is the copied date and ToDate is the full SelectedDate.
                    var pasteResponse = await CallApiPost<Mobile_Slot_Copy_Result[]>(
                        "/api/slot/copy", new Mobile_Slot_Copy_Model()
                        {
                            FromDate = _copiedDate.Value,
                            ToDate = SelectedDate,
                        });

                    // A null Data makes this comparison false, and so does an empty array. In
                    // either case there is no success alert and no reload. Example: three returned
                    // slots produce the alert with the count 3 and a reload of the day.
                    if (pasteResponse.Data?.Length > 0)
                    {
                        await ShowAlertOk("Успех",
                            $"{pasteResponse.Data.Length} слотов вставлено с {_copiedDate.Value:dd.MM.yyyy} на {SelectedDate:dd.MM.yyyy}");
                        // _copiedDate is kept after pasting, so the same source day can be pasted
                        // onto further dates.
                        StartLoadData();
                    }
                }
            }
            catch (Exception ex)
            {
                await WrapException(ex);
            }
        }

        #endregion
    }
}
