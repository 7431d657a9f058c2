using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Play;

namespace Game.Tests
{
    /// <summary>
    /// Another instance of the start program, as a child process: started in a scene with its own save folder (under the
    /// run's data folder) and PLAY_REALTIME=1, plus the given NAME=value environment. Its commands go to its standard
    /// input (it runs no frames while it waits for one); what it writes is kept.
    /// </summary>
    public sealed class Peer : IDisposable
    {
        readonly Process _process;
        readonly StringBuilder _out = new StringBuilder();
        bool _ended;

        public Peer(string scene, string folder, params string[] environment)
        {
            string data = DataFolder(folder);
            Directory.CreateDirectory(data);
            ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\" " + scene)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            psi.Environment["GAME_DATA_DIR"] = data;
            psi.Environment["PLAY_REALTIME"] = "1";
            foreach (string e in environment)
            {
                int eq = e.IndexOf('=');
                psi.Environment[e.Substring(0, eq)] = e.Substring(eq + 1);
            }
            _process = Process.Start(psi);
            _process.OutputDataReceived += (s, e) => { lock (_out) _out.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
        }

        /// <summary>The save folder of a peer.</summary>
        public static string DataFolder(string folder)
        {
            return Path.Combine(TestSetup.DataDir, folder);
        }

        /// <summary>Sends commands, separated by ';'.</summary>
        public void Send(string script)
        {
            _process.StandardInput.Write(script.Replace(";", "\n") + "\n");
            _process.StandardInput.Flush();
        }

        /// <summary>Sends quit and closes the input: the instance runs what it was sent, then stops.</summary>
        public void End()
        {
            if (_ended) return;
            _ended = true;
            try
            {
                Send("quit");
                _process.StandardInput.Close();
            }
            catch (IOException)
            {
                // It has stopped already.
            }
        }

        /// <summary>What the instance wrote so far.</summary>
        public string Output
        {
            get { lock (_out) return _out.ToString(); }
        }

        /// <summary>Ends it and waits (at most 30 s) for it to stop; what it wrote.</summary>
        public string Finish()
        {
            End();
            if (!_process.WaitForExit(30000)) _process.Kill();
            _process.WaitForExit();
            return Output;
        }

        public void Dispose()
        {
            if (!_process.HasExited) _process.Kill();
            _process.WaitForExit();
            _process.Dispose();
        }
    }
}
