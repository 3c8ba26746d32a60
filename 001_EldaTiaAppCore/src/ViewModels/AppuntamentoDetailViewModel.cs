/*
 * Shows one appointment, chosen by Param.CodAppuntamento, and lets the user edit or delete it.
 * Activate must run before Refresh, because it sets the db context that Refresh and the delete
 * path read. Activate also subscribes to the web API helper's token validity messages. Refresh
 * loads the appointment and its type, derives the reminder lead time, then raises OnUIUpdate.
 * Deleting marks the record in the local repository, then calls the web API, and only when both
 * succeed does it notify the calendar and close.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
	public class AppuntamentoDetailViewModel : JustViewModelBase<AppuntamentoDetailViewModel.Param>
	{
		public IWebApiHelper WebApiHelper { get; set; }


		public TimeSpan? ReminderNotifica;

		public TipologiaAppuntamenti TipologiaAppuntamento { get; set; }

		private IDB db;



		public IModelsUtilities ModelsUtilities { get; set; }

		public AppuntamentoItem AppuntamentoItem { get; set; } = new AppuntamentoItem();

		public AppuntamentoDetailViewModel(IModelsUtilities iModelsUtilities, IWebApiHelper iWebApiHelper)
		{
			this.ModelsUtilities = iModelsUtilities;
			WebApiHelper = iWebApiHelper;
		}

		public override void Activate()
		{
			base.Activate();
			AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;
			db = ApplicationDataContext.CtxV2Extender;
		}

		public override void Refresh()
		{
			base.Refresh();

			AppuntamentoItem = db.AppuntamentoRepo.GetAppuntamentoItem(Parameters.CodAppuntamento);

			// Starts from an empty type, so the view has an object even when the appointment has
			// no Tipologia.
			TipologiaAppuntamento = new TipologiaAppuntamenti();

			if (AppuntamentoItem.Tipologia != null)
			{
				TipologiaAppuntamento = db.TipologiaAppuntamentiRepo.Get(AppuntamentoItem.Tipologia.Value);
			}

			ReminderNotifica = null;

			if (AppuntamentoItem.DataReminder != null)
			{
				// The reminder is stored as an offset before the start. For example, a start of
				// 10:00 with a reminder at 09:45 gives 00:15.
				ReminderNotifica = AppuntamentoItem.DataOraInizio.Value.Subtract(AppuntamentoItem.DataReminder.Value);
			}

			OnUIUpdate?.Invoke();
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		public async void HandleRemoveAppuntamento()
		{
			// Counts as success only when exactly one row is affected. The web API is called only
			// after the local delete succeeds.
			bool OK = db.AppuntamentoRepo.Delete(AppuntamentoItem.Id, remove: false) == 1;

			if (OK)
			{
				OK = await DeleteAppointment(AppuntamentoItem.Id);
			}

			if (OK)
			{
				OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.AppuntamentoDetailViewModel_AppuntamentoDeleted, LanguageKeys.MessageType.Success);
				// Tells calendar listeners to reload before this page closes.
				MessengerInstance.Publish(new RefreshCalendar(this));
				GoBack();
			}
			else
			{
				OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditAppuntamentoViewModel_ErrorDeleteAppuntamento, LanguageKeys.MessageType.Error);
			}
		}


		private async Task<bool> DeleteAppointment(Guid appuntamentoItemId)
		{
			return await WebApiHelper.DeleteAppointment(appuntamentoItemId);
		}

		public void GoToAppuntamentoEditPage()
		{
			// Passes the client id (null if there is no client), a null second argument, this
			// appointment's id and EDIT mode.
			var param = new CreateEditAppuntamentoViewModel.Params(AppuntamentoItem.ClienteAppuntamento?.Id, null, AppuntamentoItem.Id, StaticConf.EntityEditPageMode.EDIT);

			ShowViewModel<CreateEditAppuntamentoViewModel, CreateEditAppuntamentoViewModel.Params>(param);
		}

		public void GoBack()
		{
			Close(this);
		}

		public class Param : VQMvxParams
		{
			public Guid CodAppuntamento = Guid.Empty;

			public Param(Guid codAppuntamento)
			{
				CodAppuntamento = codAppuntamento;
			}
		}
	}
}
