// Stand-in for the PubNub C# SDK, PubnubApi (not served here): the chat's channels are kept in this process,
// their messages also in the file of the setting pubnubHistoryFile (relative to the web root), read at first use.
// Publish stores a message (as JSON) under a timetoken and hands it to the listeners of the Pubnub
// instances subscribed to that channel; History returns the last messages of a channel; DeleteMessages
// removes messages in a timetoken range. Channels are separate per subscribe key, as with the real
// service. Own small code, written from the portal's callers.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PubnubApi
{
    public enum PNLogVerbosity { NONE, BODY }

    public class PNConfiguration
    {
        /// <summary>
        /// In this stub only SubscribeKey is read, to keep channels apart. PublishKey, SecretKey,
        /// LogVerbosity and Uuid are ignored, while the PubNub SDK sends its keys and Uuid with its
        /// requests and logs according to LogVerbosity.
        /// </summary>
        public string PublishKey { get; set; }
        public string SubscribeKey { get; set; }
        public string SecretKey { get; set; }
        public PNLogVerbosity LogVerbosity { get; set; }
        public string Uuid { get; set; }
    }

    public enum PNStatusCategory
    {
        /// <summary>
        /// The stub has only these four categories; the PubNub SDK has more, such as
        /// PNTimeoutCategory and PNNetworkIssuesCategory.
        /// </summary>
        PNUnknownCategory,
        PNAcknowledgmentCategory,
        PNConnectedCategory,
        PNBadRequestCategory,
    }

    public class PNStatus
    {
        public PNStatusCategory Category { get; set; }
        public bool Error { get; set; }
        public int StatusCode { get; set; }

        internal static PNStatus Ok(PNStatusCategory category) { return new PNStatus { Category = category, StatusCode = 200 }; }
        internal static PNStatus BadRequest() { return new PNStatus { Category = PNStatusCategory.PNBadRequestCategory, Error = true, StatusCode = 400 }; }
    }

    public class PNResult<T>
    {
        public T Result { get; set; }
        public PNStatus Status { get; set; }
    }

    public class PNHistoryItemResult
    {
        public long Timetoken { get; set; }
        /// <summary>The message as JSON (a JToken).</summary>
        public object Entry { get; set; }
    }

    public class PNHistoryResult
    {
        public List<PNHistoryItemResult> Messages { get; set; } = new List<PNHistoryItemResult>();
    }

    public class PNDeleteMessageResult { }

    public class PNPublishResult
    {
        public long Timetoken { get; set; }
    }

    public class PNMessageResult<T>
    {
        public T Message { get; set; }
        public string Channel { get; set; }
    }

    public class PNPresenceEventResult { }

    public class SubscribeCallbackExt
    {
        internal readonly Action<Pubnub, PNMessageResult<object>> OnMessage;
        internal readonly Action<Pubnub, PNPresenceEventResult> OnPresence;
        internal readonly Action<Pubnub, PNStatus> OnStatus;

        public SubscribeCallbackExt(Action<Pubnub, PNMessageResult<object>> message,
                                    Action<Pubnub, PNPresenceEventResult> presence,
                                    Action<Pubnub, PNStatus> status)
        {
            OnMessage = message;
            OnPresence = presence;
            OnStatus = status;
        }
    }

    public class PNPublishResultExt
    {
        internal readonly Action<PNPublishResult, PNStatus> Callback;

        public PNPublishResultExt(Action<PNPublishResult, PNStatus> callback) { Callback = callback; }
    }

    public class NewtonsoftJsonLibrary
    {
        public T DeserializeToObject<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
    }

    public class Pubnub
    {
        private readonly PNConfiguration _config;
        // Guarded by ChannelStore.Sync.
        private readonly HashSet<string> _channels = new HashSet<string>();
        private readonly List<SubscribeCallbackExt> _listeners = new List<SubscribeCallbackExt>();

        public Pubnub(PNConfiguration config)
        {
            _config = config ?? new PNConfiguration();
            JsonPluggableLibrary = new NewtonsoftJsonLibrary();
        }

        public NewtonsoftJsonLibrary JsonPluggableLibrary { get; private set; }

        internal string KeyOf(string channel) { return (_config.SubscribeKey ?? "") + "/" + channel; }

        public SubscribeOperation<T> Subscribe<T>() { return new SubscribeOperation<T>(this); }
        public PublishOperation Publish() { return new PublishOperation(this); }
        public HistoryOperation History() { return new HistoryOperation(this); }
        public DeleteMessageOperation DeleteMessages() { return new DeleteMessageOperation(this); }

        /// <summary>Registers the listener; if this instance is already subscribed it is told at once that it is connected.</summary>
        public bool AddListener(SubscribeCallbackExt listener)
        {
            if (listener == null) return false;
            bool subscribed;
            lock (ChannelStore.Sync)
            {
                _listeners.Add(listener);
                subscribed = _channels.Count > 0;
            }
            if (subscribed) Notify(() => listener.OnStatus?.Invoke(this, PNStatus.Ok(PNStatusCategory.PNConnectedCategory)));
            return true;
        }

        internal void SubscribeTo(string[] channels)
        {
            List<SubscribeCallbackExt> listeners;
            bool added = false;
            lock (ChannelStore.Sync)
            {
                foreach (string channel in channels.Where(c => !string.IsNullOrEmpty(c)))
                {
                    if (_channels.Add(channel))
                    {
                        ChannelStore.AddSubscriber(KeyOf(channel), this);
                        added = true;
                    }
                }
                listeners = _listeners.ToList();
            }
            if (!added) return;
            // Here the listeners hear PNConnectedCategory synchronously, before Execute returns
            // and on the caller's thread. The PubNub SDK reports it later and asynchronously, once
            // its subscribe request has succeeded.
            foreach (var listener in listeners)
                Notify(() => listener.OnStatus?.Invoke(this, PNStatus.Ok(PNStatusCategory.PNConnectedCategory)));
        }

        internal void Deliver(string channel, JToken message)
        {
            List<SubscribeCallbackExt> listeners;
            lock (ChannelStore.Sync) listeners = _listeners.ToList();
            foreach (var listener in listeners)
            {
                var result = new PNMessageResult<object> { Channel = channel, Message = message.DeepClone() };
                Notify(() => listener.OnMessage?.Invoke(this, result));
            }
        }

        /// <summary>Leaves every channel and drops the listeners.</summary>
        public void Destroy()
        {
            lock (ChannelStore.Sync)
            {
                foreach (string channel in _channels) ChannelStore.RemoveSubscriber(KeyOf(channel), this);
                _channels.Clear();
                _listeners.Clear();
            }
        }

        internal bool IsSubscribed(string channel)
        {
            lock (ChannelStore.Sync) return _channels.Contains(channel);
        }

        /// <summary>A failing listener must not stop the others, as with callbacks of a network client.</summary>
        private static void Notify(Action callback)
        {
            try { callback(); }
            catch (Exception ex) { System.Diagnostics.Trace.TraceError("PubnubApi listener failed: " + ex); }
        }
    }

    public class SubscribeOperation<T>
    {
        private readonly Pubnub _pubnub;
        private string[] _channels = new string[0];

        internal SubscribeOperation(Pubnub pubnub) { _pubnub = pubnub; }

        public SubscribeOperation<T> Channels(string[] channels) { _channels = channels ?? new string[0]; return this; }

        public void Execute() { _pubnub.SubscribeTo(_channels); }
    }

    public class PublishOperation
    {
        private readonly Pubnub _pubnub;
        private string _channel;
        private object _message;

        internal PublishOperation(Pubnub pubnub) { _pubnub = pubnub; }

        public PublishOperation Channel(string channel) { _channel = channel; return this; }
        public PublishOperation Message(object message) { _message = message; return this; }

        /// <summary>
        /// The callback runs synchronously before Execute returns, and subscribers' OnMessage runs
        /// inside this call too. In the PubNub SDK, publish is a network request and the callback
        /// comes asynchronously when it completes.
        /// </summary>
        public void Execute(PNPublishResultExt callback)
        {
            PNPublishResult result = null;
            PNStatus status;
            if (string.IsNullOrEmpty(_channel) || _message == null)
            {
                status = PNStatus.BadRequest();
            }
            else
            {
                JToken message = _message as JToken ?? JToken.FromObject(_message);
                long timetoken = ChannelStore.Append(_pubnub.KeyOf(_channel), message.DeepClone());
                foreach (Pubnub subscriber in ChannelStore.Subscribers(_pubnub.KeyOf(_channel)))
                    if (subscriber.IsSubscribed(_channel)) subscriber.Deliver(_channel, message);
                result = new PNPublishResult { Timetoken = timetoken };
                status = PNStatus.Ok(PNStatusCategory.PNAcknowledgmentCategory);
            }
            callback?.Callback?.Invoke(result, status);
        }
    }

    public class HistoryOperation
    {
        private readonly Pubnub _pubnub;
        private string _channel;
        private int _count = 100;

        internal HistoryOperation(Pubnub pubnub) { _pubnub = pubnub; }

        public HistoryOperation Channel(string channel) { _channel = channel; return this; }
        public HistoryOperation Count(int count) { _count = count; return this; }

        /// <summary>The last Count messages of the channel, oldest first.</summary>
        public Task<PNResult<PNHistoryResult>> ExecuteAsync()
        {
            if (string.IsNullOrEmpty(_channel))
                return Task.FromResult(new PNResult<PNHistoryResult> { Status = PNStatus.BadRequest() });
            // No upper bound applies, so Count(500) returns up to 500 messages. PubNub history
            // returns at most 100 messages per call, whatever count is asked.
            var items = ChannelStore.Last(_pubnub.KeyOf(_channel), Math.Max(0, _count));
            var result = new PNHistoryResult
            {
                Messages = items.Select(m => new PNHistoryItemResult { Timetoken = m.Key, Entry = m.Value.DeepClone() }).ToList()
            };
            return Task.FromResult(new PNResult<PNHistoryResult> { Result = result, Status = PNStatus.Ok(PNStatusCategory.PNAcknowledgmentCategory) });
        }
    }

    public class DeleteMessageOperation
    {
        private readonly Pubnub _pubnub;
        private string _channel;
        private long? _start;
        private long? _end;

        internal DeleteMessageOperation(Pubnub pubnub) { _pubnub = pubnub; }

        public DeleteMessageOperation Channel(string channel) { _channel = channel; return this; }
        public DeleteMessageOperation Start(long timetoken) { _start = timetoken; return this; }
        public DeleteMessageOperation End(long timetoken) { _end = timetoken; return this; }

        /// <summary>Removes the messages whose timetoken lies after Start and up to End (Start excluded, End included); no bound means open.</summary>
        public Task<PNResult<PNDeleteMessageResult>> ExecuteAsync()
        {
            if (string.IsNullOrEmpty(_channel))
                return Task.FromResult(new PNResult<PNDeleteMessageResult> { Status = PNStatus.BadRequest() });
            ChannelStore.Remove(_pubnub.KeyOf(_channel), _start ?? long.MinValue, _end ?? long.MaxValue);
            return Task.FromResult(new PNResult<PNDeleteMessageResult>
            {
                Result = new PNDeleteMessageResult(),
                Status = PNStatus.Ok(PNStatusCategory.PNAcknowledgmentCategory)
            });
        }
    }

    /// <summary>The process-wide channels: stored messages and subscribed instances (held weakly).</summary>
    internal static class ChannelStore
    {
        internal static readonly object Sync = new object();
        private static Dictionary<string, List<KeyValuePair<long, JToken>>> _messages;
        private static readonly Dictionary<string, List<WeakReference<Pubnub>>> Subscribed = new Dictionary<string, List<WeakReference<Pubnub>>>();
        private static readonly long EpochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
        private static long _lastTimetoken;

        /// <summary>The file of the setting pubnubHistoryFile, relative to the web root; null when it is not set.</summary>
        private static readonly string StoreFile = FilePath();

        private static string FilePath()
        {
            string file = ConfigurationManager.AppSettings["pubnubHistoryFile"];
            return string.IsNullOrEmpty(file) ? null : Path.GetFullPath(Path.Combine(System.Web.HttpRuntime.AppDomainAppPath ?? "", file));
        }

        /// <summary>The stored messages by channel; read from the file at first use (guarded by Sync).</summary>
        private static Dictionary<string, List<KeyValuePair<long, JToken>>> Messages
        {
            get
            {
                if (_messages != null) return _messages;
                _messages = new Dictionary<string, List<KeyValuePair<long, JToken>>>();
                if (StoreFile == null || !File.Exists(StoreFile)) return _messages;
                foreach (var channel in JObject.Parse(File.ReadAllText(StoreFile)).Properties())
                    _messages[channel.Name] = channel.Value.Select(m => new KeyValuePair<long, JToken>((long)m["t"], m["m"])).ToList();
                _lastTimetoken = _messages.Values.SelectMany(l => l).Select(m => m.Key).DefaultIfEmpty().Max();
                return _messages;
            }
        }

        private static void Save()
        {
            if (StoreFile == null) return;
            var store = new JObject();
            foreach (var channel in _messages)
                store[channel.Key] = new JArray(channel.Value.Select(m => new JObject { ["t"] = m.Key, ["m"] = m.Value }));
            File.WriteAllText(StoreFile, store.ToString(Formatting.None));
        }

        /// <summary>Stores the message; its timetoken counts 100 ns units since 1970 and grows strictly.</summary>
        public static long Append(string key, JToken message)
        {
            lock (Sync)
            {
                List<KeyValuePair<long, JToken>> list;
                if (!Messages.TryGetValue(key, out list)) Messages[key] = list = new List<KeyValuePair<long, JToken>>();
                long timetoken = Math.Max(DateTime.UtcNow.Ticks - EpochTicks, _lastTimetoken + 1);
                _lastTimetoken = timetoken;
                list.Add(new KeyValuePair<long, JToken>(timetoken, message));
                Save();
                return timetoken;
            }
        }

        public static List<KeyValuePair<long, JToken>> Last(string key, int count)
        {
            lock (Sync)
            {
                List<KeyValuePair<long, JToken>> list;
                if (!Messages.TryGetValue(key, out list)) return new List<KeyValuePair<long, JToken>>();
                return list.Skip(Math.Max(0, list.Count - count)).ToList();
            }
        }

        public static void Remove(string key, long low, long high)
        {
            lock (Sync)
            {
                List<KeyValuePair<long, JToken>> list;
                if (Messages.TryGetValue(key, out list)) list.RemoveAll(m => m.Key > low && m.Key <= high);
                Save();
            }
        }

        public static void AddSubscriber(string key, Pubnub pubnub)
        {
            lock (Sync)
            {
                List<WeakReference<Pubnub>> list;
                if (!Subscribed.TryGetValue(key, out list)) Subscribed[key] = list = new List<WeakReference<Pubnub>>();
                list.Add(new WeakReference<Pubnub>(pubnub));
            }
        }

        public static void RemoveSubscriber(string key, Pubnub pubnub)
        {
            lock (Sync)
            {
                List<WeakReference<Pubnub>> list;
                if (Subscribed.TryGetValue(key, out list)) list.RemoveAll(w => { Pubnub p; return !w.TryGetTarget(out p) || p == pubnub; });
            }
        }

        /// <summary>The live subscribers of a channel; collected instances are dropped.</summary>
        public static List<Pubnub> Subscribers(string key)
        {
            lock (Sync)
            {
                var live = new List<Pubnub>();
                List<WeakReference<Pubnub>> list;
                if (!Subscribed.TryGetValue(key, out list)) return live;
                list.RemoveAll(w => { Pubnub p; if (!w.TryGetTarget(out p)) return true; live.Add(p); return false; });
                return live;
            }
        }
    }
}
