using UnityEngine;

public class AdsTestSceneHandler : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    //to go back in the previous scene while press back button
    public void BackButtonPressed()
    {
        // Goes through the loading scene, which then opens MainMenu.
        PELSALIAApplication.LoadLevel("MainMenu");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
