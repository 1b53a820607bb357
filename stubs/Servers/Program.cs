// Stand-in servers for the Galbera app (servicing API, live chat, card tokenization, Azure AD B2C): runs them until Ctrl+C or SIGTERM.
using Galbera.Servers;

using var host = ServerHost.Start();
Console.WriteLine($"Servers up: API {host.ApiUrl}; B2C {(host.B2CStarted ? "https://galbera.b2clogin.com" : "not started")}. Ctrl+C stops.");
host.WaitForShutdown();
