/*
 * Hosts the application in memory for the tests. It points the SetariStrings values at a fresh
 * temporary folder and at a loopback HttpListener, and collects in Primite each JSON status the
 * program posts to that listener. The constructor must set the static SetariStrings values before
 * CreateClient or Services builds the host, because ConfigureWebHost only picks the environment
 * and moves the current directory. Tests then poll with Asteapta or AsteaptaStatus until the
 * background Asculta loop has queued a matching report. SetariStrings and the current directory
 * are process-wide, so the assembly turns off parallel test runs.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using TalteTor.Pages.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalteTor.Tests
{
    /// <summary>
    /// Porneste programul asa cum il leaga Program.CreateHostBuilder, cu SetariStrings indreptate
    /// spre un folder temporar nou si cu un ascultator local in locul serverului Zalvilor.
    /// </summary>
    public class GazdaTalteTor : WebApplicationFactory<Program>
    {
        readonly string _mediu;
        /// <summary>
        /// Captured when the factory is created, before ConfigureWebHost changes the directory, so
        /// Dispose can put the process back where it was.
        /// </summary>
        readonly string _folderInitial = Directory.GetCurrentDirectory();
        readonly HttpListener _ascultator = new HttpListener();

        /// <summary>
        /// Each instance gets its own GUID-named folder, so tests never share files.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "TalteTor-" + Guid.NewGuid().ToString("N"));
        public string FolderCasaMarcat => Path.Combine(Folder, "Casa");
        public string FolderHistory => Path.Combine(FolderCasaMarcat, "History");
        /// <summary>
        /// Holds every request body the listener received, in arrival order. It is never cleared,
        /// so AsteaptaStatus searches all reports of this instance.
        /// </summary>
        public ConcurrentQueue<FisierDialogCasaMarcat> Primite { get; } = new ConcurrentQueue<FisierDialogCasaMarcat>();

        public GazdaTalteTor(string mediu = "Production")
        {
            _mediu = mediu;
            Directory.CreateDirectory(Folder);

            // The port is only known to be free at the moment PortLiber checks it, and the
            // listener binds it right after.
            int port = PortLiber();
            _ascultator.Prefixes.Add($"http://127.0.0.1:{port}/");
            _ascultator.Start();
            Task.Run(Asculta);

            // The program reads these static values once its host is built, which is why they are
            // set here. LinieComanda follows the form 0;User;Parola;1; seen in SetariTests: with
            // User 1 and Parola 0 it gives 0;1;0;1;.
            SetariStrings.CodCasaMarcat = "CasaTest";
            SetariStrings.User = "1";
            SetariStrings.Parola = "0";
            SetariStrings.LinieComanda = "0;1;0;1;";
            SetariStrings.FolderCasaMarcat = FolderCasaMarcat;
            SetariStrings.NumeFisierSetari = Path.Combine(Folder, "ZalvilorSetari.txt");
            // StatusulCareNuAjungeLaZalvilorEsteJurnalizat overwrites this with a port nobody
            // listens on.
            SetariStrings.UrlZalvilorToRedirect = $"http://127.0.0.1:{port}/CasaMarcat/UpdateStateFromLocal";
            SetariStrings.PrefixNumeFisierCasaMarcat = "ONLINE_";
            SetariStrings.PrefixNumeFisierEroare = "ERROR_";
            SetariStrings.SubfolderHistory = "History";
            SetariStrings.PrefixNumeFisierLog = "Log_";
        }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // ServiceBTests passes Development here, and every other test keeps Production.
            builder.UseEnvironment(_mediu);
            // dupa ce WebApplicationFactory si-a gasit content root-ul, ca Program.Main
            Directory.SetCurrentDirectory(Folder);
        }

        async Task Asculta()
        {
            while (_ascultator.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Throws once Dispose closes the listener, which ends the loop.
                    context = await _ascultator.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // The whole body is read before the 200 answer is sent, so the program's POST
                // completes only after the report is queued.
                using (var sr = new StreamReader(context.Request.InputStream))
                {
                    Primite.Enqueue(JsonSerializer.Deserialize<FisierDialogCasaMarcat>(sr.ReadToEnd()));
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }

        /// <summary>
        /// Asteapta (cel mult 20 s) un status primit pentru tranzactie care indeplineste conditia.
        /// </summary>
        public FisierDialogCasaMarcat AsteaptaStatus(Guid tranzactieId, Func<FisierDialogCasaMarcat, bool> conditie)
        {
            // Set inside the polling lambda. It stays null if no matching report arrives within
            // the Asteapta limit.
            FisierDialogCasaMarcat gasit = null;
            Asteapta(() => (gasit = Primite.FirstOrDefault(f => f.TranzactieId == tranzactieId && conditie(f))) != null);
            return gasit;
        }

        /// <summary>
        /// Binding port 0 lets the OS pick an unused loopback port, which is read back and released
        /// at once.
        /// </summary>
        public static int PortLiber()
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        /// <summary>
        /// Polls up to 100 times with 200 ms pauses, about 20 s. It returns silently on timeout, so
        /// callers must assert afterwards.
        /// </summary>
        public static void Asteapta(Func<bool> conditie)
        {
            for (int i = 0; i < 100 && !conditie(); i++)
                Thread.Sleep(200);
        }

        /// <summary>
        /// The host is disposed first so the program stops using the folder before it is deleted.
        /// An IOException from the deletion is ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _ascultator.Close();
            Directory.SetCurrentDirectory(_folderInitial);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
