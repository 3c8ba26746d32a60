/*
 * Looks up and removes links between two clients in ClienteRelazioni, treating each link as
 * undirected: both methods match a pair in either column order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using EldaTia.App.Core.DataModels;
using SQLite;

namespace EldaTia.App.Core.Repositories
{
    public class ClienteRelazioneRepo : SyncRepo<ClienteRelazione>
    {
        public int DeleteRelation(Guid clienteId, Guid clientePadreID)
        {
            // Matches both directions, so DeleteRelation(a, b) also removes a row saved as (b, a).
            var list = GetValidItems().Where(w => (w.ClienteId == clienteId && w.ClientePadreId == clientePadreID) || (w.ClienteId == clientePadreID && w.ClientePadreId == clienteId)).ToList();
            int rowsCountDeleted = 0;
            foreach(var relation in list)
            {
                rowsCountDeleted += Delete(relation, false);
            }
            // Gives 1 only when the summed Delete results equal the number of matches. For
            // example, two matches where one Delete returns 0 give 1 against 2, so the result is
            // 0. With no matches, 0 equals 0 and the result is 1.
            return rowsCountDeleted == list.Count() ? 1 : 0;
        }

        public List<ClienteRelazioneItem> GetClienteRelations(Cliente clientePadre)
        {
            // Each half of the UNION reads the link from one side, so the same Id is bound twice.
            // UNION also lists a client linked in both directions only once. Rows whose Deleted
            // column is set are excluded from both tables.
            var query = "select * from ( select Clienti.Id as 'ClienteRelazioneId', Clienti.Nome as 'ClienteRelazioneNome', Clienti.Cognome as 'ClienteRelazioneCognome', Clienti.Citta as 'ClienteRelazioneCitta',  Clienti.Provincia as 'ClienteRelazioneProvincia' from ClienteRelazioni join Clienti on ClienteRelazioni.ClienteId = Clienti.Id where ClienteRelazioni.ClientePadreId = ? and Clienti.Deleted IS NULL and ClienteRelazioni.Deleted IS NULL union select  Clienti.Id as 'ClienteRelazioneId', Clienti.Nome as 'ClienteRelazioneNome', Clienti.Cognome as 'ClienteRelazioneCognome', Clienti.Citta as  'ClienteRelazioneCitta', Clienti.Provincia as 'ClienteRelazioneProvincia' from ClienteRelazioni join Clienti on ClienteRelazioni.ClientePadreId = Clienti.Id where ClienteRelazioni.ClienteId = ? and Clienti.Deleted IS NULL and ClienteRelazioni.Deleted IS NULL ) as t order by ClienteRelazioneNome, ClienteRelazioneCognome ";
            return Db.Query<ClienteRelazioneItem>(query, clientePadre.Id, clientePadre.Id);
        }
    }
}
