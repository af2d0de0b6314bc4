// Stand-in for the Unity engine: Input (mouse/touch and keys, set by the host; Down/Up derived per frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static Vector3 position;
        static bool held, heldThisFrame, heldLastFrame;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysThisFrame = new HashSet<KeyCode>(), keysLastFrame = new HashSet<KeyCode>();
        internal static bool downThisFrame => heldThisFrame && !heldLastFrame;
        internal static bool upThisFrame => !heldThisFrame && heldLastFrame;

        public static Vector3 mousePosition => position;
        public static bool GetMouseButton(int button) => button == 0 && heldThisFrame;
        public static bool GetMouseButtonDown(int button) => button == 0 && downThisFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && upThisFrame;
        /// <summary>One finger while the button is held.</summary>
        public static int touchCount => heldThisFrame ? 1 : 0;
        public static bool GetKey(KeyCode key) => keysThisFrame.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysThisFrame.Contains(key) && !keysLastFrame.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !keysThisFrame.Contains(key) && keysLastFrame.Contains(key);

        /// <summary>The stand-in's own: pointer position (pixels, origin bottom-left) and primary button state from the next frame on.
        /// A press and a release each need a frame to be seen as Down / Up.</summary>
        public static void SetMouse(Vector3 position, bool down)
        {
            Input.position = position;
            held = down;
        }

        /// <summary>The stand-in's own: holds or releases a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key); else keys.Remove(key);
        }

        /// <summary>The stand-in's own: the key is down in the next frame and up in the one after (GetKeyDown, then GetKeyUp).</summary>
        public static void PressKey(KeyCode key)
        {
            keys.Add(key);
            releaseAfterFrame.Add(key);
        }

        internal static void BeginFrame()
        {
            heldLastFrame = heldThisFrame;
            heldThisFrame = held;
            keysLastFrame = keysThisFrame;
            keysThisFrame = new HashSet<KeyCode>(keys);
        }

        internal static void EndFrame()
        {
            foreach (KeyCode k in releaseAfterFrame) if (keysThisFrame.Contains(k)) keys.Remove(k);
            releaseAfterFrame.RemoveWhere(k => !keys.Contains(k));
        }
    }
}
