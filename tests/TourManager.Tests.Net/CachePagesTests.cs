/*
 * Runs the cache invalidation page against a local Python HTTP script that each test starts.
 * StartStandIn reserves a free loopback port, finds the stubs folder by walking up from the test
 * output directory and launches the script on that port. With refuseCdn it tells the script to
 * refuse the CDN purge. It then waits until the script accepts connections and points both address
 * settings at it. Invalidate seeds the application, opens the page, records message box texts and
 * runs Start, killing the process even if that throws. The tests then check Succeeded, the
 * messages and the page's Steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TALVEVO.TourManagerV3.Properties;
using TALVEVO.TourManagerV3.ViewModel;
using Xunit;

namespace TourManager.Tests.Net
{
    /// <summary>
    /// The cache invalidation page against the cache stand-in (stubs/CachePurgeService).
    /// </summary>
    public class CachePagesTests
    {
        private readonly List<string> _messages = new List<string>();

        /// <summary>
        /// Starts the stand-in on a free port of this machine and points the settings at it.
        /// </summary>
        private static Process StartStandIn(bool refuseCdn)
        {
            // Binding to port 0 lets the OS pick a free port; the listener is stopped again so the
            // script can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var folder = AppContext.BaseDirectory;
            // Climbs one directory at a time; TrimEnd drops the trailing separator that
            // BaseDirectory carries, without which GetDirectoryName would return the same folder
            // forever. If no ancestor has a stubs folder, the walk reaches the root,
            // GetDirectoryName returns null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(folder, "stubs")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            var script = Path.Combine(folder, "stubs", "CachePurgeService", "cache_purge_service.py");
            // python3 must be on the PATH; the script path is quoted in case it contains spaces,
            // the port is the first argument, and --refuse-cdn is appended only when asked.
            var standIn = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" {port}" + (refuseCdn ? " --refuse-cdn" : "")) { UseShellExecute = false });
            // Polls up to 100 times with 100 ms pauses, about ten seconds; if the script never
            // answers, the loop just ends and the test carries on.
            for (var tries = 0; tries < 100; tries++)
            {
                try
                {
                    // A successful connect disposes the client and leaves the loop; a refused one
                    // throws SocketException and leads to another try.
                    using (new TcpClient("127.0.0.1", port)) break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            // One process serves both settings, told apart only by the /purge and /cache paths.
            Settings.Default.CdnPurgeAddress = $"http://127.0.0.1:{port}/purge";
            Settings.Default.ApiCacheAddress = $"http://127.0.0.1:{port}/cache";
            return standIn;
        }

        private async Task<VmInvalidateCache> Invalidate(bool refuseCdn)
        {
            Seed.Application();
            // The finally block kills the script before using disposes the Process object, even
            // when opening the page or Start throws.
            using (var standIn = StartStandIn(refuseCdn))
            {
                try
                {
                    var page = await TestNavigator.Open(new VmInvalidateCache(null), new TestNavigator());
                    page.AsyncMessageBoxEventHandler += (sender, e) =>
                    {
                        _messages.Add(e.Message);
                        return Task.CompletedTask;
                    };
                    await page.Start.ExecuteAsync();
                    return page;
                }
                finally
                {
                    standIn.Kill();
                }
            }
        }

        [Fact]
        public async Task InvalidationSucceedsWhenBothEndpointsAccept()
        {
            var page = await Invalidate(false);

            Assert.True(page.Succeeded);
            Assert.Empty(_messages);
            // Each step label is followed by the status line the script returned: the CDN purge
            // first, then the API cache.
            Assert.Equal(new[] { Resources.PurgingAzureCdnCache, "202 Accepted", Resources.PurgingTalvevoApiCache, "200 OK" }, page.Steps);
        }

        [Fact]
        public async Task RefusedCdnPurgeIsReportedWithItsStatus()
        {
            var page = await Invalidate(true);

            Assert.False(page.Succeeded);
            // The message is the resource text, a space, then the refused status line.
            Assert.Equal($"{Resources.ErrorCdnPurgeStatusFailedWithStatus} 403 Forbidden", Assert.Single(_messages));
            // Once the CDN purge is refused, the API cache step is never reached.
            Assert.DoesNotContain(Resources.PurgingTalvevoApiCache, page.Steps);
        }
    }
}
