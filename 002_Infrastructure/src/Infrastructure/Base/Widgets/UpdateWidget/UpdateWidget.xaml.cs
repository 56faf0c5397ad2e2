using LordaVel.Infrastructure.Base.Models;
using LordaVel.Services;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget;

public partial class UpdateWidget : BaseWidget
{
    public UpdateWidget()
    {
    }
}
