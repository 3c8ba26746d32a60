/*
 * Carries a person's hierarchy codes, an optional numeric level and a display name, with no table
 * or JSON attributes.
 */
namespace EldaTia.App.Core.Models
{
    public class Incaricate
    {
        public string CodAzi { get; set; }
        public string CodSc { get; set; }
        public string CodSa { get; set; }
        public string CodAz { get; set; }
        public string CodAg { get; set; }
        public string CodInc { get; set; }
        public int? Level { get; set; }
        public string Name { get; set; }
    }
}
