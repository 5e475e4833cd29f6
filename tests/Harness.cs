// Test helpers: a phone (the player on the fast clock, in this process) and the backend
// replacement started on loopback.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>One phone: the player as the README starts it, on a fast clock, with its own data folder.</summary>
    public sealed class Phone
    {
        public readonly UnityPlayer.Player Player;
        public readonly string Data;
        readonly System.Collections.Generic.List<Exception> errors = new System.Collections.Generic.List<Exception>();

        public Phone(string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "ludo-test-" + Guid.NewGuid().ToString("N"));
            typeof(Globals).TypeInitializer.Invoke(null, null);
            UnityEngine.Debug.unityLogger.logEnabled = true;
            UnityEngine.Engine.OnScriptException = errors.Add;
            Player = UnityPlayer.Player.Start(Data, fast: true);
        }

        /// <summary>A new start of the app on the same phone.</summary>
        public Phone Restart() => new Phone(Data);

        /// <summary>Lets game time pass; an exception thrown by a script in that time fails the test.</summary>
        public Phone Wait(float seconds)
        {
            Player.Wait(seconds);
            if (errors.Count > 0) throw new AggregateException("a script threw", errors);
            return this;
        }
        public Phone Click(string target, float wait = 0.1f) { Player.Click(target); return Wait(wait); }
        public Phone Type(string target, string text) { Player.Run("type " + target + " " + text); return this; }
        public string Show() => Player.Show();
        public GameObject Get(string target) => Player.Target(target);
        public string Text(string target) => Get(target).GetComponent<Text>().text;
        public bool Active(string target) => UnityEngine.Engine.SceneObjects().Any(o => o.activeInHierarchy && UnityPlayer.Player.PathOf(o).EndsWith(target));
        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>Starts the app and waits for the Landing scene.</summary>
        public static Phone Landing(string data = null) => new Phone(data).Wait(2.5f);

        /// <summary>A guest on the main menu.</summary>
        public static Phone Guest() => Landing().Click("PlayAsGuestButton", 1.5f);

        /// <summary>Registers NAME through the registration panel; the login panel is then open.</summary>
        public Phone Register(string name, string password = "pw1")
        {
            Click("RegisterButton").Type("RegisterUserNameField", name).Type("RegisterPasswordField", password)
                .Type("RegisterConfirmPasswordField", password).Click("RegisterSubmitButton", 0.5f);
            return Click("OkButton");
        }

        public Phone LogIn(string name, string password = "pw1") =>
            Type("LoginUserNameField", name).Type("LoginPasswordField", password).Click("LoginSubmitButton", 1f);

        /// <summary>A registered player logged in on the main menu of a new phone.</summary>
        public static Phone User(string name)
        {
            Backend.Start();
            return Landing().Register(name).LogIn(name).Click("OkButton");
        }

        public static string NewName() => "u" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>What the game printed on the console while ACTION ran.</summary>
        public static string Console(Action action)
        {
            var old = System.Console.Out;
            var sw = new StringWriter();
            System.Console.SetOut(sw);
            try { action(); } finally { System.Console.SetOut(old); }
            return sw.ToString();
        }
    }

    /// <summary>The backend replacement on loopback; API_URL points the game at it.</summary>
    public static class Backend
    {
        static Process process;
        public static readonly int Port = FreePort();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void PointTheGameAtIt() => Environment.SetEnvironmentVariable("API_URL", "http://127.0.0.1:" + Port + "/api/v1.0/");

        public static void Start()
        {
            if (process != null && !process.HasExited) return;
            process = Serve("GameBackend.dll", Port);
        }

        /// <summary>Starts a stand-in server built beside the tests on PORT; it ends with the test run.</summary>
        public static Process Serve(string dll, int port)
        {
            var server = Process.Start(new ProcessStartInfo("dotnet", $"{Path.Combine(AppContext.BaseDirectory, dll)} --port {port}")
            { RedirectStandardOutput = true, UseShellExecute = false });
            if (!server.StandardOutput.ReadLine().Contains("listening")) throw new InvalidOperationException(dll + " did not start");
            _ = server.StandardOutput.ReadToEndAsync();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (!server.HasExited) server.Kill(); };
            return server;
        }

        public static void Restart()
        {
            Stop();
            Start();
        }

        public static void Stop()
        {
            process?.Kill();
            process?.WaitForExit();
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
