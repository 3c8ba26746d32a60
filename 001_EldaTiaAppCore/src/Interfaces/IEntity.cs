/*
 * Minimal contract for entities identified by an integer Id.
 */
namespace EldaTia.App.Core.Interfaces
{
    public interface IEntity
    {
        int Id { get; set; }
    }
}
