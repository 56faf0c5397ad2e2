namespace LordaVel.Infrastructure.Base.Widgets;

/// <summary>
/// Base of the app's widgets (views placed on pages).
/// </summary>
public class BaseWidget : ContentView
{
}
