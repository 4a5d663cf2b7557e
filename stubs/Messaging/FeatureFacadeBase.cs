// Stand-in for the messaging library's feature facade: sends each message as JSON (type names
// kept) in an HTTP POST to the service address, with the access token, and reads the reply the
// same way. Only the members the data sharing facade uses.
namespace Tekla.Technology.Messaging
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    /// <summary>
    /// A facade of one feature of the service.
    /// </summary>
    public interface IFeatureFacade
    {
    }

    /// <summary>
    /// Why the connection to the service is not there.
    /// </summary>
    public enum DisconnectReason
    {
        NotDefined = 0,
        InvalidAuthenticationToken,
        SessionExpired,
        SessionTimedOut,
        ForcedDisconnect,
        NetworkFailure,
        ServiceNotAvailable,
        UserIsBlocked,
        InvalidAuthorizationToken,
    }

    /// <summary>
    /// The service could not be reached.
    /// </summary>
    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message, DisconnectReason disconnectReason, Exception innerException = null)
            : base(message, innerException)
        {
            DisconnectReason = disconnectReason;
        }

        public DisconnectReason DisconnectReason { get; private set; }
    }

    /// <summary>
    /// Base class of a feature facade: the transport to the service.
    /// </summary>
    public abstract class FeatureFacadeBase
    {
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };

        private readonly Uri _serviceAddress;
        private readonly HttpClient _httpClient;
        private readonly Dictionary<string, Func<IMessage, Task>> _eventChannels = new Dictionary<string, Func<IMessage, Task>>();

        protected FeatureFacadeBase(string serviceAddress, string accessToken)
        {
            _serviceAddress = new Uri(serviceAddress);
            _httpClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        /// <summary>
        /// Sends a one-way message: the service's reply carries nothing to wait for.
        /// </summary>
        protected async Task SendAsync(IMessage message)
        {
            (await PostAsync(message, Timeout.InfiniteTimeSpan).ConfigureAwait(false)).Dispose();
        }

        /// <summary>
        /// Sends a message and returns the reply; a negative timeout waits without limit.
        /// </summary>
        protected async Task<T> SendAsync<T>(IMessage message, int timeoutSeconds)
        {
            var timeout = timeoutSeconds < 0 ? Timeout.InfiniteTimeSpan : TimeSpan.FromSeconds(timeoutSeconds);
            using (var response = await PostAsync(message, timeout).ConfigureAwait(false))
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return (T)JsonConvert.DeserializeObject(json, JsonSettings);
            }
        }

        protected void MapEventChannelToMethod(string channelName, Func<IMessage, Task> handler)
        {
            lock (_eventChannels)
            {
                _eventChannels[channelName] = handler;
            }
        }

        protected void UnmapEventChannelMapping(string channelName)
        {
            lock (_eventChannels)
            {
                _eventChannels.Remove(channelName);
            }
        }

        private async Task<HttpResponseMessage> PostAsync(IMessage message, TimeSpan timeout)
        {
            var content = new StringContent(JsonConvert.SerializeObject(message, JsonSettings), Encoding.UTF8, "application/json");
            using (var timeoutSource = new CancellationTokenSource(timeout))
            {
                try
                {
                    var response = await _httpClient.PostAsync(_serviceAddress, content, timeoutSource.Token).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        response.Dispose();
                        throw new NotConnectedException(message.Command + ": the service answered " + (int)response.StatusCode, DisconnectReason.ServiceNotAvailable);
                    }
                    return response;
                }
                catch (TaskCanceledException exception) when (timeoutSource.IsCancellationRequested)
                {
                    throw new TimeoutException(message.Command + ": no reply in " + timeout, exception);
                }
                catch (HttpRequestException exception)
                {
                    throw new NotConnectedException(message.Command + ": " + exception.Message, DisconnectReason.ServiceNotAvailable, exception);
                }
            }
        }
    }
}
