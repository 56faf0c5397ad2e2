/*
 * Shows the master's contacts. CollectionLoadData posts to the contact list endpoint and maps each
 * result into a ContactModel, replacing null fields with defaults. Selecting an item opens the
 * edit page with its UserId, and two commands open the add and incoming-contact pages. A
 * placeholder view, built in code, is exposed for an empty list.
 */
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using Beauty;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LordaVel.Infrastructure.Base.Pages.MasterContactList;

public class MasterContactListPageViewModel : RefreshingCollectionViewModel<ContactModel>
{
   

    public ICommand  AddContactCommand { get; }
    public ICommand  NavigateToContactComingCommand { get; }

    /// <summary>
    /// Built once in the constructor from three labels, with colors looked up by resource key plus
    /// a fallback Color.
    /// </summary>
    public View EmptyView { get; set; }

    public MasterContactListPageViewModel()
    {
        AddContactCommand = new Command(NavigateToAddContact);
        NavigateToContactComingCommand = new Command(NavigateToContactComing);
        
        
        EmptyView = new VerticalStackLayout
        {
            Spacing = 16,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Children =
            {
                new Label
                {
                    Text = "👥",
                    FontSize = 48,
                    TextColor = Resource<Color>("GoldenAmber", Colors.Gold),
                    HorizontalOptions = LayoutOptions.Center
                },
                new Label
                {
                    Text = "У вас пока нет контактов",
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Resource<Color>("TextPrimary", Colors.Black),
                    HorizontalOptions = LayoutOptions.Center
                },
                new Label
                {
                    Text = "Нажмите ➕ чтобы добавить первый контакт",
                    FontSize = 14,
                    TextColor = Resource<Color>("TextSecondary", Colors.Gray),
                    HorizontalOptions = LayoutOptions.Center
                }
            }
        };
    }

    protected override async Task CollectionLoadData()
    {
        // The request is sent with a null body, so the server chooses the list.
        ApiResponse<Mobile_Contact_List4Master_Result[]>  response = await CallApiPost<Mobile_Contact_List4Master_Result[]>("/api/contact/list/4/master",null, true);
        Helper.UpdateCollection(response.Data, Collection, (contactModel, contactResult) =>
        {
            // Null fields become defaults rather than failing. For example, a missing TimeZone
            // gives TimeSpan.Zero, and a missing UserId gives Guid.Empty, which the edit page
            // would then receive.
            contactModel.UserId = contactResult.UserId ?? Guid.Empty;
            contactModel.Phone = contactResult.Phone ?? string.Empty;
            contactModel.Name  = contactResult.Name ?? string.Empty;
            contactModel.Surname = contactResult.Surname ?? string.Empty;
            contactModel.Male  = contactResult.Male ?? false;
            contactModel.TimeZone = contactResult.TimeZone ?? TimeSpan.Zero;
            contactModel.Alias = contactResult.Alias ?? string.Empty;
            contactModel.BlackList = contactResult.BlackList ?? false;
        });
    }


    protected override async void OnSelectItemCommand(ContactModel contactModel)
    {
        // The "UserId" key is the one MasterContactEditPageViewModel reads in
        // OnSetNavigationParams.
        await NavigationService.Instance.NavigateTo("MasterContactEditPage", new Dictionary<string, object>
        {
            {"UserId", contactModel.UserId}
        });
    }

    private async void NavigateToAddContact()
    {
        await NavigationService.Instance.NavigateTo("MasterContactAddPage");
    }
    private async void NavigateToContactComing()
    {
        await NavigationService.Instance.NavigateTo("MasterContactComingPage");
    }
}
