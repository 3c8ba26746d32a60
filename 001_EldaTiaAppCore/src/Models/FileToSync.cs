/*
 * A plain pair of a file's path and name, with no persistence attributes.
 */
namespace EldaTia.App.Core.Models
{
    public class FileToSync

    {
        public string Path { get; set; }
        public string Name { get; set; }
    }
}
