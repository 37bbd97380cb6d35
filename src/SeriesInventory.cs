/*
 * Shows the episodes of the series selected by index as SeriesContainer rows and edits that
 * series' episode list; an index of -1 means no series. Start gives MovieContainer and
 * SeriesContainer this panel through their static fields and fills the list a second later. Adding
 * uses the number in AddShowing's index field, and removing uses SeriesContainer.selection. Both
 * save the series and the schedule and reload both lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Video;

public class SeriesInventory : MonoBehaviour
{
    public TVPlayer player;
    public GameObject seriesContainerPrefab;
    public Transform content;
    public int index = -1;
    public TMP_InputField SeriesNameField;
    // Start is called before the first frame update
    void Start()
    {
        index = -1;
        MovieContainer.seriesInventory = gameObject.GetComponent<SeriesInventory>();
        SeriesContainer.seriesInventory = gameObject.GetComponent<SeriesInventory>();
        StartCoroutine(LateStart());
    }

    // Update is called once per frame
    void Update()
    {
        // Ctrl+E gives every episode of the selected series the player's volume slider value.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {

            if (Input.GetKeyDown(KeyCode.E))
            {
                if (index >= 0)
                {
                    foreach (int i in player.series[index].seriesMovieIndex)
                    {
                        player.SetVolume(player.volumeSlider.value, i);
                    }
                }
            }
        }
    }
    public void AddMovieToSeries()
    {
        var input = player.addShowing.indexField.text;
        // Only a plain number is added; a series row's "s-" text splits in two and is ignored.
        // int.Parse throws on other text, and index must name an existing series.
        if (input.Split('-').Length == 1)
        {
            player.series[index].seriesMovieIndex.Add(int.Parse(input));
            player.SaveSeries(index);
            player.SaveSeriesSchedule();
            player.addShowing.ReloadInventory();
            player.seriesInventory.ReoadInventory();
        }
        // The child 0 button is turned off whether or not a movie was added.
        transform.GetChild(0).GetComponent<Button>().interactable = false;
    }

    public void RemoveMovieFromSeries()
    {
        player.series[index].seriesMovieIndex.RemoveAt(SeriesContainer.selection);
        // Past the end, the current episode wraps round to the first, as TVSeries.Index does.
        if (player.series[index].index >= player.series[index].seriesMovieIndex.Count) player.series[index].index = 0;
        player.SaveSeries(index);
        player.SaveSeriesSchedule();
        player.addShowing.ReloadInventory();
        player.seriesInventory.ReoadInventory();
        // The removed row's selection is gone, so Remove waits for another episode to be picked.
        transform.GetChild(1).GetComponent<Button>().interactable = false;
    }

    public void ReoadInventory()
    {
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        // An index of -1, or one past the end, leaves the list empty.
        if (index >= 0 && player.series.Count > index)
        {
            int i = 0;

            foreach (int movieIndex in player.series[index].seriesMovieIndex)
            {
                GameObject obj = Instantiate(seriesContainerPrefab);
                obj.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = movieIndex + " " + player.movies[movieIndex].movieName;
                obj.transform.SetParent(content, false);
                // Each row gets its position in the episode list, which Up, Down and
                // RemoveMovieFromSeries use as a list index.
                obj.GetComponent<SeriesContainer>().index = i;
                i++;
            }
        }

    }
    /// <summary>
    /// Fills the list one second after Start. Until a series row is clicked, index is -1 and the
    /// list stays empty.
    /// </summary>
    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(1f);
        ReoadInventory();
    }
}
