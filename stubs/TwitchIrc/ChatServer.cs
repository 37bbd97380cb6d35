// Stand-in for Twitch's chat (IRC) server: not Twitch, a small chat server over TLS on 127.0.0.1 that
// takes the lines the chat bot sends and passes channel messages between its clients (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace TwitchIrc
{
    public sealed class ChatServer : IDisposable
    {
        sealed class Client
        {
            internal StreamWriter writer;
            internal string nick = "", channel;
        }

        readonly TcpListener listener;
        readonly List<Client> clients = new List<Client>();
        readonly TextWriter log;
        readonly X509Certificate2 certificate;

        /// <summary>
        /// Listens on 127.0.0.1 at the port (0: any free one) and prints what is said to the log.
        /// Its certificate, for 127.0.0.1 and localhost, is made for this run and trusted by this
        /// user's .NET programs until Dispose; its key is never written anywhere.
        /// </summary>
        public ChatServer(int port, TextWriter log)
        {
            this.log = log;
            using ECDsa key = ECDsa.Create();
            CertificateRequest request = new CertificateRequest("CN=Chat server stand-in", key, HashAlgorithmName.SHA256);
            SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            using (X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                // Only the public part goes in: a certificate with its key would be stored with it.
                store.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
            }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public static void Main(string[] args)
        {
            using ChatServer server = new ChatServer(args.Length > 0 ? int.Parse(args[0]) : 6697, Console.Out);
            // Ctrl+C or a stop signal ends the program, and Dispose takes the certificate out of the store.
            using PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => server.Dispose());
            using PosixSignalRegistration stop = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => server.Dispose());
            Console.WriteLine("Chat server on 127.0.0.1:" + server.Port + ". Type NICK TEXT to say TEXT as NICK, or PING.");
            for (string line; (line = Console.ReadLine()) != null;)
            {
                string[] words = line.Trim().Split(' ', 2);
                if (words[0] == "PING") server.SendAll(c => "PING :tmi.twitch.tv");
                else if (words.Length == 2) server.SendAll(c => Message(words[0], c.channel, words[1]));
            }
            Thread.Sleep(Timeout.Infinite);
        }

        static string Message(string nick, string channel, string text) => ":" + nick + "!" + nick + "@" + nick + ".tmi.twitch.tv PRIVMSG " + channel + " :" + text;

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = listener.AcceptTcpClient();
                    new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient tcp)
        {
            Client client = new Client();
            try
            {
                SslStream tls = new SslStream(tcp.GetStream());
                tls.AuthenticateAsServer(certificate);
                client.writer = new StreamWriter(tls) { AutoFlush = true, NewLine = "\r\n" };
                lock (clients) clients.Add(client);
                StreamReader reader = new StreamReader(tls);
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    string[] words = line.Split(' ', 3);
                    if (words[0] == "NICK" && words.Length > 1)
                    {
                        client.nick = words[1];
                        Send(client, ":tmi.twitch.tv 001 " + client.nick + " :Welcome");
                    }
                    else if (words[0] == "JOIN" && words.Length > 1) client.channel = words[1];
                    else if (words[0] == "PING") Send(client, "PONG" + line.Substring(4));
                    else if (words[0] == "PONG") log.WriteLine(client.nick + ": " + line);
                    else if (words[0] == "PRIVMSG" && words.Length == 3)
                    {
                        string text = words[2].StartsWith(':') ? words[2].Substring(1) : words[2];
                        log.WriteLine(client.nick + ": " + text);
                        SendAll(c => c != client && c.channel == words[1] ? Message(client.nick, words[1], text) : null);
                    }
                }
            }
            catch (IOException) { }
            catch (AuthenticationException) { }
            lock (clients) clients.Remove(client);
            tcp.Close();
        }

        /// <summary>
        /// Sends each client in a channel the line made for it, if any.
        /// </summary>
        void SendAll(Func<Client, string> line)
        {
            List<Client> all;
            lock (clients) all = new List<Client>(clients);
            foreach (Client c in all)
            {
                if (c.channel != null && line(c) is string text) Send(c, text);
            }
        }

        static void Send(Client client, string line)
        {
            try
            {
                lock (client) client.writer.WriteLine(line);
            }
            catch (IOException) { }
        }

        public void Dispose()
        {
            listener.Stop();
            using X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Remove(certificate);
        }
    }
}
