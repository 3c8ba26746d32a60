/*
 * Extends an appointment with its client, which starts as an empty Cliente, and copies appointment
 * fields in through Mapper.MapProp.
 */
using EldaTia.App.Core.Helpers;

namespace EldaTia.App.Core.DataModels
{
    public class AppuntamentoItem : Appuntamento
    {
        public Cliente ClienteAppuntamento { get; set; } = new Cliente();
        public void ItemClone(ref AppuntamentoItem dest, Appuntamento source)
        {
            Mapper.MapProp(source, dest);
        }
    }
}
