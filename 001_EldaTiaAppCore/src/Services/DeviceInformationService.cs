/*
 * Exposes device and app details read live from MAUI DeviceInfo and AppInfo on each access, and
 * holds a token whose every assignment raises OnTokenChanged with the new value.
 */
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Core.Services
{
    public class DeviceInformationService : IDeviceInformationService
    {
        private string token;
        public event EventHandler<string> OnTokenChanged;
        public DeviceInformationService()
        {

        }

        public string Model => DeviceInfo.Model;

        public DeviceIdiom Idiom => DeviceInfo.Idiom;

        public string Manufacturer => DeviceInfo.Manufacturer;

        public DevicePlatform Platform => DeviceInfo.Platform;

        public string Version => DeviceInfo.VersionString;

        public DeviceType Type => DeviceInfo.DeviceType;

        public string AppVersion => AppInfo.Current.VersionString;

        public string Token
        {
            get => token;
            // The event fires on every set, even when the new value is null or equal to the old
            // one.
            set
            {
                token = value;
                OnTokenChanged?.Invoke(this, token);
            }
        }
    }
}
