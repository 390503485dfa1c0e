using UnityEngine;
using StartApp;

public class StartAppBackPlugin : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The ad is loaded at start so it can be ready when back is pressed.
        StartAppWrapper.loadAd();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {

            // The application quits only when onBackPressed returns false.
            if (StartAppWrapper.onBackPressed(gameObject.name) == false)
                exit();
        }
    }

    private void exit()
    {
        Application.Quit();
    }
}
