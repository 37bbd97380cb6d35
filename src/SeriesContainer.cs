/*
 * Runs one episode row in the series panel, where index is the row's position in the episode list
 * of the series numbered by the static seriesItorator. A single click stores the row in the static
 * selection, highlights it and enables the panel's child 1 button. After 0.2 seconds it re-runs a
 * single click on the panel's series row in the AddShowing list. Up and Down move the episode one
 * place, save the series and rebuild the panel. Editing the name renames the underlying movie and
 * reloads both lists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;

public class SeriesContainer : MonoBehaviour, IPointerClickHandler
{
    public Button MoveUp, MoveDown;
    public static int selection;
    public int index;
    public static int seriesItorator;


    public static SeriesInventory seriesInventory;
    public static TVPlayer player;
    public TMP_InputField MovieNameField;
    void Start()
    {
        makeUnselected();
        MovieNameField = transform.GetChild(0).GetChild(0).GetComponent<TMP_InputField>();
        // The series and its episode list are checked, but index is not. The row shows the name of
        // the movie this episode points to.
        if (player.series.Count > seriesItorator && player.series[seriesItorator].seriesMovieIndex.Count > 0)
        {
            MovieNameField.text = player.movies[player.series[seriesItorator].seriesMovieIndex[index]].movieName;
        }

        MoveUp = transform.GetChild(1).GetComponent<Button>();
        MoveDown = transform.GetChild(2).GetComponent<Button>();
        MoveUp.onClick.AddListener(() =>
        {
            Up();
        });
        MoveDown.onClick.AddListener(() =>
      {
          Down();
      });



        MovieNameField.onEndEdit.AddListener(delegate {
            SaveMovieName();
        });


    }
    public void OnPointerClick(PointerEventData pointerEventData)
    {

        if (pointerEventData.clickCount == 1)
        {
            selection = index;

            foreach (Transform child in transform.parent.GetComponentInChildren<Transform>())
            {
                child.GetComponent<SeriesContainer>().makeUnselected();
            }
            makeSelected();
            if (index >= 0)
            {
                seriesInventory.transform.GetChild(1).GetComponent<Button>().interactable = true;
            }
            StartCoroutine(SelectAfterClicked());
        }
        else
        {
            MovieNameField.gameObject.SetActive(true);
            MovieNameField.Select();
        }
    }
    /// <summary>
    /// Clicked(1) on that row also resets selection to 0 when seriesItorator differs from that
    /// row's movieIndex.
    /// </summary>
    IEnumerator SelectAfterClicked()
    {
        yield return new WaitForSeconds(0.2f);
        player.addShowing.content.GetChild(seriesInventory.index).GetComponent<MovieContainer>().Clicked(1);
    }

    public void SaveMovieName()
    {


        player.movies[player.series[seriesItorator].seriesMovieIndex[index]].movieName = MovieNameField.text;
        player.SaveMovie(player.series[seriesItorator].seriesMovieIndex[index]);
        player.addShowing.ReloadInventory();
        player.seriesInventory.ReoadInventory();
    }
    public void makeSelected()
    {
        transform.GetComponent<Image>().color = new Color(0, 0.5f, 0.6f, 1f);
    }

    public void makeUnselected()
    {
        Image img = transform.GetComponent<Image>();
        if (index % 2 == 0)
        {
            img.color = new Color(1, 1, 1, 0.1f);
        }
        else
        {
            img.color = new Color(1, 1, 1, 0.2f);
        }
    }

    public void Up()
    {
        // Removes the episode and re-inserts it one place earlier. With episodes [7, 3, 9] and
        // index 1, 3 is removed, index becomes 0, and the list is [3, 7, 9]. The first row stays
        // where it is.
        int movieIndex = player.series[seriesItorator].seriesMovieIndex[index];

        player.series[seriesItorator].seriesMovieIndex.RemoveAt(index);

        if (index > 0)
        {
            index--;
        }
        player.series[seriesItorator].seriesMovieIndex.Insert(index, movieIndex);

        player.SaveSeries(seriesItorator);
        // The rebuild destroys this row, so the changed index is not used afterwards.
        seriesInventory.ReoadInventory();
    }

    public void Down()
    {
        int movieIndex = player.series[seriesItorator].seriesMovieIndex[index];
        player.series[seriesItorator].seriesMovieIndex.RemoveAt(index);

        // childCount is the number of rows shown, so the new index never exceeds the list length
        // after removal. With [7, 3, 9] and index 1, index becomes 2 and the list is [7, 9, 3];
        // the last row goes back in place.
        if (index < seriesInventory.content.childCount - 1)
        {
            index++;
        }
        player.series[seriesItorator].seriesMovieIndex.Insert(index, movieIndex);
        player.SaveSeries(seriesItorator);
        seriesInventory.ReoadInventory();


    }
    // Update is called once per frame
    void Update()
    {

    }
}
