/*
 * Base type for models, holding only a settable string ID.
 */
namespace EldaTia.App.Core.Models
{
    public class BaseModel
    {
        public string ID { get; set; }
    }
}
