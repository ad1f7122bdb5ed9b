// Stands in for the outside servers the app talks to: the cloud sync service, the Studio sync
// service and the sign-in (OAuth) server, all on 127.0.0.1 and sharing one project store.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Servers
{
    public static class Program
    {
        /// <summary>
        /// Options: --cloud-port (5080), --signin-port (5081), --studio-port (9999),
        /// --passcode (1234), --expires-in seconds (3600), --data folder (data beside the
        /// program), --studio-project guid (the first stored project).
        /// </summary>
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// Loads the store and builds the three servers; the caller starts and stops them.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var config = builder.Configuration;
            var cloudPort = config.GetValue("cloud-port", 5080);
            var signInPort = config.GetValue("signin-port", 5081);
            var studioPort = config.GetValue("studio-port", 9999);
            var passcode = config.GetValue("passcode", "1234");
            var expiresIn = config.GetValue("expires-in", 3600);
            var dataDir = config.GetValue("data", Path.Combine(AppContext.BaseDirectory, "data"));

            var store = new ProjectStore();
            store.Load(dataDir);
            var openProject = config.GetValue("studio-project", store.Projects.First().ProjectGuid);
            var tokens = new TokenStore(expiresIn);

            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                kestrel.Listen(IPAddress.Loopback, cloudPort);
                kestrel.Listen(IPAddress.Loopback, signInPort);
                kestrel.Listen(IPAddress.Loopback, studioPort);
            });

            var app = builder.Build();
            CloudService.Map(app.MapGroup("").RequireHost("*:" + cloudPort), store, tokens);
            SignInService.Map(app.MapGroup("").RequireHost("*:" + signInPort), tokens);
            StudioService.Map(app.MapGroup("").RequireHost("*:" + studioPort), store, openProject, passcode);

            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine(
                $"cloud http://127.0.0.1:{cloudPort}  sign-in http://127.0.0.1:{signInPort}  studio http://127.0.0.1:{studioPort}  projects: {store.Projects.Count}"));
            return app;
        }
    }
}
