/*
 * Stands in for the network in tests. The constructor starts a loopback listener and makes it the
 * default proxy for WebRequest. A background thread serves one request per connection, records its
 * head and body in Requests, and replies 200 with the fixed body. Dispose restores the earlier
 * proxy and stops the listener, and the pending accept then throws, which ends the serving thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace InstantElevatorMusic.Tests
{
    /// <summary>
    /// An HTTP proxy on loopback that answers every request with one fixed body and keeps the
    /// requests, so the program's fixed server addresses are reached without a network.
    /// </summary>
    sealed class LoopbackProxy : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which the constructor reads back after Start.
        /// </summary>
        private readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _Body;
        /// <summary>
        /// Field initialisers run before the constructor body, so this holds the proxy that was in
        /// place before this one replaces it.
        /// </summary>
        private readonly IWebProxy _OldProxy = WebRequest.DefaultWebProxy;
        public readonly List<string> Requests = new List<string>();
        public readonly string Address;

        public LoopbackProxy(string body)
        {
            _Body = body;
            _Listener.Start();
            // The address ends in a slash, so it can serve as a proxy URI and as a base address.
            Address = "http://127.0.0.1:" + ((IPEndPoint)_Listener.LocalEndpoint).Port + "/";
            WebRequest.DefaultWebProxy = new WebProxy(Address);
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = _Listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        StringBuilder request = new StringBuilder();
                        int length = 0;
                        string line;
                        // The headers end at the blank line. A closed connection gives null and
                        // ends the loop the same way.
                        while (!String.IsNullOrEmpty(line = reader.ReadLine()))
                        {
                            request.AppendLine(line);
                            // "Content-Length:" is 15 characters, so "Content-Length: 42" leaves "
                            // 42", which trims to 42. Without that header the body is taken as
                            // empty.
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                                length = int.Parse(line.Substring(15).Trim());
                        }
                        char[] body = new char[length];
                        // Read can return fewer characters than asked, so this loops until the
                        // whole body is in. With ASCII, one byte is one character, so the header's
                        // byte count works as a character count.
                        for (int read = 0; read < length; )
                            read += reader.Read(body, read, length - read);
                        request.Append(body);
                        // The list is also read from the test thread.
                        lock (Requests)
                            Requests.Add(request.ToString());
                        byte[] bytes = Encoding.UTF8.GetBytes(_Body);
                        // Content-Length counts the UTF-8 bytes of the body, not its characters.
                        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: "
                            + bytes.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _OldProxy;
            _Listener.Stop();
        }
    }
}
