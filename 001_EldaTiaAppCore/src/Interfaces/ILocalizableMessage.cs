/*
 * Maps a message key to its localized text.
 */
namespace EldaTia.App.Core.Interfaces
{
    public interface ILocalizableMessage
    {
        string GetString(string key);
    }
}
