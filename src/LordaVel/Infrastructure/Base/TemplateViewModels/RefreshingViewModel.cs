/*
 * Wraps the data load in a refresh cycle. IsRefreshing is raised, property notifications are
 * batched while RefreshingLoadData runs, and both are reset in finally even when loading throws.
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
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using LordaVel.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Zenvevel.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LordaVel.Infrastructure.Base.TemplateViewModels;

public class RefreshingViewModel : BaseViewModel
{
	protected override async Task LoadData()
	{
		await base.LoadData();
		try
		{
			IsRefreshing = true;
			StartBatchUpdate();
			await RefreshingLoadData();
		}
		catch (Exception exception)
		{
			// Logged without an alert. The finally block still ends the batch, so queued
			// notifications are flushed.
			await WrapException(exception);
		}
		finally
		{
			// The batch is ended before IsRefreshing is cleared, so the notification for false is
			// raised normally rather than queued.
			EndBatchUpdate();
			IsRefreshing = false;
		}
	}

	protected virtual Task RefreshingLoadData()
	{
		return Task.CompletedTask;
	}
}
