/*
 * Shows the services of one group as a refreshable list and routes to the add and edit pages.
 * MasterServiceListViewModel reads the "GroupId" navigation parameter and posts it to the service
 * list endpoint when its collection loads. Helper.UpdateCollection receives the results,
 * Collection and a lambda that copies one result onto one ServiceItem. AddCommand opens the add
 * page with the same group id; EditServiceCommand opens the edit page with the tapped item's Id.
 * ServiceItem holds the copied values and derives the status text, status colour and duration
 * label for each row.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Beauty;
using LordaVel.Infrastructure.Base.ViewModels;

using LordaVel.Infrastructure.Base.TemplateViewModels;

namespace LordaVel.Infrastructure.Base.Pages.MasterServiceList;

public partial class MasterServiceListPage : BaseContentPage
{
      public MasterServiceListPage()
      {
            InitializeComponent();
      }
}

public class MasterServiceListViewModel : RefreshingCollectionViewModel<ServiceItem>
{
      private Guid _groupId;

      public ICommand AddCommand { get; }
      public ICommand EditServiceCommand { get; }

      public MasterServiceListViewModel()
      {
            AddCommand = new Command(AddService);
            EditServiceCommand = new Command<ServiceItem>(EditService);
      }

      protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
      {
            _groupId = ReadParam<Guid>("GroupId");
      }

      protected override async Task CollectionLoadData()
      {
            var apiResponse  = await CallApiPost<Mobile_Service_List_Result[]>(
                  "/api/service/list",
                  new Mobile_Service_List_Model
                  {
                        GroupId = _groupId
                  }, true);

            Helper.UpdateCollection(apiResponse.Data, Collection, (serviceItem,serviceResult) =>
            {
                  // ServiceId!.Value throws InvalidOperationException if the server returns an
                  // entry without an id.
                  serviceItem.Id = serviceResult.ServiceId!.Value;
                  serviceItem.Name = serviceResult.Name;
                  serviceItem.Description = serviceResult.Description;
                  serviceItem.Price = serviceResult.Price;
                  serviceItem.Duration = serviceResult.Duration;
                  serviceItem.Active = serviceResult.Active;
            });
      }

      private async void AddService()
      {
            await Navigation.NavigationService.Instance.NavigateTo("MasterServiceAddPage", new Dictionary<string, object> {{"GroupId", _groupId}});
      }

      private async void EditService(ServiceItem service)
      {
            // The edit page's view model reads this value under the same "ServiceId" key.
            await Navigation.NavigationService.Instance.NavigateTo("MasterServiceEditPage" ,new Dictionary<string, object> { { "ServiceId", service.Id } });
      }
}

public class ServiceItem
{
      public Guid Id { get; set; }
      public string? Name { get; set; }
      public string? Description { get; set; }
      public float? Price { get; set; }
      public TimeSpan? Duration { get; set; }
      public bool? Active { get; set; }

      /// <summary>
      /// Only an explicit true counts as active; false and null both give the inactive text and red
      /// colour.
      /// </summary>
      public string StatusText => Active == true ? "Оказываю" : "Не оказываю";
      public Color StatusColor => Active == true ? Colors.Green : Colors.Red;
      public string DurationString
      {
            get
            {
                  // Under an hour only minutes are shown, so 45 minutes gives "45 мин" and 5
                  // minutes "05 мин"; from one hour up the h:mm form is used, so 1 hour 30 minutes
                  // gives "1:30".
                  if (!Duration.HasValue) return "N/A";
                  var span = Duration.Value;
                  return span.TotalHours >= 1
                        ? $"{span:h\\:mm}"
                        : $"{span:mm} мин";
            }
      }
}
