using UnityEngine;

public class ScoreText : MonoBehaviour
{
    float moveSpeed = 35f;

    // Start is called before the first frame update
    void Start()
    {
        // The popup lives two seconds and drifts up 35 units per second.
        Destroy(gameObject, 2f);
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(Vector3.up * Time.deltaTime * moveSpeed);
    }
}
