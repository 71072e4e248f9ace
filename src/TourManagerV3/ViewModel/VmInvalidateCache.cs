/*
 * Start sends two requests in order through one HttpClient. The first is a JSON POST to the
 * configured CDN purge address for all paths under the project's folder, and the second is a GET
 * to the configured API cache address with the project id as a query parameter. Each step adds a
 * line to Steps before it runs and its status code after. A thrown request or a non-success status
 * adds an error line, logs it, shows a message box and stops, so the second request runs only
 * after the first succeeded. Succeeded becomes true only when both requests report success.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Properties;
using static Norrelix.Log.Producer.Logging;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Invalidates the web player's caches for the open project: the CDN is asked to purge the
    /// project's files, then the player's API to drop its cache. Each step shows its status.
    /// </summary>
    public class VmInvalidateCache : VmBase
    {
        private readonly TourManagerApplication _tma;
        private bool _succeeded;

        public VmInvalidateCache(object args)
            : base(Resources.InvalidateCachesTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
        }

        public ObservableCollection<string> Steps { get; } = new ObservableCollection<string>();

        public bool Succeeded
        {
            get { return _succeeded; }
            private set
            {
                _succeeded = value;
                OnPropertyChanged();
            }
        }

        public VmCommand Start { get; private set; }

        public VmCommand Close { get; private set; }

        protected override void InitializeCommands()
        {
            Start = new VmCommand(Resources.InvalidateCachesTitle, async () => await Invalidate());
            Close = new VmCommand(Resources.CloseProject, async () => await OnNavigateBack());
        }

        private async Task Invalidate()
        {
            // Resets the outcome and the list, so a repeated Start begins fresh.
            Succeeded = false;
            Steps.Clear();
            var projectId = _tma.CurrentProjectId;
            using (var client = new HttpClient())
            {
                Steps.Add(Resources.PurgingAzureCdnCache);
                var purge = new StringContent("{\"contentPaths\":[\"/" + projectId + "/*\"]}", Encoding.UTF8, "application/json");
                var cdn = await Send(() => client.PostAsync(Settings.Default.CdnPurgeAddress, purge), Resources.ErrorCdnPurgeStatusFailedWithStatus);
                // Null means Send has already reported the failure.
                if (cdn == null)
                {
                    return;
                }
                if (!cdn.IsSuccessStatusCode)
                {
                    // A non-success answer is reported with both its number and its name, e.g.
                    // "404 NotFound".
                    await Fail($"{Resources.ErrorCdnPurgeStatusFailedWithStatus} {(int)cdn.StatusCode} {cdn.StatusCode}");
                    return;
                }
                Steps.Add($"{(int)cdn.StatusCode} {cdn.StatusCode}");

                Steps.Add(Resources.PurgingTalvevoApiCache);
                // For project 12 the address ends in "?projectId=12".
                var api = await Send(() => client.GetAsync(Settings.Default.ApiCacheAddress + "?projectId=" + projectId), Resources.ErrorWebRequestTalvevoApiCache);
                if (api == null)
                {
                    return;
                }
                if (!api.IsSuccessStatusCode)
                {
                    await Fail(string.Format(Resources.ErrorWebPlayerCacheNotInvalidated, $"{(int)api.StatusCode} {api.StatusCode}"));
                    return;
                }
                Steps.Add($"{(int)api.StatusCode} {api.StatusCode}");
            }
            // This is reached only after both requests returned a success status.
            Succeeded = true;
        }

        /// <summary>
        /// The response, or null after reporting the failed request with the message.
        /// </summary>
        private async Task<HttpResponseMessage> Send(Func<Task<HttpResponseMessage>> request, string failure)
        {
            try
            {
                // Any exception thrown by the request becomes a failure whose message is appended
                // on a new line after the given text.
                return await request();
            }
            catch (Exception e)
            {
                await Fail(failure + Environment.NewLine + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Adds the message to the visible steps, logs it as an error, then waits for the user to
        /// close the message box.
        /// </summary>
        private async Task Fail(string message)
        {
            Steps.Add(message);
            Log.LogError(message);
            await ShowOkMessageBox(message, Resources.Error, null, MessageBoxIconTypes.Error);
        }
    }
}
