/*
 * Keeps one persistent controller across scene loads and handles global keyboard shortcuts. Awake
 * keeps the first instance and destroys later copies. Update quits on Ctrl+Q and switches between
 * the SampleScene and Inventory scenes on Ctrl with either arrow key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ApplicationControler : MonoBehaviour
{
    public static ApplicationControler Instance { get; private set; }
    bool ctrlPressed;

    public virtual void Awake()
    {
        ctrlPressed = false;

        // Any later copy destroys its own GameObject, so Instance stays the first one.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        } 
        else
        {
            Destroy(gameObject);

        }
    }

    // Start is called before the first frame update
    public void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        if(ctrlPressed && Input.GetKeyDown(KeyCode.Q))
        {
            Application.Quit();
        }
        else if (ctrlPressed && Input.GetKeyDown(KeyCode.RightArrow))
        {
            // The other scene is loaded additively; GetSceneAt uses the position among loaded
            // scenes, not the build index.
            if(SceneManager.GetActiveScene().name == "SampleScene")
            {
                SceneManager.LoadSceneAsync("Inventory", LoadSceneMode.Additive);
                SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));
            }
            else if (SceneManager.GetActiveScene().name == "Inventory")
            {
                SceneManager.LoadSceneAsync("SampleScene", LoadSceneMode.Additive);
                SceneManager.SetActiveScene(SceneManager.GetSceneAt(0));
            }
        }
        else if (ctrlPressed && Input.GetKeyDown(KeyCode.LeftArrow))
        {
            if(SceneManager.GetActiveScene().name == "SampleScene")
            {
                SceneManager.LoadSceneAsync("Inventory", LoadSceneMode.Additive);
                SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));
            }
            else if (SceneManager.GetActiveScene().name == "Inventory")
            {
                SceneManager.LoadSceneAsync("SampleScene", LoadSceneMode.Additive);
                SceneManager.SetActiveScene(SceneManager.GetSceneAt(0));

            }
        }

        // ctrlPressed is set after the checks above, so they see Ctrl as held in the previous
        // frame.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            ctrlPressed = true;
        }
        else
        {
            ctrlPressed = false;
        }
    }

}
