using System;
using System.Threading.Tasks;

namespace TALVEVO.MediaStorage.VideoStorage
{
    /// <summary>
    /// Downloads the videos of the media store. Its issue (the video download) fills it; until
    /// then a download fails.
    /// </summary>
    public class AzureMedia
    {
        public Task<string> DownloadAssetAsync(string tag, string folder, bool overwrite)
        {
            throw new NotImplementedException("The video download is not part of this build yet.");
        }
    }
}
