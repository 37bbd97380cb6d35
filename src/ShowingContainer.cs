/*
 * Runs one row of a showings list. A click stores the row in the static selected, clears every
 * sibling's highlight, highlights this row and sets AddShowing's date input to the moment this
 * showing ends.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

public class ShowingContainer : MonoBehaviour, IPointerClickHandler
{
    public static int selected;
    public bool series;
    public int index, movieIndex;
    public long showtime;
    public double showDuration;
    public static AddShowing addShowing;

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        selected = index;

        foreach (Transform child in transform.parent.GetComponentInChildren<Transform>())
        {
            child.GetComponent<ShowingContainer>().makeUnselected();
        }
        makeSelected();
        // showtime holds a DateTime in ToBinary form. A showing starting at 20:00 with a
        // showDuration of 5400 seconds sets 21:30.
        addShowing.SetInputDate(DateTime.FromBinary(showtime).AddSeconds(showDuration));

    }

    public void makeSelected()
    {
        Image img = transform.GetChild(0).GetComponent<Image>();
        Image img1 = transform.GetChild(1).GetComponent<Image>();
        Color newC = new Color(0.27f, 1, 0.2f, 0.43f);
        img1.color = newC;
        img.color = newC;
    }

    public void makeUnselected()
    {
        Image img = transform.GetChild(0).GetComponent<Image>();
        Image img1 = transform.GetChild(1).GetComponent<Image>();
        // Even and odd rows get different alphas, which gives the list its stripes.
        if (index % 2 == 0)
        {
            img.color = new Color(1, 1, 1, 0.2f);
            img1.color = new Color(1, 1, 1, 0.1f);

        }
        else
        {
            img.color = new Color(1, 1, 1, 0.4f);
            img1.color = new Color(1, 1, 1, 0.3f);
        }

    }

    void Start()
    {
        makeUnselected();
    }

}
