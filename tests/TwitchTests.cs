/*
 * Starts a local ChatServer, points the program at it through TWITCH_IRC, and joins a viewer over
 * TLS. A background thread queues every line the viewer hears, and FromBot runs frames until a
 * line from the bot arrives. The first test checks the greeting and one !list page. It also checks
 * that a !play and !help sent right after are dropped, and that a later !play starts clip90. The
 * second test starts the program before any server exists and expects the greeting once one comes
 * up.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using TwitchIrc;
using Xunit;

public class TwitchTests : Station
{
    /// <summary>
    /// Filled by the reader thread in Join and drained by FromBot and FromBotNow.
    /// </summary>
    readonly BlockingCollection<string> heard = new BlockingCollection<string>();

    /// <summary>
    /// The bot's next line in the channel, running frames while it comes.
    /// </summary>
    string FromBot()
    {
        // Up to 400 tries, each waiting 5 ms and then running a 0.1-second frame, so about 40 s of
        // engine time before it returns null. Lines not from the bot are dropped.
        for (int i = 0; i < 400; i++)
        {
            if (heard.TryTake(out string line, 5) && line.StartsWith(":tvbot!")) return line;
            Run("wait 0.1");
        }
        return null;
    }

    /// <summary>
    /// Signs the viewer in to the channel over TLS; what is said there is heard.
    /// </summary>
    StreamWriter Join(TcpClient viewer)
    {
        SslStream tls = new SslStream(viewer.GetStream());
        tls.AuthenticateAsClient("127.0.0.1");
        StreamReader listen = new StreamReader(tls);
        // Background, so it cannot keep the process alive; an IOException once the connection
        // closes ends the loop.
        new Thread(() =>
        {
            try
            {
                for (string l; (l = listen.ReadLine()) != null;) heard.Add(l);
            }
            catch (IOException) { }
        }) { IsBackground = true }.Start();
        StreamWriter say = new StreamWriter(tls) { AutoFlush = true };
        // The embedded newline sends both commands in one write.
        say.WriteLine("NICK viewer\nJOIN #tv");
        return say;
    }

    [Fact]
    public void ViewersGetHelpListsAndPlaysAndWaitBetweenCommands()
    {
        // The bot's reads finish on the thread pool, which this thread and the test host keep
        // busy; without spare threads a line can wait most of a second, many frames here.
        ThreadPool.SetMinThreads(8, 8);
        // Fifteen films: film 1 is clip90 and the rest are clip5.
        Films(Enumerable.Range(0, 15).Select(i => i == 1 ? "clip90.mp4" : "clip5.mp4").ToArray());
        File.WriteAllText("auth.txt", "tvbot@owner@tv@x");
        using ChatServer server = new ChatServer(0, TextWriter.Null);
        // Port 0 lets the server choose a port, which is read back here for the program to use.
        Environment.SetEnvironmentVariable("TWITCH_IRC", "127.0.0.1:" + server.Port);
        using TcpClient viewer = new TcpClient("127.0.0.1", server.Port);
        StreamWriter say = Join(viewer);
        // The viewer joins before the start, so it hears the greeting.
        Start();

        Assert.EndsWith("PRIVMSG #tv :Hello from the TV! Type !help for the commands.", FromBot());
        say.WriteLine("PRIVMSG #tv :!list 2");
        string list = FromBot();
        Assert.Contains("(ID: 2) clip5.mp4 - (ID: 3)", list);
        Assert.Contains("(ID: 12) clip5.mp4 - ", list);
        Assert.DoesNotContain("(ID: 13)", list);

        // Both commands come right after !list and are expected to be ignored, so no reply comes
        // and nothing plays.
        say.WriteLine("PRIVMSG #tv :!play 1\nPRIVMSG #tv :!help");
        Run("wait 1");
        Thread.Sleep(200);
        Run("wait 1");
        Assert.Null(FromBotNow());
        Assert.EndsWith("stopped\n", Show("TV"));

        // After 10 seconds of engine time a new !play is accepted.
        Run("wait 10");
        say.WriteLine("PRIVMSG #tv :!play 1");
        // Polls up to 100 times until clip90 is reported playing.
        for (int i = 0; i < 100 && !Show("TV").EndsWith("clip90.mp4 volume 1 playing\n"); i++)
        {
            Thread.Sleep(20);
            Run("wait 0.1");
        }
        Assert.EndsWith("clip90.mp4 volume 1 playing\n", Show("TV"));
        // Cleared so that later tests start without the chat.
        Environment.SetEnvironmentVariable("TWITCH_IRC", null);
    }

    [Fact]
    public void TheBotTriesAgainUntilTheServerIsUp()
    {
        File.WriteAllText("auth.txt", "tvbot@owner@tv@x");
        // Binding port 0 and stopping at once yields a port on which nothing listens.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Environment.SetEnvironmentVariable("TWITCH_IRC", "127.0.0.1:" + port);
        Start();
        // Six seconds with no server, so the bot has to try again.
        Run("wait 6");
        using ChatServer server = new ChatServer(port, TextWriter.Null);
        using TcpClient viewer = new TcpClient("127.0.0.1", port);
        Join(viewer);
        Assert.EndsWith("PRIVMSG #tv :Hello from the TV! Type !help for the commands.", FromBot());
        Environment.SetEnvironmentVariable("TWITCH_IRC", null);
    }

    /// <summary>
    /// Waits 100 ms without running frames, so only a line already sent can show up.
    /// </summary>
    string FromBotNow() => heard.TryTake(out string line, 100) ? line : null;
}
