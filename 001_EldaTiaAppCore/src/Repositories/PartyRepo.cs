/*
 * Party repository built on SyncRepo<Party> and its shared connection Db. It lists a week's
 * parties with host name, participant count and order total, and it lists a party's participants
 * with client details and appointment counts, by raw SQL or by LINQ. It also lists the parties a
 * client joined, and reads week names, totals and appointment counts. A week is a plain string in
 * Parties.Settimana, and the value CURRENT marks the open week. BattezzaPartySettimanaCorrente
 * moves chosen CURRENT parties to a new week name. Most queries skip rows whose Deleted is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;
using SQLite;

namespace EldaTia.App.Core.Repositories;

public class PartyRepo : SyncRepo<Party>
{
    public IEnumerable<PartyItem> GetItemsBySettimana(string settimana)
    {
        // Left joins keep parties that have no client or no participants. Deleted participants are
        // filtered in the join condition, not in WHERE, so such parties still appear with a count
        // of 0. A null Cognome is replaced by a space.
        var sql =
            @"select Parties.*, Clienti.Nome || ' ' || (case when Clienti.Cognome is null then ' ' else Clienti.Cognome end) as PadronaDiCasa, count(PartyPartecipanti.Id) as Partecipanti, sum(PartyPartecipanti.TotalOrder) as TotaleOrdine from Parties left outer join Clienti on Parties.ClienteId = Clienti.Id left outer join PartyPartecipanti on Parties.Id = PartyPartecipanti.PartyId and PartyPartecipanti.Deleted is null  where Parties.Settimana = ? and Parties.Deleted is null group by Parties.Id,Clienti.Nome,Clienti.Cognome order by Parties.DataOraInizio desc";
        return Db.Query<PartyItem>(sql, settimana);
    }

    public IEnumerable<PartyPartecipanteItem> GetPartyPartecipantiWithRawQuery(Guid partyId)
    {
        // The party id is bound twice. The first binding is in the Appuntamenti join, so only this
        // party's appointments are counted; the second is in WHERE, to pick this party's
        // participants.
        string sql =
            @"select count(Appuntamenti.Id) as NumAppuntamenti, PartyPartecipanti.Id, PartyPartecipanti.ClienteId, PartyPartecipanti.TotalOrder, PartyPartecipanti.RowState, Clienti.Nome, Clienti.Nome as NomePartecipante, Clienti.Cognome as CognomePartecipante, Clienti.Citta, Clienti.Provincia, Clienti.Telefono, Clienti.Cellulare, Clienti.Email from PartyPartecipanti left join Clienti on PartyPartecipanti.ClienteId = Clienti.Id left join Appuntamenti on Clienti.Id = Appuntamenti.ClienteId and Appuntamenti.PartyId = ? where PartyPartecipanti.Deleted is null and PartyPartecipanti.PartyId = ? group by PartyPartecipanti.Id, PartyPartecipanti.ClienteId, PartyPartecipanti.TotalOrder, PartyPartecipanti.RowState, Clienti.Nome, Clienti.Cognome, Clienti.Cognome, Clienti.Citta, Clienti.Provincia, Clienti.Telefono, Clienti.Cellulare, Clienti.Email";

        return Db.Query<PartyPartecipanteItem>(sql, partyId, partyId);
    }

    public IEnumerable<PartyPartecipanteItem> GetPartyPartecipanti(Guid partyId)
    {
        // The join uses join...into with DefaultIfEmpty, so participants with no matching client
        // still come through with cliente null. The result is deferred: nothing is read until it
        // is enumerated, and then each participant triggers its own appointment count.
        var q0 = from partyPartecipante in Db.Table<PartyPartecipante>()
            join cliente in Db.Table<Cliente>() on partyPartecipante.ClienteId equals cliente.Id into joinedTable
            from c in joinedTable.DefaultIfEmpty()
            select new { partyPartecipante, cliente = c };

        var q1 = q0.Where(e => e.partyPartecipante.PartyId == partyId && !e.partyPartecipante.Deleted.HasValue);

        var q2 = q1.Select(e => composePartyPartecipanteItem(e.partyPartecipante, e.cliente));

        return q2;
    }

    public IEnumerable<PartyItem> GetPartyPartecipati(Cliente cliente)
    {
        // The subquery in WHERE keeps only undeleted parties where this client has an undeleted
        // participation; counts and totals cover all undeleted participants of those parties.
        var sql =
            @"select Parties.*, Clienti.Nome || ' ' ||Clienti.Cognome as PadronaDiCasa, count(PartyPartecipanti.Id) as Partecipanti, sum(PartyPartecipanti.TotalOrder) as TotaleOrdine from Parties left outer join Clienti on Parties.ClienteId = Clienti.Id left outer join PartyPartecipanti on Parties.Id = PartyPartecipanti.PartyId and PartyPartecipanti.Deleted is null where Parties.Deleted is null and Parties.Id in (select P2.PartyId from PartyPartecipanti as P2 where P2.Deleted is null and P2.ClienteId = ?) group by Parties.Id,Clienti.Nome,Clienti.Cognome ORDER BY Parties.DataOraInizio desc";
        // cliente must not be null, because its Id is bound to the subquery.
        return Db.Query<PartyItem>(sql, cliente.Id);
    }

    /// <summary>
    /// Week names are distinct and sorted descending as strings. If CURRENT is missing it is
    /// inserted at index 0; if present it keeps its sorted place. For example, limit 2 over W1, W2
    /// and W3 gives CURRENT, W3, W2.
    /// </summary>
    public List<string> GetLastSettimane(int limit = 0)
    {
        var result = new List<string>() { };
        string sql = @"SELECT settimana AS Nome FROM Parties GROUP BY settimana ORDER BY settimana DESC";
        // limit is an int, so only digits enter the SQL; zero or negative means no cap.
        if (limit > 0) sql += $" LIMIT {limit}";
        var entities = Db.Query<Settimana>(sql);
        if (entities != null)
        {
            result = entities.Select(t => t.Nome).ToList();
        }

        if (!result.Contains("CURRENT"))
        {
            result.Insert(0, "CURRENT");
        }
        return result;
    }

    public float GetCurrentSettimanaTotalOrder()
    {
        // LIKE without wildcards matches the whole word, and SQLite LIKE ignores ASCII case, so
        // 'current' also matches.
        string
            sql =
                @"select sum(PartyPartecipanti.TotalOrder) as Totale from PartyPartecipanti left join Parties on PartyPartecipanti.PartyId = Parties.Id where Parties.Settimana LIKE 'CURRENT' and PartyPartecipanti.Deleted is null and Parties.Deleted is null";

        // An aggregate without GROUP BY always returns exactly one row, so FirstOrDefault reads
        // that row.
        var rows = Db.Query<TotalOrder>(sql);
        return rows.FirstOrDefault().Totale;
    }

    public int GetAppuntamentiCount(string settimana)
    {
        // Every matching row is loaded and then counted in memory. Appointments with no matching
        // party have a null Settimana and never match.
        string sql =
            @"select Appuntamenti.* from Appuntamenti left outer join Parties on Appuntamenti.PartyId = Parties.Id where Appuntamenti.Deleted is null and Parties.Settimana = ?";
        return Db.Query<Appuntamento>(sql, settimana).Count();
    }


    /// <summary>
    /// Builds a participant item from the row and its client; the appointment count reads
    /// cliente.Id, so a participant with no matching client gets a count of zero.
    /// </summary>
    private PartyPartecipanteItem composePartyPartecipanteItem(PartyPartecipante partyPartecipante, Cliente cliente)
    {
        var item = new PartyPartecipanteItem();
        item.ItemClone(ref item, partyPartecipante);
        item.Cliente = cliente;
        item.NumAppuntamenti = cliente == null ? 0 : Db.Table<Appuntamento>()
            .Where(arg => arg.ClienteId == cliente.Id && arg.PartyId == partyPartecipante.PartyId && arg.Deleted == null)
            .Count();

        return item;
    }

    /// <summary>
    /// Only parties still in CURRENT and listed in parties are renamed; the return value is the
    /// number of rows changed. Values bind in order: weekName, then CURRENT, then the ids as
    /// strings. For example, two ids give IN (?,?) and four bound values.
    /// </summary>
    public int BattezzaPartySettimanaCorrente(string weekName, List<Guid> parties)
    {
        var ids = parties.Select(X => X.ToString()).ToList();
        string placeholders = string.Join(",", parties.Select(X => "?").ToList());
        // DateUpdated is written inline as the current UTC tick count, not as a bound value.
        string sql = String.Format(@"UPDATE Parties SET Settimana = ?, DateUpdated = " + DateTime.UtcNow.Ticks + " WHERE Settimana = ? AND Id IN ({0})", placeholders);
        var updateItems = new List<string>();
        updateItems.Add(weekName);
        updateItems.Add("CURRENT");
        updateItems.AddRange(ids);
        return Db.Execute(sql, updateItems.ToArray());
    }

    /// <summary>
    /// Row shape for the week query; the SQL aliases the column to Nome so it maps here.
    /// </summary>
    private class Settimana
    {
        public string Nome { get; set; }
    }


    /// <summary>
    /// Receives the Totale alias of the sum query.
    /// </summary>
    private class TotalOrder
    {
        public float Totale { get; set; }
    }
}
