/*
 * Stores the data of a finished download operation
 **/
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quavarel.Net
{

  /// <summary>
  /// Owns the WWW objects in both dictionaries; disposing releases them, and the finalizer does the
  /// same if Dispose is never called.
  /// </summary>
  public class KoDownloadResult : IDisposable
  {

    /// <summary>
    /// The number of files requested to download
    /// </summary>
    public int totalFilesRequested;
    /// <summary>
    /// The number of files successfully downloaded
    /// </summary>
    public int totalFilesDownloaded;
    /// <summary>
    /// The elapsed time since the begining of the download proccess
    /// </summary>
    public float downloadTime;
    /// <summary>
    /// A list of all files retrieved and their results
    /// </summary>
    public Dictionary<string, WWW> successfulFiles;
    /// <summary>
    /// A list of all files which caused and encountered an error
    /// </summary>
    public Dictionary<string, WWW> failedFiles;

    ~KoDownloadResult()
    {
      Dispose();
    }

    public void Dispose()
    {
      if (successfulFiles != null)
      {
        foreach (var value in successfulFiles.Values)
        {
          if (value != null)
          {
            value.Dispose();
          }
        }

        // Clearing and nulling the dictionaries makes a second Dispose, such as from the
        // finalizer, do nothing.
        successfulFiles.Clear();
        successfulFiles = null;
      }

      if (failedFiles != null)
      {
        foreach (var value in failedFiles.Values)
        {
          if (value != null)
          {
            value.Dispose();
          }
        }

        failedFiles.Clear();
        failedFiles = null;
      }
    }

  }

}
