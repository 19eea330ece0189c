// Plain stand-in for the Unity engine: input set by the host, saved settings, looks and sounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space,
        U,
        P,
        L,
        R,
    }

    public enum TouchPhase
    {
        Ended,
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector3 position;
    }

    // Set by the host; there are no touches.
    public static class Input
    {
        static bool held, released;
        static readonly HashSet<KeyCode> keysUp = new();
        internal static GameObject pressed;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];

        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonUp(int button) => released;
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        // Host: the pointer is held at screen pixel x, y; going down, it notes the collider under it.
        public static void Press(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            if (!held)
                pressed = Physics.Raycast(Camera.main.ScreenPointToRay(mousePosition), out var hit) ? hit.transform.gameObject : null;
            held = true;
        }

        // Host: the held button is let go, for the next frame.
        public static void Release()
        {
            released = held;
            held = false;
        }

        // Host: the key is let go, for the next frame.
        public static void ReleaseKey(KeyCode key) => keysUp.Add(key);

        internal static void EndFrame()
        {
            released = false;
            keysUp.Clear();
        }
    }

    // Int values in a plain text file, one key=value a line.
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, int> values;

        // Host: where the values live; read again on next use.
        public static void Use(string file)
        {
            path = file;
            values = null;
        }

        static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new();

        public static int GetInt(string key) => Values.GetValueOrDefault(key);
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(path, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioClip : Object
    {
    }

    // A sound is a line on standard output, over at once.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying => false;

        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }
}
