// Stand-in for the vendor's update service that UpdateChecker posts the launch details to. It
// listens on 127.0.0.1 and answers each POST with JSON worked out from the posted app_version and
// its own settings:
//   UpdateService [--port 8765] [--latest 2.0.0] [--mandatory] [--download-url URL] [--message TEXT]
// update_available is true when the posted version is older than --latest; with no --latest it
// never reports an update.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

Dictionary<string, string> settings = new Dictionary<string, string> { ["--port"] = "8765", ["--latest"] = "", ["--download-url"] = "", ["--message"] = "" };
bool mandatory = false;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--mandatory")
        mandatory = true;
    else
        settings[args[i]] = args[++i];
}

HttpListener listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + settings["--port"] + "/");
listener.Start();
Console.WriteLine("Update service stand-in listening on http://127.0.0.1:" + settings["--port"] + "/");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    string posted = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
    string appVersion = "";
    try
    {
        JsonElement launch = JsonDocument.Parse(posted).RootElement;
        if (launch.TryGetProperty("app_version", out JsonElement value))
            appVersion = value.GetString();
    }
    catch (JsonException)
    {
    }

    bool older = Version.TryParse(appVersion, out Version running)
        && Version.TryParse(settings["--latest"], out Version latest)
        && running < latest;
    string answer = JsonSerializer.Serialize(new Dictionary<string, object>
    {
        ["latest_version"] = settings["--latest"],
        ["download_url"] = settings["--download-url"],
        ["message"] = settings["--message"],
        ["update_available"] = older,
        ["mandatory"] = mandatory,
    });
    Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url + " " + posted + " -> " + answer);

    byte[] body = Encoding.UTF8.GetBytes(answer);
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(body, 0, body.Length);
    context.Response.Close();
}
