/*
 * Turns chat commands into actions on a TV player and replies in the channel. Start attaches six
 * handlers to the inherited command delegate, and every accepted message runs through all of them,
 * so each handler checks for its own keyword. Play and series commands schedule an item by index
 * while nothing is playing. The list commands reply with pages of names. Volume and stop are
 * limited to the login from auth.txt. Handlers that act or reply set canCommand false, which
 * starts the base class's ten-second cooldown. OnDestroy detaches the handlers and closes the
 * connection.
 */
using UnityEngine;
using System;
using System.Globalization;

public class TwitchStream : TwitchAbstract
{
    public TVPlayer player;

    private int seriesListIndex;

    public override void Start()
    {
        // Handlers are attached before base.Start so they are in place before any chat line is
        // read; they run in this order.
        command += PlayMovie;
        command += ListMovie;
        command += ListCommands;
        command += ChangeVolume;
        command += StopVideo;
        command += PlayEpisode;
        base.Start();
        seriesListIndex = 0;
    }

    /// <summary>
    /// Schedules the first number that is a valid index of a movie outside any series, stamped with
    /// local time; "!play 24" with 30 movies schedules movie 24. Invalid numbers are skipped, and
    /// nothing happens while the player is started.
    /// </summary>
    void PlayMovie(string user, string message)
    {
        if (message.Contains("!play") && !player.isStarted)
        {
            string[] words = message.Split(' ');
            foreach (string s in words)
            {
                if (Int32.TryParse(s, out int id))
                {
                    if (id >= 0 && id < player.movies.Count && !player.MovieInSeries(id))
                    {
                        canCommand = false;
                        player.Schedule(id, DateTime.Now.ToBinary());
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// With the player idle and a valid series number, schedules it and returns; otherwise
    /// ("!series" alone, a bad number, or playback running) it posts the next page of up to ten
    /// series.
    /// </summary>
    void PlayEpisode(string user, string message)
    {
        if (message.Contains("!ser"))
        {
            if (!player.isStarted)
            {
                string[] words = message.Split(' ');
                foreach (string s in words)
                {
                    if (Int32.TryParse(s, out int id))
                    {
                        if (id >= 0 && id < player.series.Count)
                        {
                            canCommand = false;
                            player.SeriesSchedule(id, DateTime.Now.ToBinary());
                            return;
                        }
                    }
                }
            }
            canCommand = false;
            string answer = "";
            int count = 0;
            for (int i = seriesListIndex * 10; i < player.series.Count && count < 10; count++, i++)
            {
                answer += "(Series: " + i + ") " + player.series[i].seriesName + " - ";
            }
            // Equals count + seriesListIndex*10 < series.Count, meaning series remain past this
            // page; with 25 series the pages go 0, 1, 2, then back to 0.
            if (count + (seriesListIndex + 1) * 10 < player.series.Count + 10)
            {
                seriesListIndex++;
            }
            else
            {
                seriesListIndex = 0;
            }
            writer.WriteLine("PRIVMSG #" + roomname + " :" + answer);
            writer.Flush();
        }
    }
    /// <summary>
    /// The first in-range number lists up to eleven non-series movies from there and returns. A
    /// negative number marks minus, and a number past the end or a list with nothing in it marks
    /// big. Those choose the fallback listings below.
    /// </summary>
    void ListMovie(string user, string message)
    {
        if (message.Contains("!list"))
        {
            string[] words = message.Split(' ');
            bool minus = false;
            bool big = false;
            int count = 0;
            foreach (string s in words)
            {
                if (Int32.TryParse(s, out int id))
                {
                    canCommand = false;
                    string answer = "";
                    // Series movies are skipped and not counted.
                    for (int i = id; i < player.movies.Count && count <= 10 && i >= 0; i++)
                    {
                        if (!player.MovieInSeries(i))
                        {
                            answer += "(ID: " + i + ") " + player.movies[i].movieName + " - ";
                            count++;
                        }
                    }
                    if (id >= 0 && id < player.movies.Count)
                    {
                        writer.WriteLine("PRIVMSG #" + roomname + " :" + answer);
                        writer.Flush();
                        return;
                    }
                    else
                    {
                        if (id < 0)
                        {
                            minus = true;
                        }
                        if (id >= player.movies.Count || count == 0)
                        {
                            big = true;
                        }
                    }
                }
            }
            // A negative number lists from the start; a too-large one lists the tail. If the
            // chosen branch sends nothing, control falls through to the listing from the start at
            // the end.
            string res = "";
            if (minus)
            {
                for (int i = 0; i < player.movies.Count && count <= 10 && i >= 0; i++)
                {
                    if (!player.MovieInSeries(i))
                    {
                        res += "(ID: " + i + ") " + player.movies[i].movieName + " - ";
                        count++;
                    }
                }
                if (0 < player.movies.Count && count > 0)
                {
                    writer.WriteLine("PRIVMSG #" + roomname + " :" + res);
                    writer.Flush();
                    return;
                }
            }
            else if (big)
            {
                // Starts eleven entries before the end, clamped at zero; 30 movies give indexes 19
                // to 29, skipping series movies.
                int st = player.movies.Count - 11;
                if (st < 0)
                {
                    st = 0;
                }
                for (int i = st; i < player.movies.Count && count <= 10 + st; i++)
                {
                    if (!player.MovieInSeries(i))
                    {
                        res += "(ID: " + i + ") " + player.movies[i].movieName + " - ";
                        count++;
                    }
                }
                if (0 < player.movies.Count && count > 0)
                {
                    writer.WriteLine("PRIVMSG #" + roomname + " :" + res);
                    writer.Flush();
                    return;
                }
            }
            // Reached when no number was given or a fallback sent nothing.
            for (int i = 0; i < player.movies.Count && count <= 10 && i >= 0; i++)
            {
                if (!player.MovieInSeries(i))
                {
                    res += "(ID: " + i + ") " + player.movies[i].movieName + " - ";
                    count++;
                }
            }
            if (0 < player.movies.Count && count > 0)
            {
                writer.WriteLine("PRIVMSG #" + roomname + " :" + res);
                writer.Flush();
            }
        }
    }

    void ChangeVolume(string user, string message)
    {
        // This owner-only check, like StopVideo's, does not start the cooldown.
        if (user == username)
        {
            if (message.Contains("!vol"))
            {
                string[] words = message.Split(' ');
                foreach (string s in words)
                {
                    // Accepts the first number in 0..1, written with a dot whatever the machine's
                    // culture; the slider is set as well so the UI matches the player volume.
                    if (Single.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float vol))
                    {
                        if (vol >= 0 && vol <= 1)
                        {
                            player.SetVolume(vol);
                            player.volumeSlider.value = vol;
                            break;
                        }
                    }
                }
            }
        }
    }
    void StopVideo(string user, string message)
    {
        if (user == username)
        {
            // "!stop" also matches. Clearing isStarted lets play commands be accepted again.
            if (message.Contains("!sto"))
            {
                if (player.isStarted)
                {
                    player.isStarted = false;
                    player.videoPlayer.Stop();
                }
            }
        }
    }

    void ListCommands(string user, string message)
    {
        // Only the exact text "!play" matches here, so "!play 24" plays without the help text.
        if (message.Contains("!command") || message.Contains("!help") || message == "!play" || message.Contains("!join"))
        {
            canCommand = false;
            string answer = "<\"!play id\" to play a movie example: !play 24> " +
                "<\"!list id\" list 10 movies starting at id example: !list 10> " +
                "<\"!series id\" play series episode example: !series 1>";
            writer.WriteLine("PRIVMSG #" + roomname + " :" + answer);
            writer.Flush();
        }
    }
    /// <summary>
    /// The client is null if auth.txt was never found, so there is nothing to close.
    /// </summary>
    void OnDestroy()
    {
        command -= PlayMovie;
        command -= ListMovie;
        command -= ListCommands;
        command -= ChangeVolume;
        command -= StopVideo;
        command -= PlayEpisode;
        if (client != null)
        {
            client.Close();
        }
    }
}
