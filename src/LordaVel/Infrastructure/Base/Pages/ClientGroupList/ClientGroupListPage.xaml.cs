namespace LordaVel.Infrastructure.Base.Pages.ClientGroupList;

/// <summary>
/// Страница списка групп услуг
/// </summary>
public partial class ClientGroupListPage : BaseContentPage
{
    public ClientGroupListPage()
    {
        // Loads the XAML markup; nothing else runs in this constructor.
        InitializeComponent();
    }
}
