using System;
using System.IO;
using System.Net.Http;
using StandIn;

namespace SyteTra.Tests
{
    /// <summary>
    /// Starts an app on the stand-in phone with a clean data folder, against the local server
    /// (started once for the run and reseeded for each app start; a test may stop it).
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        private static Servers.RunningServer _server;
        private static Servers.RunningServer Server => _server ??= Servers.LocalServer.Start();
        private static readonly HttpClient Http = new HttpClient();

        public StandInPhone Phone { get; } = new StandInPhone();
        public string Screen { get; private set; }

        public AppRun(string app, bool online = true, string link = null)
        {
            var url = Server.Url;
            Http.PostAsync(url + "/admin/reset", null).Result.EnsureSuccessStatusCode();
            var folder = Path.Combine(Path.GetTempPath(), "sytetra-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("SYTETRA_DATA", folder);
            PhoneState.Phone.IsConnected = online;
            PhoneState.Phone.SetPosition(37.5407, -77.4360);
            Screen = Phone.Start(app, link);
        }

        /// <summary>Runs stand-in phone commands in order; returns the screen after the last one.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
                Screen = Phone.Do(command);
            return Screen;
        }

        public static string ServerUrl => Server.Url;

        /// <summary>The server goes away (as when unreachable); the next use starts it again, seeded anew.</summary>
        public static void StopServer()
        {
            _server?.Stop();
            _server = null;
        }

        public static void PostToServer(string path, string json) =>
            Http.PostAsync(ServerUrl + path, new StringContent(json ?? "")).Result.EnsureSuccessStatusCode();

        public void Dispose()
        {
            Phone.Dispose();
            PhoneState.Phone.IsConnected = true;
        }
    }
}
