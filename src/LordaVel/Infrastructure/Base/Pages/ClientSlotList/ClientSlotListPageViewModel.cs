/*
 * Lets the user pick an appointment slot for one master on one day, then hands the choice on to
 * the confirmation page. The master and service values come in as navigation parameters and are
 * kept only so they can be passed along. SelectedDate drives everything: changing it through the
 * setter or the previous/next day commands updates the day label and asks for the list to reload.
 * CollectionLoadData posts the master and date and merges the returned slots into Collection.
 * Choosing a slot marks it as the only selected one and navigates with the stored values plus that
 * slot's id and start time.
 */
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using System.Windows.Input;
using Beauty;

namespace LordaVel.Infrastructure.Base.Pages.ClientSlotList;

public class ClientSlotListPageViewModel : RefreshingCollectionViewModel< TimeSlotItem >
{
    private Guid _masterId;
    private Guid?[] _serviceIds = [ ];

    private string _masterName = string.Empty;
    private string _serviceName = string.Empty;
    private string _totalDuration = string.Empty;
    private string _totalPrice = string.Empty;

    public ICommand PreviousDayCommand { get; }
    public ICommand NextDayCommand { get; }

    public DateTime SelectedDate
    {
        get; set
        {
            // The method returns early when SetProperty reports no change, so the day label is
            // recomputed only for a new date; StartLoadData is passed to SetProperty so the slot
            // list is tied to the new value.
            if( !SetProperty( ref field, value, StartLoadData ) ) return;
            // "ddd" gives the current culture's abbreviated weekday name, for example Mon for a
            // Monday.
            SelectedDay = field.ToString( "ddd" );
        }
    }

    public string SelectedDay
    {
        get;
        set => SetProperty( ref field, value );
    } = string.Empty;

    public ClientSlotListPageViewModel()
    {
        // Both commands assign through the SelectedDate setter, so a day step takes the same
        // change-and-reload path as any other date change; AddDays keeps the time of day.
        PreviousDayCommand = new Command( () => SelectedDate = SelectedDate.AddDays( -1 ) );
        NextDayCommand = new Command( () => SelectedDate = SelectedDate.AddDays( 1 ) );
        // DateTime.Now includes the current time as well as today's date.
        SelectedDate = DateTime.Now;
    }

    /// <summary>
    /// All six values are taken as given and forwarded unchanged on slot selection; ServiceIds is
    /// assumed present.
    /// </summary>
    protected override async Task OnSetNavigationParams( Dictionary< string, object > parameters )
    {
        _masterId = ReadParam< Guid >( "MasterId" );
        _serviceIds = ReadParam< Guid?[] >( "ServiceIds" )!;
        _masterName = ReadParam< string >( "MasterName" );
        _serviceName = ReadParam< string >( "ServiceName" );
        _totalDuration = ReadParam< string >( "TotalDuration" );
        _totalPrice = ReadParam< string >( "TotalPrice" );
    }

    /// <summary>
    /// The handler is async void, so failures from selection or navigation go to WrapException
    /// instead of back to the caller.
    /// </summary>
    protected override async void OnSelectItemCommand( TimeSlotItem slot )
    {
        try
        {
            foreach( var item in Collection )
            {
                // Selection is matched by SlotId, so exactly the chosen slot stays selected and
                // every other item is cleared.
                item.IsSelected = item.SlotId == slot.SlotId;
            }

            await NavigationService.Instance.NavigateTo( "ClientAppointmentConfirmationPage",
                                                         new Dictionary< string, object > { { "MasterId", _masterId }, { "ServiceIds", _serviceIds }, { "MasterName", _masterName }, { "SlotId", slot.SlotId }, { "StartTime", slot.DateStart }, { "ServiceName", _serviceName }, { "TotalDuration", _totalDuration }, { "TotalPrice", _totalPrice } } );
        }
        catch( Exception ex )
        {
            await WrapException( ex);
        }
    }

    protected override async Task CollectionLoadData()
    {
        // The request holds only MasterId and the full SelectedDate; service ids are not sent
        // here.
        var response = await CallApiPost< Mobile_Slot_List4Service_Result[] >( "/api/slot/list/4/service", new Mobile_Slot_List4Service_Model
        {
            MasterId = _masterId,
            Date = SelectedDate
        } );

        // Each response entry must carry SlotId, DateStart and DateEnd; a null in any of them
        // throws InvalidOperationException through .Value.
        Helper.UpdateCollection( response.Data, Collection, ( item, read ) =>
        {
            item.SlotId = read.SlotId!.Value;
            item.DateStart = read.DateStart!.Value;
            item.DateEnd = read.DateEnd!.Value;
        } );
    }
}
