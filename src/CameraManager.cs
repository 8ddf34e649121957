using UnityEngine;

public class CameraManager : MonoBehaviour
{
    // The views in the order NextCam steps through them; the first is the one on at start.
    public Camera[] Cameras;
    int currentCam;

    public void NextCam()
    {
        Cameras[currentCam].enabled = false;
        // Wraps round to the first view after the last.
        currentCam = (currentCam + 1) % Cameras.Length;
        Cameras[currentCam].enabled = true;
    }
}
