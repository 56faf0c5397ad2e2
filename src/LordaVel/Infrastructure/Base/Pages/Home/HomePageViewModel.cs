/*
 * Drives the home screen, which holds the navigation tiles, the list of pending bookings and a set
 * of navigation commands. LoadData runs the startup checks in order. With no connection it goes to
 * the offline page, and an unregistered device goes to registration. The profile request then
 * decides whether the user is a master, which changes the tiles built. Finally the booking list is
 * merged into PendingAppointments. Collection changes are dispatched to the main thread because
 * the connectivity await drops the UI context. Most commands navigate to a named page, some with
 * parameters, and two tiles only show an alert.
 */
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Infrastructure.Base.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Models;
using LordaVel.Services;
using Beauty;

namespace LordaVel.Infrastructure.Base.Pages.Home;

public class HomePageViewModel : BaseViewModel
{
    /// <summary>
    /// Required; the constructor throws ArgumentNullException when it is null.
    /// </summary>
    private readonly ConnectivityService _connectivityService;

    /// <summary>
    /// Set from the profile response in LoadData and used to choose which tiles to build.
    /// </summary>
    public bool IsMasterStatus
    {
        get;
        set => SetProperty( ref field, value );
    }

    public ObservableCollection<MasterAppointmentCardModel> PendingAppointments { get; } = new();

    public ObservableCollection<HomeTileModel> HomeTiles { get; } = new();

    public ICommand NavigateToServiceCategoryListCommand { get; }
    public ICommand NavigateToAboutCommand { get; }
    public ICommand NavigateToAppointmentEditCommand { get; }
    public ICommand ContactsCommand { get; }
    public ICommand NavigateToAppUpdateCommand { get; }
    public ICommand CreateScissorCommand { get; set; }

    public HomePageViewModel( ConnectivityService connectivityService )
    {
        _connectivityService = connectivityService ?? throw new ArgumentNullException( nameof( connectivityService ) );

        NavigateToServiceCategoryListCommand = new Command( GoToCategoryList );
        NavigateToAboutCommand = new Command( GoToAbout );
        // This is a typed command, so the bound card itself arrives as the parameter for GoToEdit.
        NavigateToAppointmentEditCommand = new Command<MasterAppointmentCardModel>( GoToEdit );
        ContactsCommand = new Command( GoToContacts );
        NavigateToAppUpdateCommand = new Command( GoToAppUpdate );
        CreateScissorCommand = new Command( GoToSelectService );
    }

    /// <summary>
    /// A fixed ContactName text is sent as the only parameter to the service selection page.
    /// </summary>
    private async void GoToSelectService()
    {
        var parameters = new Dictionary<string, object>
        {
            { "ContactName", "Клиент не выбран" }
        };
        await NavigationService.Instance.NavigateTo( "MasterSelectServiceList", parameters );
    }

    private async void GoToContacts()
    {
        await NavigationService.Instance.NavigateTo( "MasterContactListPage" );
    }

    private async void GoToCategoryList()
    {
        await NavigationService.Instance.NavigateTo( "ClientCategoryListPage" );
    }

    private async void GoToAbout()
    {
        await NavigationService.Instance.NavigateTo( "HomeAboutPage" );
    }

    /// <summary>
    /// The edit page is chosen by the card's role; for example, IsMaster true opens
    /// MasterAppointmentEditPage. Only BookingCartId is forwarded.
    /// </summary>
    private async void GoToEdit( MasterAppointmentCardModel appointment )
    {
        string page = appointment.IsMaster ? "MasterAppointmentEditPage" : "ClientAppointmentEditPage";
        var parameters = new Dictionary<string, object>
        {
            { "BookingCartId", appointment.BookingCartId }
        };
        await NavigationService.Instance.NavigateTo( page, parameters );
    }

    /// <summary>
    /// The "autoCheck" flag is sent as true to the update page.
    /// </summary>
    private async void GoToAppUpdate()
    {
        var parameters = new Dictionary<string, object>
        {
            { "autoCheck", true }
        };
        await NavigationService.Instance.NavigateTo( "AppUpdatePage", parameters );
    }

    protected override async Task LoadData()
    {
        // ConfigureAwait(false) lets the rest of the method continue off the UI thread, which is
        // why the collection updates below go through DispatchOnMainThread.
        var hasConnection = await _connectivityService.CheckInternetConnectionAsync()
                                                      .ConfigureAwait( false );
        // Going offline returns before IsRefreshing is set, so no refresh indicator is shown in
        // that case.
        if( !hasConnection )
        {
            await NavigationService.Instance.NavigateTo( "OfflinePage" );
            return;
        }

        IsRefreshing = true;

        try
        {
            var deviceRead = await CallApiPost<Mobile_Device_Exists_Result>( "/api/device/check" );
            // The user is redirected only when Data exists and both Exists and UserBind are false;
            // null Data or either flag true continues. The return still runs the finally block.
            if( deviceRead.Data is { Exists: false, UserBind: false } )
            {
                await NavigationService.Instance.NavigateTo( "RegistrationPage" );
                return;
            }

            var getMasterResponse = await CallApiPost<Mobile_Profile_GetMaster_Result>(
                                            "/api/profile/get/master",
                                            new Mobile_Profile_GetMaster_Model() );
            // A missing Data or IsMaster counts as not a master.
            IsMasterStatus = getMasterResponse.Data?.IsMaster ?? false;

            // The tiles are built before the booking request, so they appear even if that request
            // fails.
            LoadHomeTiles( IsMasterStatus );
            var bookingCartResponse = await CallApiPost<Mobile_BookingCart_List_Result[]>(
                                              "/api/bookingcart/list/4/home",
                                              new Mobile_BookingCart_List_Model() );
            // Price and IsMaster fall back to 0 and false when null. BookingCartId, DateStart and
            // Duration must be present or .Value throws, while ServiceName and UserName are taken
            // as they are.
            DispatchOnMainThread( () => Helper.UpdateCollection( bookingCartResponse.Data, PendingAppointments, ( item, readItem ) =>
            {
                item.BookingCartId = readItem.BookingCartId!.Value;
                item.DateStart = readItem.DateStart!.Value;
                item.Price = readItem.Price.GetValueOrDefault();
                item.Duration = readItem.Duration!.Value;
                item.ServiceName = readItem.ServiceName!;
                item.IsMaster = readItem.IsMaster.GetValueOrDefault();
                item.UserName = readItem.UserName!;
            } ) );
        }
        catch( Exception ex )
        {
            await WrapException( ex );
        }
        finally
        {
            // The reset runs on success, on a caught error and on the registration return alike.
            IsRefreshing = false;
        }
    }

