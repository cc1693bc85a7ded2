using UnityEngine;

public class Platform : MonoBehaviour
{
    public Vector3 ChangeInPosition;
    private Vector3 last_position;

    void Start()
    {
        last_position = transform.position;
    }

    // How far the platform moved over the last physics step, whatever moves it.
    void FixedUpdate()
    {
        ChangeInPosition = transform.position - last_position;
        last_position = transform.position;
    }
}
