/*
 * At scene start, reads the saved level index for the chosen vehicle type from PlayerPrefs and
 * activates that entry of Levels; for cars it also activates the matching objective and destroys
 * the rest.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour
{
    public VehicleType vehicleType;



    public GameObject[] Levels;
    public GameObject[] Objectives;
    public GameObject[] Cars;

    void Start()
    {
        print(PlayerPrefs.GetInt("CarLevelID"));
        // A saved car index of 4 or more activates Levels[4] whatever the vehicle type, skipping
        // the branches below.
        if (PlayerPrefs.GetInt("CarLevelID") >= 4) {
            Levels[4].SetActive(true);
        }
        else
        {
            if (vehicleType == VehicleType.Car)
            {
                for (int i = 0; i < Levels.Length; i++)
                {
                    if (PlayerPrefs.GetInt("CarLevelID") == i)
                    {
                        Levels[PlayerPrefs.GetInt("CarLevelID")].SetActive(true);
                        // Objectives is indexed in step with Levels, so it needs at least as many
                        // entries.
                        Objectives[i].SetActive(true);
                    }
                    else
                    {
                        Destroy(Levels[i]);
                        Destroy(Objectives[i]);
                    }

                }
            }

            if (vehicleType == VehicleType.Bus)
            {
                Levels[PlayerPrefs.GetInt("BusLevelID")].SetActive(true);
            }
            if (vehicleType == VehicleType.Truck)
            {
                Levels[PlayerPrefs.GetInt("TruckLevelID")].SetActive(true);
            }
        }
    }


   
}
