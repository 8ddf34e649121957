/*
 * Shows the saved coin total from PlayerPrefs; Coins_Awarded adds to that total, saves it and
 * refreshes the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReadTotalCoins : MonoBehaviour
{
    public Text coinsTXT;
    
    void Start()
    {

        coinsTXT.text = " " + PlayerPrefs.GetInt("Coins").ToString();
    }

    public void Coins_Awarded (int AwardedCoins) {

		PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + AwardedCoins);

		coinsTXT.text = " " + PlayerPrefs.GetInt("Coins").ToString();

	}
}
