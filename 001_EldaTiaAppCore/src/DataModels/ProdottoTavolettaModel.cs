/*
 * Plain data holder pairing an article's code and description with its family's code and
 * description.
 */
namespace EldaTia.App.Core.DataModels
{
    public class ProdottoTavolettaModel
    {
        public ProdottoTavolettaModel() { }

        public string CodArt { get; set; }
        public string DescArt { get; set; }
        public string CodFamiglia { get; set; }
        public string DescrFamiglia { get; set; }
    }
}
