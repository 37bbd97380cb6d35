/*
 * Opens and closes two UI panels from the keyboard: Space shows the left panel, O the right one,
 * and Escape hides whichever are open. The two flags mirror the panels' active state so Escape
 * knows what to close.
 */
using UnityEngine;
using UnityEngine.UI;

public class TVController : MonoBehaviour
{
    public Canvas LPanel;
    public Canvas RPanel;

    bool isLOpen = false;
    bool isROpen = false;
    // Start is called before the first frame update
    void Start()
    {
        isLOpen = false;
        isROpen = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            if (!isLOpen)
            {
                isLOpen = true;
                LPanel.gameObject.SetActive(true);
            }
        }

        if (Input.GetKeyUp(KeyCode.O))
        {
            if (!isROpen)
            {
                isROpen = true;
                RPanel.gameObject.SetActive(true);
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if(isLOpen||(isROpen))
            {
                if (isLOpen)
                {
                    isLOpen = false;
                    LPanel.gameObject.SetActive(false);
                }

                if (isROpen)
                {
                    isROpen = false;
                    RPanel.gameObject.SetActive(false);
                }
            }
            else
            {
                // When neither panel is open, Escape shows both instead.
                isLOpen = true;
                isROpen = true;
                LPanel.gameObject.SetActive(true);
                RPanel.gameObject.SetActive(true);
            }
            
        }
    }
}
