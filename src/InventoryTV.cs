/*
 * Drives the inventory scene: it lists movies and series, plays a chosen movie and moves movies
 * between series. Start loads the movies and marks nothing as playing (movieIndex -1). Three
 * seconds later it builds the lists and fills the series dropdown, where option 0 is "Not in a
 * Series" and option n is series n-1. PlayMovie toggles playback and rewires the dropdown so that
 * changing it calls MoveToSeries or removes the movie from its series, then RefreshMovies redraws
 * the lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using UnityEngine.SceneManagement;
using SimpleFileBrowser;
using System;

public class InventoryTV : TVAbstract
{
    public Transform content;
    public Transform inventoryMovies;
    public List<GameObject> inventorySeries;
	
	public GameObject inventoryMoviesPrefab;
	public GameObject inventorySeriesPrefab;
	public TMP_Dropdown seriesDropdown;


    void Start()
    {
        // When the active scene has build index 1 or 0, that scene is unloaded asynchronously.
        if(SceneManager.GetActiveScene().buildIndex == 1)
        {
            SceneManager.UnloadSceneAsync(1);
        }
        if(SceneManager.GetActiveScene().buildIndex == 0)
        {
            SceneManager.UnloadSceneAsync(0);
        }
        // Rows reach this component and the shared play-button list through these static fields;
        // RefreshMovies refills the list.
        MovieInventoryContainer.playButtons = new List<GameObject>();
        MovieInventoryContainer.tv = this;
        LoadMovies();
        movieIndex = -1;
        StartCoroutine(LateStart());
    }
    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(3f);
        RefreshMovies();
		List<string> seriesNames = new List<string>();
		seriesNames.Add("Not in a Series");
		foreach(TVSeries s in series)
		{
			seriesNames.Add(s.seriesName);
		}
		seriesDropdown.ClearOptions();
		seriesDropdown.AddOptions(seriesNames);
    }
    /// <summary>
    /// Returns the position of the first series listing mov, or -1 when none does.
    /// </summary>
    public int SeriesMovieIsIn(int mov)
    {
        int index = 0;
        foreach (TVSeries s in series)
        {
            if (s.SeriesHasMovie(mov))
            {
                return index;
            }
            index++;
        }
        return -1;
    }
    /// <summary>
    /// Out-of-range indices do nothing. The movie is taken out of its current series and appended
    /// to the end of ser; if ser is that same series, it just moves to the end.
    /// </summary>
    public void MoveToSeries(int mov, int ser)
    {
        if (mov >= 0 && mov < movies.Count && ser >= 0 && ser < series.Count)
        {
            int currentSeries = SeriesMovieIsIn(mov);
            if(currentSeries >= 0)
            {
                // Keeps the series' current-episode pointer on the same episode once an earlier or
                // current entry is removed. Example: index 2, movie at position 1 is removed,
                // index becomes 1. A pointer at the first entry stays there.
                if(series[currentSeries].index > 0 && series[currentSeries].index >= series[currentSeries].seriesMovieIndex.IndexOf(mov))
                {
                    series[currentSeries].index--;
                }
                series[currentSeries].seriesMovieIndex.Remove(mov);
                series[ser].seriesMovieIndex.Add(mov);
            }
            else
            {
                series[ser].seriesMovieIndex.Add(mov);
            }
            SaveSeries();
        }

    }
    public void PlayMovie(int movie)
    {
        
        if (movie >= 0 && movie < movies.Count)
        {
             // wasPaused is read before any Pause or Stop below changes the player state.
             bool wasPaused = videoPlayer.isPaused;
             // Clicking the playing movie pauses it, and the last branch then clears movieIndex to
             // -1, so the next click takes the first branch and sets the url and plays again.
             // Clicking another movie stops the current one first.
             if(videoPlayer.isPlaying) 
             {
                if (movieIndex == movie)
                {
                    Debug.Log("Pause");
                    videoPlayer.Pause();
                }
                else
                {
                    Debug.Log("Stop");
                    videoPlayer.Stop();
                }
             }
             if(movie != movieIndex || movieIndex < 0)
             {
                // Listeners are removed before value is set, so filling the dropdown for this
                // movie does not fire MoveToSeries; the new listener is added only afterwards.
                seriesDropdown.onValueChanged.RemoveAllListeners();
                Debug.Log("movie != movieIndex");
				List<string> seriesNames = new List<string>();
				seriesNames.Add("Not in a Series");
				foreach(TVSeries s in series)
				{
					seriesNames.Add(s.seriesName);
				}
				seriesDropdown.ClearOptions();
				seriesDropdown.AddOptions(seriesNames);
				// Example: a movie in series 2 shows option 3; a movie in no series gives -1 + 1 =
				// 0.
				seriesDropdown.value = SeriesMovieIsIn(movie) + 1;
				// The lambda captures movie, so later dropdown changes act on this movie until
				// another one is picked. Option 0 removes it from its series, adjusting the
				// episode pointer as MoveToSeries does, and saves only that series.
				seriesDropdown.onValueChanged.AddListener((int s)=> {
						if(seriesDropdown.value > 0)
						{
							MoveToSeries(movie, seriesDropdown.value - 1);
						}
						else
						{
							int currentSeries = SeriesMovieIsIn(movie);
							if(currentSeries >= 0)
							{
								if(series[currentSeries].index > 0 && series[currentSeries].index >= series[currentSeries].seriesMovieIndex.IndexOf(movie))
								{
									series[currentSeries].index--;
								}
								series[currentSeries].seriesMovieIndex.Remove(movie);           
								SaveSeries(currentSeries);
							}
						}
						RefreshMovies();
					}
				);

                movieIndex = movie;
                videoPlayer.url = movies[movie].url;

                // The stored volume goes to audio track 0.
                videoPlayer.SetDirectAudioVolume(0, movies[movie].volume);
                videoPlayer.Play();
                
             }
             else if (wasPaused)
             {
                 Debug.Log("Play2");
                 videoPlayer.Play();
             }
             else
             {
                 Debug.Log("movieIndex = -1");
                 movieIndex = -1;
             }
             
        }
        
    }
    public void RefreshMovies()
    {
        // All rows and series panels are destroyed and rebuilt from movies and series; playButtons
        // is refilled in row order, standalone movies first.
        MovieInventoryContainer.playButtons.Clear();
        foreach (Transform child in inventoryMovies)
        {
            Destroy(child.gameObject);
        }
        foreach (GameObject child in inventorySeries)
        {
            Destroy(child.gameObject);
        }
        inventorySeries.Clear();
        if(movies.Count > 0)
        {
            Debug.Log("movie: ");


            // movieCount is the real movie index and index counts only standalone rows. Example:
            // four movies with series A holding [3, 1] give standalone rows for movie 0 (index 0)
            // and movie 2 (index 1), and A's rows for movie 3 (index 0) and movie 1 (index 1).
            int movieCount = 0;
            int index = 0;
            foreach (MovieData movie in movies)
            {
                
                if (!MovieInSeries(movieCount))
                {
				    GameObject g = Instantiate(inventoryMoviesPrefab);
					g.GetComponent<MovieInventoryContainer>().index = index;
					g.GetComponent<MovieInventoryContainer>().movieIndex = movieCount;
					TextMeshProUGUI movieName = g.transform.GetChild(2).GetComponent<TextMeshProUGUI>();
					Button playButton = g.transform.GetChild(1).GetComponent<Button>();
					Slider volumeSlider = g.transform.GetChild(0).GetComponent<Slider>();
					MovieInventoryContainer.playButtons.Add(playButton.gameObject);
					movieName.text = movie.movieName;
					volumeSlider.value = movie.volume;
					// The movie that is playing gets a pause glyph at font size 16 on its button.
					if(movieCount == movieIndex && videoPlayer.isPlaying)
					{
						playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "▐ ▌";
						playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = 16;
					}
					g.transform.SetParent(inventoryMovies, false);
					index++; 
                }
                movieCount++;
            }
        }
        if(series.Count > 0)
        {
            Debug.Log("series: ");            
            foreach (TVSeries s in series)
            {
				GameObject g = Instantiate(inventorySeriesPrefab);
                
				g.transform.GetChild(0).GetComponent<TextMeshProUGUI>().useMaxVisibleDescender = true;
				g.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "\u00A0" + s.seriesName + "\u00A0";
                Transform seriesMovies = g.transform.GetChild(1);
                inventorySeries.Add(g);
                g.transform.SetParent(content, false);
                // Inside a series, index is the episode position within seriesMovieIndex.
                int index = 0;
                foreach (int movie in s.seriesMovieIndex)
                {
                    GameObject g2 = Instantiate(inventoryMoviesPrefab);
                    g2.GetComponent<MovieInventoryContainer>().index = index;
                    g2.GetComponent<MovieInventoryContainer>().movieIndex = movie;
                    TextMeshProUGUI movieName = g2.transform.GetChild(2).GetComponent<TextMeshProUGUI>();
                    Button playButton = g2.transform.GetChild(1).GetComponent<Button>();
                    MovieInventoryContainer.playButtons.Add(playButton.gameObject);
                    Slider volumeSlider = g2.transform.GetChild(0).GetComponent<Slider>();
                    movieName.text = movies[movie].movieName;
                    volumeSlider.value = movies[movie].volume;
                    if(movie == movieIndex && videoPlayer.isPlaying)
                    {
                        playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "▐ ▌";
                        playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = 16;
                    }
                    g2.transform.SetParent(seriesMovies, false);
                    index++;
                }
            }
        }
        Debug.Log("done: ");
    }

    public void SetVolume()
    {
    }
    // Update is called once per frame
    void Update()
    {

    }
    void OnDestroy()
    {
        Debug.Log("dead");
    }
}
