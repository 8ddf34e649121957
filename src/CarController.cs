using UnityEngine;

public class CarController : MonoBehaviour
{
    // Set by UI_Handler's engine buttons; input moves the car only while it is true.
    public bool canControll;
    public float speed = 10f;

    void Update()
    {
        if (canControll)
        {
            transform.position += new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")) * speed * Time.deltaTime;
        }
    }
}
