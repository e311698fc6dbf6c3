extern alias api;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DALSATRA.Tests
{
    /// <summary>
    /// A fresh stand-in back end on a free loopback port, and the app started against it as the
    /// README starts it (src/Droid on the stand-in phone), used through its screen's typed commands.
    /// </summary>
    public sealed class Phone : IAsyncDisposable
    {
        readonly WebApplication _backEnd;

        public string ApiUrl { get; }

        /// <summary>The phone's language (LANG) for the app, when set.</summary>
        public string Language { get; set; }

        Phone(WebApplication backEnd)
        {
            _backEnd = backEnd;
            ApiUrl = backEnd.Urls.First().TrimEnd('/') + "/";
        }

        public static async Task<Phone> Start()
        {
            var backEnd = api::DALSATRA.Stubs.Api.BackEnd.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await backEnd.StartAsync();
            return new Phone(backEnd);
        }

        /// <summary>Starts the app with no saved session (unless keepSession), types each command,
        /// then quits; returns everything the screen showed.</summary>
        public string Use(params string[] commands) => Use(false, commands);

        public string Use(bool keepSession, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add("DALSATRA.Droid.dll");
            start.ArgumentList.Add("APIBaseAddress=" + ApiUrl);
            if (Language != null)
                start.Environment["LANG"] = Language;
            if (!keepSession)
                start.ArgumentList.Add("bearer_token=");
            using var app = Process.Start(start);
            var output = app.StandardOutput.ReadToEndAsync();
            var errors = app.StandardError.ReadToEndAsync();
            foreach (var command in commands.Append("quit"))
                app.StandardInput.WriteLine(command);
            app.StandardInput.Close();
            if (!app.WaitForExit(120_000))
                app.Kill(true);
            return output.Result + errors.Result;
        }

        /// <summary>The screen as it was printed after the last command.</summary>
        public static string Last(string transcript) => transcript.Substring(transcript.LastIndexOf("\n== ", StringComparison.Ordinal) + 1);

        public ValueTask DisposeAsync() => _backEnd.DisposeAsync();
    }
}
