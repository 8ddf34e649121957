/*
 * Runs the scene's start sequence. An objective dialogue appears, and the game pauses after 1.3
 * seconds until Done is pressed. The seat-belt button then reveals the engine-start button, and
 * the engine buttons toggle car control and engine sounds. The CarController is looked up only
 * when the pause begins, so the engine handlers need TimeScale to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Handler : MonoBehaviour {

    public GameObject ObjectiveDialogue;
    public Button DoneButton;

    private CarController CarControllerScript;
    public Button EnginStartButton;
    public Button EnginStopButton;

    public GameObject EnginStartHelpingText;
    public Button SeatBelltButton;


    /// <summary>
    /// Static, so it stays true across scene reloads; this class only ever sets it.
    /// </summary>
    public static bool SeatBelletSet = false;
    bool EnginOnOff;
	// Use this for initialization
	void Start () {

        DoneButton.interactable = false;
        ObjectiveDialogue.SetActive(true);
        this.Invoke("TimeScale", 1.3f);
    }

    private void TimeScale()
    {
        // Pausing freezes scaled-time Invokes, including the 1.8-second engine sound delay, until
        // DoneButtonOnClick restores the scale.
        Time.timeScale = 0;
        DoneButton.interactable = true;
        CarControllerScript = GameObject.FindGameObjectWithTag("Player").GetComponent<CarController>();
    }

    public void DoneButtonOnClick()
    {
        Time.timeScale = 1f;
        ObjectiveDialogue.SetActive(false);  
    }


    public void EnginStartButtonOnClick()
    {
        EnginOnOff = true;
        EnginStartHelpingText.SetActive(false);
        CarControllerScript.canControll = true;
        EnginStopButton.gameObject.SetActive(true);
        EnginStartButton.gameObject.SetActive(false);
        EnginStartButton.GetComponentInParent<AudioSource>().enabled = true;
        this.Invoke("EnginRunningSound", 1.8f);
    }

    void EnginRunningSound()
    {
        // Skips the running sound if the engine was switched off during the 1.8-second wait.
        if(EnginOnOff)
        {
            CarControllerScript.GetComponent<AudioSource>().Play();
        }       
    }

    public void EnginOffButtonOnClick()
    {
        EnginStartButton.GetComponentInParent<AudioSource>().enabled = false;
        EnginOnOff = false;
        CarControllerScript.canControll = false;
        EnginStopButton.gameObject.SetActive(false);
        EnginStartButton.gameObject.SetActive(true);
        CarControllerScript.GetComponent<AudioSource>().Stop();
    }

    public void SeatBelltButtonOnClick()
    {
        EnginStartHelpingText.SetActive(true);
        EnginStartButton.gameObject.SetActive(true);
        SeatBelltButton.gameObject.SetActive(false);
        SeatBelletSet = true;
    }
}
