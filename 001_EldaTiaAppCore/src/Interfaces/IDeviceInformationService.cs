/*
 * Describes the device through MAUI model, idiom, manufacturer, platform, version and type values,
 * plus the app version, a settable token and an OnTokenChanged event carrying a string.
 */
using Microsoft.Maui.Devices;
using System;

namespace EldaTia.App.Core.Interfaces
{
    public interface IDeviceInformationService
    {
        string Model { get; }
        DeviceIdiom Idiom { get; }
        string Manufacturer { get; }
        DevicePlatform Platform { get; }
        string Version { get; }

        DeviceType Type { get; }

        string AppVersion { get; }

        string Token { get; set; }
        event EventHandler<string> OnTokenChanged;
    }
}
