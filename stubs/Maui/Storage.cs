// Stands in for Microsoft.Maui (device APIs): ReadOnlyFile, and the namespaces 001 imports without using a member.
namespace Microsoft.Maui.Storage
{
    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    // JustViewModelBase imports this namespace and uses nothing from it.
    internal static class NamespaceMarker { }
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public class ShareFile : Microsoft.Maui.Storage.ReadOnlyFile
    {
        public ShareFile(string fullPath) : base(fullPath) { }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest(string title, ShareFile file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; }
        public ShareFile File { get; }
    }

    // The share sheet of the stand-in phone: it records what was shared.
    public static class Share
    {
        public static List<ShareFileRequest> Shared { get; } = new List<ShareFileRequest>();

        public static Task RequestAsync(ShareFileRequest request)
        {
            Shared.Add(request);
            return Task.CompletedTask;
        }
    }
}
