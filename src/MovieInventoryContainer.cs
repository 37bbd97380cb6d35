/*
 * Runs one movie row of the inventory TV list: a play button, a volume slider, a name label and a
 * hidden name editor, all found by child position in Start. The static tv and playButtons are
 * shared by all rows. A play click resets every other row's button glyph, marks this one and asks
 * tv to play the movie. Volume changes go to tv for this movie alone; for a movie in a series with
 * Ctrl held, they go to every episode and to the sibling sliders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Video;

public class MovieInventoryContainer : MonoBehaviour, IPointerClickHandler
{
    public int index, movieIndex;
    public static InventoryTV tv;
    public static List<GameObject> playButtons;
    public Button playButton;
    public Slider volSlider;
    public TMP_InputField MovieNameField;
    private TextMeshProUGUI movieName;
    // Start is called before the first frame update
    void Start()
    {

        // Children are found by position: 0 is the slider, 1 the play button, 2 the name label and
        // 3 the name editor.
        playButton = transform.GetChild(1).GetComponent<Button>();
        playButton.onClick.AddListener(PlayClicked);
        volSlider = transform.GetChild(0).GetComponent<Slider>();
        volSlider.onValueChanged.AddListener(VolumeChanged);
        MovieNameField = transform.GetChild(3).GetComponent<TMP_InputField>();
        movieName = transform.GetChild(2).GetComponent<TextMeshProUGUI>();

        MovieNameField.onEndEdit.AddListener(delegate {
            SaveMovieName();
        });
    }

    public void PlayClicked()
    {
        // When switching movies, every play button shows ► and this one shows the pause glyph.
        if (tv.movieIndex != movieIndex)
        {
            foreach (GameObject button in playButtons)
            {
                button.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "►";
                button.transform.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = 26;
            }
            playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "▐ ▌";
            playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = 16;
        }
        else
        {
            // Same movie: the glyph follows the state before PlayMovie is called, so a paused
            // movie shows the pause glyph and a playing one shows ►.
            if (tv.videoPlayer.isPaused)
            {
                playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "▐ ▌";
                playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = 16;

            }
            else
            {
                playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "►";
                playButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = 26;
            }

        }
        tv.PlayMovie(movieIndex);
        tv.movieIndex = movieIndex;
    }

    public void VolumeChanged(float value)
    {
        if (tv.MovieInSeries(movieIndex))
        {
            // Without Ctrl, moving the slider of a series movie changes no volume.
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                Debug.Log("inside");
                int indx = tv.SeriesMovieIsIn(movieIndex);
                foreach (int ind in tv.series[indx].seriesMovieIndex)
                {
                    tv.SetVolume(value, ind);
                }
                foreach (Transform child in transform.parent)
                {
                    MovieInventoryContainer m = child.GetComponent<MovieInventoryContainer>();

                    if (m.index != index)
                    {
                        // SetValueWithoutNotify keeps the sibling sliders from firing
                        // VolumeChanged again. Every sibling under the parent must have this
                        // component.
                        m.volSlider.SetValueWithoutNotify(value);
                    }
                }
            }
        }
        else
        {
            tv.SetVolume(value, movieIndex);
        }
    }
    public void SaveMovieName()
    {
        // The chained assignment stores the edited text in both the movie data and the label, even
        // when it is empty.
        movieName.text = tv.movies[movieIndex].movieName = MovieNameField.text;
        tv.SaveMovie(movieIndex);
        MovieNameField.gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        // Any click count other than one opens the editor with the current name. MultiLineSubmit
        // makes Enter end the edit, which triggers SaveMovieName through onEndEdit.
        if (pointerEventData.clickCount != 1)
        {
            MovieNameField.lineType = TMP_InputField.LineType.MultiLineSubmit;
            MovieNameField.text = tv.movies[movieIndex].movieName;
            MovieNameField.gameObject.SetActive(true);
            MovieNameField.Select();
        }
    }
}
