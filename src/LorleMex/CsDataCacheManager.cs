/*
 * Caches downloaded files under Application.persistentDataPath, one file per URL, named after the
 * URL's last path segment up to its first dot plus ".bytes". Writes are synchronous and report
 * success as a bool. Reads are handed to CsDataCacheReadTask, which delivers the bytes to a
 * handler later. A single shared instance is reached through GetManager. Every method derives its
 * path through GetFilePathInCache, so a null or empty URL never touches the disk.
 */
using UnityEngine;
using System.IO;
using LorleMex.Data;

namespace LorleMex
{
    public class CsDataCacheManager
    {
        private CsDataCacheManager()
        {
        }

        private static CsDataCacheManager cacheManager;
        public static CsDataCacheManager GetManager()
        {
            if (cacheManager == null)
            {
                cacheManager = new CsDataCacheManager();
            }

            return cacheManager;
        }

        //*************************************************************************
        //  PUBLIC METHODS
        //*************************************************************************

        public bool WriteToCache(byte[] fileBytes, string fileUrl)
        {
            // Stays false unless Write completes; a null fileBytes throws inside the try and is
            // reported as false.
            bool hasWritten = false;
            string fileCachePath = GetFilePathInCache(fileUrl);
            try
            {
                if (!string.IsNullOrEmpty(fileCachePath))
                {
                    CsLogger.Log("CrossPromotion -> Attempting to write to " + fileCachePath);
                    // File.Create overwrites any file already cached for a URL that maps to the
                    // same name.
                    // The stream is closed also when Write throws; the catch below logs the failure.
                    using (FileStream fileStream = System.IO.File.Create(fileCachePath))
                    {
                        fileStream.Write(fileBytes, 0, fileBytes.Length);
                    }

                    hasWritten = true;

                    CsLogger.Log("CrossPromotion -> New file stored in cache under " + fileCachePath 
                            + ". File url: " + fileUrl + ".");
                }
                else
                {
                    CsLogger.Log("CrossPromotion -> Unable to write a file to cache. File path is null or empty. File url: " 
                                    + fileUrl);
                }
            }
            catch
            {
                CsLogger.Log("CrossPromotion -> Unable to write a file to cache. File url: " + fileUrl);
            }

            return hasWritten;
        }

        /// <summary>
        /// Returns at once. fileHandler runs later with the bytes only when the file exists and
        /// loading succeeds; it is never called for a missing file, so a caller cannot rely on it
        /// to learn of a miss.
        /// </summary>
        public void ReadFromCache(string fileUrl, CsDataCacheReadTask.CsDataCacheFileHandler fileHandler)
        {
            string filePath = GetFilePathInCache(fileUrl);
            // An empty path (a null or empty URL) counts as not cached.
            FileInfo fileInfo = string.IsNullOrEmpty(filePath) ? null : new FileInfo(filePath);
            if (fileInfo != null && fileInfo.Exists)
            {
                CsLogger.Log("CrossPromotion -> Reading a file from cache. File url: " + fileUrl);

                // The task starts itself from its constructor.
                new CsDataCacheReadTask(fileInfo, fileHandler);
            }
            else
            {
                CsLogger.Log("CrossPromotion -> Unable to find requested file in cache. File url: " + fileUrl);
            }

        }

        public bool IsCached(string fileUrl)
        {
            bool isCached = false;

            string fileCachePath = GetFilePathInCache(fileUrl);
            // A null or empty URL gives an empty path and counts as not cached.
            if (!string.IsNullOrEmpty(fileCachePath))
            {
                isCached = System.IO.File.Exists(fileCachePath);
            }

            return isCached;
        }

        //*************************************************************************
        //  PRIVATE METHODS
        //*************************************************************************

        private string GetFilePathInCache (string fileUrl)
        {
            // Stays empty for a null or empty URL, which every caller treats as no cache entry.
            string cachePath = string.Empty;

            if (!string.IsNullOrEmpty(fileUrl))
            {
                string fileName = GetFileNameFromUrl(fileUrl);
                string fileNameExtended = fileName + ".bytes";
                cachePath = Path.Combine(Application.persistentDataPath, fileNameExtended);
            }

            return cachePath;
        }

        /// <summary>
        /// Takes the text after the last '/' and cuts it at the first '.': "a/b/banner.v2.png"
        /// gives the last segment "banner.v2.png" and the name "banner". Query strings and earlier
        /// path parts are dropped, so URLs sharing that first piece map to one cache file. A URL
        /// ending in '/' yields an empty name, so its cache file is just ".bytes".
        /// </summary>
        private string GetFileNameFromUrl (string fileUrl)
        {
            string fileName = string.Empty;
            
            if (!string.IsNullOrEmpty(fileUrl))
            {
                string[] urlComponents = fileUrl.Split(new char[] { '/' });
                int urlComponentsCount = urlComponents.Length;
                if (urlComponentsCount > 0)
                {
                    string lastUrlComponent = urlComponents[urlComponentsCount - 1];
                    string[] filenameComponents = lastUrlComponent.Split(new char[] { '.' });
                    fileName = filenameComponents[0];
                }
            }

            return fileName;
        }
    }
}
