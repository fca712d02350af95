/*
 * Sets default settings, moves the working directory to the application folder, loads stored
 * settings and then runs the host as a Windows service with the file watcher, the simulator in
 * Development, and the Razor Pages site.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TalteTor.Pages.Models;
using TalteTor.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace TalteTor
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
           
            SetariStrings.CodCasaMarcat = "Jalnofen_Telmemex";
            SetariStrings.User = "1";
            SetariStrings.Parola = "0";
            SetariStrings.LinieComanda = "0;1;0;1;";
            SetariStrings.FolderCasaMarcat = @"C:\SuccesDrv";
            SetariStrings.NumeFisierSetari = "ZalvilorSetari.txt";
            SetariStrings.UrlZalvilorToRedirect = "https://cash-register-hub.example/CasaMarcat/UpdateStateFromLocal";
            SetariStrings.PrefixNumeFisierCasaMarcat = "ONLINE_";
            SetariStrings.PrefixNumeFisierEroare = "ERROR_";
            SetariStrings.SubfolderHistory = "History";
            SetariStrings.PrefixNumeFisierLog = "Log_";

            // Relative paths and GetCurrentDirectory, used for the log folder, then resolve
            // against the application folder rather than wherever the process was launched.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            SetariManagement sMgn = new SetariManagement();
            // This must run before the host is built, because the watcher service reads the folder
            // settings once when it is constructed.
            sMgn.ReadSetari();

            await CreateHostBuilder(args).Build().RunAsync();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
            => Host.CreateDefaultBuilder(args)
            .UseWindowsService()
        .ConfigureServices((hostContext, services) =>
        {
            services.AddHostedService<VerificaFisiereWinService>();
            if (hostContext.HostingEnvironment.IsDevelopment())
                services.AddHostedService<ServiceB>();
        })
        .ConfigureWebHostDefaults(webBuilder =>
        {
            // customize web host configuration
            webBuilder.UseStartup<Startup>();
        });
    }
}
