using UnityEngine;

public class Combo : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The combo banner removes itself after 1.5 seconds; nothing else destroys it.
        Destroy(gameObject, 1.5f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
