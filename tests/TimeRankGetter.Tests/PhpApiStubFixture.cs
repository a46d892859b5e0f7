using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using ValriTia;

namespace TimeRankGetter.Tests
{
    /// <summary>
    /// Starts the PHP table API stand-in on 127.0.0.1:8081 (from the built exe beside the tests, with
    /// stubs/phpapi-data.json) when nothing answers there, and stops it after the tests.
    /// </summary>
    public sealed class PhpApiStubFixture : IDisposable
    {
        private readonly Process stub;

        public PhpApiStubFixture()
        {
            // Read the settings first: in the test host's AppDomain, loading System.Web (HttpUtility) drops
            // appSettings under Mono, and the code would then fall back to the hosts it names.
            foreach (var type in new[] { typeof(PhpAccess), typeof(ServerAddress), typeof(FtpAccess), typeof(FtpAccessOld) })
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
            string url = (string)typeof(PhpAccess).GetField("Url", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (!url.StartsWith("http://127.0.0.1:8081/") || !ServerAddress.PhpGetThemeList.StartsWith("http://127.0.0.1:8081/"))
            {
                throw new InvalidOperationException("App.config does not point PhpAccess and ServerAddress at 127.0.0.1:8081");
            }
            if (Answers())
            {
                return;
            }
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string root = dir;
            while (!File.Exists(Path.Combine(root, "stubs", "phpapi-data.json")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "PhpApiStub.exe") + "\" \"" + Path.Combine(root, "stubs", "phpapi-data.json") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            stub = Process.Start(start);
            stub.OutputDataReceived += (s, e) => { };
            stub.BeginOutputReadLine();
            for (int i = 0; i < 100 && !Answers(); i++)
            {
                Thread.Sleep(100);
            }
        }

        private static bool Answers()
        {
            try
            {
                using (new TcpClient("127.0.0.1", 8081))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (stub != null && !stub.HasExited)
            {
                stub.Kill();
                stub.WaitForExit();
            }
        }
    }
}
