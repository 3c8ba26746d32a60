/*
 * Reads appointments from the base repository's valid items and left-joins each one to its client
 * by ClienteId. Every row becomes an AppuntamentoItem built from the appointment, with the client
 * attached, or null when no client matches. The list queries sort by start time. The count queries
 * filter on start time or party.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Core.Repositories
{
	public class AppuntamentoRepo : SyncRepo<Appuntamento>
	{
		public AppuntamentoItem GetAppuntamentoItem(Guid appuntamentoId)
		{
			// Filters by Id after the join. If nothing matches, FirstOrDefault returns null; if
			// several rows share the Id, the earliest start time wins.
			return GetValidItems().GroupJoin(Db.Table<Cliente>(),
					appuntamento => appuntamento.ClienteId,
					cliente => cliente.Id,
					(appuntamento, JoinedTable) => new { appuntamento, JoinedTable })
					.SelectMany(a => a.JoinedTable.DefaultIfEmpty(),
							(a, cliente) => new { a, cliente }).Where(a => a.a.appuntamento.Id == appuntamentoId)
					.OrderBy(a => a.a.appuntamento.DataOraInizio)
					.Select(a => composeAppuntamentoItem(a.a.appuntamento, a.cliente))
					.FirstOrDefault();
		}

		public List<AppuntamentoItem> GetAppuntamentoItems()
		{
			// Same left join with no filter, oldest start first. Appointments whose ClienteId
			// matches no client still appear, with a null client.
			var appuntamenti =
				GetValidItems().GroupJoin(Db.Table<Cliente>(),
					appuntamento => appuntamento.ClienteId,
					cliente => cliente.Id,
					(appuntamento, JoinedTable) => new { appuntamento, JoinedTable })
					.SelectMany(a => a.JoinedTable.DefaultIfEmpty(),
							(a, cliente) => new { a, cliente })
					.OrderBy(a => a.a.appuntamento.DataOraInizio)
					.Select(a => composeAppuntamentoItem(a.a.appuntamento, a.cliente))
					.ToList();
			return appuntamenti;
		}

		public List<AppuntamentoItem> GetClienteAppuntamentiItems(Cliente cliente)
		{
			// Newest first. The filter reads cliente.Id, so a null cliente argument cannot be
			// used.
			var appuntamenti =
				GetValidItems().GroupJoin(Db.Table<Cliente>(),
					appuntamento => appuntamento.ClienteId,
					clienteItem => clienteItem.Id,
					(appuntamento, JoinedTable) => new { appuntamento, JoinedTable })
					.SelectMany(a => a.JoinedTable.DefaultIfEmpty(),
							(a, clienteItem) => new { a, clienteItem })
					.Where(a => a.a.appuntamento.ClienteId == cliente.Id)
					.OrderByDescending(a => a.a.appuntamento.DataOraInizio)
					.Select(a => composeAppuntamentoItem(a.a.appuntamento, a.clienteItem)).ToList();
			return appuntamenti;
		}

		public List<AppuntamentoItem> GetClienteAppuntamentiItems(Cliente cliente, Party party)
		{
			// GetValueOrDefault makes an appointment with no PartyId compare as its type's default
			// value, so it matches only a party whose Id equals that default.
			var appuntamenti =
				GetValidItems().GroupJoin(Db.Table<Cliente>(),
						appuntamento => appuntamento.ClienteId,
						clienteItem => clienteItem.Id,
						(appuntamento, JoinedTable) => new { appuntamento, JoinedTable })
							.SelectMany(a => a.JoinedTable.DefaultIfEmpty(),
								(a, clienteItem) => new { a, clienteItem })
								.Where(a => a.a.appuntamento.ClienteId == cliente.Id && a.a.appuntamento.PartyId.GetValueOrDefault() == party.Id)
								.OrderByDescending(a => a.a.appuntamento.DataOraInizio)
								.Select(a => composeAppuntamentoItem(a.a.appuntamento, a.clienteItem)).ToList();
			return appuntamenti;
		}

		public List<Appuntamento> GetFutureAppuntamentiWithReminder()
		{
			// Start time must be strictly later than local DateTime.Now, so an appointment
			// starting this instant is left out; appointments with no reminder date are dropped.
			var appuntamenti = GetValidItems().Where(arg => (arg.DataOraInizio > DateTime.Now && arg.DataReminder != null)).ToList();
			return appuntamenti;
		}

		public int GetFutureAppuntamentiCount()
		{
			return GetValidItems().Where(arg => arg.DataOraInizio > DateTime.Now).Count();
		}

		public int GetPartyAppuntamentiCount(Party party)
		{
			return GetValidItems().Where(arg => arg.PartyId == party.Id).Count();
		}

		private AppuntamentoItem composeAppuntamentoItem(Appuntamento appuntamento, Cliente cliente)
		{
			// ItemClone receives the new item by ref and fills it from the appointment; the
			// client, possibly null from the left join, is set afterwards.
			var item = new AppuntamentoItem();
			item.ItemClone(ref item, appuntamento);
			item.ClienteAppuntamento = cliente;
			return item;
		}
	}
}
