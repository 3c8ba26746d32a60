/*
 * Byte-level file access: add, get and clear bytes by URL, plus async fetches by Guid, by image
 * URL, or for a profile image with optional codAzi and codInc.
 */
using System;
using System.Threading.Tasks;

namespace EldaTia.App.Core.Interfaces
{
    public interface IFileApiStoreService
    {
        void AddFileFromUrl(string url, byte[] data);

        byte[] GetFileFromUrl(string url);

        Task<byte[]> GetFile(Guid id);
        Task<byte[]> GetImageProfile(string codAzi = null, string codInc = null);

        Task<byte[]> GetByteImageFromUrl(string urlImage);

        void Clear();
    }
}
