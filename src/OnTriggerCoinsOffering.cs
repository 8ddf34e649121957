/*
 * When a collider tagged Player enters this trigger, it awards CoinsAward coins through
 * ReadTotalCoinsScript, enables the attached AudioSource, hides the first child and destroys the
 * object after 0.8 seconds.
 */
using UnityEngine;

public class OnTriggerCoinsOffering : MonoBehaviour
{
    #region Variables
    // Get reference to ReadTotalCoins.cs
    public ReadTotalCoins ReadTotalCoinsScript; 
    // Coins to be awarded
    public int CoinsAward = 1000;
    #endregion

    #region OnTriggerEnter()
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            Debug.Log("########## " + other.gameObject.tag);
            
            ReadTotalCoinsScript.Coins_Awarded(CoinsAward);
            GetComponent<AudioSource>().enabled = true;
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            // The delay keeps the enabled AudioSource alive briefly after the child is hidden.
            Destroy(gameObject,0.8f);
        }
    }
    #endregion
}
