// Stand-in for ModernHttpClient (native HTTP stacks for HttpClient): the managed HttpClientHandler,
// with DisableCaching asking every request for a fresh, uncached answer.
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public bool DisableCaching { get; set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (DisableCaching)
                request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
            return base.SendAsync(request, cancellationToken);
        }
    }
}
