/*
 * Contract for reading the running app's version as a string.
 */
using EldaTia.App.Core.Enums;

namespace EldaTia.App.Core.Interfaces
{
    public interface IAppVersion
    {
        string GetCurrentAppVersion();
    }
}
