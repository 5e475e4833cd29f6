// Test helpers for online play: the Photon stand-in's relay on a free loopback port, and phones
// as player PROCESSES (PhotonNetwork and Globals are static), driven by their typed commands in real time.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>stubs/PhotonServer on loopback; PHOTON_SERVER points the players at it.</summary>
    public static class Relay
    {
        static Process process;

        public static void Start()
        {
            if (process != null) return;
            int port = Backend.FreePort();
            Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + port);
            process = Backend.Serve("PhotonServer.dll", port);
        }
    }

    /// <summary>One phone: `dotnet UnityPlayer.dll --data DIR` with its own data folder.</summary>
    public sealed class PlayerProcess : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        int marks;

        public PlayerProcess()
        {
            Relay.Start();
            var data = Path.Combine(Path.GetTempPath(), "ludo-test-" + Guid.NewGuid().ToString("N"));
            process = Process.Start(new ProcessStartInfo("dotnet", $"UnityPlayer.dll --data {data}")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory });
            process.OutputDataReceived += (s, e) => { lock (output) output.Append(e.Data).Append('\n'); };
            process.BeginOutputReadLine();
        }

        /// <summary>The guest's name, as the main menu shows it.</summary>
        public string Name;

        /// <summary>N phones started side by side, each a guest on the main menu. Guest names have two
        /// random digits and the game tells players apart by name, so a phone whose name is taken is
        /// started afresh.</summary>
        public static PlayerProcess[] Guests(int n)
        {
            var phones = new PlayerProcess[n];
            for (int i = 0; i < n; i++) phones[i] = new PlayerProcess();
            foreach (var phone in phones) phone.Until("PlayAsGuestButton").Click("PlayAsGuestButton");
            for (int i = 0; i < n; i++)
            {
                phones[i].Name = Regex.Match(phones[i].Screen("PlayOnlineButton"), "ProfileButton/Label: \"(.*)\"").Groups[1].Value;
                if (Array.FindIndex(phones, p => p.Name == phones[i].Name) == i) continue;
                phones[i].Dispose();
                phones[i--] = new PlayerProcess().Until("PlayAsGuestButton").Click("PlayAsGuestButton");
            }
            return phones;
        }

        public PlayerProcess Send(params string[] commands)
        {
            foreach (var c in commands) process.StandardInput.WriteLine(c);
            return this;
        }

        /// <summary>Taps each target, a frame or more apart (a panel's buttons wire themselves in Start).</summary>
        public PlayerProcess Click(params string[] targets)
        {
            foreach (var t in targets) Send("click " + t, "wait 0.1");
            return this;
        }

        /// <summary>The screen as `show` prints it.</summary>
        public string Show()
        {
            string mark = "mark" + ++marks, end = "unknown command: " + mark + "\n";
            Send("show", mark);
            for (var until = DateTime.Now.AddSeconds(10); DateTime.Now < until; Thread.Sleep(20))
                lock (output)
                {
                    var text = output.ToString();
                    int at = text.IndexOf(end, StringComparison.Ordinal);
                    if (at >= 0) { output.Remove(0, at + end.Length); return text.Substring(0, at); }
                }
            throw new TimeoutException("the player did not answer `show`");
        }

        /// <summary>Shows the screen until it holds TEXT (up to SECONDS of real time).</summary>
        public PlayerProcess Until(string text, double seconds = 8) { Screen(text, seconds); return this; }

        public string Screen(string text, double seconds = 8)
        {
            string screen = "";
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(100))
                if ((screen = Show()).Contains(text)) return screen;
            Assert.Fail("waited for: " + text + "\n" + screen);
            return screen;
        }

        public void Dispose()
        {
            try { Send("quit"); } catch (IOException) { }
            if (!process.WaitForExit(5000)) process.Kill();
        }
    }
}
