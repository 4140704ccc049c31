// Stand-in for the help desk server: the two Zendesk REST calls the tool makes, on this machine.
// It stores each upload under its folder and answers its token, refuses a ticket whose upload
// token it doesn't hold, and numbers the tickets it keeps in order.
// Usage: HelpDeskServer [url, default http://localhost:8765/api/v2/] [folder, default ./helpdesk]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace HelpDeskServer
{
    public class HelpDeskServer
    {
        private readonly HttpListener _listener = new();
        private readonly string _folder;
        private readonly object _lock = new();

        public HelpDeskServer(string url, string folder)
        {
            _listener.Prefixes.Add(url);
            _folder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "uploads"));
            Directory.CreateDirectory(Path.Combine(folder, "tickets"));
        }

        public static void Main(string[] args)
        {
            var server = new HelpDeskServer(
                args.ElementAtOrDefault(0) ?? "http://localhost:8765/api/v2/",
                args.ElementAtOrDefault(1) ?? "helpdesk");
            server.Start();
            Console.WriteLine("Help desk stand-in running; press Enter to stop.");
            Console.ReadLine();
            server.Stop();
        }

        public string UploadsFolder => Path.Combine(_folder, "uploads");

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    lock (_lock)
                    {
                        Answer(context);
                    }
                }
            });
        }

        public void Stop() => _listener.Close();

        private void Answer(HttpListenerContext context)
        {
            // Routes on the last path segment only and ignores the HTTP method, so any request to
            // requests.json creates a ticket, while Zendesk answers GET on requests.json with a
            // list of requests.
            var (status, body) = context.Request.Url.AbsolutePath.Split('/').Last() switch
            {
                "uploads.json" => Upload(context.Request),
                "requests.json" => CreateTicket(context.Request),
                _ => (404, new JObject())
            };
            byte[] answer = Encoding.UTF8.GetBytes(body.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        private (int, JObject) Upload(HttpListenerRequest request)
        {
            string token = Guid.NewGuid().ToString("N");
            string folder = Directory.CreateDirectory(Path.Combine(UploadsFolder, token)).FullName;
            using (var file = File.Create(Path.Combine(folder, Path.GetFileName(request.QueryString["filename"]))))
            {
                request.InputStream.CopyTo(file);
            }

            // Only the token comes back; Zendesk's upload answer also carries the attachment
            // details.
            return (201, new JObject { ["upload"] = new JObject { ["token"] = token } });
        }

        private (int, JObject) CreateTicket(HttpListenerRequest request)
        {
            var ticket = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
            var uploads = ticket["request"]?["comment"]?["uploads"]?.Values<string>() ?? Enumerable.Empty<string>();
            if (uploads.Any(token => !Directory.Exists(Path.Combine(UploadsFolder, Path.GetFileName(token)))))
            {
                return (422, new JObject { ["error"] = "Unknown upload token" });
            }

            string tickets = Path.Combine(_folder, "tickets");
            int number = Directory.GetFiles(tickets).Length + 1;
            File.WriteAllText(Path.Combine(tickets, $"{number}.json"), ticket.ToString());
            return (201, new JObject { ["request"] = new JObject { ["id"] = number } });
        }
    }
}
