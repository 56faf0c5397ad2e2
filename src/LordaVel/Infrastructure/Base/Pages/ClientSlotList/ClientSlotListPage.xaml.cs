/*
 * Code-behind for the slot list page; it only loads its XAML.
 */
namespace LordaVel.Infrastructure.Base.Pages.ClientSlotList;

public partial class ClientSlotListPage : BaseContentPage
{
    public ClientSlotListPage()
    {
        InitializeComponent();
    }
}
