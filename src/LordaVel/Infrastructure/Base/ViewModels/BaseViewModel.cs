/*
 * Root view model. It combines property notification with a per-instance cancellation source for
 * network work, IsLoading and IsRefreshing state, and a refresh command tied to StartLoadData. It
 * also provides main-thread dispatch shortcuts and user dialogs. Dialogs run through
 * UiThreadService against the page of the first application window, so failures there are logged
 * and turned into default results. Dispose and the finalizer both cancel the network token, ending
 * pending requests, retries and background tasks started with TokenCancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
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
using Microsoft.VisualBasic;

namespace LordaVel.Infrastructure.Base.ViewModels;

public partial class BaseViewModel : BasePropertyChanged, IDisposable
{
	private readonly CancellationTokenSource _networkTokenSource = new CancellationTokenSource();

	private bool _isLoading;

	private bool _isRefreshing;

	/// <summary>
	/// Replaced by SetNavigationParameters and read by ReadParam.
	/// </summary>
	protected Dictionary<string, object> _navigationParameters = new Dictionary<string, object>();

	private CancellationToken TokenCancel => _networkTokenSource.Token;

	public bool IsLoading
	{
		get
		{
			return _isLoading;
		}
		set
		{
			SetProperty(ref _isLoading, value, "IsLoading");
		}
	}

	public bool IsRefreshing
	{
		get
		{
			return _isRefreshing;
		}
		set
		{
			// Re-evaluates whether RefreshCommand can execute each time the flag changes. The cast
			// runs on the setting thread, so RefreshCommand must remain a Command or setting
			// IsRefreshing throws InvalidCastException.
			SetProperty(ref _isRefreshing, value, () => DispatchOnMainThread(((Command)RefreshCommand).ChangeCanExecute), "IsRefreshing");
		}
	}

	public ICommand RefreshCommand { get; protected set; }

	public BaseViewModel()
	{
		// Refresh is disabled while IsRefreshing is true, which RefreshingViewModel sets for the
		// duration of a load.
		RefreshCommand = new Command(StartLoadData, () => !IsRefreshing);
	}

	public virtual Task OnAppearing()
	{
		return Task.CompletedTask;
	}

	public virtual Task OnDisappearing()
	{
		return Task.CompletedTask;
	}

	protected static void DispatchOnMainThread(Action action)
	{
		MainThreadHelper.BeginInvokeOnMainThread(action);
	}

	protected static T DispatchOnMainThread<T>(Func<T> func)
	{
		return MainThreadHelper.InvokeOnMainThread(func);
	}

	protected static async Task DispatchOnMainThreadAsync(Func<Task> asyncAction)
	{
		await MainThreadHelper.InvokeOnMainThreadAsync(asyncAction);
	}

	protected static async Task<T> DispatchOnMainThreadAsync<T>(Func<Task<T>> asyncFunc)
	{
		return await MainThreadHelper.InvokeOnMainThreadAsync(asyncFunc);
	}

	protected async Task ShowAlertOk(string title, string message)
	{
		await UiThreadService.RunOnUIThreadAsync(async delegate
		{
			await Application.Current.Windows[0].Page.DisplayAlertAsync(title, message, "OK");
		});
	}

	protected async Task<bool> ShowAlertYesNo(string title, string quest)
	{
		// Returns true for the accept button, and false when the dialog fails, through
		// default(bool).
		return await UiThreadService.RunOnUIThreadAsync(async () => await Application.Current.Windows[0].Page.DisplayAlertAsync(title, quest, "Да", "Нет"));
	}

	protected async Task<string> ShowActionSheet(string title, string cancel, string destruction, params string[] buttons)
	{
		// Returns the text of the chosen button, or null if showing the sheet fails.
		return await UiThreadService.RunOnUIThreadAsync(async () => await Application.Current.Windows[0].Page.DisplayActionSheetAsync(title, cancel, destruction, buttons));
	}

	protected async Task ShowToast(string message, ToastDuration duration = ToastDuration.Short)
	{
		// Checked before the try, so an undefined duration throws to the caller instead of being
		// logged.
		if (!Enum.IsDefined(typeof(ToastDuration), duration))
		{
			throw new InvalidEnumArgumentException("duration", (int)duration, typeof(ToastDuration));
		}
		try
		{
			await DispatchOnMainThreadAsync(async delegate
			{
				await Toast.Make(message, duration).Show(TokenCancel);
			});
		}
		catch (Exception exception)
		{
			await WrapException(exception);
		}
	}

	public virtual void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	~BaseViewModel()
	{
		// The finalizer path also cancels the token; derived classes see disposing as false here.
		Dispose(disposing: false);
	}

	protected virtual void Dispose(bool disposing)
	{
		CancelNetworkRequests();
	}
}
