/*
 * Code-behind for the registration page; the constructor only builds the XAML view.
 */
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.Registration
{
    /// <summary>
    /// Страница регистрации
    /// </summary>
    public partial class RegistrationPage : BaseContentPage
    {
        public RegistrationPage()
        {
            InitializeComponent();
        }
    }
}
