// Stands in for Microsoft.Maui (device APIs): DeviceInfo, DevicePlatform, DeviceIdiom, DeviceType, Vibration.
namespace Microsoft.Maui.Devices
{
    /// <summary>The stand-in phone: an Android phone.</summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        /// <summary>
        /// This is fixed at Virtual, as for an emulator, while MAUI reports Physical on a real
        /// device.
        /// </summary>
        public static DeviceType DeviceType => DeviceType.Virtual;
        public static string Manufacturer => "EldaTia";
        public static string Model => "Stand-in Phone";
        public static string VersionString => "14";
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;
        private DevicePlatform(string name) { this.name = name; }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom
    {
        private readonly string name;
        private DeviceIdiom(string name) { this.name = name; }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public override string ToString() => name ?? string.Empty;
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }

    public static class Vibration
    {
        /// <summary>How many times the app asked the phone to vibrate.</summary>
        public static int Count { get; private set; }

        /// <summary>
        /// This only counts the call, while MAUI's Vibrate makes the device vibrate.
        /// </summary>
        public static void Vibrate() => Count++;
    }
}
