using LordaVel.Infrastructure.Base.Pages.Home;
using LordaVel.Infrastructure.Base.Pages.Profile;

namespace LordaVel;

/// <summary>
/// The application: its colour resources read from code, and its window with the shell.
/// </summary>
public class App : Application
{
    public App()
    {
        // Set before CreateWindow builds the shell, so pages that look up these keys find them.
        Resources["TextPrimary"] = Color.FromArgb("#212121");
        Resources["TextSecondary"] = Color.FromArgb("#757575");
        Resources["GoldenAmber"] = Color.FromArgb("#FFBF00");
    }

    /// <summary>
    /// Each call builds a new shell, so every window gets its own tabs.
    /// </summary>
    protected override Window CreateWindow(IActivationState? activationState) => new(new AppShell());
}

/// <summary>
/// The app's shell: its tabs, Home ("//Home") and Profile ("//Profile"); every other page is pushed by NavigationService.
/// </summary>
public class AppShell : Shell
{
    public AppShell()
    {
        Items.Add(new ShellContent { Title = "LordaVel", Route = "Home", ContentTemplate = new DataTemplate(typeof(HomePage)) });
        Items.Add(new ShellContent { Title = "Профиль", Route = "Profile", ContentTemplate = new DataTemplate(typeof(ProfilePage)) });
    }
}
