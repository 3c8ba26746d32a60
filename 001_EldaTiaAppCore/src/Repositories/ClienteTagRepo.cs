using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Core.Repositories
{
    /// <summary>
    /// Repository for the tags attached to customers.
    /// </summary>
    public class ClienteTagRepo : SyncRepo<ClienteTag>
    {
        /// <summary>
        /// Returns a List only with the specific Cliente's tags
        /// </summary>
        /// <param name="cliente">Cliente</param>
        /// <returns>List&lt;ClienteTag&gt;</returns>
        public List<ClienteTag> GetClienteTags(Cliente cliente)
        {
            // Only valid tags of the given customer are returned.
            return GetValidItems().Where(tag => tag.ClienteId == cliente.Id).ToList();
        }

        /// <summary>
        /// Returns a List only with all the Tags, only once per tag
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllTags()
        {
            // Each tag text appears once, sorted; the comparison is case-sensitive, so "Vip" and
            // "vip" are both listed.
            return GetValidItems()
                .Select(tag => tag.Tag)
                .Distinct()
                .OrderBy(tag => tag)
                .ToList();
        }
    }
}
