/*
 * Drives the schedule panel with typed fields and clicks, then checks what it lists and saves.
 * Showings are listed in time order, and saving moves the start fields to the end of the saved
 * showing. An empty field saves nothing, and a past time becomes now. Picking a slot shows its
 * end, and Remove restores its start. Day browsing stops at today. Schedule.txt holds one line per
 * film and SeriesSchedule.txt one line per series, each start a ToBinary value followed by a
 * comma.
 */
using System;
using System.IO;
using Xunit;

public class ScheduleTests : Station
{
    /// <summary>
    /// Tomorrow is used so that typed showings are always in the future.
    /// </summary>
    static readonly DateTime tomorrow = DateTime.Today.AddDays(1);

    /// <summary>
    /// Gives the six field commands for a day at the given hour, with minute and second 0.
    /// </summary>
    static string[] DateIs(DateTime day, int hour) => new[]
    {
        "type LPanel/Year " + day.Year, "type LPanel/Month " + day.Month, "type LPanel/Day " + day.Day,
        "type LPanel/Hour " + hour, "type LPanel/Minute 0", "type LPanel/Second 0"
    };

    /// <summary>
    /// Builds a DateTime with no Kind, whose ToBinary equals its ticks, so adding ticks stays
    /// valid: At(10) + 30 * TicksPerMinute is 10:30 tomorrow.
    /// </summary>
    static long At(int hour) => new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, hour, 0, 0).ToBinary();

    [Fact]
    public void SavedShowingsAreListedInTimeOrderAndKept()
    {
        Films("clip5.mp4", "clip90.mp4", "clip5400.mp4");
        Series(0, "Show", 0, 1);
        Start();
        // Film 1 belongs to the series, so Picks/0 is the series, Picks/1 film 0 and Picks/2 film
        // 2 (clip5400).
        Run("wait 1.5", "press O", "press Space", "click RPanel/Picks/2");
        Run(DateIs(tomorrow, 9));
        Run("click LPanel/Save");
        // Saving 9:00 with a 1.5-hour clip moves the fields to its end, 10:30, so the next save
        // starts there.
        Assert.Equal(("10", "30"), (Field("Hour"), Field("Minute")));
        // The series is saved at 10:30 and film 0 at 8:00, then DayUp lists tomorrow, where all
        // three fall.
        Run("click RPanel/Picks/0", "click LPanel/Save", "click RPanel/Picks/1", "type LPanel/Hour 8", "type LPanel/Minute 0", "type LPanel/Second 0", "click LPanel/Save", "click LPanel/DayUp");

        string slots = Show("LPanel/Slots");
        int first = slots.IndexOf("\"clip5.mp4\""), second = slots.IndexOf("\"clip5400.mp4\""), third = slots.IndexOf("\"Show - Episode: 0\"");
        // The listing is in time order (8:00, 9:00, 10:30), not in the save order (9:00, 10:30,
        // 8:00).
        Assert.True(first >= 0 && first < second && second < third, slots);
        Assert.Contains("Time \"08:00:00\"\n      1 Duration \"5.0s\"", slots);
        Assert.Contains("Time \"09:00:00\"\n      1 Duration \"1.5h\"", slots);
        Assert.Contains("Time \"10:30:00\"\n      1 Duration \"1.5m\"", slots);
        // One line per film: film 0 at 8:00, film 1 empty, film 2 at 9:00.
        Assert.Equal(At(8) + ",\r\r" + At(9) + ",\r", Data("Schedule.txt"));
        Assert.Equal(At(10) + 30 * TimeSpan.TicksPerMinute + ",\r", Data("SeriesSchedule.txt"));
    }

    [Fact]
    public void EmptyDateFieldSavesNothing()
    {
        Films("clip5.mp4");
        Start();
        // A type command with no text empties the Day field.
        Run("wait 1.5", "press O", "press Space", "click RPanel/Picks/0", "type LPanel/Day", "click LPanel/Save", "wait 0.5");
        Assert.Equal("", Data("Schedule.txt"));
        // The double space shows the TV left with an empty clip name.
        Assert.Contains("TV video  volume 1 stopped", Show("TV"));
    }

    [Fact]
    public void PastTimeBecomesNow()
    {
        Films("clip5400.mp4");
        Start();
        Run("wait 1.5", "press O", "press Space", "click RPanel/Picks/0", "type LPanel/Year 2020", "click LPanel/Save");
        // Rebuilds the end time shown in the fields after the save.
        DateTime end = new DateTime(int.Parse(Field("Year")), int.Parse(Field("Month")), int.Parse(Field("Day")), int.Parse(Field("Hour")), int.Parse(Field("Minute")), int.Parse(Field("Second")));
        // A 5400-second clip started now ends about now + 5400 s; the lower bound leaves a minute
        // of slack.
        Assert.InRange(end, DateTime.Now.AddSeconds(5400 - 60), DateTime.Now.AddSeconds(5400));
        Assert.EndsWith("clip5400.mp4 volume 1 playing\n", Show("TV"));
    }

    [Fact]
    public void PickedShowingGivesItsEndTimeAndRemoveRestoresItsStart()
    {
        Films("clip5.mp4", "clip90.mp4");
        Start();
        Run("wait 1.5", "press O", "press Space", "click RPanel/Picks/0");
        // Films show a plain index; a series shows "s-0" (see SeriesTests).
        Assert.Equal("0", Field("Index"));
        Run(DateIs(tomorrow, 10));
        Run("click LPanel/Save", "click LPanel/DayUp", "click LPanel/Slots/0");
        // Picking the saved slot fills the fields with its end: 10:00 plus the 5-second clip gives
        // 10:00:05.
        Assert.Equal(("10", "0", "5"), (Field("Hour"), Field("Minute"), Field("Second")));

        Run("click LPanel/Remove", "wait 0.2");
        Assert.Equal(("10", "0", "0"), (Field("Hour"), Field("Minute"), Field("Second")));
        // After removal, each of the two films keeps an empty line.
        Assert.Equal("\r\r", Data("Schedule.txt"));
        Assert.Equal("8 Slots\n", Show("LPanel/Slots").TrimStart());
    }

    [Fact]
    public void DaysBrowseForwardAndStopAtTodayGoingBack()
    {
        Films("clip5.mp4");
        // 864000000000 ticks is one day, so this showing is two days from today at 10:00.
        File.WriteAllText("Movie Data/Schedule.txt", At(10) + 864000000000 + ",\r");
        Start();
        Run("wait 1.5", "press Space", "wait 0.2", "click LPanel/DayUp", "click LPanel/DayUp");
        Assert.Contains("Date \"" + tomorrow.AddDays(1).ToString("d") + "\"", Show("LPanel"));
        Assert.Contains("\"clip5.mp4\"", Show("LPanel/Slots"));
        // On a day other than today the time fields start at midnight.
        Assert.Equal(("0", "0"), (Field("Hour"), Field("Minute")));

        Run("click LPanel/DayDown", "wait 0.2");
        Assert.Contains("Date \"" + tomorrow.ToString("d") + "\"", Show("LPanel"));
        Assert.DoesNotContain("clip5.mp4", Show("LPanel/Slots"));
        // Two DayDowns from tomorrow reach today, and the second one goes no further back.
        Run("click LPanel/DayDown", "click LPanel/DayDown");
        Assert.Contains("Date \"" + DateTime.Today.ToString("d") + "\"", Show("LPanel"));
        Assert.Equal(DateTime.Now.Hour.ToString(), Field("Hour"));

        Run("click LPanel/YearUp", "click LPanel/MonthUp");
        Assert.Contains("Date \"" + DateTime.Today.AddYears(1).AddMonths(1).ToString("d") + "\"", Show("LPanel"));
        // On a day other than today the hour resets to 0 again.
        Assert.Equal((DateTime.Today.AddYears(1).AddMonths(1).Year.ToString(), "0"), (Field("Year"), Field("Hour")));
        Run("click LPanel/Now");
        Assert.Contains("Date \"" + DateTime.Today.ToString("d") + "\"", Show("LPanel"));
    }
}
