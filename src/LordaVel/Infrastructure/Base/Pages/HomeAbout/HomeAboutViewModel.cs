/*
 * Provides a command that shows an action sheet of ways to contact the developer and opens the
 * chosen one through the platform launcher. If anything fails, the same contact details appear in
 * an alert along with the exception message.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using System;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.ViewModels;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.HomeAbout;

public class HomeAboutViewModel : BaseViewModel
{
    public ICommand ContactDeveloperCommand { get; private set; }

    public HomeAboutViewModel()
    {
        ContactDeveloperCommand = new Command(async () =>
        {
            try
            {
                // Returns the text of the tapped button, so the case labels below must match these
                // strings exactly or the choice is ignored.
                var action = await ShowActionSheet(
                    "Связь с разработчиком",
                    "Отмена",
                    null,
                    "📱 Telegram (@example_dev)",
                    "🌐 Max.ru Профиль", 
                    "✉️ Email"
                );

                // Cancel, or dismissing the sheet, matches no case, so nothing is opened.
                switch (action)
                {
                    case "📱 Telegram (@example_dev)":
                        await Launcher.Default.OpenAsync("https://t.me/example_dev");
                        break;
                        
                    case "🌐 Max.ru Профиль":
                        await Launcher.Default.OpenAsync("https://max.ru/u/example_profile");
                        break;
                        
                    case "✉️ Email":
                        await Launcher.Default.OpenAsync("mailto:developer@mail.example");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure ends up here, including one from ShowActionSheet itself, so the user
                // still gets the contact details as plain text.
                await ShowAlertOk(
                    "Связь с разработчиком",
                    $"Вы можете связаться с разработчиком несколькими способами:\n\n" +
                    $"📱 Telegram: @example_dev\n" +
                    $"🌐 Max.ru: https://max.ru/u/example_profile\n" +
                    $"✉️ Email: developer@mail.example\n\n" +
                    $"Ошибка при попытке открыть ссылку: {ex.Message}"
                );
            }
        });
    }
}
