/*
 * Backs a general-purpose dialog whose title, button texts, button visibility, footer, result
 * callback and extra parameters all come from navigation parameters. Keys that are absent or hold
 * the wrong type leave the defaults in place. The primary button sets Result to true and the
 * secondary button sets it to false. Both then invoke the callback and navigate back, while the
 * close command navigates back without touching Result or the callback. ShowCustomParametersInfo
 * lists the extra parameters in an alert.
 */
using System.Windows.Input;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Infrastructure.Base.Navigation;

namespace LordaVel.Infrastructure.Base.Pages.CustomModal;

public class CustomModalPageViewModel : BaseViewModel
{
    private object? _result;
    /// <summary>
    /// Set only when the caller supplies "resultCallback" as an Action&lt;object&gt;; until then no
    /// callback runs.
    /// </summary>
    private Action< object >? _resultCallback;
    private Dictionary< string, object >? _customParameters;

    private string _title = "Custom Modal";
    private string _primaryButtonText = "OK";
    private string _secondaryButtonText = "Cancel";
    private string _footerText = string.Empty;
    private bool _showPrimaryButton = true;
    private bool _showSecondaryButton = true;
    /// <summary>
    /// The footer stays hidden until a non-empty "footerText" parameter arrives.
    /// </summary>
    private bool _showFooter = false;

    public ICommand CloseCommand { get; }
    public ICommand PrimaryCommand { get; }
    public ICommand SecondaryCommand { get; }
    public ICommand ShowParametersCommand { get; }

    public string Title
    {
        get => _title;
        set => SetProperty( ref _title, value );
    }

    public string PrimaryButtonText
    {
        get => _primaryButtonText;
        set => SetProperty( ref _primaryButtonText, value );
    }

    public string SecondaryButtonText
    {
        get => _secondaryButtonText;
        set => SetProperty( ref _secondaryButtonText, value );
    }

    public string FooterText
    {
        get => _footerText;
        set => SetProperty( ref _footerText, value );
    }

    public bool ShowPrimaryButton
    {
        get => _showPrimaryButton;
        set => SetProperty( ref _showPrimaryButton, value );
    }

    public bool ShowSecondaryButton
    {
        get => _showSecondaryButton;
        set => SetProperty( ref _showSecondaryButton, value );
    }

    public bool ShowFooter
    {
        get => _showFooter;
        set => SetProperty( ref _showFooter, value );
    }

    public object? Result
    {
        get => _result;
        set => SetProperty( ref _result, value );
    }

    public Dictionary< string, object >? CustomParameters
    {
        get => _customParameters;
        set => SetProperty( ref _customParameters, value );
    }

    public CustomModalPageViewModel()
    {
        // Each command wraps an async method, and those methods handle their own errors, so
        // nothing escapes into the Command.
        CloseCommand = new Command( async () => await CloseModal() );
        PrimaryCommand = new Command( async () => await OnPrimaryAction() );
        SecondaryCommand = new Command( async () => await OnSecondaryAction() );
        ShowParametersCommand = new Command( ShowCustomParametersInfo );
    }

    /// <summary>
    /// Each key is applied only if it is present and its value has the exact expected type; for
    /// example, "showPrimary" passed as the string "false" fails the bool pattern and the primary
    /// button stays visible.
    /// </summary>
    protected override async Task OnSetNavigationParams( Dictionary< string, object > parameters )
    {
        if( parameters.TryGetValue( "title", out var titleObj ) &&
            titleObj is string title )
        {
            Title = title;
        }

        if( parameters.TryGetValue( "primaryText", out var primaryTextObj ) &&
            primaryTextObj is string primaryText )
        {
            PrimaryButtonText = primaryText;
        }

        if( parameters.TryGetValue( "secondaryText", out var secondaryTextObj ) &&
            secondaryTextObj is string secondaryText )
        {
            SecondaryButtonText = secondaryText;
        }

        if( parameters.TryGetValue( "footerText", out var footerTextObj ) &&
            footerTextObj is string footerText )
        {
            FooterText = footerText;
            // Visibility follows the text, so an empty "footerText" sets the footer text and also
            // hides the footer.
            ShowFooter = !string.IsNullOrEmpty( footerText );
        }

        if( parameters.TryGetValue( "showPrimary", out var showPrimaryObj ) &&
            showPrimaryObj is bool showPrimary )
        {
            ShowPrimaryButton = showPrimary;
        }

        if( parameters.TryGetValue( "showSecondary", out var showSecondaryObj ) &&
            showSecondaryObj is bool showSecondary )
        {
            ShowSecondaryButton = showSecondary;
        }

        // A callback typed for a specific argument, such as Action<bool>, does not match
        // Action<object> and is ignored.
        if( parameters.TryGetValue( "resultCallback", out var callbackObj ) &&
            callbackObj is Action< object > callback )
        {
            _resultCallback = callback;
        }

        if( parameters.TryGetValue( "customParameters", out var customParamsObj ) &&
            customParamsObj is Dictionary< string, object > customParams )
        {
            CustomParameters = customParams;
        }
    }

    private async Task CloseModal()
    {
        try
        {
            // Navigation errors are passed to WrapException so the calling command never sees
            // them.
            await NavigationService.Instance.NavigateBack( true );
        }
        catch( Exception ex )
        {
            await WrapException( ex );
        }
    }

    /// <summary>
    /// This is virtual so a derived modal can change the primary behaviour; the base version
    /// reports true.
    /// </summary>
    protected virtual async Task OnPrimaryAction()
    {
        Result = true;
        await HandleResultAndClose();
    }

    protected virtual async Task OnSecondaryAction()
    {
        Result = false;
        await HandleResultAndClose();
    }

    /// <summary>
    /// The callback runs before the modal closes, so it sees Result while the page is still shown;
    /// if the callback throws, CloseModal is skipped, the modal stays open and the error goes to
    /// WrapException.
    /// </summary>
    private async Task HandleResultAndClose()
    {
        try
        {
            _resultCallback?.Invoke( Result );
            await CloseModal();
        }
        catch( Exception ex )
        {
            await WrapException( ex );
        }
    }

    public async void ShowCustomParametersInfo()
    {
        try
        {
            // When CustomParameters is null or empty, no alert is shown.
            if( CustomParameters != null && CustomParameters.Count > 0 )
            {
                var info = "Custom Parameters:\n";
                foreach( var param in CustomParameters )
                {
                    // Each entry adds one "key: value" line; for example, {"id": 5} produces
                    // "Custom Parameters:\nid: 5\n".
                    info += $"{param.Key}: {param.Value}\n";
                }

                await ShowAlertOk( "Parameters Info", info );
            }
        }
        catch( Exception ex )
        {
            await WrapException( ex );
        }
    }
}
