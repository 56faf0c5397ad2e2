namespace LordaVel.Infrastructure.Base.Pages.ClientSelectionPath;

/// <summary>
/// Страница с выбором пути добавления заказа
/// </summary>
public partial class ClientSelectionPathPage : BaseContentPage
{
    public ClientSelectionPathPage()
    {
        // Loads the XAML markup; nothing else runs in this constructor.
        InitializeComponent();
    }
}
