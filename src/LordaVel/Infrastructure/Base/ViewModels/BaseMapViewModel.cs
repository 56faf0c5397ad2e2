/*
 * Base for map screens, holding nullable coordinates and an untyped map object; a change to either
 * coordinate raises its own notification and CurrentLocation.
 */
using System;
namespace LordaVel.Infrastructure.Base.ViewModels;

public class BaseMapViewModel : BaseViewModel
{
    private double? _longitude;
    private double? _latitude;
    private object _map; // Может быть платформозависимым типом

    public BaseMapViewModel()
    {
    }

    public object Map
    {
        get => _map;
        set => SetProperty(ref _map, value);
    }

    public double? Longitude
    {
        get => _longitude;
        set
        {
            // A value counts as unchanged when both are null, or when both are set and differ by
            // less than 1e-10; going from null to 0 changes HasValue, so the notifications fire.
            if (_longitude.HasValue == value.HasValue && Math.Abs((_longitude ?? 0) - (value ?? 0)) < 1e-10) return;
            _longitude = value;
            OnPropertyChanged(nameof(Longitude));
            UpdateCurrentLocation();
        }
    }

    public double? Latitude
    {
        get => _latitude;
        set
        {
            if (_latitude.HasValue == value.HasValue && Math.Abs((_latitude ?? 0) - (value ?? 0)) < 1e-10) return;
            _latitude = value;
            OnPropertyChanged(nameof(Latitude));
            UpdateCurrentLocation();
        }
    }

    public (double? lat, double? lon) CurrentLocation => (_latitude, _longitude);

    private void UpdateCurrentLocation()
    {
        OnPropertyChanged(nameof(CurrentLocation));
    }

    // Дополнительные методы для управления картой
    public virtual void CenterMapOnCurrentLocation()
    {
        // Реализация должна быть в Platform-specific коде
    }

    protected override void Dispose(bool disposing)
    {
        // The map reference is dropped only for managed disposal, before the base class runs.
        if (disposing)
        {
            // Очистка ресурсов
            _map = null;
        }

        base.Dispose(disposing);
    }
}
