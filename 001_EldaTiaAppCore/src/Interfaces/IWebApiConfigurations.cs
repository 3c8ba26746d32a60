/*
 * Loads server configuration asynchronously, reads values by key, typed or untyped, and clears
 * them.
 */
using System.Threading.Tasks;

namespace EldaTia.App.Core.Interfaces
{
    public interface IWebApiConfigurations
    {
        Task LoadConfigurations();
        T GetValue<T>(string key) where T : class;
        object GetValue(string key);
        void ClearConfigurations();
        
    }
}
