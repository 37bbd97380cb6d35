/*
 * Builds the day guide: for the viewed date it creates one slot per movie or series showing that
 * starts within 24 hours of viewShowDate, sorted by start time, and keeps AddShowing's date fields
 * in step with that date. Date buttons step the view by a year, month or day; stepping forward
 * zeroes the time to midnight, while stepping back is allowed only when the view stays after now,
 * otherwise the view snaps to the current moment. TVPlayer calls ResetContent whenever schedules
 * change, so the guide is rebuilt from scratch each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TVSchedule : MonoBehaviour
{
    public TextMeshProUGUI dateText;

    public GameObject slotPrefab;

    public TVPlayer tvPlayer;

    public Transform content;

    public DateTime viewShowDate;

    // Start is called before the first frame update
    void Start()
    {
        viewShowDate = DateTime.Now;
        dateText.text= DateTime.Now.ToString("d");
        // Resets the static ShowingContainer.selected to -1 each time the guide starts.
        ShowingContainer.selected = -1;

        // The first build waits a second, so the lists that TVPlayer.Start loads are filled by
        // then.
        StartCoroutine(LateStart());
    }

    void FillOutTime()
    {
        tvPlayer.addShowing.yearField.text =viewShowDate.Year.ToString();
        tvPlayer.addShowing.monthField.text = viewShowDate.Month.ToString();
        tvPlayer.addShowing.dayField.text = viewShowDate.Day.ToString();
        tvPlayer.addShowing.hourField.text = viewShowDate.Hour.ToString();
        tvPlayer.addShowing.minuteField.text = viewShowDate.Minute.ToString();
        // Seconds are always set to 0, while the other fields copy the viewed date and time.
        tvPlayer.addShowing.secondField.text = "0";
    }

    void ZeroOutDay()
    {
        // Round-trips through the short date string to drop the time of day, giving midnight;
        // ToShortDateString and Parse both use the current culture.
        viewShowDate = DateTime.Parse(viewShowDate.ToShortDateString());
    }

    public void ChangeViewDateNow()
    {
        // The view is the current moment, not midnight, so today's guide lists showings from now
        // until this time tomorrow.
        ChangeViewDate(DateTime.Now);
        ResetContent();
        FillOutTime();
    }

    public void ChangeViewDateYearDown()
    {
        // For example, viewing a date 10 days ahead, YearDown goes straight to now, while one 18
        // months ahead moves back 12 months and is zeroed to midnight.
        if(viewShowDate > DateTime.Now.AddYears(1))
        {
            ChangeViewDate(viewShowDate.AddYears(-1));
            ZeroOutDay();
            ResetContent();
            FillOutTime();
        }
        else
        {
            ChangeViewDateNow();
        }
    }

    public void ChangeViewDateYearUp()
    {
        ChangeViewDate(viewShowDate.AddYears(1));
        ZeroOutDay();
        ResetContent();
        FillOutTime();
    }

    public void ChangeViewDateMonthDown()
    {
        if (viewShowDate > DateTime.Now.AddMonths(1))
        {
        ChangeViewDate(viewShowDate.AddMonths(-1));
        ZeroOutDay();
        ResetContent();
        FillOutTime();
        }
        else
        {
            ChangeViewDateNow();
        }
    }

    public void ChangeViewDateMonthUp()
    {
        ChangeViewDate(viewShowDate.AddMonths(1));
        ZeroOutDay();
        ResetContent();
        FillOutTime();
    }

    public void ChangeViewDateDayDown()
    {
        // With the view 3 days ahead, DayDown gives 2 days ahead at midnight; with it 12 hours
        // ahead, the view snaps to now.
        if (viewShowDate > DateTime.Now.AddDays(1))
        {
        ChangeViewDate(viewShowDate.AddDays(-1));
        ZeroOutDay();
        ResetContent();
        FillOutTime();
        }
        else
        {
            ChangeViewDateNow();
        }
    }

    public void ChangeViewDateDayUp()
    {
        ChangeViewDate(viewShowDate.AddDays(1));
        ZeroOutDay();
        ResetContent();
        FillOutTime();
    }

    public void ChangeViewDate(DateTime viewDate)
    {
        viewShowDate = viewDate;
    }

    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(1);
        ResetContent();
    }

    public void ResetContent()
    {

        dateText.text = viewShowDate.ToString("d");
        //We need to remove all old stuff from the content.
        foreach (Transform t in content)
        {
            // Destroy takes effect at the end of the frame.
            Destroy(t.gameObject);
        }

        

        //Calculate the times the tv will play at for that day
        int j = 0;

        // Start times of slots placed so far, kept sorted; each new slot's position in it becomes
        // its sibling position.
        List<DateTime> showtimes = new List<DateTime>();

        foreach(List<long> d in tvPlayer.schedule.startTimes)
        {


            foreach (long dt in d)
            {

                DateTime time = DateTime.FromBinary(dt);
                
                // Both ends are inclusive, so with the view at midnight a showing exactly at the
                // next midnight appears in both days' guides.
                if(time<=viewShowDate.AddDays(1)&&time>=viewShowDate)
                {
                    GameObject g = Instantiate(slotPrefab);
                    // The slot prefab must have a name label at child 0/0 and time and duration
                    // labels at child 1/0 and 1/1.
                    TextMeshProUGUI mname = g.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
                    TextMeshProUGUI mtime = g.transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>();
                    TextMeshProUGUI mduration = g.transform.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>();
                    g.transform.SetParent(content,false);

                    // j is the row number, so it is the movie id for this showing.
                    mname.text = tvPlayer.movies[j].movieName;
                    mtime.text = time.ToString("T");

                    // Duration in seconds is shown in the largest unit reaching 1, rounded to one
                    // decimal: 5400 s shows 1.5h, 90 s shows 1.5m, 45 s shows 45.0s; a duration of
                    // 0 leaves the prefab's text.
                    if (TimeSpan.FromSeconds(tvPlayer.movies[j].duration).TotalHours >= 1)
                    {
                        mduration.text = (Math.Round((TimeSpan.FromSeconds(tvPlayer.movies[j].duration).TotalHours) * 10, 0) * 0.1f).ToString("F1") + "h";
                    }
                    else if (TimeSpan.FromSeconds(tvPlayer.movies[j].duration).TotalMinutes >= 1)
                    {
                        mduration.text = (Math.Round((TimeSpan.FromSeconds(tvPlayer.movies[j].duration).TotalMinutes) * 10, 0) * 0.1f).ToString("F1") + "m";
                    }
                    else if (TimeSpan.FromSeconds(tvPlayer.movies[j].duration).TotalSeconds > 0)
                    {
                        mduration.text = (Math.Round((TimeSpan.FromSeconds(tvPlayer.movies[j].duration).TotalSeconds) * 10, 0) * 0.1f).ToString("F1") + "s";
                    }

                    // Counts earlier showings to find the sorted position: with slots at 10:00 and
                    // 14:00, a 12:00 showing gets position 1. A tie goes before the existing equal
                    // time.
                    int shCount = 0;
                    foreach (DateTime dtime in showtimes)
                    {
                        if (dtime < time)
                        {
                            shCount++;
                        }
                    }

                    showtimes.Insert(shCount, time);

                    g.transform.SetSiblingIndex(shCount);
                    g.GetComponent<ShowingContainer>().index = shCount;
                    // For movie slots movieIndex holds the movie id; for series slots below it
                    // holds the series position.
                    g.GetComponent<ShowingContainer>().movieIndex = j;
                    g.GetComponent<ShowingContainer>().showtime = time.ToBinary();
                    g.GetComponent<ShowingContainer>().series = false;
                    g.GetComponent<ShowingContainer>().showDuration = tvPlayer.movies[j].duration;
                }
            }

            j++;
        }

        j = 0; //series Index
        foreach(List<long> d in tvPlayer.seriesSchedule.startTimes)
        {
            // Sorting the series row in place keeps each series' showings in time order.
            d.Sort();
            foreach(long dt in d)
            {
                DateTime time = DateTime.FromBinary(dt);
                if (time <= viewShowDate.AddDays(1) && time >= viewShowDate)
                {
                    GameObject g = Instantiate(slotPrefab);
                    TextMeshProUGUI mname = g.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
                    TextMeshProUGUI mtime = g.transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>();
                    TextMeshProUGUI mduration = g.transform.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>();
                    // mIndex is the episode position due at this time, and the label shows it
                    // counting from 0.
                    int mIndex = tvPlayer.ReturnSeriesIndex(j, DateTime.FromBinary(dt));
                    g.transform.SetParent(content,false);
                    mname.text = tvPlayer.series[j].seriesName + " - Episode: " + (mIndex);
                    mtime.text = time.ToString("T");
                    
                    if (TimeSpan.FromSeconds(tvPlayer.movies[tvPlayer.series[j].seriesMovieIndex[mIndex]].duration).TotalHours >= 1)
                    {
                        mduration.text = (Math.Round((TimeSpan.FromSeconds(tvPlayer.movies[tvPlayer.series[j].seriesMovieIndex[mIndex]].duration).TotalHours) * 10, 0) * 0.1f).ToString("F1") + "h";
                    }
                    else if (TimeSpan.FromSeconds(tvPlayer.movies[tvPlayer.series[j].seriesMovieIndex[mIndex]].duration).TotalMinutes >= 1)
                    {
                        mduration.text = (Math.Round((TimeSpan.FromSeconds(tvPlayer.movies[tvPlayer.series[j].seriesMovieIndex[mIndex]].duration).TotalMinutes) * 10, 0) * 0.1f).ToString("F1") + "m";
                    }
                    else if (TimeSpan.FromSeconds(tvPlayer.movies[tvPlayer.series[j].seriesMovieIndex[mIndex]].duration).TotalSeconds > 0)
                    {
                        mduration.text = (Math.Round((TimeSpan.FromSeconds(tvPlayer.movies[tvPlayer.series[j].seriesMovieIndex[mIndex]].duration).TotalSeconds) * 10, 0) * 0.1f).ToString("F1") + "s";
                    }

                    int shCount = 0;
                    foreach (DateTime dtime in showtimes)
                    {
                        if (dtime < time)
                        {
                            shCount++;
                        }
                    }

                    showtimes.Insert(shCount, time);

                    g.transform.SetSiblingIndex(shCount);
                    g.GetComponent<ShowingContainer>().index = shCount;
                    g.GetComponent<ShowingContainer>().movieIndex = j;
                    g.GetComponent<ShowingContainer>().showtime = time.ToBinary();
                    g.GetComponent<ShowingContainer>().series = true;
                    g.GetComponent<ShowingContainer>().showDuration = tvPlayer.movies[tvPlayer.series[j].seriesMovieIndex[mIndex]].duration;
                }
            }
            j++;
        }

        foreach(Transform t in content)
        {
            // A later insert shifts the sibling positions of slots placed earlier, so an index
            // stored at insert time can be stale; this pass sets each to its final position.
            t.GetComponent<ShowingContainer>().index = t.GetSiblingIndex();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
