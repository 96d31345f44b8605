/*
 * Loads one cached file asynchronously and passes its bytes to a handler. The constructor
 * subscribes the handler and starts ReadFileFromCache as a coroutine through CsTask, so creating
 * the object is all a caller does. The bytes arrive on a later frame through OnFileReadFinished.
 * Nothing is raised when the file is missing or loading reports an error.
 */
using UnityEngine;
using System.Collections;
using System.IO;

namespace LorleMex.Data
{
    public class CsDataCacheReadTask
    {
        //*************************************************************************
        //  HANDLERS
        //*************************************************************************
        public delegate void CsDataCacheFileHandler(byte[] fileBytes);
        //*************************************************************************
        //  EVENTS
        //*************************************************************************
        public event CsDataCacheFileHandler OnFileReadFinished;
        //*************************************************************************
        //  PUBLIC METHODS
        //*************************************************************************
        public CsDataCacheReadTask(FileInfo fileInfo, CsDataCacheFileHandler fileHandler)
        {
            // A missing file only logs; the handler is not subscribed and never called.
            if (fileInfo.Exists)
            {
                if (fileHandler != null)
                {
                    this.OnFileReadFinished += fileHandler;
                }

                // WWW reads local files through a file URL, so the file scheme is put in front of
                // the absolute path.
                string filePath = "file:///" + fileInfo.FullName;
                new CsTask(this.ReadFileFromCache(filePath), true);
            }
            else
            {
                CsLogger.Log("CrossPromotion -> Unable to read a requested file in cache. File does not exist.");
            }
        }
        //*************************************************************************
        //  PRIVATE METHODS
        //*************************************************************************
        private IEnumerator ReadFileFromCache(string filePath)
        {
            WWW fileWww = new WWW(filePath);
            // Suspends the coroutine until WWW has finished loading.
            yield return fileWww;

            if (string.IsNullOrEmpty(fileWww.error))
            {
                CsLogger.Log("CrossPromotion -> Returning a cached file from " + fileWww.url 
                        + ". File size: " + fileWww.size);
                if (this.OnFileReadFinished != null)
                {
                    byte[] fileBytes = fileWww.bytes;
                    this.OnFileReadFinished(fileBytes);
                }
            }
            else
            {
                CsLogger.Log("CrossPromotion -> Error occurred while reading a cached file located under " + fileWww.url
                        + ". Error returned: " + fileWww.error);
            }
            // Disposed after both the success path and the error path.
            fileWww.Dispose();
        }
    }
}
