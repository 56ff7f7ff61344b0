// Starts the local replacement server of the remote services: dotnet run --project stubs/Servers [url]
using System;
using Microsoft.Extensions.Hosting;
using Servers;

var url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SYTETRA_SERVER") ?? "http://127.0.0.1:5080";
using var server = LocalServer.Start(url);
Console.WriteLine("Local replacement server listening on " + server.Url + " (Ctrl+C stops it)");
server.App.WaitForShutdown();
