/*
 * Plain data holder with settable properties and no logic: one log entry (date, level, message,
 * source, stack trace) along with the application, version, platform, device, language and country
 * it came from.
 */
namespace AnalyticsTrack.SDK.Model;

public class AnalyticsApiRequestModel
{
    public string Application { get; set; }
    public DateTime Date { get; set; }
    public string Level { get; set; }
    public string Message { get; set; }
    public string Source { get; set; }
    public string StackTrace { get; set; }
    public string Platform { get; set; }
    public string ApplicationVersion { get; set; }
    public string DeviceID { get; set; }
    public string DeviceManifacturer { get; set; }
    public string DeviceModel { get; set; }
    public string DeviceType { get; set; }
    public string Language { get; set; }
    public string Country { get; set; }
}
