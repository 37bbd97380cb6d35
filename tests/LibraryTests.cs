/*
 * Saves a library through one TVPlayer and reads it back into a fresh one in the same working
 * directory. The test checks films, volumes, lengths and the series, and that only future start
 * times survive in both schedules.
 */
using System;
using UnityEngine;
using Xunit;

public class LibraryTests : Station
{
    [Fact]
    public void SavedLibraryLoadsBackWithoutPastShowings()
    {
        TVPlayer saved = new GameObject("TV").AddComponent<TVPlayer>();
        saved.LoadMovie("clip5.mp4", Clip("clip5.mp4"), 5);
        saved.LoadMovie("clip90.mp4", Clip("clip90.mp4"), 90);
        saved.movies[1].volume = 0.5f;
        saved.CreateSeries("Show", 0, new[] { "1" });
        // Both times are an hour either side of now, kept as DateTime.ToBinary longs, the form the
        // loaded start lists are compared with.
        long future = DateTime.Now.AddHours(1).ToBinary(), past = DateTime.Now.AddHours(-1).ToBinary();
        saved.Schedule(0, future);
        saved.Schedule(0, past);
        saved.SeriesSchedule(0, future);
        saved.SeriesSchedule(0, past);
        saved.SavieMovies();
        saved.SaveSchedule();
        saved.SaveSeriesSchedule();

        TVPlayer loaded = new GameObject("TV").AddComponent<TVPlayer>();
        // LoadMovies alone brings back the series and both schedules too.
        loaded.LoadMovies();

        Assert.Equal(new[] { "clip5.mp4", "clip90.mp4" }, loaded.movies.ConvertAll(m => m.movieName));
        Assert.Equal(Clip("clip90.mp4"), loaded.movies[1].url);
        Assert.Equal(new[] { 1f, 0.5f }, loaded.movies.ConvertAll(m => m.volume));
        Assert.Equal(new[] { 5d, 90d }, loaded.movies.ConvertAll(m => m.duration));
        Assert.Equal("Show", loaded.series[0].seriesName);
        Assert.Equal(new[] { 1 }, loaded.series[0].seriesMovieIndex);
        Assert.Equal(new[] { future }, loaded.schedule.startTimes[0]);
        // Film 1 was never scheduled, yet it still has a list, and that list is empty.
        Assert.Empty(loaded.schedule.startTimes[1]);
        Assert.Equal(new[] { future }, loaded.seriesSchedule.startTimes[0]);
    }
}
