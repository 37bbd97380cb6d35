/*
 * Keeps the TV's library of movies and series, their scheduled start times, and their copies on
 * disk under the Movie Data folder. Positions in the movies and series lists serve as ids, and
 * schedule.startTimes and seriesSchedule.startTimes hold one row of DateTime.ToBinary values per
 * movie or series at the same position, so every add or remove must change list and row together.
 * LoadMovies reads movie files, then series files, then the two schedule files, in that order
 * because schedule rows and series episode ids refer to movie positions. Removals shift later
 * positions down, rewrite every file from position zero and delete the one left over at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Video;

public abstract class TVAbstract : MonoBehaviour
{
    /// <summary>
    /// Position in this list is the movie id used by schedule rows, series episode lists and the
    /// mdata file names.
    /// </summary>
    public List<MovieData> movies = new List<MovieData>();
    public List<TVSeries> series = new List<TVSeries>();
    public VideoPlayer videoPlayer;
    /// <summary>
    /// Row i lists the start times of movies[i]; seriesSchedule below does the same for series[i].
    /// </summary>
    public ScheduleList schedule = new ScheduleList();
    public ScheduleList seriesSchedule = new ScheduleList();
    
    /// <summary>
    /// Position of the movie set to play; SetVolume only touches the live player when its index
    /// equals this.
    /// </summary>
    public int movieIndex = 0;

    public int LoadMovie(string mname,string mpath, double duration)
    {
        // A .mpeg4 file is renamed on disk to .mp4 before it is stored, so the stored url and name
        // always follow the renamed file.
        if (mpath.EndsWith(".mpeg4"))
        {
            // Both the path and the name must contain a dot; for example clip.mpeg4 becomes
            // clip.mp4 in the same folder.
            string newMPath = mpath.Substring(0, mpath.LastIndexOf(".")) + ".mp4";
            string newMName = (mname.Substring(0, mname.LastIndexOf(".")) + ".mp4");

            System.IO.File.Move(mpath, newMPath);
            mpath = newMPath;
            mname = newMName;
        }


        // Nothing is written to disk here; the new movie stays in memory until SaveMovie or
        // SavieMovies runs.
        movies.Add(ScriptableObject.CreateInstance<MovieData>());
		movies[movies.Count - 1].name = mname;
		movies[movies.Count-1].movieName = mname;
		movies[movies.Count-1].url = mpath;
        movies[movies.Count - 1].volume = 1;
        movies[movies.Count - 1].duration = duration;
        // An empty schedule row is added in step so row and movie share a position, and that
        // position is returned.
        schedule.startTimes.Add(new List<long>());

        return movies.Count - 1;
    }

    public void Schedule(int index,long time)
    {
        // Rows stay sorted ascending after each add; a repeated time is kept twice.
        schedule.startTimes[index].Add(time);
        schedule.startTimes[index].Sort();
    }

    public void SeriesSchedule(int index, long time)
    {
        // Times for a series with no episodes are dropped without notice, and LoadSeriesSchedule
        // goes through here too.
        if (series[index].seriesMovieIndex.Count > 0)
        {
            seriesSchedule.startTimes[index].Add(time);
            seriesSchedule.startTimes[index].Sort();
        }
    }

    public void LoadSeries(string path)
    {
        if(File.Exists(path))
        {
            string data = System.IO.File.ReadAllText(path);
            // The file holds three '\r'-separated lines, as TVSeries.Save writes them: name,
            // current episode position, comma-separated movie ids.
            string[] lineData = data.Split('\r');
            string sname = lineData[0];
            int index = int.Parse(lineData[1]);
            string[] movieIndexes = lineData[2].Split(",");

            // Ids that are not numbers, such as the single empty string from an empty id line, are
            // skipped by CreateSeries.
            CreateSeries(sname, index, movieIndexes);
        }
    }

    public void LoadSeries()
    {
        int i = 0;
        // Files are read from s-0000.txt upward and stop at the first missing number, so file
        // order gives each series its position.
        string path = "Movie Data/s-" + i.ToString("0000") + ".txt";
        while (File.Exists(path))
        {
            LoadSeries(path);
            i++;
            path = "Movie Data/s-" + i.ToString("0000") + ".txt";
        }
    }

    /// <summary>
    /// Works out which episode position plays at the given time: the stored position plus one for
    /// each scheduled showing already before that time, wrapped round the episode count. Example:
    /// position 2, three earlier showings, 4 episodes gives 5, wrapped to 1. With no episodes it
    /// throws, so nothing is scheduled.
    /// </summary>
    public int ReturnSeriesIndex(int ser, DateTime time)
    {
        int i = series[ser].index;
        foreach (long v in seriesSchedule.startTimes[ser])
        {
            if (time > DateTime.FromBinary(v))
            {
                i++;
            }
        }

        i %= series[ser].seriesMovieIndex.Count;

        return i;
    }

    public void CreateSeries(string sname,int sindex,string[] movs)
    {
        series.Add(new TVSeries());
        // The schedule row is added together with the series so seriesSchedule.startTimes[i]
        // belongs to series[i].
        seriesSchedule.startTimes.Add(new List<long>());
        series[series.Count-1].seriesName = sname;
        series[series.Count-1].index = sindex;

        series[series.Count-1].seriesMovieIndex = new List<int>();

        if (movs.Length>0)
        {
            foreach (string movie in movs)
            {
                if(int.TryParse(movie,out int id))
                {
                    series[series.Count-1].seriesMovieIndex.Add(id);
                }
            }
        }
    }

    public virtual void RemoveSeries(int removeIndex)
    {
        seriesSchedule.startTimes.RemoveAt(removeIndex);
        series.Remove(series[removeIndex]);
        SaveSeries();
        // After the shift SaveSeries rewrites files 0 to Count-1, so the file numbered Count still
        // holds the old last series and is deleted; removing 1 of 3 rewrites s-0000 and s-0001 and
        // deletes s-0002.
        RemoveSeriesFile(series.Count);
        SaveSeriesSchedule();
    }

    public virtual void RemoveMovie(int removeIndex)
    {
        // Same shift as for series: all movie files are rewritten and the old last file deleted,
        // and the later movie ids stored in series lists move down one.
        schedule.startTimes.RemoveAt(removeIndex);
        movies.Remove(movies[removeIndex]);
        foreach (TVSeries s in series)
        {
            for (int k = 0; k < s.seriesMovieIndex.Count; k++)
            {
                // For example, removing movie 3 turns episode id 5 into 4 and leaves id 2 alone.
                if (s.seriesMovieIndex[k] > removeIndex) s.seriesMovieIndex[k]--;
            }
        }
        SavieMovies();
        RemoveMovieFile(movies.Count);
        SaveSchedule();
        
    }

    public void RemoveSeriesFile(int mfileIndex)
    {
        string path = "Movie Data/s-" + mfileIndex.ToString("0000") + ".txt";

        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public void RemoveMovieFile(int mfileIndex)
    {
        // Movie file numbers are not zero-padded, unlike series files: mdata12.txt against
        // s-0012.txt.
        string path = "Movie Data/mdata" + mfileIndex + ".txt";

        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public void SaveMovie(int index)
    {
        string path = "Movie Data/mdata" + index + ".txt";
        string data = movies[index].Save();
        // The writer overwrites any earlier file for this index.
        StreamWriter writer = new StreamWriter(path, false);
        writer.Write(data);
        writer.Close();
    }

    public void SavieMovies()
    {
        int i = 0;
        foreach(MovieData md in movies)
        {
            SaveMovie(i);
            i++;
        }

        // Series are saved too, since RemoveMovie changes the episode ids they store.
        SaveSeries();
    }

    public void SaveSchedule()
    {
        string path = "Movie Data/Schedule.txt";
        string data = "";
        // Each row becomes its times, each followed by a comma, then '\r'; an empty row still
        // writes '\r' so row positions on disk match movie positions. Times already past are
        // dropped, so saving also prunes.
        foreach (List<long> dt in schedule.startTimes)
        {

            foreach(long d in dt)
            {
                if(DateTime.Now < DateTime.FromBinary(d)) { data += d.ToString() + ","; }
            }

            data += "\r";
        }

        File.WriteAllText(path,data);
    }

    public void SaveSeriesSchedule()
    {
        string path = "Movie Data/SeriesSchedule.txt";
        string data = "";
        foreach (List<long> dt in seriesSchedule.startTimes)
        {

            foreach (long d in dt)
            {
                if (DateTime.Now < DateTime.FromBinary(d)) { data += d.ToString() + ","; }
            }

            data += "\r";
        }

        File.WriteAllText(path, data);
    }

    public void LoadMovies()
    {
        int i = 0;
        // Each mdataN.txt is JSON read into mData; loading stops at the first missing number.
        string path = "Movie Data/mdata" + i + ".txt";
        while (File.Exists(path))
        {
            mData md = JsonUtility.FromJson<mData>(File.ReadAllText(path));
            movies.Add(ScriptableObject.CreateInstance<MovieData>());
            movies[i].movieName = md.movieName;
            movies[i].name = md.movieName;
            movies[i].volume = md.volume;
            movies[i].url = md.url;
            movies[i].duration = md.duration;
            schedule.startTimes.Add(new List<long>());

            i++;
            path = "Movie Data/mdata" + i + ".txt";
        }
        
        // Series and schedules come after the movies because they index into the movie list and
        // into the rows just added.
        LoadSeries();
        LoadSchedule();
        LoadSeriesSchedule();
    }

    public void LoadSchedule()
    {
        string path = "Movie Data/Schedule.txt";
        // File.ReadAllText throws if the file does not exist. The trailing '\r' that SaveSchedule
        // writes leaves a last empty piece; it has no times, so its row number, one past the last
        // movie, is never used.
        string[] data = System.IO.File.ReadAllText(path).Split("\r");
        int i = 0;
        foreach (string s in data)
        {
            string[] mdata = s.Split(",");
            foreach (string ms in mdata)
            {
                if (ms.Length > 0)
                {
                    // Past times are dropped again on load, so a showing missed while the program
                    // was closed is not played later.
                    if(DateTime.FromBinary(long.Parse(ms)) > DateTime.Now)
                    {
                        Schedule(i, long.Parse(ms));
                    }
                }
            }

            i++;
        }
    }

    public void LoadSeriesSchedule()
    {
        string path = "Movie Data/SeriesSchedule.txt";
        string[] data = System.IO.File.ReadAllText(path).Split("\r");
        int i = 0;
        foreach (string s in data)
        {
            string[] mdata = s.Split(",");
            foreach (string ms in mdata)
            {
                if (ms.Length > 0)
                {
                    if (DateTime.FromBinary(long.Parse(ms)) > DateTime.Now)
                    {
                        // SeriesSchedule ignores times for series that have no episodes.
                        SeriesSchedule(i, long.Parse(ms));
                    }
                }
            }

            i++;
        }
    }

    /// <summary>
    /// Returns true when any series lists this movie id among its episodes.
    /// </summary>
    public bool MovieInSeries(int movie)
    {
        if (series.Count > 0)
        {
            foreach (TVSeries s in series)
            {
                if (s.seriesMovieIndex.Count>0)
                {
                    foreach (int sm in s.seriesMovieIndex)
                    {
                        if (sm == movie)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    public void SaveSeries(int s)
    {
        // Out-of-range positions are ignored; the file name pads the position to four digits.
        if (s <= series.Count - 1)
        {
            string data = series[s].Save();
            System.IO.File.WriteAllText("Movie Data/s-" + s.ToString("0000") + ".txt", data);
        }
    }

    public void SaveSeries()
    {
        int i = 0;
        foreach (TVSeries s in series)
        {
            SaveSeries(i);
            i++;
        }
    }

    public virtual void SetVolume(float volume,int index)
    {
        // The live player's volume changes only for the current movie; the stored volume changes
        // for any non-negative index and is written to disk at once.
        if (movieIndex == index && index>=0)
        {
            videoPlayer.SetDirectAudioVolume(0, volume);
        }

        if (index >= 0)
        {
            movies[index].volume = volume;
            SaveMovie(index);
        }
    }
}

/// <summary>
/// A series is a name, the position of the episode to play next, and a list of movie ids in play
/// order.
/// </summary>
public class TVSeries
{
    public string seriesName;
    public int index;
    public List<int> seriesMovieIndex;

    public string Save()
    {
        // For example name Show, position 2 and ids 4 and 7 give Show\r2\r4,7 with no trailing
        // comma; LoadSeries reads this back.
        string data = seriesName + "\r" + index +"\r";
        int i = 0;
        foreach(int j in this.seriesMovieIndex)
        {
            data += j;
            if(i < seriesMovieIndex.Count - 1)
            {
                data += ",";
            }
            i++;
        }

        return data;
    }
    
    public void AddMovie(int movie)
    {
        seriesMovieIndex.Add(movie);
    }

    public void RemoveMovieAt(int index)
    {
        if(index>=0 && index < seriesMovieIndex.Count)
        {
            seriesMovieIndex.RemoveAt(index);
        }
    }

    public void RemoveMovie(int item)
    {
        if (SeriesHasMovie(item))
        {
            // Only the first occurrence of the id is removed.
            seriesMovieIndex.Remove(item);
        }
    }

    public void AddMovie(int movie,int position)
    {
        // Insert throws when position is negative or greater than the list length.
        seriesMovieIndex.Insert(position,movie);
    }

    public void Index()
    {
        // Moves to the next episode and wraps to 0: with 3 episodes, position 2 becomes 0.
        index++;
        if (index >= seriesMovieIndex.Count)
        {
            index = 0;
        }
    }

    public bool SeriesHasMovie(int mov)
    {
        return seriesMovieIndex.Contains(mov);
    }
}

[Serializable]
public class ScheduleList
{
    /// <summary>
    /// Outer index is the movie or series position; inner values are DateTime.ToBinary start times.
    /// </summary>
    public List<List<long>> startTimes = new List<List<long>>();
}
