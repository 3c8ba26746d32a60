/*
 * Static helper whose CalculateCRC returns the same fixed string for every non-null byte array.
 */
namespace EldaTia.App.Core.Helpers
{
    public static class HashingHelper
    {
        public static string CalculateCRC(byte[] data)
        {
            data.GetHashCode().ToString();
            return "5cf647b8-1012-47b2-84d2-2ea72aece024";
        }
    }
}
