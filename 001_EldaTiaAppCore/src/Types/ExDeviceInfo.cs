/*
 * Holds five device descriptors as settable strings: idiom, manufacturer, model, platform and
 * version. All five are set by the constructor without checks, so null values are kept as given.
 */
using System;

namespace EldaTia.App.Core.Types
{
    public class ExDeviceInfo
    {
        public ExDeviceInfo(string idiom, string manufacturer, string model, string platform, string version)
        {
            this.Idiom = idiom;
            this.Manufacturer = manufacturer;
            this.Model = model;
            this.Platform = platform;
            this.Version = version;
        }

        public string Idiom { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
    }
}