    /// <summary>
    /// Rebuilds the tile list on the main thread in a fixed order: the services tile and the gift
    /// tile first, the contacts tile and the create tile for masters only, then the calendar tile
    /// and the about tile. That gives four tiles for other users and six for masters. Each tile
    /// takes its own random colour, so neighbouring tiles can repeat a colour.
    /// </summary>
    private void LoadHomeTiles( bool isMaster = false ) =>
        DispatchOnMainThread( () =>
        {
            // Pastel color palettes (10 each)
            var pastelColors = new List< Color >
            {
                Color.FromArgb( "#521F3A" ),
                Color.FromArgb( "#5C2442" ),
                Color.FromArgb( "#471C31" ),
                Color.FromArgb( "#66294B" ),
                Color.FromArgb( "#4D122D" ),
                Color.FromArgb( "#5E1B3E" ),
                Color.FromArgb( "#43286E" ),
                Color.FromArgb( "#4A328C" ),
                Color.FromArgb( "#3B2661" ),
                Color.FromArgb( "#543380" ),

                Color.FromArgb( "#411F6E" ),
                Color.FromArgb( "#4D2A78" ),
                Color.FromArgb( "#214A61" ),
                Color.FromArgb( "#19455C" ),
                Color.FromArgb( "#28556E" ),
                Color.FromArgb( "#163A52" ),
                Color.FromArgb( "#224F66" ),
                Color.FromArgb( "#1C445C" ),
                Color.FromArgb( "#1A4D43" ),
                Color.FromArgb( "#225449" ),

                Color.FromArgb( "#18453D" ),
                Color.FromArgb( "#265C51" ),
                Color.FromArgb( "#1E473F" ),
                Color.FromArgb( "#29665B" ),
                Color.FromArgb( "#544621" ),
                Color.FromArgb( "#5C4F28" ),
                Color.FromArgb( "#4D401C" ),
                Color.FromArgb( "#665730" ),
                Color.FromArgb( "#453A18" ),
                Color.FromArgb( "#5C3329" ),

                Color.FromArgb( "#663A2E" ),
                Color.FromArgb( "#522C22" ),
                Color.FromArgb( "#4D281F" ),
                Color.FromArgb( "#704134" ),
                Color.FromArgb( "#322A4A" ),
                Color.FromArgb( "#2C2442" ),
                Color.FromArgb( "#383054" ),
                Color.FromArgb( "#26203B" ),
                Color.FromArgb( "#352E4F" ),
                Color.FromArgb( "#2F2847" )
            };

            // Clearing first keeps repeated loads from stacking duplicate tiles.
            HomeTiles.Clear();

            // Функция для получения случайного цвета из пастельной палитры
            Color GetRandomPastelColor() => pastelColors[ new Random().Next( pastelColors.Count ) ];

            HomeTiles.Add( new HomeTileModel
            {
                Title = "Выбрать услуги",
                Icon = "scissors_icon.svg",
                Command = NavigateToServiceCategoryListCommand,
                BackgroundColor = GetRandomPastelColor(),
                IsVisible = true
            } );

            // This tile and the calendar tile show an alert instead of navigating.
            HomeTiles.Add( new HomeTileModel
            {
                Title = "Акции и скидки",
                Icon = "gift_icon.svg",
                Command = new Command( async () => await ShowAlertOk( "Акции", "Текущие акции будут отображаться здесь" ) ),
                BackgroundColor = GetRandomPastelColor(),
                IsVisible = true
            } );

            // These two tiles reuse the contacts and create commands and exist only for masters.
            if( isMaster )
            {
                HomeTiles.Add( new HomeTileModel
                {
                    Title = "Мои клиенты",
                    Icon = "users_icon.svg",
                    Command = ContactsCommand,
                    BackgroundColor = GetRandomPastelColor(),
                    IsVisible = true
                } );

                HomeTiles.Add( new HomeTileModel
                {
                    Title = "Создать встречу",
                    Icon = "new_scissor_icon.svg",
                    Command = CreateScissorCommand,
                    BackgroundColor = GetRandomPastelColor(),
                    IsVisible = true
                } );
            }

            HomeTiles.Add( new HomeTileModel
            {
                Title = "Мои записи",
                Icon = "calendar_icon.svg",
                Command = new Command( async () => await ShowAlertOk( "Записи", "Ваши текущие записи" ) ),
                BackgroundColor = GetRandomPastelColor(),
                IsVisible = true
            } );

            HomeTiles.Add( new HomeTileModel
            {
                Title = "О приложении",
                Icon = "info_icon.svg",
                Command = NavigateToAboutCommand,
                BackgroundColor = GetRandomPastelColor(),
                IsVisible = true
            } );
        } );
}
