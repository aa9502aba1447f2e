// Stand-in for the Unity player: the part that no script sees. It holds the scene builders and
// the prefabs, runs the frames, feeds the mouse and draws a text screen in place of a renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Scene name → the code that builds it.
        /// </summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        internal const float frameTime = 1f / 30f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<string> sounds = new List<string>();
        internal static string pendingScene;
        internal static Vector3 mouse;
        internal static bool mouseDown;
        internal static bool mouseHeld;
        internal static bool mouseUp;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<KeyValuePair<GameObject, double>> destroys = new List<KeyValuePair<GameObject, double>>();
        static string sceneName = "";
        static double time;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double due;
        }

        /// <summary>
        /// What Resources.Load(path) returns. A prefab is in no scene: not updated, found, hit,
        /// drawn or destroyed by a load.
        /// </summary>
        public static void AddPrefab(string path, GameObject root)
        {
            Leave(root);
            prefabs[path] = root;
        }

        /// <summary>
        /// A pending scene load first, then Awake, Start and Update, due coroutines and due
        /// Destroys; then time moves on and the mouse edges clear.
        /// </summary>
        public static void Frame()
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject old in objects.Where(o => !Root(o).kept).ToArray())
                {
                    Leave(old);
                }
                sceneName = name;
                Scenes[name]();
            }
            foreach (MonoBehaviour script in Scripts().Where(s => !s.awoken))
            {
                script.awoken = true;
                Call(script, "Awake");
            }
            foreach (MonoBehaviour script in Scripts().Where(s => s.awoken && !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
            foreach (MonoBehaviour script in Scripts().Where(s => s.started))
            {
                Call(script, "Update");
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (!routine.owner.gameObject.inScene)
                {
                    routines.Remove(routine);
                }
                else if (time >= routine.due - 1e-6)
                {
                    Step(routine);
                }
            }
            foreach (KeyValuePair<GameObject, double> due in destroys.Where(d => time >= d.Value - 1e-6).ToArray())
            {
                destroys.Remove(due);
                if (due.Key.inScene)
                {
                    Leave(due.Key);
                }
            }
            time += frameTime;
            mouseDown = false;
            mouseUp = false;
        }

        /// <summary>
        /// Clicks the active button of that name, then runs a frame.
        /// </summary>
        public static void Click(string name)
        {
            GameObject.Find(name)?.GetComponent<Button>()?.onClick.Invoke();
            Frame();
        }

        /// <summary>
        /// Presses the mouse at world point (x, y), then runs a frame.
        /// </summary>
        public static void Down(float x, float y)
        {
            Point(x, y);
            mouseDown = true;
            mouseHeld = true;
            Frame();
        }

        public static void Move(float x, float y)
        {
            Point(x, y);
            Frame();
        }

        public static void Up()
        {
            mouseHeld = false;
            mouseUp = true;
            Frame();
        }

        public static void Wait(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / frameTime); i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// The scene's name; what Camera.main sees, a row for each half world unit of y and a
        /// column for each half unit of x; then the active texts, buttons and the sounds played
        /// since the last screen.
        /// </summary>
        public static string Screen()
        {
            StringBuilder screen = new StringBuilder("== " + sceneName + " ==\n");
            Camera eye = Camera.main;
            if (eye != null)
            {
                Vector3 low = eye.ScreenToWorldPoint(Vector3.zero);
                Vector3 high = eye.ScreenToWorldPoint(new Vector3(Camera.screenWidth, Camera.screenHeight, 0f));
                int left = (int)Math.Ceiling(low.x * 2);
                int right = (int)Math.Floor(high.x * 2);
                int bottom = (int)Math.Ceiling(low.y * 2);
                int top = (int)Math.Floor(high.y * 2);
                Dictionary<(int, int), SpriteRenderer> drawn = new Dictionary<(int, int), SpriteRenderer>();
                foreach (SpriteRenderer sprite in Active<SpriteRenderer>())
                {
                    Vector3 place = sprite.transform.position;
                    (int, int) cell = ((int)Math.Round(place.x * 2), (int)Math.Round(place.y * 2));
                    if (!drawn.TryGetValue(cell, out SpriteRenderer under) || sprite.sortingOrder >= under.sortingOrder)
                    {
                        drawn[cell] = sprite;
                    }
                }
                for (int row = top; row >= bottom; row--)
                {
                    if (!drawn.Keys.Any(c => c.Item2 == row && c.Item1 >= left && c.Item1 <= right))
                    {
                        continue;
                    }
                    StringBuilder line = new StringBuilder((row / 2f).ToString("0.0", CultureInfo.InvariantCulture).PadLeft(5) + " |");
                    for (int column = left; column <= right; column++)
                    {
                        line.Append(drawn.TryGetValue((column, row), out SpriteRenderer sprite) ? Mark(sprite) : ' ');
                    }
                    screen.Append(line.ToString().TrimEnd()).Append('\n');
                }
            }
            List(screen, "text: ", Active<Text>().Select(t => t.gameObject.name + ": " + t.text));
            List(screen, "buttons: ", Active<Button>().Select(b => b.gameObject.name));
            List(screen, "sound: ", sounds);
            sounds.Clear();
            return screen.ToString();
        }

        /// <summary>
        /// Runs a frame and writes the screen; then reads a command a line, echoes it and writes
        /// the screen after it, until the input ends.
        /// </summary>
        public static void Run(TextReader reader, TextWriter writer)
        {
            Frame();
            writer.Write(Screen());
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                writer.WriteLine("> " + line);
                writer.Write(Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    ? Screen() : "usage: click NAME | down X Y | move X Y | up | wait SECONDS\n");
            }
        }

        static bool Command(string[] words)
        {
            float[] numbers = new float[words.Length];
            for (int i = 1; i < words.Length; i++)
            {
                if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])
                    && words[0] != "click")
                {
                    return false;
                }
            }
            switch (words.Length > 0 ? words[0] + " " + words.Length : "")
            {
                case "click 2":
                    Click(words[1]);
                    return true;
                case "down 3":
                    Down(numbers[1], numbers[2]);
                    return true;
                case "move 3":
                    Move(numbers[1], numbers[2]);
                    return true;
                case "up 1":
                    Up();
                    return true;
                case "wait 2":
                    Wait(numbers[1]);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The digit of the Animator's last integer, else # for white, + for gray, . for any other
        /// colour.
        /// </summary>
        static char Mark(SpriteRenderer sprite)
        {
            Animator animator = sprite.GetComponent<Animator>();
            if (animator != null && animator.lastInteger.HasValue)
            {
                return (char)('0' + animator.lastInteger.Value % 10);
            }
            return sprite.color == Color.white ? '#' : sprite.color == Color.gray ? '+' : '.';
        }

        static void List(StringBuilder screen, string label, IEnumerable<string> items)
        {
            if (items.Any())
            {
                screen.Append(label).Append(string.Join(" | ", items)).Append('\n');
            }
        }

        /// <summary>
        /// The components of type T on the active objects of the scene, in scene order.
        /// </summary>
        internal static IEnumerable<T> Active<T>()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>());
        }

        static void Point(float x, float y)
        {
            Camera eye = Camera.main;
            Vector3 screen = eye == null ? Vector3.zero : eye.WorldToScreenPoint(new Vector3(x, y, 0f));
            mouse = new Vector3(screen.x, screen.y, 0f);
        }

        internal static void Add(GameObject created)
        {
            created.inScene = true;
            objects.Add(created);
        }

        internal static void DestroyLater(GameObject target, float seconds)
        {
            destroys.Add(new KeyValuePair<GameObject, double>(target, time + seconds));
        }

        /// <summary>
        /// Runs the routine to its first yield now, and on from there when each wait is over.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
            return new Coroutine();
        }

        static void Step(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            WaitForSeconds wait = routine.body.Current as WaitForSeconds;
            routine.due = time + (wait == null ? frameTime : wait.seconds);
        }

        /// <summary>
        /// The object and its children leave the scene, and it leaves its parent's children.
        /// </summary>
        static void Leave(GameObject target)
        {
            target.transform.Attach(null);
            LeaveScene(target);
        }

        static void LeaveScene(GameObject target)
        {
            target.inScene = false;
            objects.Remove(target);
            foreach (Transform child in target.transform)
            {
                LeaveScene(child.gameObject);
            }
        }

        static GameObject Root(GameObject member)
        {
            Transform top = member.transform;
            while (top.parent != null)
            {
                top = top.parent;
            }
            return top.gameObject;
        }

        static MonoBehaviour[] Scripts()
        {
            return Active<MonoBehaviour>().Where(s => s.enabled).ToArray();
        }

        /// <summary>
        /// Calls the script's method of that name, private too, when it has one.
        /// </summary>
        static void Call(MonoBehaviour script, string method)
        {
            if (!script.gameObject.inScene)
            {
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                | BindingFlags.DoNotWrapExceptions;
            script.GetType().GetMethod(method, flags, null, Type.EmptyTypes, null)?.Invoke(script, null);
        }
    }
}
