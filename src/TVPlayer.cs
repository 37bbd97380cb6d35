/*
 * Drives playback from the schedule each frame: while nothing plays, the menu is shown and the
 * first due showing, checking movies first and then series, is loaded into the VideoPlayer and
 * started. When a showing starts, its start time is removed from its row, the guide and
 * AddShowing's inventory are rebuilt, and for series the episode position advances and is saved.
 * Playback stops when another start time has come due, and the menu returns when a clip ends. It
 * also passes volume changes and series creation and removal from the UI on to the shared lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class TVPlayer : TVAbstract
{
    public Slider volumeSlider;
    public MovieData movieData;
    public bool isStarted = false;
    private bool isFirstTime;
    public TVSchedule tvschedule;
    public SeriesInventory seriesInventory;
    public AddShowing addShowing;
    public MenuCanvas menuCanvas;
    // Start is called before the first frame update
    void Start()
    {
        // Whichever of build scenes 0 and 1 is active when this starts is unloaded asynchronously.
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            SceneManager.UnloadSceneAsync(1);
        }

        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            SceneManager.UnloadSceneAsync(0);
        }

        // Publishes this component through the static SeriesContainer.player.
        SeriesContainer.player = gameObject.GetComponent<TVPlayer>();
        LoadMovies();
        movieIndex = 0;
        isFirstTime = true;
        // At the end of a clip EndReached brings back the menu and lets Update look for the next
        // showing.
        videoPlayer.loopPointReached += EndReached;
    }

    void EndReached(UnityEngine.Video.VideoPlayer vp)
    {
        menuCanvas.gameObject.SetActive(true);
        isStarted = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isStarted)
        {
            if (!menuCanvas.gameObject.activeSelf)
            {
                menuCanvas.gameObject.SetActive(true);
            }

            if (TimeToPlay())
            {
                menuCanvas.gameObject.SetActive(false);
            }
            
        }
        else
        {
            // A showing's time is removed when it starts, so any past time left means another
            // showing is due; stopping here lets the next frame's TimeToPlay start it.
            if (TimeToStop())
            {
                isStarted = false;
                videoPlayer.Stop();
            }
        }
    }

    bool TimeToStop()
    {
        foreach (List<long> dts in schedule.startTimes)
        {
            foreach(long dt in dts)
            {
                if (System.DateTime.Now > DateTime.FromBinary(dt))
                {
                    return true;
                }
            }
        }

        foreach (List<long> dts in seriesSchedule.startTimes)
        {
            foreach (long dt in dts)
            {
                if (System.DateTime.Now > DateTime.FromBinary(dt))
                {
                    return true;
                }
            }
        }
        return false;
    }

    IEnumerator AddShowingReload()
    {
        yield return new WaitForSeconds(1);
        addShowing.ReloadInventory();
    }

    /// <summary>
    /// On the first series showing the slider is set from the movie's volume one second later
    /// rather than at once.
    /// </summary>
    IEnumerator LateSound(int seriesEppisodeMovieID)
    {
        yield return new WaitForSeconds(1);
        volumeSlider.value = movies[seriesEppisodeMovieID].volume;
    }

    bool TimeToPlay()
    {
        // movieIndex counts rows during the scan, so after a movie starts it holds that movie's
        // position.
        movieIndex = 0;
        foreach (List<long> dts in schedule.startTimes)
        {
            foreach (long dt in dts)
            {
                if (System.DateTime.Now > DateTime.FromBinary(dt))
                {
                    videoPlayer.url = movieData.url = movies[movieIndex].url;
                    videoPlayer.SetDirectAudioVolume(0,movies[movieIndex].volume);
                    if (isFirstTime)
                    {
                        isFirstTime = false;
                    }
                    volumeSlider.value = movies[movieIndex].volume;
                    movieData.volume = movies[movieIndex].volume;
                    movieData.movieName= movies[movieIndex].movieName;
                    videoPlayer.aspectRatio = VideoAspectRatio.FitOutside;
                    // Returning right after this Remove matters, since the foreach would throw if
                    // it moved on in the list it just changed. Update only calls here when
                    // isStarted is false, so the checks below are true only once a showing has
                    // started.
                    dts.Remove(dt);
                    tvschedule.ResetContent();
                    addShowing.ReloadInventory();
                    videoPlayer.Play();
                    isStarted = true;
                }

                if(isStarted)
                {
                    return true;
                }
            }

            if (isStarted)
            {
                return true;
            }
            movieIndex++;
        }

        int i = 0;
        foreach (List<long> d in seriesSchedule.startTimes)
        {
            foreach (long dt in d)
            {
                if (System.DateTime.Now > DateTime.FromBinary(dt))
                {
                    if (series[i].seriesMovieIndex.Count > 0)
                    {
                        // The series' stored position picks the episode: position 1 with ids 4 and
                        // 9 plays movie 9, then Index wraps the position to 0 and SaveSeries
                        // writes it.
                        int mi = series[i].seriesMovieIndex[series[i].index];
                        movieData.url= videoPlayer.url = movies[mi].url;
                        videoPlayer.SetDirectAudioVolume(0, movies[mi].volume);
                        if (isFirstTime)
                        {
                            isFirstTime = false;
                            StartCoroutine(LateSound(mi));
                        }
                        else
                        {
                            volumeSlider.value = movies[mi].volume;
                        }
                        
                        movieData.volume = movies[mi].volume;
                        movieData.movieName = movies[mi].movieName;
                        videoPlayer.aspectRatio = VideoAspectRatio.FitOutside;
                        // For series, movieIndex becomes the movie id, so SetVolume adjusts that
                        // episode's movie.
                        movieIndex = mi;
                        series[i].Index();
                        d.Remove(dt);
                        tvschedule.ResetContent();
                        addShowing.ReloadInventory();

                        SaveSeries();
                        videoPlayer.Play();
                        isStarted = true;
                    }
                    else
                    {
                        // A due showing of an empty series is removed, and the guide stays up
                        // since nothing plays; the next frame looks for another due showing.
                        d.Remove(dt);
                        tvschedule.ResetContent();
                        return false;
                    }



                    if (isStarted)
                    {
                        return true;
                    }
                }

                if (isStarted)
                {
                    return true;
                }
            }

            if (isStarted)
            {
                return true;
            }
            i++;
        }

        return false;
    }

    public override void SetVolume(float volume,int index)
    {
        // Volume changes are ignored while nothing is playing.
        if (isStarted)
        {
            base.SetVolume(volume, index);
        }
    }

    public void SetVolume(float volume)
    {
        SetVolume(volume, movieIndex);
    }

    public void SetVolume()
    {
        SetVolume(volumeSlider.value);
    }

    IEnumerator SelectAfterCreateSeries()
    {
        yield return new WaitForSeconds(0.2F);
        // The child at series.Count - 1 is taken as the entry for the series just created, and its
        // Clicked(1) runs after a short wait that follows ReloadInventory.
        addShowing.content.GetChild(series.Count - 1).GetComponent<MovieContainer>().Clicked(1);
    }

    public void CreateSeries()
    {
        // An empty name does nothing; a new series starts at position 0 with no episodes.
        if (seriesInventory.SeriesNameField.text != "")
        {
            CreateSeries(seriesInventory.SeriesNameField.text, 0, new string[0]);
            SaveSeries();
            // Saving the series schedule writes the new series' empty row, keeping the file's rows
            // in line with the series files.
            SaveSeriesSchedule();
            addShowing.ReloadInventory();
            StartCoroutine(SelectAfterCreateSeries());

            seriesInventory.SeriesNameField.text = "";
        }
    }

    public override void RemoveSeries(int removeIndex)
    {
        base.RemoveSeries(removeIndex);
        // After the shared removal, the guide and inventory are rebuilt so they drop the removed
        // entry.
        tvschedule.ResetContent();
        addShowing.ReloadInventory();
    }

    public override void RemoveMovie(int removeIndex)
    {
        base.RemoveMovie(removeIndex);
        tvschedule.ResetContent();
        addShowing.ReloadInventory();
    }
}
