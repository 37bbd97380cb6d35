/*
 * Goes to the Library in the Inventory scene and checks its rows as Host prints them and the saved
 * mdata and s- files: playing and pausing, volumes, renaming and moving films between the loose
 * list and series, and where loaded files go.
 */
using Xunit;

public class InventoryTests : Station
{
    /// <summary>
    /// Control with RightArrow switches to the Inventory scene, as ControlTests checks; 3.5 seconds
    /// of engine time follow.
    /// </summary>
    static readonly string[] toLibrary = { "down LeftControl", "press RightArrow", "up LeftControl", "wait 3.5" };

    [Fact]
    public void LibraryPreviewsSetsVolumesRenamesAndMovesFilms()
    {
        Films("clip5.mp4", "clip90.mp4", "clip5400.mp4");
        Series(0, "Show", 0, 1, 2);
        Start();
        Run(toLibrary);
        string library = Show("Library");
        Assert.Contains("0 Films\n    0 FilmRow(Clone)\n      0 Volume <1>\n      1 Play\n        0 Glyph \"►\"\n      2 Name \"clip5.mp4\"", library);
        Assert.Contains("0 Title \"\u00A0Show\u00A0\"", library);
        Assert.True(library.IndexOf("\"clip90.mp4\"") < library.IndexOf("\"clip5400.mp4\""));

        // Films/0/1 is the first row's Play, child 1 in the layout above; clicks toggle play and
        // pause, read from Host's VideoPlayer line.
        Run("click Library/Films/0/1");
        Assert.Contains("clip5.mp4 volume 1 playing", Show("Library"));
        Assert.Contains("Glyph \"▐ ▌\"", Show("Library/Films"));
        Run("click Library/Films/0/1");
        Assert.Contains("clip5.mp4 volume 1 paused", Show("Library"));
        Run("click Library/Films/0/1");
        Assert.Contains("clip5.mp4 volume 1 playing", Show("Library"));
        Run("click Library/SeriesList/0/1/0/1");
        Assert.Contains("clip90.mp4 volume 1 playing", Show("Library"));

        // With LeftControl held, one episode's slide reaches both episodes, mdata1 and mdata2; the
        // loose film's plain slide touches only mdata0.
        Run("slide Library/Films/0/0 0.5", "down LeftControl", "slide Library/SeriesList/0/1/0/0 0.25", "up LeftControl");
        Assert.Contains("\"volume\":0.5,", Data("mdata0.txt"));
        Assert.Contains("\"volume\":0.25,", Data("mdata1.txt"));
        Assert.Contains("\"volume\":0.25,", Data("mdata2.txt"));
        Assert.Contains("1 FilmRow(Clone)\n        0 Volume <0.25>", Show("Library/SeriesList"));

        Run("click Library/Films/0 2", "type Library/Films/0/3 Intro", "choose Library/SeriesChoice 0", "wait 0.1");
        Assert.Contains("\"movieName\":\"Intro\"", Data("mdata0.txt"));
        // SeriesChoice 0 takes clip90, last started from the series, out of Show into the loose
        // films, still playing.
        Assert.Equal("Show\r0\r2", Data("s-0000.txt"));
        Assert.Contains("1 FilmRow(Clone)\n    0 Volume <0.25>\n    1 Play\n      0 Glyph \"▐ ▌\"\n    2 Name \"clip90.mp4\"", Show("Library/Films"));
    }

    [Fact]
    public void MovingTheCurrentFirstEpisodeToAnotherSeriesKeepsItsPointerOnTheFirst()
    {
        Films("clip5.mp4", "clip90.mp4");
        Series(0, "A", 0, 0);
        Series(1, "B", 0, 1);
        Start();
        Run(toLibrary);
        Run("click Library/SeriesList/0/1/0/1", "choose Library/SeriesChoice 2", "wait 0.1");
        // B's list becomes 1,0 while its middle field stays 0, so the pointer still marks B's
        // first episode.
        Assert.Equal("A\r0\r", Data("s-0000.txt"));
        Assert.Equal("B\r0\r1,0", Data("s-0001.txt"));
    }

    [Fact]
    public void FilesLoadIntoTheChosenSeries()
    {
        Series(0, "Show", 0);
        Start();
        Run(toLibrary);
        Run("choose Library/SeriesChoice 1", "click Loader/Load", "pick " + Clip("clip90.mp4") + " " + Clip("clip5.mp4"), "wait 1");
        Assert.Equal("Show\r0\r0,1", Data("s-0000.txt"));
        Assert.Contains("\"movieName\":\"clip5.mp4\"", Data("mdata0.txt"));
        Assert.Contains("2 Name \"clip90.mp4\"", Show("Library/SeriesList"));
    }
}
