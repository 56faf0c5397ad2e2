/*
 * Loads its XAML after BaseContentPage has bound any view model found by name.
 */
namespace LordaVel.Infrastructure.Base.Pages.MasterContactList;

public partial class MasterContactListPage : BaseContentPage
{
    public MasterContactListPage()
    {
        InitializeComponent();
    }
}
