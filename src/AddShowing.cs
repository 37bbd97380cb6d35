/*
 * Lists schedulable series and movies and adds or removes showings on a TV schedule. On start it
 * fills the date fields with the current time, hands itself to the row classes through their
 * static fields and builds the list a second later. SaveShowing appends the typed start time to
 * the chosen item's list on tv, saves it and moves the fields past the item's duration.
 * RemoveShowing deletes the selected schedule row's time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AddShowing : MonoBehaviour
{
	public TMP_InputField indexField;
	public TMP_InputField yearField, monthField, dayField, hourField, minuteField, secondField;
	public GameObject movieContainer;
	public Transform content;
	public TVPlayer tv;

    public TVSchedule schedule;

    // Start is called before the first frame update
    void Start()
    {
		yearField.text   = System.DateTime.Now.Year.ToString();
		monthField.text  = System.DateTime.Now.Month.ToString();
		dayField.text    = System.DateTime.Now.Day.ToString();

		hourField.text   = System.DateTime.Now.Hour.ToString();
		minuteField.text = System.DateTime.Now.Minute.ToString();
		secondField.text = "0";
        
        // -1 means no row is chosen; the static fields below let each row call back into this
        // component.
        MovieContainer.selected = -1;
        MovieContainer.addshowing = gameObject.GetComponent<AddShowing>();
        ShowingContainer.addShowing = gameObject.GetComponent<AddShowing>();
		StartCoroutine(LateStart());
    }

    public void ReloadInventory()
    {
		// Destroy takes effect at the end of the frame.
		foreach (Transform child in content)
        {
            GameObject.Destroy(child.gameObject);
        }
        // index counts rows across both loops. Example: two series and movies 0 to 4, where 1 and
        // 3 are in a series, give rows s-0, s-1, 0, 2, 4 with index 0 to 4.
        int index = 0;
        foreach (TVSeries s in tv.series)
        {
            GameObject row = Instantiate(movieContainer);
            TextMeshProUGUI indexText = row.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI nameText = row.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
            
            row.transform.SetParent(content, false);
            // SaveShowing splits on this "s-" prefix to tell series from movies.
            indexText.text = "s-" + index;
            nameText.text = "(ep:" + s.index + ") " + s.seriesName;
            row.GetComponent<MovieContainer>().index = index;
            row.GetComponent<MovieContainer>().movieIndex = index;
            row.GetComponent<MovieContainer>().series = true;

			index++;
        }

        int movieIndex = 0;
        foreach (MovieData movie in tv.movies)
        {
            if (!tv.MovieInSeries(movieIndex))
            {
                GameObject row = Instantiate(movieContainer);
                TextMeshProUGUI indexText = row.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
                TextMeshProUGUI nameText = row.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
                
                row.transform.SetParent(content, false);
                indexText.text = movieIndex.ToString();
                nameText.text = tv.movies[movieIndex].movieName;
                row.GetComponent<MovieContainer>().index = index;
                row.GetComponent<MovieContainer>().movieIndex = movieIndex;
                row.GetComponent<MovieContainer>().series = false;
                index++;
            }
            movieIndex++;
        }
        
    }

    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(1f);
        ReloadInventory();
    }
    public void SetInputDate(System.DateTime inputDate)
    {
        yearField.text   = inputDate.Year.ToString();
		monthField.text  = inputDate.Month.ToString();
		dayField.text    = inputDate.Day.ToString();

		hourField.text   = inputDate.Hour.ToString();
		minuteField.text = inputDate.Minute.ToString();
		secondField.text = inputDate.Second.ToString();
    }

    public void SaveShowing()
    {

        // int.Parse and the DateTime constructor throw on bad text or out-of-range parts, so
        // nothing is added; a past time becomes now.
        System.DateTime startTime = new System.DateTime(int.Parse(yearField.text),int.Parse(monthField.text),int.Parse(dayField.text),int.Parse(hourField.text),int.Parse(minuteField.text),int.Parse(secondField.text));
        if (startTime < System.DateTime.Now) startTime = System.DateTime.Now;
        // "s-2" splits into two parts and selects series 2; "4" stays one part and selects movie
        // 4.
        string[] indexArray = indexField.text.Split('-');
        if (indexArray.Length > 1)// is series
        {
            int seriesIndex = int.Parse(indexArray[1]);
            
            // The position returned for startTime picks the episode whose duration advances the
            // fields. Example: start 20:00:00 and a 5400-second episode leave the fields at
            // 21:30:00 for the next showing.
            int curShowing = tv.ReturnSeriesIndex(seriesIndex, startTime);
            int movieIndex = tv.series[seriesIndex].seriesMovieIndex[curShowing];
			SetInputDate(startTime.AddSeconds(tv.movies[movieIndex].duration));

            tv.seriesSchedule.startTimes[seriesIndex].Add(startTime.ToBinary());
            schedule.ResetContent();
            tv.SaveSeriesSchedule();
        }
        else//movie
        {
			// An empty index field adds nothing.
			if(indexField.text.Length > 0)
			{
				int movieIndex = int.Parse(indexField.text);
				SetInputDate(startTime.AddSeconds(tv.movies[movieIndex].duration));
				tv.schedule.startTimes[movieIndex].Add(startTime.ToBinary());
				schedule.ResetContent();
				tv.SaveSchedule();
			}
        }
    }

    public void RemoveShowing()
    {
        // selected is a child position in schedule.content; List.Remove deletes only the first
        // stored time equal to the row's showtime.
        if (schedule.content.childCount > 0 && ShowingContainer.selected >= 0){
            Transform child = schedule.content.GetChild(ShowingContainer.selected);
            int index = child.GetComponent<ShowingContainer>().movieIndex;
            long time = child.GetComponent<ShowingContainer>().showtime;
            if (child.GetComponent<ShowingContainer>().series)
            {
                
                tv.seriesSchedule.startTimes[index].Remove(time);
                schedule.ResetContent();
                tv.SaveSeriesSchedule();
            }
            else
            {
                tv.schedule.startTimes[index].Remove(time);
                schedule.ResetContent();
                tv.SaveSchedule();
            }
            // The removed time goes back into the fields, so saving again restores it.
            SetInputDate(System.DateTime.FromBinary(child.GetComponent<ShowingContainer>().showtime));
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
