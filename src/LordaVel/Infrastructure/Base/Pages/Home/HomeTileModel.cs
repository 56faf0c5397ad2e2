/*
 * Holds the display data for one tile: title, icon, background colour, visibility and an optional
 * command to run.
 */
using Microsoft.Maui.Graphics;
using System.Windows.Input;

namespace LordaVel.Infrastructure.Base.Pages.Home;

public class HomeTileModel
{
    public string Title { get; set; } = string.Empty;
    public string Icon { get; set; } = string.Empty;
    public Color BackgroundColor { get; set; } = Colors.Pink;
    public bool IsVisible { get; set; } = true;
    public ICommand? Command { get; set; }
}
