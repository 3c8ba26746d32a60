/*
 * Holds fixed thumbnail settings: a 400 by 400 pixel size and the ".thum.jpg" file-name suffix.
 */
namespace EldaTia.App.Droid.Src.Config
{
    public class Constant
    {
        public static readonly int thumWidthSize = 400;
        public static readonly int thumHeightSize = 400;
        public static readonly string thumExstension = ".thum.jpg";
    }
}
