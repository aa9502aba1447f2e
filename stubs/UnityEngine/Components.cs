// Stand-in for Unity: the components and services that the game's scripts call (camera, input,
// 2D physics, sprites, animator, audio, resources, coroutines), each doing the plain real work.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Orthographic, 100 pixels a world unit, on a 1080×1920 screen centred on the camera.
    /// </summary>
    public class Camera : Behaviour
    {
        internal const float pixelsPerUnit = 100f;
        internal const float screenWidth = 1080f;
        internal const float screenHeight = 1920f;

        public static Camera main
        {
            get
            {
                return Engine.Active<Camera>().FirstOrDefault(c => c.enabled);
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - screenWidth / 2) / pixelsPerUnit,
                eye.y + (position.y - screenHeight / 2) / pixelsPerUnit, eye.z + position.z);
        }

        /// <summary>
        /// z is the distance from the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) * pixelsPerUnit + screenWidth / 2,
                (position.y - eye.y) * pixelsPerUnit + screenHeight / 2, position.z - eye.z);
        }
    }

    public static class Input
    {
        /// <summary>
        /// Screen pixels, z 0.
        /// </summary>
        public static Vector3 mousePosition
        {
            get { return Engine.mouse; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Engine.mouseDown;
        }

        /// <summary>
        /// True in the frame of the press too.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && Engine.mouseHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && Engine.mouseUp;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    /// <summary>
    /// A box of this size, centred on its object and scaled with it.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Null when nothing was hit.
        /// </summary>
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// With no direction to travel, the ray tests its origin: the first active, enabled box
        /// that holds that point is hit.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (BoxCollider2D box in Engine.Active<BoxCollider2D>().Where(b => b.enabled))
            {
                Vector3 centre = box.transform.position;
                Vector3 scale = box.transform.lossyScale;
                if (System.Math.Abs(origin.x - centre.x) <= box.size.x * scale.x / 2
                    && System.Math.Abs(origin.y - centre.y) <= box.size.y * scale.y / 2)
                {
                    return new RaycastHit2D { collider = box };
                }
            }
            return new RaycastHit2D();
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public int sortingOrder;
    }

    /// <summary>
    /// Keeps the integer parameters; the last one set is what the text screen draws.
    /// </summary>
    public class Animator : Behaviour
    {
        Dictionary<string, int> integers = new Dictionary<string, int>();
        internal int? lastInteger;

        public void SetInteger(string name, int value)
        {
            integers[name] = value;
            lastInteger = value;
        }

        public int GetInteger(string name)
        {
            return integers.TryGetValue(name, out int value) ? value : 0;
        }

        internal override Component Copy()
        {
            Animator copy = (Animator)base.Copy();
            copy.integers = new Dictionary<string, int>(integers);
            return copy;
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Play tells the text screen the clip's name.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            if (clip != null)
            {
                Engine.sounds.Add(clip.name);
            }
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The prefab given to Engine.AddPrefab under that path, or null.
        /// </summary>
        public static Object Load(string path)
        {
            return Engine.prefabs.TryGetValue(path, out GameObject prefab) ? prefab : null;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine
    {
    }
}
