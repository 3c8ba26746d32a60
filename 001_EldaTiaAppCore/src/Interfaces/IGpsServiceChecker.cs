/*
 * Reports whether the GPS service is enabled and opens its settings.
 */
namespace EldaTia.App.Core.Interfaces
{
    public interface IGpsServiceChecker
    {
        bool IsEnabled { get; }
        void ShowGpsServiceSettings();
    }
}
