/*
 * Drives one row of the AddShowing list, where rows whose index falls within the series count
 * stand for series and later rows stand for movies. A single click records the row in the static
 * selected, highlights it, and opens or keeps the chosen series in the SeriesInventory panel. It
 * also writes the row's number into AddShowing's index field, prefixed with "s-" for a series. A
 * double click opens the name editor. Start wires the delete button and the name field, whose
 * edits are written back to the TV data, saved and followed by a reload of the list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Video;

public class MovieContainer : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Row index of the last single-clicked row, shared by every MovieContainer.
    /// </summary>
    public static int selected;
    public static AddShowing addshowing;
    /// <summary>
    /// Set by SeriesInventory.Start and needed by every click.
    /// </summary>
    public static SeriesInventory seriesInventory;
    public bool series;
    public int index, movieIndex;
    public Button delButton;
    public TMP_InputField MovieNameField;
    public void Clicked(int clickCount)
    {
        if (clickCount == 1)
        {
            // These flags capture the state before selected is overwritten: whether the selection
            // changed, whether the previous row was a series, whether the series panel is empty,
            // and whether this row is a series.
            bool old = (selected != index);
            bool oldS = selected <= addshowing.tv.series.Count - 1;
            bool noSeriesPicked = (seriesInventory.index < 0);
            bool newS = index <= addshowing.tv.series.Count - 1;
            selected = index;

            // Movie row: if a series is open, its list is rebuilt. The child 1 button, which
            // RemoveMovieFromSeries turns off, is disabled, and the child 0 button, which
            // AddMovieToSeries turns off, is enabled.
            if (index > addshowing.tv.series.Count - 1)
            {
                if (seriesInventory.index >= 0)
                {
                    seriesInventory.ReoadInventory();
                    seriesInventory.transform.GetChild(1).GetComponent<Button>().interactable = false;
                    seriesInventory.transform.GetChild(0).GetComponent<Button>().interactable = true;
                }
            }
            else
            {
                seriesInventory.index = index;
                // && binds tighter than ||. The series list is rebuilt when moving from one series
                // row to another, or when moving from a movie row to a series while none is picked
                // or a different one is shown.
                if (old && oldS || (!oldS && newS && (noSeriesPicked || index != SeriesContainer.seriesItorator)))
                {
                    seriesInventory.ReoadInventory();
                    seriesInventory.transform.GetChild(1).GetComponent<Button>().interactable = false;
                }

                // While a series row is selected, the child 0 button stays off.
                seriesInventory.transform.GetChild(0).GetComponent<Button>().interactable = false;
            }

            // GetComponentInChildren<Transform> returns the parent's own Transform, so this loop
            // visits the parent's direct children; each of them must carry a MovieContainer.
            foreach (Transform child in transform.parent.GetComponentInChildren<Transform>())
            {
                child.GetComponent<MovieContainer>().makeUnselected();
            }
            makeSelected();


            // Rows below the seriesSchedule.startTimes count get the "s-" prefix, and
            // AddMovieToSeries ignores text in that form.
            if (selected > addshowing.tv.seriesSchedule.startTimes.Count - 1)
            {
                addshowing.indexField.text = movieIndex.ToString();
            }
            else
            {
                addshowing.indexField.text = "s-" + movieIndex.ToString();
                // Choosing a different series resets the episode selection to its first row.
                if (SeriesContainer.seriesItorator != movieIndex)
                {
                    SeriesContainer.seriesItorator = movieIndex;
                    SeriesContainer.selection = 0;

                }
            }
        }
        else
        {
            MovieNameField.gameObject.SetActive(true);
            MovieNameField.Select();
        }



    }

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        Clicked(pointerEventData.clickCount);
    }

    public void makeSelected()
    {
        TextMeshProUGUI txtField = transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI txtField1 = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        transform.GetComponent<Image>().color = new Color(0.6f, 0.0f, 0.2f, 1f);
        txtField.color = new Color(1, 1, 1, 0.4f);
        txtField1.color = new Color(1, 1, 1, 0.4f);
    }

    public void makeUnselected()
    {
        Image img = transform.GetComponent<Image>();
        TextMeshProUGUI txtField = transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI txtField1 = transform.GetChild(0).GetComponent<TextMeshProUGUI>();

        txtField.color = new Color(0.21875f, 0.21875f, 0.21875f, 1f);
        txtField1.color = new Color(0.21875f, 0.21875f, 0.21875f, 1f);

        if (index % 2 == 0)
        {
            img.color = new Color(1, 1, 1, 0.2f);
        }
        else
        {
            img.color = new Color(1, 1, 1, 0.4f);
        }
    }

    void Start()
    {
        makeUnselected();
        delButton = transform.GetChild(2).GetComponent<Button>();
        MovieNameField = transform.GetChild(1).GetChild(0).GetComponent<TMP_InputField>();
        // The delete button removes the movie or the series identified by movieIndex.
        delButton.onClick.AddListener(() =>
    {
        if (!series)
        {
            addshowing.tv.RemoveMovie(movieIndex);
        }
        else
        {
            addshowing.tv.RemoveSeries(movieIndex);
        }

    });
        if (!series)
        {

            MovieNameField.text = addshowing.tv.movies[movieIndex].movieName;
        }
        else
        {
            // Series rows take their name from series[index]; movie rows take it from
            // movies[movieIndex].
            MovieNameField.text = addshowing.tv.series[index].seriesName;
        }

        MovieNameField.onEndEdit.AddListener(delegate {
            SaveMovieName();

        });

    }
    public void SaveMovieName()
    {
        // An empty name is not stored, but the list is reloaded either way.
        if (MovieNameField.text != "")
        {
            if (!series)
            {
                addshowing.tv.movies[movieIndex].movieName = MovieNameField.text;
                addshowing.tv.SaveMovie(movieIndex);
            }
            else
            {
                addshowing.tv.series[index].seriesName = MovieNameField.text;
                addshowing.tv.SaveSeries(index);
            }
        }
        addshowing.ReloadInventory();
    }

    // Update is called once per frame
    void Update()
    {

    }

}
