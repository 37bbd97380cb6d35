/*
 * Edits series from the right panel and checks the saved files. It covers creating a series,
 * adding and removing episodes, and renaming a film and the series by typing. Deleting a film
 * renumbers the mdata files and the series' film lists. A series without episodes schedules
 * nothing, and removing an episode wraps a pointer that falls past the end.
 */
using System.IO;
using Xunit;

public class SeriesTests : Station
{
    [Fact]
    public void SeriesAreCreatedFilledReorderedRenamedAndFilmsDeleted()
    {
        Films("clip5.mp4", "clip90.mp4", "clip5400.mp4");
        Start();
        Run("wait 1.5", "press O", "wait 0.1", "type RPanel/SeriesName Show", "click RPanel/Create", "wait 0.5");
        // The first series gets the index "s-0".
        Assert.Equal("s-0", Field("Index"));

        Run("click RPanel/Picks/1", "click Series/Add", "click RPanel/Picks/2", "click Series/Add", "wait 0.1");
        // Once film 0 joins the series it leaves the pick list, so the second Picks/2 is film 2,
        // giving episodes 0,2.
        Assert.Equal("Show\r0\r0,2", Data("s-0000.txt"));
        Run("click RPanel/Episodes/1/1", "click RPanel/Episodes/1", "wait 0.3", "click Series/Remove", "wait 0.1");
        // The removal leaves only film 2 as an episode.
        Assert.Equal("Show\r0\r2", Data("s-0000.txt"));

        Run("click RPanel/Picks/1 2", "type RPanel/Picks/1/1/0 Intro", "click RPanel/Picks/0 2", "type RPanel/Picks/0/1/0 Serial", "wait 0.1");
        Assert.Contains("\"movieName\":\"Intro\"", Data("mdata0.txt"));
        // Picks/2 is now film 1 (clip90); deleting it shifts clip5400 into mdata1 and renumbers
        // the series' film from 2 to 1.
        Run("click RPanel/Picks/2/2", "wait 0.1");
        Assert.Equal("Serial\r0\r1", Data("s-0000.txt"));
        Assert.Contains("clip5400.mp4", Data("mdata1.txt"));
        Assert.False(File.Exists("Movie Data/mdata2.txt"));
    }

    [Fact]
    public void ShowingOfASeriesWithNoEpisodesSavesNothing()
    {
        Films("clip5.mp4");
        Start();
        Run("wait 1.5", "press O", "press Space", "type RPanel/SeriesName Show", "click RPanel/Create", "wait 0.5", "click LPanel/Save", "wait 0.2");
        // The series still gets its line, but the line is empty.
        Assert.Equal("\r", Data("SeriesSchedule.txt"));
        Assert.EndsWith("stopped\n", Show("TV"));
    }

    [Fact]
    public void RemovingAnEpisodeWrapsAPointerPastTheEndAndWaitsForTheNextPick()
    {
        Films("clip5.mp4", "clip90.mp4");
        Series(0, "Show", 1, 0, 1);
        Start();
        // Episodes 0,1 with the pointer at 1: removing film 0 leaves one episode, so the pointer
        // wraps to 0, and the second Remove changes nothing.
        Run("wait 1.5", "press O", "wait 0.1", "click RPanel/Picks/0", "click RPanel/Episodes/0", "wait 0.3", "click Series/Remove", "wait 0.1", "click Series/Remove", "wait 0.1");
        Assert.Equal("Show\r0\r1", Data("s-0000.txt"));
    }
}
