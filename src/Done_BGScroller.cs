/*
 * Slides the object forward from where it was when enabled, looping the offset every tileSizeZ
 * units.
 */
using UnityEngine;

public class Done_BGScroller : MonoBehaviour
{
    public float scrollSpeed;
    public float tileSizeZ;

    int num;


    private Vector3 startPosition;
    float startTime;
    float newPosition;

    void OnEnable()
    {
        startTime = Time.time;
        startPosition = transform.position;
    }

    void Update()
    {
        // Example: speed 2 and tile 10 after 6 seconds gives 12, which wraps to 2.
        newPosition = Mathf.Repeat((Time.time - startTime) * scrollSpeed, tileSizeZ);
        transform.position = startPosition + Vector3.forward * newPosition;
    }
}
