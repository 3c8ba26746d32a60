/*
 * Returns one client's valid notes, newest first by creation date; the cliente argument must not
 * be null.
 */
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Core.Repositories
{
	public class ClienteNoteRepo : SyncRepo<ClienteNote>
	{
		public List<ClienteNote> GetClienteNotes(Cliente cliente)
		{
			return
				GetValidItems()
					.Where(note => note.ClienteId == cliente.Id)
					.OrderByDescending(arg => arg.DateCreated)
					.ToList();
		}
	}
}
