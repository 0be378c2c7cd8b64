// Stand-in for the vendor's update server and notification server, for running and testing
// TorreNo on this machine. It serves the update info from stubs/update.json (with downloadUrl, and
// sha256 computed from the installer it serves), serves that one installer under every name in
// /downloads/, hosts the notification hub, and takes POST /notify to push a notification.
// It logs each device that connects and each notification reported opened on standard output.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.AddSignalR();
var app = builder.Build();

string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."));
string updateJson = app.Configuration["UpdateJson"] ?? Path.Combine(stubs, "update.json");
string installer = app.Configuration["Installer"] ?? Path.Combine(stubs, "Installer", "bin", "Debug", "net48", "Installer.exe");

app.MapGet("/update.json", (HttpRequest request) =>
{
    var info = JsonNode.Parse(File.ReadAllText(updateJson))!.AsObject();
    info["downloadUrl"] = $"{request.Scheme}://{request.Host}/downloads/TorreNoSetup.exe";
    // A sha256 written in the JSON file is kept, so a tester can make the check fail.
    info["sha256"] ??= Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(installer)));
    return Results.Text(info.ToJsonString(), "application/json");
});

app.MapGet("/downloads/{name}", (string name) => Results.File(File.ReadAllBytes(installer), "application/octet-stream", name));

int lastId = 0;
app.MapPost("/notify", async (Notification n, IHubContext<NotificationHub> hub) =>
{
    string id = Interlocked.Increment(ref lastId).ToString();
    await hub.Clients.All.SendAsync("ReceiveNotification", id, n.title, n.message, n.topImg ?? "", n.midImg ?? "", n.botImg ?? "", n.actionUrl ?? "", n.buttonTitle ?? "");
    Console.WriteLine($"pushed notification {id}: {n.title}");
    return Results.Ok(new { id });
});

app.MapHub<NotificationHub>("/notificationHub");
app.Run();

record Notification(string title, string message, string? topImg, string? midImg, string? botImg, string? actionUrl, string? buttonTitle);

class NotificationHub : Hub
{
    private string? Hwid => Context.GetHttpContext()?.Request.Query["hwid"];

    public override Task OnConnectedAsync()
    {
        Console.WriteLine($"connected hwid={Hwid}");
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        Console.WriteLine($"disconnected hwid={Hwid}");
        return base.OnDisconnectedAsync(exception);
    }

    public void NotificationOpened(string notificationId)
    {
        Console.WriteLine($"opened notification {notificationId} hwid={Hwid}");
    }
}
