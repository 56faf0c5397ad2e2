/*
 * Code-behind for the profile page; the constructor only loads the XAML layout.
 */
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.Profile
{
    /// <summary>
    /// Страница профиля
    /// </summary>
    public partial class ProfilePage : BaseContentPage
    {
        public ProfilePage()
        {
            InitializeComponent();
        }
    }
}
