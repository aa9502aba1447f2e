/*
 * Runs the board game: a 9x9 board whose cells are found by rounding world positions to integers,
 * three random pieces offered at a time, and a drag-and-drop loop in Update. While a piece is
 * dragged, the target cells turn gray and cubes twinkle on every line or cell group the drop would
 * fill. Releasing the piece snaps its cubes onto the board; CheckLines then marks full lines and
 * groups, DeleteLine clears and scores them, and JudgeGameOVer grays out pieces that fit nowhere
 * or ends the game. Occupancy, offered pieces, rotations, the count left and the score are written
 * to PlayerPrefs as they change, so LoadContinuedGame can rebuild a session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GameLogic : MonoBehaviour
{
    /// <summary>
    /// Each background cell's starting colour, indexed like gridBackground; highlights are undone
    /// by copying these values back.
    /// </summary>
    private static Color[,] gridOriColor = new Color[9, 9];

    /// <summary>
    /// The piece being dragged, or null when nothing is held.
    /// </summary>
    private GameObject currentElement;
    /// <summary>
    /// World position of the held piece at its last cell change; Update compares the rounded x,y
    /// against it to decide when to rebuild the twinkle preview.
    /// </summary>
    private Vector3 lastElementPos = Vector3.zero;


    // x,y:0-8
    public Transform[,] gridPlaced = new Transform[9, 9];
    /// <summary>
    /// CheckLines sets a cell to 1 when it must be cleared; DeleteLine consumes the flag and resets
    /// it to 0.
    /// </summary>
    public int[,] gridPlacedWillDestroy = new int[9, 9];
    /// <summary>
    /// Background cell transforms, indexed [x, y] by their rounded world positions in Start.
    /// </summary>
    public Transform[,] gridBackground = new Transform[9, 9];
    /// <summary>
    /// 1 where a placed cube is playing the twinkle animation, so a later preview or an unplaceable
    /// position can stop exactly those cubes.
    /// </summary>
    private int[,] gridTwinkled = new int[9, 9];

    /// <summary>
    /// Each batch is drawn from these prefabs; their names are saved so LoadContinuedGame can load
    /// them from Resources under Prefab.
    /// </summary>
    public GameObject[] Tetrominoes;

    bool canPlace;
    Vector3 initialPostion;

    public GameObject bornPos1;
    public GameObject bornPos2;
    public GameObject bornPos3;

    private GameObject newElement1;
    private GameObject newElement2;
    private GameObject newElement3;

    /// <summary>
    /// The three offered pieces by slot; a slot becomes null once its piece is placed, and
    /// JudgeGameOVer tests only non-null slots.
    /// </summary>
    private GameObject[] newElements = new GameObject[3];

    /// <summary>
    /// Scale of pieces waiting in a slot; JudgeGameOVer divides child offsets by it to turn them
    /// into cell steps.
    /// </summary>
    private Vector3 scaleBorn = new Vector3(0.6f, 0.6f, 0.6f);

    /// <summary>
    /// Pieces of the current batch not yet placed; a new batch is dealt when this reaches 0.
    /// </summary>
    private int leftElements;
    /// <summary>
    /// Count of consecutive placements that cleared cells; a placement that clears nothing resets
    /// it to 0, and each count adds 5 points to the next clear.
    /// </summary>
    private int comboNum;
    public int score;
    public Text scoreTxt;

    public Text maxScoreTxt;

    public Transform canvasTransform;
    public GameObject gameOverView;

    public AudioSource audioSource;
    public AudioClip negativeClip;
    public AudioClip gameOverClip;
    public AudioClip PlaceClip;
    public AudioClip destroyClip;

    // Start is called before the first frame update
    void Start()
    {
        comboNum = 0;
        audioSource = GetComponent<AudioSource>();
        gameOverView.SetActive(false);
        maxScoreTxt.text = PlayerPrefs.GetInt("MaxScore").ToString();
        
        // Background cells are grandchildren of this object, and CheckLines and ReadyToDestroy
        // reuse each child as a clearable cell group; cells must sit at integer positions 0 to 8
        // to index the 9x9 arrays.
        foreach (Transform child in this.transform)
        {
            foreach (Transform grid in child)
            {
                int gridX = Mathf.RoundToInt(grid.position.x);
                int gridY = Mathf.RoundToInt(grid.position.y);
                gridBackground[gridX, gridY] = grid;
                gridOriColor[gridX, gridY] = grid.GetComponent<SpriteRenderer>().color;
            }
        }

        for (int i = 0; i < gridPlacedWillDestroy.GetLength(0); i++)
        {
            for (int j = 0; j < gridPlacedWillDestroy.GetLength(1); j++)
            {
                gridPlacedWillDestroy[i, j] = 0;
                gridTwinkled[i, j] = 0;
            }
        }

        // start a new game or continue an old game
        // whether in continue game mode
        if (GameObject.Find("SaveGameObject").GetComponent<SaveGameObject>().gameType == 2)
        {
            // Mode 2 is set by the menu's continue button on the SaveGameObject carried across
            // scenes.
            LoadContinuedGame();
        }

        else
        {
            // A new game resets all 81 occupancy keys and the saved score before the first batch
            // is dealt.
            for (int i = 0; i < gridBackground.GetLength(0); i++)
            {
                for (int j = 0; j < gridBackground.GetLength(1); j++)
                {
                    string key = "PlacedGrid" + i.ToString() + j.ToString();
                    PlayerPrefs.SetInt(key, 0);
                }
            }
            PlayerPrefs.SetInt("score", 0);
            NewTetromino();
        }
        
        //when start a new game will save

        PlayerPrefs.SetInt("hasSave", 1);      
    }

    // Update is called once per frame
    void Update()
    {
        //left mouse button press down
        if (Input.GetMouseButtonDown(0))
        {
            //捕获击中的物体(只检测碰撞器)
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            //判断是否点击到了物体，并且不是空的

            if (hit.collider != null && hit.collider.tag == "Element" && hit.collider.transform.GetComponent<Elements>().mState == ElementState.Burn)
            {
                // Only a piece in the Burn state can be picked up, and pieces whose collider
                // JudgeGameOVer disabled are never hit by the raycast. Picking up records the
                // start position for a rejected drop, sets the piece to full size 2 units above
                // the pointer, and seeds lastElementPos so the preview waits until the piece
                // crosses into another cell.
                currentElement = hit.collider.transform.gameObject;
                initialPostion = currentElement.transform.position;
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3 moveToMidTouch = mousePos + new Vector3(0, 2f, 10f);
                hit.collider.transform.position = moveToMidTouch;
                hit.collider.transform.localScale = new Vector3(1, 1, 1);
                currentElement.GetComponent<Elements>().mState = ElementState.Moving;
                currentElement.GetComponent<Elements>().IntoMovingState();
                lastElementPos = currentElement.transform.position;
            }
        }

        if (Input.GetMouseButton(0))
        {
            if (currentElement != null)
            {
                currentElement.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) + new Vector3(0, 2f, 10f);
                // IsPlaceable runs every frame because it also repaints the target cells gray or
                // back to their original colours.
                canPlace = IsPlaceable();
                int tmpX = Mathf.RoundToInt(currentElement.transform.position.x);
                int tmpY = Mathf.RoundToInt(currentElement.transform.position.y);
                int lastX = Mathf.RoundToInt(lastElementPos.x);
                int lastY = Mathf.RoundToInt(lastElementPos.y);
                if (tmpX != lastX || tmpY != lastY)
                {
                    lastElementPos = currentElement.transform.position;
                    if (canPlace)
                    {
                        // ReadyToDestroy indexes arrays by the piece's cube positions, so it is
                        // called only after IsPlaceable has confirmed all of them are on the
                        // board.
                        ReadyToDestroy();
                    }

                    else
                    {
                        // A position that cannot be placed would clear nothing, so every twinkling
                        // cube is stopped.
                        for (int i = 0; i < gridTwinkled.GetLength(0); i++)
                        {
                            for (int j = 0; j < gridTwinkled.GetLength(1); j++)
                            {
                                if (gridTwinkled[i, j] == 1)
                                {
                                    gridPlaced[i, j].gameObject.GetComponent<BlueCube>().QuitTwinkle();
                                    gridTwinkled[i, j] = 0;
                                }
                            }
                        }
                    }
                }
            }
        }


        //left mouse button released
        if (Input.GetMouseButtonUp(0))
        {
            // canPlace still holds the result from the last drag frame; a release with nothing
            // held finds currentElement null and takes neither branch.
            if (canPlace && currentElement != null)
            {
                currentElement.GetComponent<Elements>().OutOfMovingState();

                //simply the place algorithm
                foreach (Transform child in currentElement.transform)
                {
                    // Rounding gives the cube's cell, and the cube is moved to that cell's exact
                    // centre; both indices are single digits, so each of the 81 cells has its own
                    // key.
                    int tmpX = Mathf.RoundToInt(child.position.x);
                    int tmpY = Mathf.RoundToInt(child.position.y);
                    child.position = gridBackground[tmpX, tmpY].position;
                    gridPlaced[tmpX, tmpY] = child;
                    //save now placed element
                    string key = "PlacedGrid" + tmpX.ToString() + tmpY.ToString();
                    PlayerPrefs.SetInt(key, 1);
                }

                currentElement.GetComponent<Elements>().mState = ElementState.Placed;

                // Setting the slot to null and saving "none" keeps the piece out of JudgeGameOVer
                // and out of a reloaded session.
                for (int i = 0; i < newElements.Length; i++)
                {
                    if (currentElement == newElements[i])
                    {
                        newElements[i] = null;
                        PlayerPrefs.SetString("newElement" + (i + 1).ToString(), "none");
                    }
                }
                currentElement = null;

                for (int i = 0; i < gridBackground.GetLength(0); i++)
                {
                    for (int j = 0; j < gridBackground.GetLength(1); j++)
                    {
                        gridBackground[i, j].GetComponent<SpriteRenderer>().color = gridOriColor[i, j];
                    }
                }
                audioSource.clip = PlaceClip;
                audioSource.Play();

                //to judge whether get a new element
                leftElements--;
                PlayerPrefs.SetInt("leftElements", leftElements);
                // CheckLines runs before a new batch is dealt, so its JudgeGameOVer call sees the
                // cleared board. After the batch's last piece every slot is null and that call
                // returns early, leaving the real check to NewTetromino.
                CheckLines();

                if (leftElements <= 0)
                {
                    NewTetromino();
                }
            }

            else if (!canPlace && currentElement != null)
            {
                // A rejected drop returns the piece to its slot: original position, Burn state,
                // placed animation and slot scale.
                currentElement.transform.position = initialPostion;
                currentElement.GetComponent<Elements>().mState = ElementState.Burn;
                currentElement.GetComponent<Elements>().OutOfMovingState();
                currentElement.transform.localScale = scaleBorn;
                currentElement = null;
                audioSource.clip = negativeClip;
                audioSource.Play();
            }
        }
    }

     /// <summary>
     /// Marks cells for clearing in three passes over gridPlaced: every full line of cells sharing
     /// an x, every full line sharing a y, and every background cell group whose cells are all
     /// occupied. A cell that lies in two full regions is only marked twice, so DeleteLine counts
     /// it once. For example, a full x = 3 line and a full y = 5 line mark 9 + 9 - 1 = 17 cells.
     /// </summary>
     void CheckLines()
    {
        for (int i = 0; i < gridPlaced.GetLength(0); i++)
        {
            bool gridWillDestroy = true;
            for (int j = 0; j < gridPlaced.GetLength(1); j++)
            {
                if (gridPlaced[i, j] == null)
                {
                    gridWillDestroy = false;
                    break;
                }
            }
            if (gridWillDestroy)
            {
                for (int j = 0; j < gridPlaced.GetLength(1); j++)
                {
                    gridPlacedWillDestroy[i, j] = 1;
                }
            }
        }

        for (int i = 0; i < gridPlaced.GetLength(1); i++)
        {
            bool gridWillDestroy = true;
            for (int j = 0; j < gridPlaced.GetLength(0); j++)
            {
                if (gridPlaced[j, i] == null)
                {
                    gridWillDestroy = false;
                    break;
                }
            }
            if (gridWillDestroy)
            {
                for (int j = 0; j < gridPlaced.GetLength(0); j++)
                {
                    gridPlacedWillDestroy[j, i] = 1;
                }
            }
        }

        foreach (Transform child in this.transform)
        {
            bool gridWillDestroy = true;
            foreach (Transform grid in child)
            {
                int gridX = Mathf.RoundToInt(grid.position.x);
                int gridY = Mathf.RoundToInt(grid.position.y);
                if (gridPlaced[gridX,gridY] == null)
                {
                    gridWillDestroy = false;
                    break;
                }
            }
            if (gridWillDestroy)
            {
                foreach (Transform grid in child)
                {
                    int gridX = Mathf.RoundToInt(grid.position.x);
                    int gridY = Mathf.RoundToInt(grid.position.y);
                    gridPlacedWillDestroy[gridX, gridY] = 1;
                }
            }
        }
        
        DeleteLine();
    }

    /// <summary>
    /// Clears every marked cube, resets its flags and saved key, then scores the clear. Points
    /// start at the cleared cell count, are multiplied by 1.5 and rounded for 10 to 18 cells, are
    /// doubled above 18, and then gain 5 per earlier consecutive clearing placement. For example,
    /// two separate full lines clear 18 cells, 18 * 1.5 = 27, and with comboNum 1 the total is 27 +
    /// 5 = 32, after which comboNum becomes 2.
    /// </summary>
    private void DeleteLine()
    {
 
        int numPointsCleared = 0;
        int tmpTotalX = 0;
        int tmpTotalY = 0;

        
        for (int i = 0; i < gridPlacedWillDestroy.GetLength(0); i++)
        {
            for (int j = 0; j < gridPlacedWillDestroy.GetLength(1); j++)
            {
                if (gridPlacedWillDestroy[i, j] == 1)
                {
                    // The cube is destroyed after its clear animation, but its board slot is freed
                    // at once.
                    gridPlaced[i, j].gameObject.GetComponent<BlueCube>().ClearMyself();
                    gridPlaced[i, j] = null;
                    gridPlacedWillDestroy[i, j] = 0;
                    gridTwinkled[i, j] = 0;
                    //save cleared grids
                    string key = "PlacedGrid" + i.ToString() + j.ToString();
                    PlayerPrefs.SetInt(key, 0);
                    // The coordinate sums place the score popup at the average cleared cell.
                    tmpTotalX += i;
                    tmpTotalY += j;
                    numPointsCleared++;
                }
            }
        }
        
        int numCellsCleared = numPointsCleared;

        // A placement that clears nothing ends the streak; with comboNum at 0 the bonus below adds
        // nothing, so no score, popup or sound follows.
        if(numPointsCleared == 0)
        {
            comboNum = 0;
        }

        if (numPointsCleared > 9 && numPointsCleared <= 18)
           numPointsCleared = Mathf.RoundToInt(numPointsCleared * 1.5f);

        else if (numPointsCleared > 18)
           numPointsCleared *= 2;

        // The Combo prefab is spawned at the board centre for a scaled clear above 9 or for any
        // clear during a streak; an empty clear has already reset comboNum, so it never triggers
        // the popup.
        if(numPointsCleared > 9 || comboNum > 0)
        {
            GameObject comboPrefab = (GameObject)Resources.Load("Prefab/Combo");
            Vector3 pos = new Vector3(4.5f, 4.5f, 0);
            Instantiate(comboPrefab, pos, Quaternion.identity);
        }

        numPointsCleared += comboNum * 5;

        // A positive total implies that at least one cell was cleared, because an empty clear
        // zeroed comboNum, so the division by numCellsCleared never divides by zero.
        if (numPointsCleared > 0)
        {
            comboNum++;

            // The popup sits at the centre of the cleared cells.
            Vector3 tmpPos = new Vector3((float)tmpTotalX / numCellsCleared, (float)tmpTotalY / numCellsCleared, 0);
            score += numPointsCleared;
            PlayerPrefs.SetInt("score", score);
            UpdateScore(numPointsCleared, tmpPos);
            audioSource.clip = destroyClip;
            audioSource.Play();
        }
        JudgeGameOVer();

    }

    /// <summary>
    /// Spawns the floating "+points" text under the canvas at the screen position of the cleared
    /// cells' centre, then refreshes the total label.
    /// </summary>
    private void UpdateScore(int mScoreAdd, Vector3 worldPos)
    {
        GameObject scoreText = (GameObject)Resources.Load("Prefab/testText");
        Vector3 tmpPos = Camera.main.WorldToScreenPoint(worldPos);
        GameObject tmp = Instantiate(scoreText, tmpPos, Quaternion.identity);
        tmp.transform.SetParent(canvasTransform.transform);
        tmp.GetComponent<Text>().text = "+" + mScoreAdd;

        scoreTxt.text = score.ToString();
    }

    /// <summary>
    /// Tests whether every cube of the held piece rounds to an empty board cell, and paints those
    /// cells gray when it does. All cells are first restored to their original colours, so a false
    /// result leaves no highlight. The bounds pass runs before the occupancy pass, so gridPlaced is
    /// never indexed out of range; for example, a cube at x = 8.6 rounds to 9 and fails the bounds
    /// test.
    /// </summary>
    private bool IsPlaceable()
    {
        //clear the gird color
        for (int i = 0; i < gridBackground.GetLength(0); i++)
        {
            for (int j = 0; j < gridBackground.GetLength(1); j++)
            {
                gridBackground[i, j].GetComponent<SpriteRenderer>().color = gridOriColor[i, j];
            }
        }
        
        foreach (Transform child in currentElement.transform)
        {
            int tmpX = Mathf.RoundToInt(child.position.x);
            int tmpY = Mathf.RoundToInt(child.position.y);

            if (tmpX < 0 || tmpX > 8 || tmpY < 0 || tmpY > 8)
            {
                return false;
            }
        }

        foreach (Transform child in currentElement.transform)
        {
            int tmpX = Mathf.RoundToInt(child.position.x);
            int tmpY = Mathf.RoundToInt(child.position.y);

            if (gridPlaced[tmpX, tmpY] != null)
            {
                return false;
            }
        }

        foreach (Transform child in currentElement.transform)
        {
            int tmpX = Mathf.RoundToInt(child.position.x);
            int tmpY = Mathf.RoundToInt(child.position.y);

            gridBackground[tmpX, tmpY].GetComponent<SpriteRenderer>().color = Color.gray;
        }
        return true;
    }

    /// <summary>
    /// Previews what a drop at the current position would clear. It stops earlier twinkles and
    /// builds a scratch board with 0 for empty, 1 for placed and 2 for the held piece's cubes. It
    /// then marks every row, column and cell group that contains no 0, using the same three passes
    /// as CheckLines.
    /// </summary>
    private void ReadyToDestroy()
    {
        for (int i = 0; i < gridTwinkled.GetLength(0); i++)
        {
            for (int j = 0; j < gridTwinkled.GetLength(1); j++)
            {
                if (gridTwinkled[i, j] == 1)
                {
                    gridPlaced[i, j].gameObject.GetComponent<BlueCube>().QuitTwinkle();
                    gridTwinkled[i, j] = 0;
                }
            }
        }

        int[,] tmpGrid = new int[9, 9];
        //tmpGrid state:
        //1.placed
        //2.the block that will place
        for (int i = 0; i < gridPlaced.GetLength(0); i++)
        {
            for (int j = 0; j < gridPlaced.GetLength(1); j++)
            {
                if (gridPlaced[i, j] != null)
                {
                    tmpGrid[i, j] = 1;
                }
                else tmpGrid[i, j] = 0;
            }
        }
        foreach (Transform child in currentElement.transform)
        {
            int tmpX = Mathf.RoundToInt(child.position.x);
            int tmpY = Mathf.RoundToInt(child.position.y);
            tmpGrid[tmpX, tmpY] = 2;
        }
        for (int i = 0; i < tmpGrid.GetLength(0); i++)
        {
            bool gridWillDestroy = true;
            for (int j = 0; j < tmpGrid.GetLength(1); j++)
            {
                if (tmpGrid[i, j] == 0)
                {
                    gridWillDestroy = false;
                    break;
                }
            }
            if (gridWillDestroy)
            {
                for (int j = 0; j < tmpGrid.GetLength(1); j++)
                {
                    gridTwinkled[i, j] = 1;
                }
            }
        }

        for (int i = 0; i < tmpGrid.GetLength(1); i++)
        {
            bool gridWillDestroy = true;
            for (int j = 0; j < tmpGrid.GetLength(0); j++)
            {
                if (tmpGrid[j, i] == 0)
                {
                    gridWillDestroy = false;
                    break;
                }
            }
            if (gridWillDestroy)
            {
                for (int j = 0; j < tmpGrid.GetLength(0); j++)
                {
                    gridTwinkled[j, i] = 1;
                }
            }
        }

        foreach (Transform child in this.transform)
        {
            bool gridWillDestroy = true;
            foreach (Transform grid in child)
            {
                int tmpX = Mathf.RoundToInt(grid.position.x);
                int tmpY = Mathf.RoundToInt(grid.position.y);
                if (tmpGrid[tmpX, tmpY] == 0)
                {
                    gridWillDestroy = false;
                    break;
                }
            }
            if (gridWillDestroy)
            {
                foreach (Transform grid in child)
                {
                    int tmpX = Mathf.RoundToInt(grid.position.x);
                    int tmpY = Mathf.RoundToInt(grid.position.y);
                    gridTwinkled[tmpX, tmpY] = 1;
                }
            }
        }

        // Cells under the held piece have no placed cube, so gridPlaced is null there; unmarking
        // them keeps Twinkle from being called on them.
        foreach (Transform grid in currentElement.transform)
        {
            int tmpX = Mathf.RoundToInt(grid.position.x);
            int tmpY = Mathf.RoundToInt(grid.position.y);
            gridTwinkled[tmpX, tmpY] = 0;
        }

        for (int i = 0; i < gridTwinkled.GetLength(0); i++)
        {
            for (int j = 0; j < gridTwinkled.GetLength(1); j++)
            {
                if (gridTwinkled[i, j] == 1)
                {
                    gridPlaced[i, j].gameObject.GetComponent<BlueCube>().Twinkle();
                }
            }
        }
    }

    /// <summary>
    /// Deals three pieces drawn independently from Tetrominoes, so repeats are possible, each
    /// scaled to slot size and turned by 0, 90, 180 or 270 degrees. Prefab names, quarter-turn
    /// counts and the left count are saved for LoadContinuedGame, and the new batch is checked at
    /// once for a legal placement.
    /// </summary>
    public void NewTetromino()
    {
        int[] rotationArray = { 0, 1, 2, 3 };
        int rand = UnityEngine.Random.Range(0, Tetrominoes.Length);
        int rand2 = UnityEngine.Random.Range(0, Tetrominoes.Length);
        int rand3 = UnityEngine.Random.Range(0, Tetrominoes.Length);
        newElement1 = Instantiate(Tetrominoes[rand], bornPos1.transform.position, Quaternion.identity);
        newElement2 = Instantiate(Tetrominoes[rand2], bornPos2.transform.position, Quaternion.identity);
        newElement3 = Instantiate(Tetrominoes[rand3], bornPos3.transform.position, Quaternion.identity);

        newElement1.transform.localScale = scaleBorn;

        int tmpRandRotation = rotationArray[UnityEngine.Random.Range(0, rotationArray.Length)];
        int tmpRandRotation2 = rotationArray[UnityEngine.Random.Range(0, rotationArray.Length)];
        int tmpRandRotation3 = rotationArray[UnityEngine.Random.Range(0, rotationArray.Length)];

        newElement1.transform.Rotate(new Vector3(0, 0, 90 * tmpRandRotation));
        newElement2.transform.localScale = scaleBorn;
        newElement2.transform.Rotate(new Vector3(0, 0, 90 * tmpRandRotation2));
        newElement3.transform.localScale = scaleBorn;
        newElement3.transform.Rotate(new Vector3(0, 0, 90 * tmpRandRotation3));

        leftElements = 3;
        newElements[0] = newElement1;
        newElements[1] = newElement2;
        newElements[2] = newElement3;

        PlayerPrefs.SetString("newElement1", Tetrominoes[rand].name);
        PlayerPrefs.SetInt("rotation1", tmpRandRotation);

        PlayerPrefs.SetString("newElement2", Tetrominoes[rand2].name);
        PlayerPrefs.SetInt("rotation2", tmpRandRotation2);

        PlayerPrefs.SetString("newElement3", Tetrominoes[rand3].name);
        PlayerPrefs.SetInt("rotation3", tmpRandRotation3);

        PlayerPrefs.SetInt("leftElements", leftElements);
        JudgeGameOVer();
    }

    /// <summary>
    /// For each offered piece, tries every empty cell as the spot for its first cube and checks
    /// that every other cube lands on an empty board cell. A piece that fits somewhere is shown
    /// white with its collider enabled; a piece that fits nowhere is grayed with its collider
    /// disabled, so Update's raycast cannot pick it up. The game ends only when no remaining piece
    /// fits.
    /// </summary>
    private void JudgeGameOVer()
    {
        bool gameOver = true;
        bool[] IsElementEnalble = new bool[3];

        for (int i = 0; i < newElements.Length; i++)
        {
            if (newElements[i] != null)
            {
                for (int j = 0; j < gridBackground.GetLength(0); j++)
                {
                    for (int k = 0; k < gridBackground.GetLength(1); k++)
                    {
                        if (gridPlaced[j, k] == null)
                        {
                            bool isPlaceable = true;
                            float childZeroX = newElements[i].transform.GetChild(0).position.x;
                            float childZeroY = newElements[i].transform.GetChild(0).position.y;

                            for (int t = 1; t < newElements[i].transform.childCount; t++)
                            {
                                float childX = newElements[i].transform.GetChild(t).position.x;
                                float childY = newElements[i].transform.GetChild(t).position.y;
                                // Offsets are measured on the slot-scaled piece in world space, so
                                // dividing by 0.6 turns them into whole cells with the rotation
                                // already applied. For example, a cube 0.6 units right of the
                                // first cube gives differX 1, and an anchor at j = 8 then fails
                                // the bounds test.
                                int differX = Mathf.RoundToInt((childX - childZeroX)/scaleBorn.x);
                                int differY = Mathf.RoundToInt((childY - childZeroY)/scaleBorn.y);

                                if (j + differX < 0 || j + differX > 8 || k + differY < 0 || k + differY > 8)
                                {
                                    isPlaceable = false;
                                }

                                if (j + differX >= 0 && j + differX <= 8 && k + differY >= 0 && k + differY <= 8 && gridPlaced[j + differX, k + differY] != null)
                                {
                                    isPlaceable = false;
                              
                                }
                            }
                       
                            if (isPlaceable)
                            {
                                foreach (Transform chi in newElements[i].transform)
                                {
                                    chi.gameObject.GetComponent<SpriteRenderer>().color = Color.white;
                                }
                                newElements[i].GetComponent<Collider2D>().enabled = true;

                                gameOver = false;
                                IsElementEnalble[i] = true;
                                // Pushing j past its bound together with the break leaves both
                                // cell loops once one fit is found.
                                j = gridPlaced.GetLength(0);
                                break;
                            }
                        }
                    }
                }
                if (!IsElementEnalble[i])
                {
                    newElements[i].GetComponent<Collider2D>().enabled = false;
                    foreach (Transform chi in newElements[i].transform)
                    {
                        chi.gameObject.GetComponent<SpriteRenderer>().color = Color.gray;
                    }
                }
            }
        }
        // Every slot is empty only when the batch is used up, and NewTetromino then judges the
        // fresh pieces.
        if (newElements[0] == null && newElements[1] == null && newElements[2] == null)
        {
            return;
        }

        if (gameOver)
        {
            StartCoroutine(ShowGameOverView());
            if (score >= PlayerPrefs.GetInt("MaxScore"))
            {
                PlayerPrefs.SetInt("MaxScore", score);
            }
        }
    }

    /// <summary>
    /// Reloads the game scene in mode 1, so Start resets the save and deals a fresh batch.
    /// </summary>
    public void OnNewGameButtonClick()
    {
        GameObject.Find("SaveGameObject").GetComponent<SaveGameObject>().gameType = 1;
        SceneManager.LoadScene("Scene01");
    }

    /// <summary>
    /// Clears hasSave at once so the menu hides its continue button, then shows the game-over view
    /// after a one-second pause while the clip plays.
    /// </summary>
    public IEnumerator ShowGameOverView()
    {
        PlayerPrefs.SetInt("hasSave", 0);
        audioSource.clip = gameOverClip;
        audioSource.Play();
        yield return new WaitForSeconds(1.0f);
        gameOverView.SetActive(true);
    }


    /// <summary>
    /// Rebuilds a saved session. Each occupied cell gets a standalone BlueCube prefab at its
    /// integer position. Each slot not saved as "none" reloads its prefab at its spawn anchor,
    /// turned by the saved quarter turns and set to slot scale. The left count and score are then
    /// restored; the restored cubes belong to no piece, and CheckLines and DeleteLine need none
    /// because they work only on gridPlaced.
    /// </summary>
    private void LoadContinuedGame()
    {
        for (int i = 0; i < gridBackground.GetLength(0); i++)
        {
            for (int j = 0; j < gridBackground.GetLength(1); j++)
            {
                string key = "PlacedGrid" + i.ToString() + j.ToString();
                if (PlayerPrefs.GetInt(key) == 1)
                {
                    GameObject block = (GameObject)Resources.Load("Prefab/BlueCube");
                    GameObject tmp = Instantiate(block, new Vector3(i, j, 0), Quaternion.identity);
                    gridPlaced[i, j] = tmp.transform;
                }
            }
        }
        for (int i = 0; i < newElements.Length; i++)
        {
            if (PlayerPrefs.GetString("newElement" + (i+1).ToString()) == "none")
            {
                newElements[i] = null;
            }
            else
            {
                GameObject tetrominoPrefab = (GameObject)Resources.Load("Prefab/"+ PlayerPrefs.GetString("newElement" + (i+1).ToString()));
                GameObject tmp = null;
                switch (i)
                {
                    case 0:
                         tmp = Instantiate(tetrominoPrefab, bornPos1.transform.position, Quaternion.identity);
                        break;
                    case 1:
                        tmp = Instantiate(tetrominoPrefab, bornPos2.transform.position, Quaternion.identity);
                        break;
                    case 2:
                        tmp = Instantiate(tetrominoPrefab, bornPos3.transform.position, Quaternion.identity);
                        break;
                    default:
                        break;
                }
                
                tmp.transform.Rotate(new Vector3(0, 0, 90 * PlayerPrefs.GetInt("rotation" + (i+1).ToString())));
                newElements[i] = tmp;
                tmp.transform.localScale = scaleBorn;
            }
        }
        leftElements = PlayerPrefs.GetInt("leftElements");
        score = PlayerPrefs.GetInt("score");
        scoreTxt.text = score.ToString();
    }

    public void BackButtonOnClick()
    {
        SceneManager.LoadScene("Scene00");
    }

}
