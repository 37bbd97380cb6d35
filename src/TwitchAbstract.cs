/*
 * Connects to a Twitch chat server over TLS with credentials read from auth.txt, joins one
 * channel, and passes each accepted chat message to the command delegate. Start begins a connect
 * attempt after five seconds. Each attempt that finds the file also schedules a reconnect check
 * and a one-time announcement of HelloMessage. ReadStream then polls a background line read once
 * per frame and hands each line to ProcessLine. ProcessLine answers keepalives and filters chat
 * through the canCommand cooldown, which Update lifts after ten connected seconds. Subclasses
 * attach handlers to command and set canCommand false to start that cooldown.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Net.Security;
using System.IO;
using System.Collections;

public abstract class TwitchAbstract : MonoBehaviour
{
    public string HelloMessage;
    public TcpClient client;
    public StreamReader reader;
    public StreamWriter writer;
    protected bool connected;

    /// <summary>
    /// Handlers get the sender's login and the lowercased message; every subscribed handler runs
    /// for each accepted message.
    /// </summary>
    public delegate void Command(string user, string message);
    public Command command;

    public float commandTime;
    public bool canCommand;

    protected string username;
    protected string roomname;

    IEnumerator Announce(string msg)
    {
        yield return new WaitForSeconds(5);
        if (client != null && client.Connected)
        {
            writer.WriteLine("PRIVMSG #" + roomname + " :" + msg);
            writer.Flush();
        }
    }

    /// <summary>
    /// Runs five seconds after an attempt starts; if still unconnected it begins a new attempt,
    /// which schedules another check, so retries repeat about every ten seconds while auth.txt
    /// exists.
    /// </summary>
    IEnumerator Reconnect()
    {
        yield return new WaitForSeconds(5);
        if (client == null || !client.Connected)
        {
            StartCoroutine(WaitReadStream(HelloMessage));
        }
    }

    IEnumerator WaitReadStream(string msg)
    {
        yield return new WaitForSeconds(5);
        if (File.Exists("auth.txt"))
        {
            StartCoroutine(Reconnect());
            StartCoroutine(Announce(msg));
            // Fields split on '@': 0 is the nick, 1 the login used for USER and owner checks, 2
            // the channel, 3 the token; "a@b@c@d" sends NICK a, USER b, JOIN #c and PASS oauth:d.
            string[] auth = File.ReadAllText("auth.txt").Split('@');
            username = auth[1];
            roomname = auth[2];
            // TWITCH_IRC, given as host:port, overrides the default; int.Parse throws if the port
            // is missing or not a number.
            string[] server = (Environment.GetEnvironmentVariable("TWITCH_IRC") ?? "irc.twitch.tv:6697").Split(':');
            client = new TcpClient(server[0], int.Parse(server[1]));
            // The token goes over TLS, and only to a server whose certificate matches its name.
            SslStream tls = new SslStream(client.GetStream());
            tls.AuthenticateAsClient(server[0]);
            reader = new StreamReader(tls);
            writer = new StreamWriter(tls);
            writer.WriteLine("PASS oauth:" + auth[3]);
            writer.WriteLine("NICK " + auth[0]);
            writer.WriteLine("USER " + auth[1] + " 8 *:" + auth[1]);
            writer.WriteLine("JOIN #" + auth[2]);
            writer.Flush();
            StartCoroutine(ReadStream());
        }
    }
    IEnumerator ReadStream()
    {
        // The next line is read in the background, so the main thread never stalls waiting for
        // one (Peek waits on this runtime); at most one line is handled per frame.
        System.Threading.Tasks.Task<string> next = reader.ReadLineAsync();
        while (client.Connected)
        {
            connected = true;
            if (next.IsCompleted && next.Result != null)
            {
                string line = next.Result;
                next = reader.ReadLineAsync();
                ProcessLine(line);
            }
            yield return null;
        }
    }
    void ProcessLine(string line)
    {
        // Echoes the server's token back with PONG, which keeps the connection alive.
        if (line.StartsWith("PING"))
        {
            writer.WriteLine(line.Replace("PING", "PONG"));
            writer.Flush();
        }
        else if (line.Contains("PRIVMSG"))
        {
            // Takes the text between the first '!' and the first '@'; ":nick!nick@host PRIVMSG
            // #room :hi" gives "nick".
            string user = line.Substring(line.IndexOf("!") + 1, line.IndexOf("@") - (line.IndexOf("!") + 1));
            // While the cooldown runs, only the login from auth.txt gets through.
            if (canCommand || user == username)
            {
                // Takes the text after the first ':' past index 0, skipping the prefix colon; the
                // example above gives "hi". Lines starting with '<', the form of the help text,
                // are not treated as commands.
                string message = line.Substring(line.IndexOf(":", 1) + 1, line.Length - (line.IndexOf(":", 1) + 1));
                message = message.ToLower();
                if (!message.StartsWith("<"))
                {
                    command(user, message);
                }
            }
        }
    }

    /// <summary>
    /// Overrides must call this after attaching handlers.
    /// </summary>
    public virtual void Start()
    {
        commandTime = 0;
        canCommand = true;
        connected = false;
        StartCoroutine(WaitReadStream(HelloMessage));
    }

    /// <summary>
    /// The cooldown clock only advances while connected and reading.
    /// </summary>
    void Update()
    {
        if (!canCommand && client.Connected && connected)
        {
            commandTime += Time.deltaTime;
            if (commandTime > 10)
            {
                canCommand = true;
                commandTime = 0;
            }
        }
    }
}
