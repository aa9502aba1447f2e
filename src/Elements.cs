using UnityEngine;

public class Elements : MonoBehaviour
{
    
    public ElementState mState;
    // Start is called before the first frame update
    void Start()
    {
        // Every piece starts as Burn, the only state the drag code will pick up.
        mState = ElementState.Burn;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Every child of a piece must carry a BlueCube, or this throws.
    /// </summary>
    public void IntoMovingState()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.GetComponent<BlueCube>().MovingState();
        }
    }

    public void OutOfMovingState()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.GetComponent<BlueCube>().PlacedState();
        }
    }
}
