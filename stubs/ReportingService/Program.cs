// Stand-in for the maker's reporting service: answers health and stores each report and metrics packet as a JSON file.
using System;
using System.IO;
using System.Net;
using System.Text;
using Calnovik.Shared.Reporting;
using Newtonsoft.Json;

namespace ReportingService
{
    /// <summary>
    /// Usage: ReportingService PORT FOLDER. Listens on http://127.0.0.1:PORT/ until Ctrl+C:
    /// GET health → 200; POST report / POST metrics → read with 003's converters, written to FOLDER.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("Usage: ReportingService PORT FOLDER");
                return 2;
            }

            string folder = Directory.CreateDirectory(args[1]).FullName;
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                listener.Stop();
            };
            Console.WriteLine($"Listening on http://127.0.0.1:{port}/, storing into {folder}");

            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    break;
                }

                Handle(context, folder);
            }

            return 0;
        }

        private static void Handle(HttpListenerContext context, string folder)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/');
            int status;
            try
            {
                if (request.HttpMethod == "GET" && path == "health")
                {
                    status = 200;
                }
                else if (request.HttpMethod == "POST" && (path == "report" || path == "metrics"))
                {
                    string json;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }

                    object value = path == "report"
                        ? JsonConvert.DeserializeObject<FeedbackReportBase>(json)
                        : JsonConvert.DeserializeObject<MetricsPacket>(json);
                    string file = Path.Combine(folder, $"{path}-{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.json");
                    File.WriteAllText(file, JsonConvert.SerializeObject(value, Formatting.Indented));
                    Console.WriteLine($"Stored {value.GetType().Name} in {file}");
                    status = 200;
                }
                else
                {
                    status = 404;
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentException)
            {
                Console.Error.WriteLine($"Bad {path}: {ex.Message}");
                status = 400;
            }

            context.Response.StatusCode = status;
            context.Response.Close();
        }
    }
}
