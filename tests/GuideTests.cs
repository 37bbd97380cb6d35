/*
 * Seeds films and a series, runs the start and reads the Menu as Host prints it: loose films by
 * index without series episodes, then a page of series, with the music following the MusicVolume
 * slider; loading is checked in the saved mdata files.
 */
using System.IO;
using System.Linq;
using Xunit;

public class GuideTests : Station
{
    [Fact]
    public void StartPagesLooseFilmsThenSeriesAndPlaysMusic()
    {
        Films("clip5.mp4", "clip90.mp4", "clip5400.mp4");
        Series(0, "Show", 0, 1);
        Start();
        Run("wait 2.5");
        string films = Show("Menu");
        Assert.Contains("Title \"Movies\"", films);
        Assert.Contains("\"0) clip5.mp4\"", films);
        Assert.Contains("\"2) clip5400.mp4\"", films);
        Assert.DoesNotContain("clip90", films);
        Assert.Contains("Menu audio volume 1 playing", films);

        Run("wait 30", "slide Menu/MusicVolume 0.4");
        string series = Show("Menu");
        Assert.Contains("\"0) Show (ep 1) clip90.mp4\"", series);
        Assert.Contains("Menu audio volume 0.4 playing", series);
    }

    [Fact]
    public void SecondPageStartsWhereTheFirstEndedPastFilmsInASeries()
    {
        Films(Enumerable.Repeat("clip5.mp4", 33).ToArray());
        Series(0, "Show", 0, 3);
        Start();
        Run("wait 2.5");
        string first = Show("Menu/Grid");
        Assert.Contains("\"30) clip5.mp4\"", first);
        // The quote and ") " match index 3 alone, not 13, 23 or 30 to 32; film 3 is the episode,
        // yet the page still reaches 30.
        Assert.DoesNotContain("\"3) ", first);

        Run("wait 30");
        string second = Show("Menu/Grid");
        Assert.Contains("\"31) clip5.mp4\"", second);
        Assert.Contains("\"32) clip5.mp4\"", second);
        Assert.DoesNotContain("\"30) ", second);
    }

    [Fact]
    public void LoadedFilesAreSavedUnderTheirFileNamesAndListed()
    {
        Start();
        Run("wait 2.5", "click Loader/Load", "pick " + Clip("clip90.mp4") + " " + Clip("clip5.mp4"), "press O", "wait 1");
        // Though clip90 is picked first, clip5 is expected in mdata0 and clip90 in mdata1, its
        // index 1 in Picks and the menu.
        Assert.Contains("\"movieName\":\"clip5.mp4\"", Data("mdata0.txt"));
        Assert.Contains("\"duration\":5}", Data("mdata0.txt"));
        Assert.Contains("\"duration\":90}", Data("mdata1.txt"));
        Assert.Contains("1 Name \"clip90.mp4\"", Show("RPanel/Picks"));
        Assert.Contains("\"1) clip90.mp4\"", Show("Menu"));

        File.Copy(Clip("clip5.mp4"), "d.mpeg4");
        // The .mpeg4 copy is expected to be saved as d.mp4, in mdata2 after the two earlier loads.
        Run("click Loader/Load", "pick d.mpeg4", "wait 1");
        Assert.Contains("\"movieName\":\"d.mp4\"", Data("mdata2.txt"));
    }
}
