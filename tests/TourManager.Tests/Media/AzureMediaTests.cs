/*
 * Runs against a local Azurite blob service, and the attribute skips the test when nothing listens
 * on its blob port. The test uploads one blob into a new container, then has AzureMedia download
 * that container's asset into a temp folder.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using TALVEVO.MediaStorage.VideoStorage;
using Xunit;

namespace TourManager.Tests.Media
{
    /// <summary>
    /// A test that needs Azurite's blob service on this machine (.ci/run starts it).
    /// </summary>
    public sealed class AzuriteFactAttribute : FactAttribute
    {
        public AzuriteFactAttribute()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    // A plain TCP connect is the whole probe; if it succeeds, Skip stays null and
                    // the test runs.
                    client.Connect("127.0.0.1", 10000);
                }
            }
            catch (SocketException)
            {
                Skip = "Azurite's blob service is not running on 127.0.0.1:10000 (bash .ci/run starts it).";
            }
        }
    }

    public class AzureMediaTests
    {
        /// <summary>
        /// The Azure Storage SDK's shortcut connection string for the local emulator, which Azurite
        /// serves.
        /// </summary>
        private const string Storage = "UseDevelopmentStorage=true";

        [AzuriteFact]
        public async Task DownloadAssetStoresTheAssetsFileUnderItsNameAndReturnsTheName()
        {
            // GUID format N gives 32 lowercase hex digits, so the container name stays valid and
            // unique per run. The same string is passed to DownloadAssetAsync as the asset.
            var tag = "asset-" + Guid.NewGuid().ToString("N");
            var container = new BlobContainerClient(Storage, tag);
            await container.CreateAsync();
            var video = new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 };
            await container.UploadBlobAsync("harbour_walk.mp4", new BinaryData(video));
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            var name = await new AzureMedia(Storage).DownloadAssetAsync(tag, folder, true);

            Assert.Equal("harbour_walk.mp4", name);
            Assert.Equal(video, File.ReadAllBytes(Path.Combine(folder, name)));
        }
    }
}
