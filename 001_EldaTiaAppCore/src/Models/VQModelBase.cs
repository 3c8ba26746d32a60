/*
 * Empty base class for the SQLite entity models here; it adds no columns or behaviour.
 */
namespace EldaTia.App.Core.Models
{
    public class VQModelBase
    {
        public VQModelBase()
        { }
    }
}
