// Stand-in for the company backend: starts the replacement server on loopback (ELDATIA_PORT or --urls; default http://localhost:5080).
using EldaTia.Server;

var url = ServerHost.DefaultUrl;
var port = Environment.GetEnvironmentVariable("ELDATIA_PORT");
if (!string.IsNullOrEmpty(port))
    url = "http://localhost:" + port;
var i = Array.IndexOf(args, "--urls");
if (i >= 0 && i + 1 < args.Length)
    url = args[i + 1];
else if (args.FirstOrDefault(a => a.StartsWith("--urls=")) is string u)
    url = u.Substring("--urls=".Length);

var app = ServerHost.Build(url);
Console.WriteLine("EldaTia replacement server listening on " + url);
app.Run();
