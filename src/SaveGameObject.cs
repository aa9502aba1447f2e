using UnityEngine;

public class SaveGameObject : MonoBehaviour
{
    /// <summary>
    /// 0 at launch, 1 for a new game, 2 to resume.
    /// </summary>
    public int gameType = 0; 

    // Start is called before the first frame update
    void Start()
    {
        // Kept across scene loads so the chosen game type reaches the game scene.
        DontDestroyOnLoad(this.gameObject);
    }
}
