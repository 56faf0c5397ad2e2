/*
 * Extends the refreshing view model with an observable item collection and a selection command. A
 * refresh flows from LoadData to RefreshingLoadData to CollectionLoadData, so subclasses fill
 * Collection by overriding CollectionLoadData and react to taps by overriding OnSelectItemCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using LordaVel.Helpers;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Services;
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

public class RefreshingCollectionViewModel<T> : RefreshingViewModel where T :  new()
{
	/// <summary>
	/// Get-only, so the bound instance never changes; reload by changing its contents rather than
	/// replacing it.
	/// </summary>
	public ObservableCollection<T> Collection { get; } = new ObservableCollection<T>();

	public ICommand SelectedItemCommand { get; }

	public RefreshingCollectionViewModel()
	{
		SelectedItemCommand = new Command<T>(OnSelectItemCommand);
	}

	protected virtual void OnSelectItemCommand(T item)
	{
		if (item == null)
		{
			return;
		}
	}

	protected override async Task RefreshingLoadData()
	{
		await CollectionLoadData();
	}

	protected virtual Task CollectionLoadData()
	{
		return Task.CompletedTask;
	}
}
