// Stand-in for the data sharing service: listens on a loopback address, keeps its state in memory
// and packet content as blob files under a storage folder. The access token names the user: it is
// taken as the user's email, and the user is created on first use (no sign-in check).
namespace DataSharingService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Tekla.DataSharing.DataTransfer;
    using Tekla.Technology.Messaging;

    public sealed partial class Service : IDisposable
    {
        public const string Version = "1.0.0";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _storageFolder;
        private readonly object _sync = new object();
        private readonly Dictionary<string, User> _usersByEmail = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Guid> _sessions = new Dictionary<string, Guid>();
        private readonly Dictionary<string, Func<User, Query, QueryResult>> _handlers = new Dictionary<string, Func<User, Query, QueryResult>>();

        public Service(string address, string storageFolder)
        {
            Address = address.EndsWith("/") ? address : address + "/";
            _storageFolder = Path.GetFullPath(storageFolder);
            Directory.CreateDirectory(_storageFolder);
            _listener.Prefixes.Add(Address);

            _handlers["StartUserSession"] = StartUserSession;
            _handlers["EndUserSession"] = EndUserSession;
            _handlers["CloseUserSession"] = EndUserSession;
            AddDataHandlers();
            AddEventHandlers();
            AddDownloadHandlers();
            AddAccessHandlers();
        }

        public string Address { get; private set; }

        /// <summary>
        /// Seconds the client may wait for a reply to each command; StartUserSession hands them on.
        /// </summary>
        public int ClientTimeoutSeconds { get; set; } = 60;

        /// <summary>
        /// Starts a service on a free port of the loopback address.
        /// </summary>
        public static Service StartOnFreePort(string storageFolder)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var service = new Service("http://127.0.0.1:" + port + "/", storageFolder);
            service.Start();
            return service;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            using (var response = context.Response)
            {
                // One request a connection: a kept-alive connection that the listener closes could
                // be picked up for the next request.
                response.KeepAlive = false;
                try
                {
                    string json;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }
                    var query = (Query)JsonConvert.DeserializeObject(json, FeatureFacadeBase.JsonSettings);
                    var email = (context.Request.Headers["Authorization"] ?? string.Empty).Replace("Bearer ", string.Empty).Trim();

                    QueryResult result;
                    lock (_sync)
                    {
                        result = _handlers[query.Command](GetOrCreateUser(email), query);
                    }
                    if (result != null)
                    {
                        result.Id = Guid.NewGuid();
                        result.Command = query.Command;
                        result.ServiceVersion = Version;
                        var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result, FeatureFacadeBase.JsonSettings));
                        response.ContentType = "application/json";
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                    response.StatusCode = 500;
                }
            }
        }

        private User GetOrCreateUser(string email)
        {
            User user;
            if (!_usersByEmail.TryGetValue(email, out user))
            {
                var now = DateTime.UtcNow.Ticks;
                user = new User(Guid.NewGuid()) { Email = email, FirstName = email.Split('@')[0], CreateTimeUtcTicks = now, UpdateTimeUtcTicks = now };
                _usersByEmail.Add(email, user);
            }
            return user;
        }

        private static T Fail<T>(T result, int errorCode, string errorMessage) where T : QueryResult
        {
            result.Success = false;
            result.ErrorResult = new ErrorResult(Guid.NewGuid()) { ErrorCode = errorCode, ErrorMessage = errorMessage };
            return result;
        }

        private QueryResult StartUserSession(User user, Query query)
        {
            var sessionId = Guid.NewGuid().ToString();
            _sessions.Add(sessionId, user.Id);
            var result = new UserSessionStartQueryResult
            {
                User = user,
                ClientTimeoutSecondsByCommand = _handlers.Keys.ToDictionary(command => command, command => ClientTimeoutSeconds)
            };
            result.Parameters["SessionId"] = sessionId;
            return result;
        }

        /// <summary>
        /// Ends the sessions of the user; a one-way message, so nothing is answered.
        /// </summary>
        private QueryResult EndUserSession(User user, Query query)
        {
            foreach (var sessionId in _sessions.Where(session => session.Value == user.Id).Select(session => session.Key).ToList())
            {
                _sessions.Remove(sessionId);
            }
            return null;
        }
    }
}
