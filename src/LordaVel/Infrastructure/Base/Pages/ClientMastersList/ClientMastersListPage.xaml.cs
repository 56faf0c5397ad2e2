namespace LordaVel.Infrastructure.Base.Pages.ClientMastersList;

/// <summary>
/// Страница списка мастеров
/// </summary>
public partial class ClientMastersListPage : BaseContentPage
{
    public ClientMastersListPage()
    {
        // Loads the XAML markup; nothing else runs in this constructor.
        InitializeComponent();
    }
}
