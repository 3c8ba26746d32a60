/*
 * Carries one map point: latitude, longitude, a display label and an IsPDC flag.
 */
namespace EldaTia.App.Core.Models
{
    public class ClienteMapModel 
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string DisplayName { get; set; }
        public bool IsPDC { get; set; }
        
    }
}
