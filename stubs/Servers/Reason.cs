// Stands in for the servers' status answers: a status code with the reason phrase the app reads.
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

namespace Servers
{
    /// <summary>
    /// Answers with a status code, a custom reason phrase and no body.
    /// </summary>
    public class Reason : IResult
    {
        private readonly int _status;
        private readonly string _phrase;

        public Reason(int status, string phrase)
        {
            _status = status;
            _phrase = phrase;
        }

        public Task ExecuteAsync(HttpContext httpContext)
        {
            httpContext.Response.StatusCode = _status;
            httpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase = _phrase;
            return Task.CompletedTask;
        }
    }
}
