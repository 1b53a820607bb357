// Stand-in servers for the Galbera app (not served here): hosts the servicing API, chat and tokenization on HTTP and Azure AD B2C on HTTPS.
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Galbera.Servers;

public sealed class ServerHost : IDisposable
{
    readonly List<WebApplication> _apps = new();

    public Store Store { get; private set; }
    public string ApiUrl { get; private set; }
    public bool B2CStarted { get; private set; }

    // dataPath: defaults to data.json beside the program; certDir: GALBERA_B2C_CERTS or /var/lib/galbera-b2c (galbera.crt + galbera.key).
    public static ServerHost Start(string dataPath = null, int apiPort = 5080, int b2cPort = 443, string certDir = null)
    {
        var host = new ServerHost();
        var dir = AppContext.BaseDirectory;
        host.Store = new Store(dataPath ?? Path.Combine(dir, "data.json"), Path.Combine(dir, "config.prod.json"));
        var api = Build(apiPort, null);
        api.Use((c, next) =>
        {
            var path = c.Request.Path.Value ?? "";
            while (path.Contains("//")) path = path.Replace("//", "/");
            c.Request.Path = path;
            return next();
        });
        api.Use((c, next) => Api.Guard(c, next, host.Store));
        api.UseRouting();
        Api.Map(api, host.Store);
        Chat.Map(api);
        Cards.Map(api, host.Store);
        B2C.Map(api, host.Store);
        api.StartAsync().GetAwaiter().GetResult();
        host._apps.Add(api);
        host.ApiUrl = $"http://127.0.0.1:{apiPort}";
        try
        {
            certDir ??= Environment.GetEnvironmentVariable("GALBERA_B2C_CERTS") ?? "/var/lib/galbera-b2c";
            var cert = X509Certificate2.CreateFromPemFile(Path.Combine(certDir, "galbera.crt"), Path.Combine(certDir, "galbera.key"));
            var b2c = Build(b2cPort, cert);
            B2C.Map(b2c, host.Store);
            b2c.StartAsync().GetAwaiter().GetResult();
            host._apps.Add(b2c);
            host.B2CStarted = true;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"B2C stand-in not started on 127.0.0.1:{b2cPort} ({ex.GetType().Name}: {ex.Message}); run stubs/Servers/setup-b2c.sh as root. The other servers run.");
        }
        return host;
    }

    static WebApplication Build(int port, X509Certificate2 cert)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => { if (cert != null) l.UseHttps(cert); }));
        return builder.Build();
    }

    public void WaitForShutdown() => _apps[0].Lifetime.ApplicationStopping.WaitHandle.WaitOne();

    public void Stop()
    {
        foreach (var app in _apps) app.StopAsync().GetAwaiter().GetResult();
        foreach (var app in _apps) ((IDisposable)app).Dispose();
        _apps.Clear();
    }

    public void Dispose() => Stop();
}
