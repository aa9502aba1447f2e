/*
 * Drives the real game scenes through Engine's clicks, drags, frames and waits, and checks the
 * results through scene objects found by name, the text of Engine.Screen and the PlayerPrefs file.
 * Each test begins with OpenMenu, which wipes PlayerPrefs and loads Scene00. Continue then writes
 * a saved board and slots into PlayerPrefs before clicking Continue, so those keys must be written
 * after the wipe and before the click. The drag, raycast and assertion helpers all work in the
 * board's coordinates, where the pieces waiting in slots sit at y = -3 and x = 1, 4 or 7.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays the game as the start does: Scenes.Register(), the menu, then clicks and drags through
/// Engine. A known board and known pieces come from PlayerPrefs and Continue. One class, so the
/// tests never run in parallel on the engine's shared state.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Looked up by name each time it is read, so after Back and Continue the tests read it again
    /// through this property rather than reusing a reference taken earlier.
    /// </summary>
    static GameLogic Logic
    {
        get { return GameObject.Find("GameLogic").GetComponent<GameLogic>(); }
    }

    static void OpenMenu(int maxScore, int hasSave)
    {
        // The prefs file persists in the working folder between tests and runs, so it is cleared
        // first to keep keys from an earlier test from leaking in.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("MaxScore", maxScore);
        PlayerPrefs.SetInt("hasSave", hasSave);
        Scenes.Register();
        // LoadScene only records the scene name; the Engine.Frame call that follows is the one
        // that loads it.
        SceneManager.LoadScene("Scene00");
        Engine.Frame();
        Engine.Screen();
    }

    /// <summary>
    /// Saves a game with these cells placed and these pieces (name and turn) in slots 1, 2 and
    /// 3, the rest "none", and continues it.
    /// </summary>
    static GameLogic Continue(int maxScore, IEnumerable<(int x, int y)> cells, params (string name, int turn)[] slots)
    {
        // hasSave is 1 here because the menu offers a Continue button only when a save exists.
        OpenMenu(maxScore, 1);
        foreach ((int x, int y) in cells)
        {
            // Key is the two digits run together, e.g. (8, 5) gives "PlacedGrid85"; this stays
            // unique because both coordinates are 0 to 8.
            PlayerPrefs.SetInt("PlacedGrid" + x + y, 1);
        }
        for (int i = 0; i < 3; i++)
        {
            // Slots not given are saved as "none" with turn 0.
            PlayerPrefs.SetString("newElement" + (i + 1), i < slots.Length ? slots[i].name : "none");
            PlayerPrefs.SetInt("rotation" + (i + 1), i < slots.Length ? slots[i].turn : 0);
        }
        // Counts every tuple passed, including any "none" given explicitly, as
        // ContinueBringsBackTheBoardAndTheSlots does.
        PlayerPrefs.SetInt("leftElements", slots.Length);
        Engine.Click("Continue");
        Engine.Frame();
        return Logic;
    }

    static IEnumerable<(int x, int y)> Row(int y, int gapX)
    {
        // Eight cells: all of row y except column gapX.
        return Enumerable.Range(0, 9).Where(x => x != gapX).Select(x => (x, y));
    }

    /// <summary>
    /// Picks the piece in the slot at x = slotX and drops it with its origin at (x, y).
    /// </summary>
    static void Drag(float slotX, float x, float y)
    {
        Engine.Down(slotX, -3);
        Engine.Move(x, y - 2);
        Engine.Up();
    }

    static Transform Slot(float slotX)
    {
        // A zero direction makes this a point query at the slot; it yields null when no collider
        // is there, e.g. for a "none" slot.
        return Physics2D.Raycast(new Vector2(slotX, -3), Vector2.zero).collider?.transform;
    }

    static int Placed()
    {
        // Cast flattens the two-dimensional grid; empty cells are null.
        return Logic.gridPlaced.Cast<Transform>().Count(t => t != null);
    }

    static string ScreenRow(string screen, string y)
    {
        // Screen rows are labelled by y padded to five characters plus " |", so Substring(7) keeps
        // only the cells; Single throws unless exactly one row has that label.
        return screen.Split('\n').Where(l => l.StartsWith(y.PadLeft(5) + " |")).Select(l => l.Substring(7)).Single();
    }

    static Transform Popup(string text)
    {
        // Returns null once no canvas child shows that text, which the tests use to see a popup
        // disappear.
        return Logic.canvasTransform.Cast<Transform>().FirstOrDefault(t => t.GetComponent<Text>()?.text == text);
    }

    /// <summary>
    /// The slot holds the named piece at scale 0.6, turned by turn quarters.
    /// </summary>
    static void AssertSlot(float slotX, string name, int turn)
    {
        Transform piece = Slot(slotX);
        Assert.Equal(name + "(Clone)", piece.gameObject.name);
        Assert.Equal(0.6f, piece.localScale.x, 3);
        Transform prefab = ((GameObject)Resources.Load("Prefab/" + name)).transform;
        // The offset between the first two children gives the piece's shape and direction.
        Vector3 want = prefab.GetChild(1).position - prefab.GetChild(0).position;
        for (int i = 0; i < turn; i++)
        {
            // One quarter turn counter-clockwise: (1, 0) becomes (0, 1), then (-1, 0).
            want = new Vector3(-want.y, want.x, 0);
        }
        // Dividing by 0.6 undoes the slot scale before comparing at three decimals.
        Vector3 got = (piece.GetChild(1).position - piece.GetChild(0).position) / 0.6f;
        Assert.Equal(want.x, got.x, 3);
        Assert.Equal(want.y, got.y, 3);
    }

    /// <summary>
    /// Three new pieces in the slots, as saved.
    /// </summary>
    static void AssertDealt()
    {
        for (int i = 1; i <= 3; i++)
        {
            // 3 * i - 2 gives slot x values 1, 4 and 7.
            AssertSlot(3 * i - 2, PlayerPrefs.GetString("newElement" + i), PlayerPrefs.GetInt("rotation" + i));
        }
        Assert.Equal(3, PlayerPrefs.GetInt("leftElements"));
    }

    /// <summary>
    /// Every row split into runs of at most three free cells, column 0 full but for two cells;
    /// an O in slot 1 fills those two and clears the column for 9 points, which leaves an I in
    /// slot 2 room only if it is turned upright.
    /// </summary>
    static GameLogic PlaceOnStripes(int turn)
    {
        List<(int x, int y)> cells = new List<(int x, int y)>();
        for (int y = 0; y < 9; y++)
        {
            // Rows 0, 2, 4 and 6 fill x 1 and 5, leaving free runs 2-4 and 6-8; the other rows
            // fill x 2 and 6, leaving runs of at most three. A flat I, being four long, fits
            // nowhere.
            bool even = y % 2 == 0 && y < 7;
            cells.Add((even ? 1 : 2, y));
            cells.Add((even ? 5 : 6, y));
            if (y < 7)
            {
                cells.Add((0, y));
            }
        }
        // MaxScore 5 is below the 9 points of the column clear, so game over is expected to raise
        // it to 9.
        GameLogic logic = Continue(5, cells, ("O", 0), ("I", turn));
        // The O with its origin at (0, 7) takes the two free column-0 cells (0, 7) and (0, 8).
        Drag(1, 0, 7);
        return logic;
    }

    [Fact]
    public void MenuShowsBestScoreAndOffersContinueOnlyWithASave()
    {
        OpenMenu(42, 0);
        string screen = Engine.Screen();
        Assert.Contains("text: BestScore: 42", screen);
        // The newline ensures that no Continue follows NewGame on that line.
        Assert.Contains("buttons: NewGame\n", screen);
        OpenMenu(42, 1);
        Assert.Contains("buttons: NewGame | Continue\n", Engine.Screen());
    }

    [Fact]
    public void NewGameStartsAnEmptyBoardWithThreePiecesSaved()
    {
        OpenMenu(0, 0);
        for (int i = 0; i < 81; i++)
        {
            // i / 9 and i % 9 cover all 81 keys from 00 to 88, so the test can show that New Game
            // resets each one to 0.
            PlayerPrefs.SetInt("PlacedGrid" + i / 9 + i % 9, 1);
        }
        Engine.Click("NewGame");
        Engine.Frame();
        Assert.Equal(0, Placed());
        Assert.All(Enumerable.Range(0, 81), i => Assert.Equal(0, PlayerPrefs.GetInt("PlacedGrid" + i / 9 + i % 9)));
        AssertDealt();
        Assert.Equal(1, PlayerPrefs.GetInt("hasSave"));
    }

    [Fact]
    public void ContinueBringsBackTheBoardAndTheSlots()
    {
        GameLogic logic = Continue(0, new[] { (0, 0), (8, 5) }, ("O", 0), ("none", 0), ("I", 1));
        Assert.Equal(2, Placed());
        Assert.Equal(8f, logic.gridPlaced[8, 5].position.x);
        Assert.Equal(5f, logic.gridPlaced[8, 5].position.y);
        AssertSlot(1, "O", 0);
        // The "none" slot holds no piece.
        Assert.Null(Slot(4));
        AssertSlot(7, "I", 1);
    }

    [Fact]
    public void DragGraysTheCellsUnderThePieceAndTwinklesTheLineItWouldFill()
    {
        GameLogic logic = Continue(0, Row(0, 5).Take(5), ("I", 0));
        Engine.Down(1, -3);
        Transform piece = GameObject.Find("I(Clone)").transform;
        Assert.Equal(1f, piece.localScale.x);
        Assert.Equal(ElementState.Moving, piece.GetComponent<Elements>().mState);
        Engine.Move(6, -2);
        Assert.Equal(Color.gray, logic.gridBackground[5, 0].GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.gray, logic.gridBackground[8, 0].GetComponent<SpriteRenderer>().color);
        Assert.NotEqual(Color.gray, logic.gridBackground[4, 0].GetComponent<SpriteRenderer>().color);
        Assert.Equal(5, logic.gridPlaced[0, 0].GetComponent<Animator>().GetInteger("AnimState"));
        // The origin is now below the board, so the gray preview is cleared and the line's
        // animator state changes from 5 to 6.
        Engine.Move(6, -5);
        Assert.Equal(6, logic.gridPlaced[0, 0].GetComponent<Animator>().GetInteger("AnimState"));
        Assert.NotEqual(Color.gray, logic.gridBackground[5, 0].GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void DropPlacesOnFreeCellsAndSendsThePieceBackElsewhere()
    {
        GameLogic logic = Continue(0, new[] { (6, 6) }, ("O", 0), ("O", 0));
        // An off-grid drop point is expected to snap, putting one of the O's cells at (3, 3).
        Drag(1, 2.3f, 2.3f);
        Assert.Equal(3f, logic.gridPlaced[3, 3].position.x);
        Assert.Equal(3f, logic.gridPlaced[3, 3].position.y);
        Assert.Equal(1, PlayerPrefs.GetInt("PlacedGrid33"));
        Assert.Equal("none", PlayerPrefs.GetString("newElement1"));
        Assert.Contains("sound: Place", Engine.Screen());
        // (6, 6) overlaps the filled cell and (8, 8) runs off the board; in both cases the piece
        // goes back to its slot at x 4.
        foreach ((float x, float y) in new[] { (6f, 6f), (8f, 8f) })
        {
            Drag(4, x, y);
            Transform piece = Slot(4);
            Assert.Equal(4f, piece.position.x, 3);
            Assert.Equal(0.6f, piece.localScale.x, 3);
            Assert.Equal(ElementState.Burn, piece.GetComponent<Elements>().mState);
            Assert.Contains("sound: Negative", Engine.Screen());
        }
        // One cell placed before plus the four of the first O.
        Assert.Equal(5, Placed());
    }

    [Fact]
    public void FullRowAndBoxClearAndScoreWithPopupAndBanner()
    {
        // Row 8 lacks only (0, 8); the four cells at x 1-2, y 6-7 leave the 3 by 3 box at x 0-2, y
        // 6-8 missing only its column-0 cells.
        List<(int x, int y)> cells = Row(8, 0).Concat(new[] { (1, 6), (2, 6), (1, 7), (2, 7) }).ToList();
        GameLogic logic = Continue(0, cells, ("I", 1));
        Drag(1, 0, 6);
        string screen = Engine.Screen();
        Assert.Equal(22, logic.score);
        Assert.Contains("Score: 22", screen);
        Assert.Contains("4", ScreenRow(screen, "8.0"));
        Assert.Equal(1, Placed());
        Transform popup = Popup("+22");
        Assert.Equal(420f, popup.position.x, 1);
        Assert.Equal(1450f, popup.position.y, 1);
        // The timings expect the combo banner to appear between 0.5 s and 1.4 s and be gone by 1.6
        // s, and the popup to outlast it but be gone by 2.1 s.
        Engine.Wait(0.5f);
        Assert.DoesNotContain("4", ScreenRow(Engine.Screen(), "8.0"));
        Engine.Wait(0.9f);
        Assert.NotNull(GameObject.Find("Combo(Clone)"));
        Assert.True(popup.position.y > 1450f);
        Engine.Wait(0.2f);
        Assert.Null(GameObject.Find("Combo(Clone)"));
        Assert.NotNull(Popup("+22"));
        Engine.Wait(0.5f);
        Assert.Null(Popup("+22"));
        // Back then Continue checks that the score was saved along with the board.
        Engine.Click("Back");
        Engine.Click("Continue");
        Assert.Equal(22, Logic.score);
        Assert.Contains("Score: 22", Engine.Screen());
    }

    [Fact]
    public void PlacingTheThirdPieceDealsANewSet()
    {
        // With only one piece left, placing it should make a new set of three appear after the
        // next frame.
        Continue(0, new (int, int)[0], ("O", 0));
        Drag(1, 2, 2);
        Engine.Frame();
        AssertDealt();
    }

    [Fact]
    public void GameOverWhenNoPieceFits()
    {
        PlaceOnStripes(0);
        Transform piece = GameObject.Find("I(Clone)").transform;
        Assert.Equal(Color.gray, piece.GetChild(0).GetComponent<SpriteRenderer>().color);
        Engine.Down(4, -3);
        Engine.Up();
        Assert.Equal(0.6f, piece.localScale.x, 3);
        string screen = Engine.Screen();
        Assert.Contains("sound: Place | Destroy | GameOver", screen);
        Assert.DoesNotContain("Game Over", screen);
        Assert.Equal(0, PlayerPrefs.GetInt("hasSave"));
        Assert.Equal(9, PlayerPrefs.GetInt("MaxScore"));
        Engine.Wait(1);
        Assert.Contains("Game Over: Game Over", Engine.Screen());
        Engine.Click("Back");
        screen = Engine.Screen();
        Assert.Contains("BestScore: 9", screen);
        Assert.DoesNotContain("Continue", screen);
    }

    [Fact]
    public void NewGameAfterGameOverAndBackKeepTheGameTypeForScene01()
    {
        PlaceOnStripes(0);
        Engine.Wait(1);
        Engine.Click("NewGame");
        Engine.Frame();
        Assert.Equal(0, Placed());
        AssertDealt();
        Drag(1, 4, 4);
        Engine.Click("Back");
        Engine.Click("Continue");
        Assert.Equal(4, Placed());
        Assert.Equal(0, Logic.score);
    }

    [Theory]
    [InlineData(0, "8", 0, 9)]
    [InlineData(0, "78", 0, 27)]
    [InlineData(0, "5678", 0, 72)]
    [InlineData(8, "", 5, 9)]
    public void LinesScoreNineEachTimesOneAndAHalfForTwoAndTwiceForMore(int column, string rows, int columnCells, int points)
    {
        // r - '0' turns each digit into a row number; every listed row lacks only its cell in
        // column.
        IEnumerable<(int x, int y)> cells = rows.SelectMany(r => Row(r - '0', column))
            .Concat(Enumerable.Range(0, columnCells).Select(y => (column, y)));
        GameLogic logic = Continue(0, cells, ("I", 1));
        Drag(1, column, 6);
        Assert.Equal(points, logic.score);
    }

    [Fact]
    public void RunningComboAddsFiveAStepAndShowsTheBanner()
    {
        GameLogic logic = Continue(0, Row(8, 0).Concat(Row(4, 0)), ("I", 1), ("I", 1));
        Drag(1, 0, 6);
        Assert.Equal(9, logic.score);
        Assert.Null(GameObject.Find("Combo(Clone)"));
        Drag(4, 0, 2);
        // The second line in a row scores 9 plus a combo step of 5, for 14.
        Assert.Equal(23, logic.score);
        Assert.NotNull(GameObject.Find("Combo(Clone)"));
        Assert.Equal(540f, Popup("+14").position.x, 1);
        Assert.Equal(1110f, Popup("+14").position.y, 1);
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void TurnedPieceFitsByItsTurnedShape(int turn, bool fits)
    {
        PlaceOnStripes(turn);
        Assert.Equal(fits, Slot(4) != null);
        Assert.Equal(fits ? 1 : 0, PlayerPrefs.GetInt("hasSave"));
    }
}
