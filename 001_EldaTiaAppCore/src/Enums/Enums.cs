/*
 * Enumerations for app features, order states, price lists and settings actions.
 */
namespace EldaTia.App.Core.Enums
{
	public enum FeaturesTypes { Party, Clienti, Appuntamenti, SpecialSales, Events,Recruitments, Statistics,Individuazioni, MieiDocumenti, Survey,Settings, Help, Meeting, InfoProducts,Orders, DigitalCard,ConfirmOrders }

	public enum OrderState { A, B, C, D, REJECTED, EXIT_REJECTED }

	public enum PriceList { A1, B1, A2, OM }

	/// <summary>
	/// The values are the char codes of the literals, so casting a char selects the matching
	/// action.
	/// </summary>
	public enum SettingsAction { Sync = 'S', ChangePsw = 'P', DocNatureWebView = 'W', Help = 'H', DeleteAccount = 'D'}
}
