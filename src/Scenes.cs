/*
 * Registers two scene builders and the prefabs with Engine, so a later SceneManager.LoadScene runs
 * the matching builder and Resources.Load finds each prefab; Register must run before the first
 * load. Each prefab is built as live objects and then passed to Engine.AddPrefab, which takes it
 * and its children out of the scene. The builders place objects through Child and wire script
 * fields and button listeners by hand. BuildScene01 reads the tetromino prefabs back by path, so
 * it depends on Register.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the Unity editor keeps in scene and prefab files: Scene00 (the menu),
/// Scene01 (the board) and the prefabs that GameLogic loads from Resources/Prefab.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Kept in step with tetrominoCubes: entry i names the prefab built from tetrominoCubes[i], and
    /// BuildScene01 fills Tetrominoes in this order.
    /// </summary>
    static readonly string[] tetrominoNames = { "I", "O", "T", "S", "Z", "J", "L" };

    /// <summary>
    /// The four cubes of each tetromino as x, y pairs of whole-number local offsets.
    /// </summary>
    static readonly int[][] tetrominoCubes =
    {
        new[] { -1, 0, 0, 0, 1, 0, 2, 0 },
        new[] { 0, 0, 1, 0, 0, 1, 1, 1 },
        new[] { -1, 0, 0, 0, 1, 0, 0, 1 },
        new[] { -1, 0, 0, 0, 0, 1, 1, 1 },
        new[] { -1, 1, 0, 1, 0, 0, 1, 0 },
        new[] { -1, 1, -1, 0, 0, 0, 1, 0 },
        new[] { -1, 0, 0, 0, 1, 0, 1, 1 },
    };

    public static void Register()
    {
        Engine.Scenes["Scene00"] = BuildScene00;
        Engine.Scenes["Scene01"] = BuildScene01;
        Engine.AddPrefab("Prefab/BlueCube", Cube(null, Vector3.zero));
        for (int i = 0; i < tetrominoNames.Length; i++)
        {
            GameObject tetromino = new GameObject(tetrominoNames[i]);
            tetromino.tag = "Element";
            tetromino.AddComponent<Elements>();
            // The 4 by 4 box is centred on the root, so a press within 2 units of the piece's
            // origin in x and y hits it; for I, whose cubes run from x -1 to 2, the box covers -2
            // to 2.
            tetromino.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
            for (int j = 0; j < tetrominoCubes[i].Length; j += 2)
            {
                // Child sets a world position, so these offsets act as local ones only because the
                // new root sits at the origin, unturned and unscaled; j steps by 2 through each x,
                // y pair.
                Cube(tetromino.transform, new Vector3(tetrominoCubes[i][j], tetrominoCubes[i][j + 1], 0));
            }
            Engine.AddPrefab("Prefab/" + tetrominoNames[i], tetromino);
        }
        GameObject combo = new GameObject("Combo");
        combo.AddComponent<Combo>();
        combo.AddComponent<Text>().text = "Combo";
        Engine.AddPrefab("Prefab/Combo", combo);
        GameObject popup = new GameObject("testText");
        popup.AddComponent<Text>();
        popup.AddComponent<ScoreText>();
        Engine.AddPrefab("Prefab/testText", popup);
    }

    static void BuildScene00()
    {
        new GameObject("SaveGameObject").AddComponent<SaveGameObject>();
        Transform canvas = new GameObject("Canvas").transform;
        LoadingLogic logic = new GameObject("LoadingLogic").AddComponent<LoadingLogic>();
        logic.bestScore = Child<Text>(canvas, "BestScore", Vector3.zero);
        logic.newGame = Child<Button>(canvas, "NewGame", Vector3.zero);
        logic.continueGame = Child<Button>(canvas, "Continue", Vector3.zero);
        logic.newGame.onClick.AddListener(logic.newGameButtonOnClick);
        logic.continueGame.onClick.AddListener(logic.ContinueGameButtonOnClick);
    }

    static void BuildScene01()
    {
        // x 4 is the middle of columns 0 to 8, and y 2.5 the middle of the span from the spawn row
        // at -3 to the top row at 8.
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(4, 2.5f, -10);
        GameLogic logic = new GameObject("GameLogic").AddComponent<GameLogic>();
        logic.gameObject.AddComponent<AudioSource>();
        for (int box = 0; box < 9; box++)
        {
            Transform boxTransform = Child<Transform>(logic.transform, "Box" + box, Vector3.zero);
            for (int cell = 0; cell < 9; cell++)
            {
                // Box b is a 3 by 3 block of the 9 by 9 grid, box 0 at the bottom left; box 4,
                // cell 5 gives x = 1*3 + 2 = 5 and y = 1*3 + 1 = 4.
                Vector3 place = new Vector3(box % 3 * 3 + cell % 3, box / 3 * 3 + cell / 3, 0);
                Child<SpriteRenderer>(boxTransform, "Grid", place).color = new Color(0.2f, 0.3f, 0.6f);
                // GetChild(cell) finds the Grid just made because children are appended in
                // creation order.
                boxTransform.GetChild(cell).gameObject.AddComponent<BackGroundGrid>();
            }
        }
        // Resources.Load gives null for a path that Register did not add, which would leave a null
        // entry here.
        logic.Tetrominoes = tetrominoNames.Select(n => (GameObject)Resources.Load("Prefab/" + n)).ToArray();
        // The spawn points sit below the board at x 1, 4 and 7, the centres of the three box
        // columns.
        logic.bornPos1 = Child<Transform>(null, "BornPos1", new Vector3(1, -3, 0)).gameObject;
        logic.bornPos2 = Child<Transform>(null, "BornPos2", new Vector3(4, -3, 0)).gameObject;
        logic.bornPos3 = Child<Transform>(null, "BornPos3", new Vector3(7, -3, 0)).gameObject;
        logic.canvasTransform = new GameObject("Canvas").transform;
        logic.scoreTxt = Child<Text>(logic.canvasTransform, "Score", Vector3.zero);
        logic.scoreTxt.text = "0";
        logic.maxScoreTxt = Child<Text>(logic.canvasTransform, "Best", Vector3.zero);
        Child<Button>(logic.canvasTransform, "Back", Vector3.zero).onClick.AddListener(logic.BackButtonOnClick);
        logic.gameOverView = Child<Transform>(logic.canvasTransform, "GameOver", Vector3.zero).gameObject;
        Child<Text>(logic.gameOverView.transform, "Game Over", Vector3.zero).text = "Game Over";
        Child<Button>(logic.gameOverView.transform, "NewGame", Vector3.zero).onClick.AddListener(logic.OnNewGameButtonClick);
        logic.negativeClip = new AudioClip { name = "Negative" };
        logic.gameOverClip = new AudioClip { name = "GameOver" };
        logic.PlaceClip = new AudioClip { name = "Place" };
        logic.destroyClip = new AudioClip { name = "Destroy" };
    }

    /// <summary>
    /// A white cube, as the BlueCube prefab and each tetromino hold it: drawn above the board.
    /// </summary>
    static GameObject Cube(Transform parent, Vector3 place)
    {
        GameObject cube = Child<SpriteRenderer>(parent, "BlueCube", place).gameObject;
        // Order 1 draws the cube over a Grid at the same place, which keeps order 0.
        cube.GetComponent<SpriteRenderer>().sortingOrder = 1;
        cube.AddComponent<Animator>();
        cube.AddComponent<BlueCube>();
        return cube;
    }

    /// <summary>
    /// A new object under parent at world point place, holding a component T (or only its
    /// Transform).
    /// </summary>
    static T Child<T>(Transform parent, string name, Vector3 place) where T : Component, new()
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent);
        child.transform.position = place;
        // For T = Transform, GetComponent returns the object's own Transform, so no second one is
        // added.
        return child.GetComponent<T>() ?? child.AddComponent<T>();
    }
}
