namespace LordaVel.Infrastructure.Base.Pages.ClientMasterDetails;

/// <summary>
/// Страница деталей мастера
/// </summary>
public partial class ClientMasterDetailsPage : BaseContentPage
{
    public ClientMasterDetailsPage()
    {
        // Loads the XAML markup; nothing else runs in this constructor.
        InitializeComponent();
    }
}
