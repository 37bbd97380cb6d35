/*
 * Drives the whole program frame by frame and checks playback of due showings. A past time plays
 * at once, and a later pick takes over. The menu music returns when the film ends. A series
 * emptied of episodes leaves the menu up. Slider volume is saved for the playing film, and Ctrl+E
 * copies it to the series' films.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

public class PlayTests : Station
{
    [Fact]
    public void DueShowingsPlayInTurnAndTheGuideReturnsAtTheEnd()
    {
        Films("clip5.mp4", "clip90.mp4", "clip5400.mp4");
        Series(0, "Show", 0, 0, 2);
        Start();
        // Year 2020 makes the showing past, so it is expected to start at once. Picks/0 is taken
        // to be the series, whose current episode is film 0 (clip5), and Picks/1 the film outside
        // it, clip90.
        Run("wait 1.5", "press O", "press Space", "click RPanel/Picks/0", "type LPanel/Year 2020", "click LPanel/Save", "wait 0.2");
        Assert.EndsWith("clip5.mp4 volume 1 playing\n", Show("TV"));
        Assert.Equal("Not shown: Menu\n", Show("Menu"));
        // The series file holds name, current episode and films, split by \r; playing episode 0
        // moves the pointer to 1.
        Assert.Equal("Show\r1\r0,2", Data("s-0000.txt"));

        Run("click RPanel/Picks/1", "type LPanel/Year 2020", "click LPanel/Save", "wait 0.2");
        Assert.EndsWith("clip90.mp4 volume 1 playing\n", Show("TV"));

        // 91 seconds of engine time let the 90-second clip90 run to its end.
        Run("wait 91");
        Assert.EndsWith("clip90.mp4 volume 1 stopped\n", Show("TV"));
        Assert.StartsWith("Menu audio volume 1 playing\n", Show("Menu"));
    }

    [Fact]
    public void ADueShowingOfASeriesLeftWithNoEpisodesKeepsTheGuideUp()
    {
        Films("clip5.mp4");
        Series(0, "Show", 0, 0);
        DateTime due = DateTime.Now.AddSeconds(5);
        // Each series gets one line: a ToBinary start, a comma and \r.
        File.WriteAllText("Movie Data/SeriesSchedule.txt", due.ToBinary() + ",\r");
        Start();
        Run("wait 1.5", "press O", "wait 0.1", "click RPanel/Picks/0", "click RPanel/Episodes/0", "wait 0.3", "click Series/Remove", "wait 0.1");
        Assert.Equal("Show\r0\r", Data("s-0000.txt"));
        // The Run steps advance only engine time, while the due time is on the wall clock, so the
        // test sleeps for real.
        Thread.Sleep(due - DateTime.Now + TimeSpan.FromSeconds(0.1));
        Run("wait 0.2");
        Assert.StartsWith("Menu audio volume 1 playing\n", Show("Menu"));
    }

    [Fact]
    public void VolumeIsSavedForThePlayingFilmAndCtrlEGivesItToTheSeries()
    {
        Films("clip5.mp4", "clip90.mp4", "clip5400.mp4");
        Series(0, "Show", 0, 1, 2);
        Start();
        Run("wait 1.5", "press O", "press Space", "click RPanel/Picks/1", "type LPanel/Year 2020", "click LPanel/Save", "wait 0.2", "slide Volume 0.3");
        // The slider writes straight into the playing film's file, mdata0.
        Assert.Contains("\"volume\":0.3,", Data("mdata0.txt"));
        Assert.EndsWith("clip5.mp4 volume 0.3 playing\n", Show("TV"));

        // With the series picked, Ctrl+E copies 0.3 to its films 1 and 2.
        Run("click RPanel/Picks/0", "down LeftControl", "press E", "up LeftControl");
        Assert.Contains("\"volume\":0.3,", Data("mdata1.txt"));
        Assert.Contains("\"volume\":0.3,", Data("mdata2.txt"));
    }
}
