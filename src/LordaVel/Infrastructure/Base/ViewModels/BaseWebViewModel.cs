/*
 * View model for pages that host a WebView. It keeps the current Url and an optional WebView
 * reference. On explicit disposal it detaches the WebView's platform handler before the base
 * cancels network work.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Timers;
using LordaVel.Helpers;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Services;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Models;
using LordaVel.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Zenvevel.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LordaVel.Infrastructure.Base.ViewModels;

public class BaseWebViewModel : BaseViewModel
{
	private WebView _webView;

	private string _url;

	public WebView WebView
	{
		get
		{
			return _webView;
		}
		set
		{
			SetProperty(ref _webView, value, "WebView");
		}
	}

	public string Url
	{
		get
		{
			return _url;
		}
		set
		{
			SetProperty(ref _url, value, "Url");
		}
	}

	public BaseWebViewModel()
	{
	}

	public void LoadUrl(string url)
	{
		Url = url;
		// Without an attached WebView only Url is updated; the string converts implicitly to a
		// WebView source.
		if (WebView != null)
		{
			WebView.Source = url;
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Runs only on explicit Dispose, not from the finalizer.
			WebView?.Handler?.DisconnectHandler();
		}
		base.Dispose(disposing);
	}
}
