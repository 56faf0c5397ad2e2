/*
 * StartLoadData, which RefreshCommand also calls, runs LoadData on a thread-pool task after a 100
 * ms delay. An atomic flag skips overlapping starts instead of running them twice. Errors are
 * logged and never reach the caller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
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

public partial class BaseViewModel
{
	/// <summary>
	/// The base version only logs; RefreshingViewModel overrides it and calls this first.
	/// </summary>
	protected virtual async Task LoadData()
	{
		ServiceLocator.Logger.LogDebug("[LOAD DATA] " + GetType().Name + " - Starting data load");
		ServiceLocator.Logger.LogDebug("[LOAD DATA] " + GetType().Name + " - Data load completed");
	}

	private bool _isStartLoading;

	protected bool IsStartLoading { get => _isStartLoading; set => _isStartLoading = value; }

	public void StartLoadData()
	{
		ServiceLocator.Logger.LogDebug("[LOAD DATA] " + GetType().Name + " - StartLoadData called");
		Task.Run(async delegate
		{
			try
			{
				// Exchange sets the flag and returns its previous value, so only the caller that
				// saw false proceeds.
				if (Interlocked.Exchange(ref _isStartLoading, true))
				{
					ServiceLocator.Logger.LogDebug("[LOAD DATA] " + GetType().Name + " - Data loading already in progress, skipping");
				}
				else
				{
					ServiceLocator.Logger.LogDebug("[LOAD DATA] " + GetType().Name + " - Data loading started");
					await Task.Delay(100, TokenCancel);
					await LoadData();
					// Cleared here on success and in the catch on failure, so the next
					// StartLoadData can run.
					IsStartLoading = false;
					ServiceLocator.Logger.LogDebug("[LOAD DATA] " + GetType().Name + " - Data loading completed successfully");
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.Logger.LogError("[LOAD DATA ERROR] " + GetType().Name + ": " + ex.Message);
				IsStartLoading = false;
			}
		}, TokenCancel);
	}
}
