using System;
using System.IO;
using System.Linq;
using AndroidHost;
using Galbera.Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galbera.ServicingPortal.Mobile.Tests
{
    // The app as a user runs it: the servers on this machine and the phone host starting the head's launcher activity.
    public sealed class AppSession : IDisposable
    {
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "galbera-test-" + Guid.NewGuid().ToString("N"));

        public ServerHost Servers { get; }
        public Phone Phone { get; private set; }
        public string Screen { get; private set; }

        public AppSession()
        {
            // Each session gets its own data folder, so device data from one test never reaches
            // the next, while Restart keeps it.
            Environment.SetEnvironmentVariable("GALBERA_APP_DATA", dataDir);
            Servers = ServerHost.Start();
            StartPhone();
        }

        void StartPhone()
        {
            // A new app process: the app's statics start at their defaults, as on the phone.
            Core.App.ActivePolicyNumber = "";
            Core.App.CanToggleActivePolicy = false;
            // This static is reset with the others so a flag left by an earlier session cannot
            // change how this one resumes.
            typeof(Core.App).GetProperty(nameof(Core.App.ChatSessionDeactiveWhenAppResumes)).SetValue(null, false);
            Phone = new Phone();
            Phone.Start();
            Screen = Phone.Screen();
        }

        // Runs the commands in turn and returns the last screen.
        public string Run(params string[] commands)
        {
            foreach (var command in commands) Screen = Phone.Run(command);
            return Screen;
        }

        // Quits the app and starts it again on the same device data.
        public string Restart()
        {
            // Only the phone is replaced; Servers and dataDir stay, so server state and stored
            // device data carry over to the new start.
            Phone.Dispose();
            StartPhone();
            return Screen;
        }

        public string SignIn(string email, string password) =>
            Run("tap SignInEmail", $"type UserEmailAddress {email}", $"type UserPassword {password}", "tap SignInButton");

        /// <summary>
        /// First throws when no line starts with "===", so a screen without a title fails the test
        /// here.
        /// </summary>
        public static string Title(string screen) => screen.Split('\n').First(l => l.StartsWith("===")).Trim();

        public void Dispose()
        {
            // The phone is disposed before the servers it talks to.
            Phone.Dispose();
            Servers.Dispose();
            // Only IOException is swallowed, so a folder still in use does not fail a passing
            // test; other errors still surface.
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }
}
