using Device;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using ServiceApi;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MauiApp1.Tests;

// The API stand-in on a free loopback port and the app on the device stand-in, with fresh preferences.
public sealed class Session : IDisposable
{
    /// <summary>
    /// Environment variables and Preferences are process-wide, which is why the assembly turns off
    /// parallel test runs.
    /// </summary>
    readonly WebApplication _server;
    readonly string _folder = Directory.CreateTempSubdirectory("servicedesk-").FullName;

    public Session(bool start = true)
    {
        // Port 0 lets the OS pick a free port. Store is already set here because property
        // initializers run before the constructor body.
        _server = Server.Create(["--urls", "http://127.0.0.1:0"], Store);
        _server.Start();
        // Read only after Start(), since with port 0 the real port is known only once the server
        // listens.
        Environment.SetEnvironmentVariable("SERVICEDESK_API", _server.Urls.First());
        Phone = new Phone(_folder, "12.5,77.25");
        if (start)
            Start();
    }

    public Store Store { get; } = new();
    public Phone Phone { get; }
    public string Screen { get; private set; }

    public string Start() => Screen = Phone.Start();

    public string Do(params string[] commands)
    {
        foreach (var command in commands)
            Screen = Phone.Do(command);
        return Screen;
    }

    public string LogIn(string email, string password) =>
        Do($"type EmailEntry {email}", $"type PasswordEntry {password}", "tap Login");

    // A client of Acme Ltd, id 10, and optionally one complaint of his (id 1, Network / Router) in the given status.
    public Session WithClient(string complaintStatus = null)
    {
        Store.Firms.Add(new Firm(1, "Acme Ltd", "12 Park Road"));
        Store.Users.Add(new User(10, "asha@acme.in", "client", "Asha", "9876543210", 1) { Password = "pw1" });
        if (complaintStatus != null)
            Store.Complaints.Add(new Complaint(1, 3, 7, "Router keeps dropping", DateTime.Now, 10, 1) { Com_Status = complaintStatus, EnggId = complaintStatus == "Pending" ? null : 2 });
        return this;
    }

    public void Dispose()
    {
        _server.StopAsync().Wait();
        Directory.Delete(_folder, true);
    }
}
