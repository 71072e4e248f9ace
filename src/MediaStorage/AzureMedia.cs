using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Azure.Storage.Blobs;

namespace TALVEVO.MediaStorage.VideoStorage
{
    /// <summary>
    /// Downloads the media store's assets from Azure Blob Storage: an asset is a container, named
    /// by the asset's tag, that holds the asset's file under its original name.
    /// </summary>
    public class AzureMedia
    {
        private readonly string _connectionString;

        public AzureMedia(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Downloads the asset's file into the folder under the name it is stored with, and returns
        /// that name; an existing file is kept unless overwrite is set.
        /// </summary>
        public async Task<string> DownloadAssetAsync(string tag, string folder, bool overwrite)
        {
            var container = new BlobContainerClient(_connectionString, tag);
            var asset = container.GetBlobs().First();
            var fileName = Path.Combine(folder, asset.Name);
            if (overwrite || !File.Exists(fileName))
            {
                await container.GetBlobClient(asset.Name).DownloadToAsync(fileName);
            }
            return asset.Name;
        }
    }
}
