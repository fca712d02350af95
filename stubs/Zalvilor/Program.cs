// Stand-in for the Zalvilor server, which cannot be reached from here. It takes the status reports
// that TalteTor POSTs (FisierDialogCasaMarcat as JSON), keeps the latest status of each transaction
// and prints one line for each update.
using System;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.CreateBuilder(args).Build();
var tranzactii = new ConcurrentDictionary<Guid, Raport>();

app.MapPost("/CasaMarcat/UpdateStateFromLocal", (Raport status) =>
{
    tranzactii[status.TranzactieId] = status;
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {status.CodCasaMarcat} {status.TranzactieId}: status {status.StatusTranzactie} "
        + $"'{status.Eroare}' ({tranzactii.Count} tranzactii)");
    return Results.Ok();
});

app.Run();

record Raport(string CodCasaMarcat, Guid TranzactieId, int StatusTranzactie, string Eroare);
