// Stand-in for the Crowd Control app: a small working replacement, not the real app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrowdControlApp
{
    internal static class Program
    {
        private static readonly object Gate = new object();
        private static TcpListener listener;
        private static NetworkStream script;
        private static int nextId = 1;

        private static readonly Dictionary<int, string> ReplyNames = new Dictionary<int, string>
        {
            [0] = "SUCCESS", [1] = "FAILURE", [2] = "UNAVAILABLE", [3] = "RETRY",
            [5] = "RUNNING", [6] = "PAUSED", [7] = "RESUMED", [8] = "FINISHED",
        };

        private static int Main()
        {
            // Output may go to a pipe, so flush every line; both threads print, so synchronize.
            var stdout = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true };
            Console.SetOut(TextWriter.Synchronized(stdout));

            // The script connects to this fixed loopback port.
            listener = new TcpListener(IPAddress.Loopback, 58430);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0)
                {
                    SendStart(parts);
                }
            }

            listener.Stop();
            return 0;
        }

        private static void SendStart(string[] parts)
        {
            string code = parts[0];
            int quantity = parts.Length > 1 ? int.Parse(parts[1]) : 1;
            long duration = parts.Length > 2 ? long.Parse(parts[2]) : 0;

            lock (Gate)
            {
                if (script == null)
                {
                    Console.WriteLine("no script connected");
                    return;
                }
                int id = nextId++;
                // Each request names the same fixed viewer and carries an empty message, where the
                // real app sends the name of the viewer who picked the effect.
                var request = new JObject
                {
                    ["id"] = id,
                    ["code"] = code,
                    ["viewer"] = "stand-in",
                    ["type"] = 1,
                    ["quantity"] = quantity,
                    ["duration"] = duration,
                    ["message"] = "",
                };
                byte[] bytes = Encoding.UTF8.GetBytes(request.ToString(Formatting.None) + "\0");
                // Print first so a quick reply can never appear above its request.
                Console.WriteLine($"sent {id} {code}");
                try
                {
                    script.Write(bytes, 0, bytes.Length);
                }
                catch (IOException)
                {
                    // The reader thread notices the broken connection and reports it.
                    Console.WriteLine($"send {id} failed");
                }
            }
        }

        private static void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // Listener stopped: the program is ending.
                    return;
                }

                // One script at a time: serve it until it goes away, then accept the next.
                using (client)
                {
                    lock (Gate)
                    {
                        script = client.GetStream();
                    }
                    Console.WriteLine("script connected");
                    ReadLoop(client.GetStream());
                    lock (Gate)
                    {
                        script = null;
                    }
                    Console.WriteLine("script disconnected");
                }
            }
        }

        private static void ReadLoop(NetworkStream stream)
        {
            var pending = new List<byte>();
            var buffer = new byte[4096];
            try
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Messages end in NUL; a read may hold several or only part of one.
                    for (int i = 0; i < read; i++)
                    {
                        if (buffer[i] != 0)
                        {
                            pending.Add(buffer[i]);
                            continue;
                        }
                        if (pending.Count > 0)
                        {
                            Handle(Encoding.UTF8.GetString(pending.ToArray()));
                        }
                        pending.Clear();
                    }
                }
            }
            catch (IOException)
            {
                // A reset connection just means the script went away.
            }
        }

        private static void Handle(string text)
        {
            var message = JObject.Parse(text);
            int status = (int?)message["status"] ?? -1;
            if ((int?)message["type"] == 1)
            {
                string ready = status == 130 ? "READY" : status == 131 ? "NOTREADY" : status.ToString();
                Console.WriteLine($"status {(string)message["code"]} {ready}");
                return;
            }
            string name = ReplyNames.TryGetValue(status, out var known) ? known : status.ToString();
            string line = $"reply {(int?)message["id"]} {name} {(long?)message["timeRemaining"] ?? 0}ms";
            string note = (string)message["message"];
            Console.WriteLine(string.IsNullOrEmpty(note) ? line : line + " " + note);
        }
    }
}
