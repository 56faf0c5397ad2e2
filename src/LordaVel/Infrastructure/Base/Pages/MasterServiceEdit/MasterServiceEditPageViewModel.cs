/*
 * Loads one service by the id received through navigation and lets the user edit its name, texts,
 * price, duration and active flag, then saves the changes or deletes the service. LoadData fills a
 * set of _original fields and the six editable properties. Each of those properties then runs
 * ModifyProperty, which recomputes CanSave by comparing the two sets. SaveService acts only while
 * CanSave is true, validates the input, posts an update and navigates back on success.
 * DeleteService asks for confirmation, posts a delete and navigates back once the response carries
 * an id, and both hand failures to WrapException.
 */
using System.Windows.Input;
using Beauty;
using LordaVel.Infrastructure.Base.ViewModels;

namespace LordaVel.Infrastructure.Base.Pages.MasterServiceEdit;

public class MasterServiceEditPageViewModel : BaseViewModel
{
      /// <summary>
      /// Id of the service being edited, taken from the "ServiceId" navigation parameter and sent
      /// with the read, update and delete requests.
      /// </summary>
      private Guid _serviceId;
      /// <summary>
      /// Values as last loaded from the server; ModifyProperty compares the editable properties
      /// against these to decide whether there is anything to save.
      /// </summary>
      private string _originalName = string.Empty;
      private string _originalDescription = string.Empty;
      private string _originalInformation = string.Empty;
      private float _originalPrice = 0f;
      private TimeSpan _originalDuration = TimeSpan.MinValue;
      private bool _originalActive;

      /// <summary>
      /// Each editable property hands ModifyProperty to SetProperty as its change callback, so
      /// CanSave is recomputed after edits.
      /// </summary>
      public string Name { get => field; set => SetProperty(ref field, value, ModifyProperty); } = string.Empty;
      public string Description { get => field; set => SetProperty(ref field, value, ModifyProperty); } = string.Empty;
      public string Information { get => field; set => SetProperty(ref field, value, ModifyProperty); } = string.Empty;
      public float Price { get => field; set => SetProperty(ref field, value, ModifyProperty); } = 0f;
      public TimeSpan Duration { get => field; set => SetProperty(ref field, value, ModifyProperty); } = TimeSpan.MinValue;
      public bool IsActive { get => field; set => SetProperty(ref field, value, ModifyProperty); } = false;

      private void ModifyProperty()
      {
            // True when any field differs from its loaded value. Price is a float, so it counts as
            // changed only when it moves by more than 0.0001: loaded 100 and edited to 100.5 gives
            // a difference of 0.5 and enables saving.
            CanSave = _originalName != Name 
                      || _originalDescription != Description 
                      ||  _originalInformation != Information 
                      || Math.Abs(_originalPrice - Price) > 0.0001
                      || _originalDuration != Duration 
                      || _originalActive != IsActive;
            // CanSave is a plain auto-property, so its change notification is raised here by hand.
            OnPropertyChanged(nameof(CanSave));
      }

      public ICommand SaveCommand { get; }
      public ICommand DeleteCommand { get; }

      public MasterServiceEditPageViewModel()
      {
            // Neither command is built with a can-execute check, so SaveService tests CanSave
            // itself.
            SaveCommand = new Command(SaveService);
            DeleteCommand = new Command(DeleteService);
      }

      protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
      {
            // Only stores the id; the server is queried later in LoadData.
            _serviceId = ReadParam<Guid>("ServiceId");
      }

      public bool CanSave { get; set; }

      protected override async Task LoadData()
      {
            try
            {
                  IsRefreshing = true;
                  var response = await CallApiPost<Beauty.Mobile_Service_Read_Result>(
                        "/api/service/read",
                        new Beauty.Mobile_Service_Read_Model
                        {
                              ServiceId = _serviceId
                        }, true);

                  // A response without data is turned into an exception so it goes through the
                  // same WrapException handling as a failed call.
                  if (response.Data != null)
                  {
                        // Each original field is assigned before its property, so when the setter
                        // runs ModifyProperty that pair already compares equal and CanSave ends up
                        // false after all six. The ! operators only silence nullable warnings: a
                        // null Price, Duration or Active makes .Value throw
                        // InvalidOperationException, which the catch below handles.
                        _originalName = response.Data.Name!;
                        Name = _originalName;

                        _originalDescription = response.Data.Description!;
                        Description = _originalDescription;

                        _originalInformation = response.Data.Information!;
                        Information = _originalInformation;

                        _originalPrice = response.Data.Price!.Value;
                        Price = response.Data.Price.Value;

                        _originalDuration = response.Data.Duration!.Value;
                        Duration = response.Data.Duration.Value;

                        _originalActive = response.Data.Active!.Value;
                        IsActive = response.Data.Active.Value;
                  }
                  else
                  {
                        throw new Exception("Не удалось загрузить сервис.");
                  }
            }
            catch (Exception ex)
            {
                  await WrapException(ex, true);
            }
            finally
            {
                  // Cleared in finally so the refresh indicator stops whether loading succeeded or
                  // failed.
                  IsRefreshing = false;
            }
      }

      private async void SaveService()
      {
            // SaveCommand can always execute, so taps are ignored here when nothing differs from
            // the loaded values.
            if (!CanSave)
                  return;

            // Checks run in the order name, price, duration; the first failing one shows an alert
            // and returns without calling the server. A price of 0 or a zero or negative duration
            // is rejected.
            if (string.IsNullOrWhiteSpace(Name))
            {
                  await ShowAlertOk("Ошибка", "Название услуги не может быть пустым");
                  return;
            }

            if (Price <= 0)
            {
                  await ShowAlertOk("Ошибка", "Цена должна быть больше 0");
                  return;
            }

            if (Duration <= TimeSpan.Zero)
            {
                  await ShowAlertOk("Ошибка", "Продолжительность должна быть больше 0");
                  return;
            }

            try
            {
                  IsLoading = true;

                  // Blank or whitespace-only description and information are sent as null rather
                  // than as empty text.
                  var request = new Mobile_Service_Update_Model
                  {
                        ServiceId = _serviceId,
                        Name = Name,
                        Description = string.IsNullOrWhiteSpace(Description) ? null : Description,
                        Information = string.IsNullOrWhiteSpace(Information) ? null : Information,
                        Price = Price,
                        Duration = Duration,
                        Active = IsActive
                  };

                  var response = await CallApiPost<Mobile_Service_Update_Result>(
                        "/api/service/update",
                        request, true);

                  // Success is judged only by non-null data; navigation back happens only then.
                  if (response.Data != null)
                  {
                        await Navigation.NavigationService.Instance.NavigateBack(true, true);
                  }
                  else
                  {
                        throw new Exception("Не удалось обновить услугу.");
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

      private async void DeleteService()
      {
            // The delete is sent only after the user confirms; declining returns before any
            // request.
            var confirm = await ShowAlertYesNo("Удаление услуги", "Вы уверены, что хотите удалить эту услугу?");
            if (!confirm)
                  return;

            try
            {
                  IsLoading = true;

                  var request = new Beauty.Mobile_Service_Delete_Model
                  {
                        ServiceId = _serviceId
                  };

                  var response = await CallApiPost<Beauty.Mobile_Service_Delete_Result>("/api/service/delete", request, true);

                  // Success requires data with a non-null Id; anything else is reported through
                  // the exception below.
                  if (response.Data is { Id: not null })
                  {
                        await Navigation.NavigationService.Instance.NavigateBack(true, true);
                  }
                  else
                  {
                        throw new Exception("Не удалось удалить услугу.");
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
