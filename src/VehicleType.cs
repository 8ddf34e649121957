/// <summary>
/// The vehicle each gameplay scene is built for; Program hands one to LevelLoader.
/// </summary>
public enum VehicleType
{
    Car,
    Bus,
    Truck
}
