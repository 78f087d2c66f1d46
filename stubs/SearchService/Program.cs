// Stand-in for the retired search web service that GSearch calls. It is not that service: it
// answers the same JSON protocol from the small data file beside it (data.json), so that the
// library and the window can be run and tested. Start: SearchService http://127.0.0.1:8089/
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace SearchService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string prefix = 0 < args.Length ? args[0] : "http://127.0.0.1:8089/";
            Start(prefix);
            Console.WriteLine("Search service stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts serving on the prefix (for example http://127.0.0.1:8089/) on a background
        /// thread; stopping the returned listener ends it.
        /// </summary>
        public static HttpListener Start(string prefix)
        {
            JsonObject data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Thread thread = new Thread(() => Serve(listener, data));
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        static void Serve(HttpListener listener, JsonObject data)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                Answer(context, data);
            }
        }

        static void Answer(HttpListenerContext context, JsonObject data)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            Console.WriteLine(request.RawUrl);
            // The kind is the last segment of the path: web, images, video, books, local, blogs,
            // patent or news.
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string kind = path.Substring(path.LastIndexOf('/') + 1);
            if (!data.ContainsKey(kind))
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            byte[] body = Encoding.UTF8.GetBytes(Search(kind, data[kind].AsArray(), request.QueryString).ToJsonString());
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        static JsonObject Search(string kind, JsonArray items, NameValueCollection query)
        {
            string terms = query["q"];
            if (String.IsNullOrEmpty(terms))
            {
                // A news search may go without terms when it names a location, a quoted person
                // or a topic; it then matches on the location's words.
                if ("news" != kind || (String.IsNullOrEmpty(query["geo"]) && String.IsNullOrEmpty(query["qsid"]) && String.IsNullOrEmpty(query["topic"])))
                {
                    JsonObject refused = new JsonObject();
                    refused["responseData"] = null;
                    refused["responseDetails"] = "invalid query";
                    refused["responseStatus"] = 400;
                    return refused;
                }
                terms = query["geo"] ?? "";
            }
            string[] words = terms.ToLowerInvariant().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            List<JsonNode> matches = items.Where(item =>
            {
                string text = Text(item);
                return words.All(word => text.Contains(word));
            }).ToList();

            int size = "large" == query["rsz"] ? 8 : 4;
            int start;
            Int32.TryParse(query["start"], out start);
            JsonArray results = new JsonArray(matches.Skip(start).Take(size).Select(item => item.DeepClone()).ToArray());
            JsonArray pages = new JsonArray();
            for (int i = 0; i * size < matches.Count; i++)
            {
                JsonObject page = new JsonObject();
                page["start"] = (i * size).ToString();
                page["label"] = i + 1;
                pages.Add(page);
            }
            JsonObject cursor = new JsonObject();
            cursor["pages"] = pages;
            cursor["estimatedResultCount"] = matches.Count.ToString();
            cursor["currentPageIndex"] = start / size;
            JsonObject responseData = new JsonObject();
            responseData["results"] = results;
            responseData["cursor"] = cursor;
            JsonObject reply = new JsonObject();
            reply["responseData"] = responseData;
            reply["responseDetails"] = null;
            reply["responseStatus"] = 200;
            return reply;
        }

        static string Text(JsonNode item)
        {
            return String.Join(" ", item.AsObject().Select(member => member.Value.ToString())).ToLowerInvariant();
        }
    }
}
