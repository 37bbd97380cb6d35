/*
 * Shows a menu board that pages through the player's movies and then its series in a grid of
 * rowSize rows by colSize cells, and manages the menu's background music and which of two volume
 * sliders is visible. Start fetches the music source and fixes the grid at 3 rows of 10 cells.
 * Each enable calls LateStart, which calls Refresh after two seconds and then hands over to a
 * cycle that calls it every thirty seconds. Refresh rebuilds the grid from prefabs for the current
 * page and advances page, series and rowOffset. Successive calls therefore walk through every
 * movie page, then every series page, then back to the movies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class MenuCanvas : MonoBehaviour
{
    public GameObject columPrefab;
    public GameObject containerPrefab;
    public Transform content;

    public TVPlayer player;
    public Slider elevatorVolume, movieVolume;
    /// <summary>
    /// page counts pages within the current mode. rowOffset is the running count of movies skipped
    /// because they belong to a series; it carries across movie pages, so the next page resumes
    /// after them. pageSize is colSize * rowSize, which is 30 once Start runs.
    /// </summary>
    int page, pageSize, colSize, rowSize, rowOffset;
    /// <summary>
    /// False while movies are listed and true while series are listed; Refresh flips it when it
    /// reaches the end of either list.
    /// </summary>
    bool series;

    /// <summary>
    /// Taken from the AudioSource on player.menuCanvas in Start and null until then, which is why
    /// OnEnable and OnDisable test it.
    /// </summary>
    AudioSource elevatorMusic;

    /// <summary>
    /// Rewinds the pagination to the first movie page and leaves the grid sizes untouched.
    /// </summary>
    public void Reset()
    {
        series = false;
        rowOffset = 0;
        page = 0;
    }

    /// <summary>
    /// Waits one second, then copies the music's current volume into the menu slider.
    /// </summary>
    IEnumerator UpdateVolume()
    {
        yield return new WaitForSeconds(1);
        elevatorVolume.value = elevatorMusic.volume;
    }
    /// <summary>
    /// Pushes the menu slider's value into the music source; elevatorMusic must already have been
    /// set by Start.
    /// </summary>
    public void OnVolumeChange()
    {
        elevatorMusic.volume = elevatorVolume.value;
    }

    // Start is called before the first frame update
    void Start()
    {
        Reset();
        elevatorMusic = player.menuCanvas.GetComponent<AudioSource>();
        elevatorMusic.Play();
        elevatorVolume.value = elevatorMusic.volume;

        // Refresh builds nothing useful while these are zero. The first Refresh comes two seconds
        // after enabling, after Start has set them.
        colSize = 10;
        rowSize = 3;
        pageSize = colSize * rowSize;
    }

    /// <summary>
    /// Delays the first Refresh by two seconds after enabling, then starts the thirty-second cycle.
    /// </summary>
    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(2f);
        Refresh();
        StartCoroutine(CycleRefresh());
    }

    /// <summary>
    /// Refreshes every thirty seconds by starting a new copy of itself after each pass. Because
    /// each enable calls LateStart again, each enable begins another such chain.
    /// </summary>
    IEnumerator CycleRefresh()
    {
        yield return new WaitForSeconds(30f);
        Refresh();
        StartCoroutine(CycleRefresh());
    }

    private void OnEnable()
    {
        StartCoroutine(LateStart());
        // On the first enable Start has not run yet, so elevatorMusic is null and this block is
        // skipped. On later enables the menu slider replaces the movie slider and the music
        // restarts.
        if (player.volumeSlider != null && elevatorMusic != null)
        {

            movieVolume.gameObject.SetActive(false);
            elevatorVolume.gameObject.SetActive(true);

            elevatorMusic.Play();
            elevatorVolume.value = elevatorMusic.volume;
            Debug.Log("Enable: " + elevatorMusic.volume);
        }
    }
    /// <summary>
    /// Hands the shared volume control back to the movie slider and silences the music, which is
    /// still unset if this is disabled before Start has run.
    /// </summary>
    private void OnDisable()
    {
        if (movieVolume != null && elevatorVolume != null)
        {
            movieVolume.gameObject.SetActive(true);
            elevatorVolume.gameObject.SetActive(false);
            if (elevatorMusic != null)
            {
                elevatorMusic.Stop();
            }
        }
    }
    /// <summary>
    /// Destroys the current cells and builds the next page. In movie mode each cell shows "index)
    /// name" for a movie that is not in a series. In series mode each cell shows the series name,
    /// its current episode number and that episode's movie. When the last item of a list is placed,
    /// the rest of the page is padded with blank cells, the mode flips and page returns to 0;
    /// otherwise page advances by one.
    /// </summary>
    public void Refresh()
    {
        // Destroy takes effect at the end of the frame, so the old cells still exist while the new
        // ones are added.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        if (!series)
        {
            // The first child of child 1 holds the board's heading text.
            transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Movies";
            for (int i = 0; i < rowSize; i++)
            {
                GameObject obj = Instantiate(columPrefab);

                obj.transform.SetParent(content, false);
                for (int j = 0; j < colSize; j++)
                {
                    // Cell position plus skipped movies. For example, page 1, row 2, cell 3 with
                    // rowOffset 4 gives 30 + 20 + 3 + 4 = 57.
                    int index = page * pageSize + i * colSize + j + rowOffset;
                    if (index < player.movies.Count)
                    {
                        if (!player.MovieInSeries(index))
                        {
                            GameObject container = Instantiate(containerPrefab);
                            container.transform.SetParent(obj.transform, false);
                            container.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = index + ") " + player.movies[index].movieName;

                            // The last movie has been placed. Blank cells fill the rest of this
                            // row and every lower row so the grid keeps its shape, then the board
                            // switches to the first page of series.
                            if (index == player.movies.Count - 1)
                            {
                                page = 0;
                                series = true;
                                rowOffset = 0;
                                if (j < colSize)
                                {
                                    for (int t = j + 1; t < colSize; t++)
                                    {
                                        GameObject container1 = Instantiate(containerPrefab);
                                        container1.transform.SetParent(obj.transform, false);
                                        container1.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
                                    }
                                    for (int k = i + 1; k < rowSize; k++)
                                    {
                                        GameObject obj1 = Instantiate(columPrefab);

                                        obj1.transform.SetParent(content, false);
                                        for (int g = 0; g < colSize; g++)
                                        {
                                            GameObject container1 = Instantiate(containerPrefab);
                                            container1.transform.SetParent(obj1.transform, false);
                                            container1.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
                                        }
                                    }

                                }
                                return;
                            }
                        }
                        else
                        {
                            // A movie in a series takes no cell. The skip count rises and j steps
                            // back, so the same cell tries the next index, which is recomputed
                            // with the new rowOffset.
                            rowOffset++;
                            j--;
                        }

                    }
                    else
                    {
                        // Reached when skips run past the end of the list, for example when the
                        // last movie belongs to a series. Unlike the branch above, padding starts
                        // at the current cell j, because nothing was placed there.
                        if (j < colSize)
                        {
                            for (int t = j; t < colSize; t++)
                            {
                                GameObject container = Instantiate(containerPrefab);
                                container.transform.SetParent(obj.transform, false);
                                container.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
                            }
                            for (int k = i + 1; k < rowSize; k++)
                            {
                                GameObject obj1 = Instantiate(columPrefab);

                                obj1.transform.SetParent(content, false);
                                for (int g = 0; g < colSize; g++)
                                {
                                    GameObject container = Instantiate(containerPrefab);
                                    container.transform.SetParent(obj1.transform, false);
                                    container.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
                                }
                            }

                        }
                        page = 0;
                        series = true;
                        rowOffset = 0;
                        return;
                    }
                }
            }
            // A full page was filled without reaching the end. The next Refresh continues with the
            // following page of movies, and rowOffset is kept.
            page++;
        }
        else
        {
            transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Series";
            for (int i = 0; i < rowSize; i++)
            {
                // Rows are created here only when some series exist. With none, obj stays null and
                // the first cell falls into the padding branch below, which makes its own rows.
                GameObject obj = null;
                if (player.series.Count > 0)
                {
                    obj = Instantiate(columPrefab);
                    obj.transform.SetParent(content, false);
                }

                for (int j = 0; j < colSize; j++)
                {
                    // No skipping happens here; page 0, row 1, cell 4 is series 14.
                    int index = page * pageSize + i * colSize + j;
                    if (index < player.series.Count)
                    {

                        GameObject container = Instantiate(containerPrefab);
                        container.transform.SetParent(obj.transform, false);
                        // The episode shown is the series' index field, displayed one-based. With
                        // index 2 the label reads "(ep 3)" followed by the movie at
                        // seriesMovieIndex[2].
                        if (player.series[index].seriesMovieIndex.Count > 0)
                        {
                            Debug.Log(index);

                            container.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = index + ") " + player.series[index].seriesName + " (ep " + (player.series[index].index + 1) + ") " + player.movies[player.series[index].seriesMovieIndex[player.series[index].index]].movieName;
                        }
                        else
                        {
                            container.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = index + ") " + player.series[index].seriesName + " (ep N/A) ";
                        }
                        // Last series placed: padding works as in movie mode, then the board
                        // switches back to the movies at page 0. rowOffset was already cleared
                        // when series mode began.
                        if (index == player.series.Count - 1)
                        {
                            if (j < colSize)
                            {
                                for (int t = j + 1; t < colSize; t++)
                                {
                                    GameObject container1 = Instantiate(containerPrefab);
                                    container1.transform.SetParent(obj.transform, false);
                                    container1.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
                                }
                                for (int k = i + 1; k < rowSize; k++)
                                {
                                    GameObject obj1 = Instantiate(columPrefab);

                                    obj1.transform.SetParent(content, false);
                                    for (int g = 0; g < colSize; g++)
                                    {
                                        GameObject container1 = Instantiate(containerPrefab);
                                        container1.transform.SetParent(obj1.transform, false);
                                        container1.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
                                    }
                                }

                            }
                            page = 0;
                            series = false;
                            return;
                        }
                    }
                    else
                    {
                        // Reached when the page starts at or past the end of the series list, as
                        // with an empty list; every row from i on is created blank.
                        for (int k = i; k < rowSize; k++)
                        {
                            GameObject obj1 = Instantiate(columPrefab);

                            obj1.transform.SetParent(content, false);
                            for (int g = 0; g < colSize; g++)
                            {
                                GameObject container1 = Instantiate(containerPrefab);
                                container1.transform.SetParent(obj1.transform, false);
                                container1.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
                            }
                        }
                        page = 0;
                        series = false;
                        return;
                    }
                }

            }
            // The next Refresh shows the following page of series.
            page++;
        }
    }
}
