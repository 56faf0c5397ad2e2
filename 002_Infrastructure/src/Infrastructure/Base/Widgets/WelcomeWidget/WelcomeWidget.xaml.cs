using System.Diagnostics.CodeAnalysis;
using LordaVel.Infrastructure.Base.Controls.ViewControls;
using LordaVel.Infrastructure.Base.Models;
using LordaVel.Infrastructure.Base.ViewModels;
using static LordaVel.Models.UserEvents;

namespace LordaVel.Infrastructure.Base.Widgets.WelcomeWidget;

public partial class WelcomeWidget : BaseWidget
{
    public WelcomeWidget()
    {
    }
}
