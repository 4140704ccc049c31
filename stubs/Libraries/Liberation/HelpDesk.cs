// Stand-in for the maker's Liberation.HelpDesk library: the members the tool calls, over the Zendesk REST API.
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Liberation.HelpDesk
{
    public interface IHelpDesk
    {
        /// <summary>
        /// Uploads a file and returns the token that a ticket attaches it by.
        /// </summary>
        Task<string> UploadAsync(string fileName, Stream content, CancellationToken token);

        /// <summary>
        /// Opens a ticket with the uploads and returns its number.
        /// </summary>
        Task<int> CreateTicketAsync(string subject, string text, IEnumerable<string> uploadTokens, CancellationToken token);
    }

    public interface IHelpDeskClient
    {
        Task<int> SendReportAsync(string reportPath, CancellationToken token);
    }

    public class HelpDeskClient : IHelpDeskClient
    {
        private readonly IHelpDesk _helpDesk;

        public HelpDeskClient(IHelpDesk helpDesk) => _helpDesk = helpDesk;

        /// <summary>
        /// Uploads the report, opens a ticket with it and returns the ticket's number.
        /// </summary>
        public async Task<int> SendReportAsync(string reportPath, CancellationToken token)
        {
            string fileName = Path.GetFileName(reportPath);
            using var report = File.OpenRead(reportPath);
            string upload = await _helpDesk.UploadAsync(fileName, report, token);
            return await _helpDesk.CreateTicketAsync("Diagnostics report", fileName, new[] { upload }, token);
        }
    }
}

namespace Liberation.HelpDesk.Zendesk
{
    public class ZendeskApi : IHelpDesk
    {
        private readonly HttpClient _client;

        public ZendeskApi(HttpClient client) => _client = client;

        public async Task<string> UploadAsync(string fileName, Stream content, CancellationToken token)
        {
            var answer = await PostAsync($"uploads.json?filename={System.Uri.EscapeDataString(fileName)}", new StreamContent(content) { Headers = { ContentType = new MediaTypeHeaderValue("application/binary") } }, token);
            return (string)answer["upload"]!["token"];
        }

        public async Task<int> CreateTicketAsync(string subject, string text, IEnumerable<string> uploadTokens, CancellationToken token)
        {
            var request = new { request = new { subject, comment = new { body = text, uploads = uploadTokens } } };
            var answer = await PostAsync(
                "requests.json",
                new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"),
                token);
            return (int)answer["request"]!["id"];
        }

        private async Task<JObject> PostAsync(string path, HttpContent content, CancellationToken token)
        {
            using var response = await _client.PostAsync(path, content, token);
            response.EnsureSuccessStatusCode();
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
