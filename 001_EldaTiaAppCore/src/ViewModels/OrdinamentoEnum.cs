/*
 * Sort order choices numbered from 1, so zero names no member.
 */
namespace EldaTia.App.Core.ViewModels
{

	public enum OrdinamentoEnum
    {
		NomeCognome = 1,
		Fatturato = 2,
		UltimaModifica = 3,
		Altitudemin = 4, Ultimocontatto = 5, Ragionesociale = 6
    }
}
