/*
 * Queries Clienti for free-text search, bulk id checks, delete eligibility and duplicate
 * detection. Search and CanDeleteCliente run raw SQL through Db, while the other methods filter
 * GetValidItems in memory. Duplicate detection by client tries the phone overload first and falls
 * back to an exact name match only when no mobile number is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EldaTia.App.Core.DataModels;
using SQLite;

namespace EldaTia.App.Core.Repositories
{
    public class ClienteRepo : SyncRepo<Cliente>
    {
        public List<Cliente> Search(string searchText = "")
        {
            // Null or empty text skips filtering and returns every client whose Deleted column is
            // null.
            if (!string.IsNullOrEmpty(searchText))
            {
                // Lowercases the text, removes all whitespace and wraps it in % for a substring
                // LIKE match; for example, "Rossi" becomes "%rossi%".
                searchText = "%" + Regex.Replace(searchText.ToLower(), @"\s+", "") + "%";
                var query = "select c.* from Clienti c " +
                            "where c.Deleted is null and (" +
                            "lower(c.Cognome) like @search " +
                            "or lower(c.Nome) like @search " +
                            "or lower(c.Cognome) || ' ' || lower(c.Nome) like @search " +
                            "or lower(c.Nome) || ' ' || lower(c.Cognome) like @search " +
                            "or lower(c.Telefono) like @search " +
                            "or lower(c.Cellulare) like @search " +
                            "or lower(c.Email) like @search)";
                // SQLite gives every occurrence of @search the same parameter index, so one
                // argument fills all seven comparisons.
                return Db.Query<Cliente>(query, searchText);
            }
            return Db.Query<Cliente>("select * from Clienti where Clienti.Deleted is NULL");
        }

        public bool ListContainsNewItems(List<Guid> advancedList)
        {
            // True when at least one id is not among GetValidItems; for example, three ids with
            // two found give 2 != 3. A repeated id in advancedList also makes the counts differ.
            return GetValidItems().Where(o => advancedList.Contains(o.Id)).Count() != advancedList.Count;
        }

        /// <summary>
        /// Row shape for the CanDeleteCliente query; sqlite-net maps the Count column alias onto
        /// the Count property.
        /// </summary>
        private class Relations
        {
            public int Count { get; set; }

            public Relations() { }
        }

        /// <summary>
        /// It returns true if the customer has no linked records
        /// </summary>
        /// <param name="cliente"></param>
        /// <returns></returns>
        public bool CanDeleteCliente(Cliente cliente)
        {
            // The left joins keep the client row even when nothing is linked, and count(column)
            // skips NULLs, so an unlinked table adds 0 to the sum.
            var query = "select" +
                        "(count(Appuntamenti.Id) + count(ClienteNote.Id) + count(ClienteRelazioni.Id) + count(ClienteTags.Id) + count(PartyPartecipanti.Id)) as Count " +
                        "from Clienti left join Appuntamenti on Clienti.Id = Appuntamenti.ClienteId and Appuntamenti.Deleted is NULL " +
                        "left join ClienteNote on Clienti.Id = ClienteNote.ClienteId  and ClienteNote.Deleted is NULL " +
                        "left join ClienteRelazioni on Clienti.Id = ClienteRelazioni.ClienteId or Clienti.Id = ClienteRelazioni.ClientePadreId and ClienteRelazioni.Deleted is NULL " +
                        "left join ClienteTags on Clienti.Id = ClienteTags.ClienteId " +
                        "left join Parties on Clienti.Id = Parties.ClienteId and ClienteTags.Deleted is NULL " +
                        "left join PartyPartecipanti on Clienti.Id = PartyPartecipanti.ClienteId and PartyPartecipanti.Deleted is NULL " +
                        "where Clienti.Id = ? and Clienti.Deleted is NULL";
            // An aggregate with no GROUP BY always returns one row, so an id with no undeleted
            // client also yields Count 0 and true.
            return Db.Query<Relations>(query, cliente.Id.ToString()).FirstOrDefault().Count == 0;
        }

        /// <summary>
        /// It checks if theres an existing customer matching with the given number
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public Cliente ClienteAlreadyExists(string phoneNumber)
        {
            // Strips whitespace, hyphens, plus signs, slashes and parentheses; for example, "+39
            // (02) 123-45" becomes "390212345".
            var regEx = @"[\s\-\+/()]";
            Regex rgx = new Regex(regEx);
            string cleanNumber = rgx.Replace(phoneNumber, "");
            List<Cliente> cliente = new();
            // If nothing is left after stripping, no search runs and the result is null. Stored
            // Cellulare and Telefono are stripped the same way, with null treated as empty, and
            // either one can match.
            if (cleanNumber.Length > 0)
                cliente = GetValidItems().Where(cliente =>
                        rgx.Replace(cliente.Cellulare ?? "", "") == cleanNumber ||
                        rgx.Replace(cliente.Telefono ?? "", "") == cleanNumber)
                    .ToList();

            return cliente.Count > 0 ? cliente.First() : null;
        }
        /// <summary>
        /// It checks if theres an existing customer matching with the given customer object
        /// </summary>
        /// <param name="cliente"></param>
        /// <returns></returns>
        public Cliente ClienteAlreadyExists(Cliente cliente)
        {
            // A non-empty Cellulare decides the result alone; names are not compared even when no
            // phone matches.
            if (!string.IsNullOrEmpty(cliente.Cellulare)) return ClienteAlreadyExists(cliente.Cellulare);
            var cliLst = new List<Cliente>();
            // Without a Cognome the result is null. Otherwise Nome and Cognome must both match by
            // case-sensitive Equals, and the first match is returned.
            if (!string.IsNullOrEmpty(cliente.Cognome))
                cliLst = GetValidItems().Where(cl => cl.Nome.Equals(cliente.Nome) && cl.Cognome.Equals(cliente.Cognome))
                    .ToList();
            return cliLst.Count > 0 ? cliLst.First() : null;
        }
    }
}
