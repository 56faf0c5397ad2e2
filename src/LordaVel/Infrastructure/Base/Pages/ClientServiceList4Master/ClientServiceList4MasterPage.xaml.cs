namespace LordaVel.Infrastructure.Base.Pages.ClientServiceList4Master;

/// <summary>
/// Страница списка услуг мастера
/// </summary>
public partial class ClientServiceList4MasterPage : BaseContentPage
{
    public ClientServiceList4MasterPage()
    {
        // Loads the XAML markup; nothing else runs in this constructor.
        InitializeComponent();
    }
}
