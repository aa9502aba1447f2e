/*
 * Stores a background cell's board coordinates, found once in Awake by rounding its world
 * position.
 */
using UnityEngine;

public class BackGroundGrid : MonoBehaviour
{
    public int gridX;
    public int gridY;

    void Awake()
    {
        gridX = Mathf.RoundToInt(this.transform.position.x);
        gridY = Mathf.RoundToInt(this.transform.position.y);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
