/*
 * Menu screen: shows the best score, offers the continue button only when the hasSave flag is 1,
 * and records the chosen mode on the persistent SaveGameObject (1 for a new game, 2 to continue)
 * before loading the game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingLogic : MonoBehaviour
{
    public Button newGame;
    public Button continueGame;
    public Text bestScore;
    // Start is called before the first frame update
    void Start()
    {
        bestScore.text = PlayerPrefs.GetInt("MaxScore").ToString();
        continueGame.gameObject.SetActive(PlayerPrefs.GetInt("hasSave") == 1);
    }

    public void newGameButtonOnClick()
    {
        GameObject.Find("SaveGameObject").GetComponent<SaveGameObject>().gameType = 1;
        SceneManager.LoadScene("Scene01");
    }

    public void ContinueGameButtonOnClick()
    {
        GameObject.Find("SaveGameObject").GetComponent<SaveGameObject>().gameType = 2;
        SceneManager.LoadScene("Scene01");
    }
}
