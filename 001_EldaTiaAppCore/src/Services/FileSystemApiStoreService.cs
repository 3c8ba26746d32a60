/*
 * Caches downloaded file bytes in memory. Files are keyed by Guid, and image URLs are mapped to
 * generated Guids that point into the same byte cache. GetFile and GetByteImageFromUrl check the
 * cache, download through IWebApiHelper or WebClient on a miss and store the result, while
 * GetImageProfile always downloads. Both dictionaries are static, so they are shared by all
 * instances, and each constructor call replaces them and empties the cache for everyone.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Core.Services
{
    public class FileSystemApiStoreService : IFileApiStoreService
    {

        private static ConcurrentDictionary<Guid, byte[]> files;
        private static ConcurrentDictionary<string, Guid> internalURLS;

        public IWebApiHelper WebApiHelper { get; }

        public FileSystemApiStoreService(IWebApiHelper webApiHelper)
        {
            files = new ConcurrentDictionary<Guid, byte[]>();
            internalURLS = new ConcurrentDictionary<string, Guid>();

            WebApiHelper = webApiHelper;
        }

        /// <summary>
        /// On a miss the download is stored with GetOrAdd; if a parallel call stored the same id
        /// first, its bytes are returned and this download is dropped.
        /// </summary>
        public async Task<byte[]> GetFile(Guid id)
        {
            if (files.ContainsKey(id))
                return files[id];

            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);

            var remotePicture = await WebApiHelper.DownloadFile(id);

            return files.GetOrAdd(id, remotePicture);

        }

        /// <summary>
        /// A null argument falls back to the company or Incaricata code in AppManager's sync
        /// properties; the result is not cached.
        /// </summary>
        public async Task<byte[]> GetImageProfile(string codAzi = null, string codInc = null)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);

            return await WebApiHelper.DownloadImageProfile(
                codAzi ?? AppManager.Instance.SyncPropertiesJust?.CodAzienda,
                codInc ?? AppManager.Instance.SyncPropertiesJust?.CodIncaricata);
        }

        /// <summary>
        /// Entries are removed one by one and then both maps are cleared, which empties the URL map
        /// as well.
        /// </summary>
        public void Clear()
        {
            foreach (var item in files)
            {
                if (files.TryRemove(item.Key, out var outp))
                {
                    outp = null;
                }
            }
            files.Clear();
            internalURLS.Clear();
        }

        /// <summary>
        /// Only the first data stored for a URL is kept; later calls for the same URL change
        /// nothing.
        /// </summary>
        public void AddFileFromUrl(string url, byte[] data)
        {
            if (!internalURLS.ContainsKey(url))
            {
                var id = Guid.NewGuid();
                internalURLS.GetOrAdd(url, id);
                files.GetOrAdd(id, data);
            }
        }

        /// <summary>
        /// Returns null when the URL was never stored.
        /// </summary>
        public byte[] GetFileFromUrl(string url)
        {
            if (internalURLS.ContainsKey(url))
            {
                var id = internalURLS[url];
                return files[id];
            }
            return null;
        }

        /// <summary>
        /// On a cache miss the image is downloaded and stored; any failure returns null without
        /// caching, so the next call for that URL tries the download again.
        /// </summary>
        public async Task<byte[]?> GetByteImageFromUrl(string urlImage)
        {
            var data = GetFileFromUrl(urlImage);
            if (data == null)
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        data = await client.DownloadDataTaskAsync(urlImage);
                    }

                    AddFileFromUrl(urlImage, data);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return data;
        }
    }
}
