/*
 * Lists the masters who offer services of the chosen group and opens the detail page for the
 * master the user taps. GroupId comes from navigation and is sent with the list request. Each
 * returned master becomes a MasterItem, whose id and FullName are passed on.
 */
using Beauty;

namespace LordaVel.Infrastructure.Base.Pages.ClientMastersList;

public class ClientMastersListViewModel : TemplateViewModels.RefreshingCollectionViewModel<MasterItem>
{
    #region Properties

    // ID выбранной группы услуг
    public Guid GroupId { get; private set; }

    #endregion

    #region Navigate

    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        GroupId = this.ReadParam<Guid>("GroupId");
    }

    #endregion

    #region Data Loading

    protected override async Task CollectionLoadData()
    {
        var apiResponse = await this.CallApiPost<Mobile_Master_List4Service_Result[]>(
            "/api/master/list/4/service", new Mobile_Master_List4Service_Model { GroupId = GroupId });

        ViewModels.Helper.UpdateCollection<Mobile_Master_List4Service_Result, MasterItem>(apiResponse.Data, Collection,
            (item, read) =>
            {
                // Every master gets the same fixed specialty, experience, rating and photo texts,
                // and description and avatar are emptied. Only id, name, surname and Male come
                // from the server. MasterId and Male are read with .Value, which throws if the
                // server sends null.
                item.Specialty = "Специалист";
                item.Experience = "Опытный мастер";
                item.Rating = "⭐⭐⭐⭐⭐";
                item.PhotoUrl = "default_master.jpg";
                item.Description = string.Empty;
                item.AvatarUrl = string.Empty;
                item.MasterId = read.MasterId!.Value;
                item.Name = read.Name;
                item.Surname = read.Surname;
                item.Male = read.Male!.Value;
            });
    }

    #endregion

    #region  Command Handlers

    protected override async void OnSelectItemCommand(MasterItem master)
    {
        var parameters = new Dictionary<string, object>
        {
            { "MasterId", master.MasterId },
            { "MasterName", master.FullName }
        };

        await Navigation.NavigationService.Instance.NavigateTo("ClientMasterDetailsPage", parameters);
    }

    #endregion
}

public class MasterItem
{
    public Guid MasterId { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public bool Male { get; set; }
    /// <summary>
    /// Joins the parts with one space. A null Surname therefore yields the name followed by a
    /// trailing space.
    /// </summary>
    public string FullName => $"{Name} {Surname}";
    public string Specialty { get; set; }
    public string Experience { get; set; }
    public string Rating { get; set; }
    public string PhotoUrl { get; set; }
    public string Description { get; set; }
    public string AvatarUrl { get; set; }
}
