using UnityEngine;

public class CameraScript : MonoBehaviour
{
    public int Level_Number;
    public bool looking_down;

    void Update()
    {
        // The mirrored view is the reflection about y = -5, so it shows at y = -10 what y = 0 holds.
        if (looking_down == true)
        {
            transform.position = new Vector3(transform.position.x, -10, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        }
    }
}
