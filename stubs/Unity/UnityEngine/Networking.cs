// Stand-in for the Unity engine (not Unity's code): UnityWebRequest doing real HTTP with HttpClient, written from Unity's documented behaviour.
// Setting: the environment variable UNITY_HOST_MAP sends named hosts to this machine, as a hosts entry would, e.g.
//   UNITY_HOST_MAP="www.googleapis.com=127.0.0.1:5080;other.example.com=127.0.0.1:5081"
// makes a request to https://www.googleapis.com/drive/v3/files?q=... go to http://127.0.0.1:5080/drive/v3/files?q=...
// (scheme http, same path and query). Hosts not named, or no setting, go where the URL says.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan }; // Unity's default timeout: none
        // Sent requests; the player loop completes them once their response is in (CompleteFinished).
        static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();

        readonly string url;
        string verb;
        readonly List<(string name, string value)> headers = new List<(string, string)>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;
        Task<(long code, byte[] body, string error)> task;

        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        UnityWebRequest(string url, string method, DownloadHandler handler) { this.url = url; verb = method; downloadHandler = handler; }

        // As in Unity, a request made with this constructor has no download or upload handler until one is set.
        public UnityWebRequest(string url, string method) : this(url, method, null) { }

        public string method
        {
            get => verb;
            set { if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be changed"); verb = value; }
        }

        public void SetRequestHeader(string name, string value)
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its headers cannot be changed");
            headers.RemoveAll(h => string.Equals(h.name, name, StringComparison.OrdinalIgnoreCase));
            headers.Add((name, value));
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandler());

        // A POST of the form text as application/x-www-form-urlencoded.
        public static UnityWebRequest PostWwwForm(string uri, string form)
        {
            var request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer());
            if (!string.IsNullOrEmpty(form)) request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(form));
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return request;
        }
        internal static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            operation = new UnityWebRequestAsyncOperation();
            var target = Map(new Uri(url));
            task = Task.Run(() => Fetch(target, cancel.Token)); // off the main thread's context: the loop may wait for it
            inFlight.Add(this);
            return operation;
        }

        // The UNITY_HOST_MAP setting (see the top of the file).
        static Uri Map(Uri uri)
        {
            foreach (var entry in (Environment.GetEnvironmentVariable("UNITY_HOST_MAP") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = entry.Split('=', 2);
                if (pair.Length == 2 && string.Equals(pair[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    return new Uri("http://" + pair[1].Trim() + uri.PathAndQuery);
            }
            return uri;
        }

        async Task<(long, byte[], string)> Fetch(Uri target, CancellationToken token)
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(verb), target);
                if (uploadHandler?.data != null) message.Content = new ByteArrayContent(uploadHandler.data);
                // Content-Type describes the body: without one there is nothing for it to describe.
                foreach (var (name, value) in headers)
                    if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) message.Content?.Headers.TryAddWithoutValidation(name, value);
                    else message.Headers.TryAddWithoutValidation(name, value);
                using var response = await client.SendAsync(message, token);
                byte[] body = await response.Content.ReadAsByteArrayAsync(token);
                int code = (int)response.StatusCode;
                return (code, body, code >= 400 ? $"HTTP/{response.Version} {code} {response.ReasonPhrase}" : null);
            }
            catch (OperationCanceledException) { return (0, null, "Request aborted"); }
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError) { return (0, null, "Cannot resolve destination host"); }
            catch (Exception) { return (0, null, "Cannot connect to destination host"); }
        }

        // Called by the player loop once a frame: finishes the requests whose response is in, on the main thread. The loop runs
        // game time faster than real time, so it first waits (up to 10 s of real time) for the answers in flight: a request
        // sent in one frame is answered in the next, and a run takes the same game time however fast this machine answers.
        internal static void CompleteFinished()
        {
            if (inFlight.Count > 0) Task.WaitAll(inFlight.Select(request => (Task)request.task).ToArray(), TimeSpan.FromSeconds(10));
            foreach (var request in inFlight.ToArray())
            {
                if (!request.task.IsCompleted) continue;
                inFlight.Remove(request);
                request.Finish(request.task.Result);
            }
        }

        void Finish((long code, byte[] body, string error) response)
        {
            responseCode = response.code;
            error = response.error;
            result = error == null ? Result.Success : responseCode == 0 ? Result.ConnectionError : Result.ProtocolError;
            if (response.body != null && downloadHandler != null)
            {
                string failure = downloadHandler.Receive(response.body, result == Result.Success);
                if (failure != null && result == Result.Success) { result = Result.DataProcessingError; error = failure; }
            }
            operation.Complete();
        }

        // Aborts the request if it is still in flight.
        public void Dispose() => cancel.Cancel();
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal DownloadHandler() { }

        // Takes the response body; returns an error text if the handler could not process it.
        internal virtual string Receive(byte[] body, bool success) { data = body; return null; }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D texture;

        internal override string Receive(byte[] body, bool success)
        {
            base.Receive(body, success);
            if (!success) return null;
            var decoded = new Texture2D(2, 2);
            if (!decoded.LoadImage(body)) return "Failed to decode texture";
            texture = decoded;
            return null;
        }

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => UnityWebRequest.GetTexture(uri);
    }
}
