/*
 * Declares a widget whose constructor is empty, so it neither loads XAML nor sets a binding
 * context.
 */
using System.Diagnostics.CodeAnalysis;
using LordaVel.Infrastructure.Base.Models;
using LordaVel.Infrastructure.Base.ViewModels;

namespace LordaVel.Infrastructure.Base.Widgets.WelcomeWidget;

public partial class WelcomeWidget : BaseWidget
{
    public WelcomeWidget()
    {
    }
}
