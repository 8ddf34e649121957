using UnityEngine;

public class ParkingCam : MonoBehaviour
{
    #region Variables
    // Reference to the CameraManager.cs script   
    public CameraManager CameraManagerScript;
    #endregion

    #region OnTriggerEnter()
    private void OnTriggerEnter(Collider other)
    {
        // Condition to check if player enters 
        if (other.gameObject.tag == "Player")
        {
            // Change camera twice 
            CameraManagerScript.NextCam();
            // Second call moves one view further, so the view ends two steps past the current one.
            CameraManagerScript.NextCam();

            // Destroy this object after activating the camera
            Destroy(gameObject);
        }
    }
    #endregion
}
