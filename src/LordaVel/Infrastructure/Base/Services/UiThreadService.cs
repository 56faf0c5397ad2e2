/*
 * Runs delegates on the MAUI main thread: inline when the caller is already there, dispatched
 * otherwise. All three variants catch any exception from the delegate and log only its message at
 * debug level, so callers never see the failure. The generic variant returns default(T) instead.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Timers;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Zenvevel.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LordaVel.Infrastructure.Base.Services;

public static class UiThreadService
{
	public static void RunOnUIThread(Action action)
	{
		if (MainThread.IsMainThread)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				ServiceLocator.Logger.LogDebug("[UI THREAD ERROR]: " + ex.Message);
			}
		}
		else
		{
			// Fire-and-forget: the method returns before the action runs, so a caller off the main
			// thread cannot observe when it completes.
			MainThread.BeginInvokeOnMainThread(delegate
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					ServiceLocator.Logger.LogDebug("[UI THREAD ERROR]: " + ex.Message);
				}
			});
		}
	}

	public static async Task RunOnUIThreadAsync(Func<Task> action)
	{
		if (MainThread.IsMainThread)
		{
			try
			{
				await action();
				return;
			}
			catch (Exception ex)
			{
				ServiceLocator.Logger.LogDebug("[UI THREAD ERROR]: " + ex.Message);
				return;
			}
		}
		// Awaits the dispatched delegate, so the returned task completes only after the action has
		// finished on the main thread.
		await MainThread.InvokeOnMainThreadAsync(async delegate
		{
			try
			{
				await action();
			}
			catch (Exception ex)
			{
				ServiceLocator.Logger.LogDebug("[UI THREAD ERROR]: " + ex.Message);
			}
		});
	}

	public static async Task<T> RunOnUIThreadAsync<T>(Func<Task<T>> function)
	{
		if (MainThread.IsMainThread)
		{
			try
			{
				return await function();
			}
			catch (Exception ex)
			{
				ServiceLocator.Logger?.LogDebug("[UI THREAD ERROR]: " + ex.Message);
				// A failure yields default(T), which is null for reference types and false for
				// bool; ShowAlertYesNo relies on this.
				return default(T);
			}
		}
		return await MainThread.InvokeOnMainThreadAsync(async delegate
		{
			try
			{
				return await function();
			}
			catch (Exception ex)
			{
				ServiceLocator.Logger?.LogDebug("[UI THREAD ERROR]: " + ex.Message);
				return default(T);
			}
		});
	}
}
