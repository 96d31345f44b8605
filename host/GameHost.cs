using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Does the engine host's part: registers the scene builders, runs the frame loop and carries out
/// typed commands (tap, drag, key, wait, look, scene, quit). Tests drive the game through it too.
/// </summary>
public class GameHost
{
    public const string DefaultScene = "intro";

    private readonly TextWriter output;

    public GameHost(TextWriter output)
    {
        this.output = output;
        Engine.Reset();
        Scenes.RegisterAll();
    }

    public bool QuitRequested { get { return Engine.quitRequested; } }

    /// <summary>Loads the first scene, as the engine does at start-up; an unknown name is reported
    /// with the list of registered scenes.</summary>
    public bool Start(string scene)
    {
        if (!KnownScene(scene)) return false;
        Scenes.BeforeFirstScene();
        Engine.LoadScene(scene);
        Engine.Frame();
        return true;
    }

    private bool KnownScene(string scene)
    {
        if (Engine.HasScene(scene)) return true;
        output.WriteLine("Unknown scene '" + scene + "'. Registered scenes: " + string.Join(", ", Engine.SceneNames));
        return false;
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.quitRequested; i++)
        {
            Engine.Frame();
            // While a web request is open, frames keep real time, as a player's would.
            if (WWW.AnyPending) System.Threading.Thread.Sleep((int)(Time.FrameStep * 1000));
        }
    }

    public void Wait(float seconds) { Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / Time.FrameStep))); }

    public void Tap(float x, float y)
    {
        Input.SetFinger(new Vector2(x, y), true);
        Frames(1);
        Input.SetFinger(new Vector2(x, y), false);
        Frames(1);
    }

    public void Drag(float x1, float y1, float x2, float y2, float seconds)
    {
        int steps = Mathf.Max(1, Mathf.RoundToInt(seconds / Time.FrameStep));
        Input.SetFinger(new Vector2(x1, y1), true);
        Frames(1);
        for (int i = 1; i <= steps; i++)
        {
            float t = (float)i / steps;
            Input.SetFinger(new Vector2(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t), true);
            Frames(1);
        }
        Input.SetFinger(new Vector2(x2, y2), false);
        Frames(1);
    }

    public void Key(KeyCode key)
    {
        Input.PressKey(key);
        Frames(1);
    }

    /// <summary>What the cameras show: each enabled renderer that an enabled camera sees (and that
    /// is not scaled to nothing), with its path, screen position and content.</summary>
    public List<string> Look()
    {
        List<string> lines = new List<string>();
        List<Camera> cameras = new List<Camera>(Camera.allCameras);
        cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
        Renderer[] renderers = UnityEngine.Object.FindObjectsOfType<Renderer>();
        foreach (Camera cam in cameras)
        {
            foreach (Renderer r in renderers)
            {
                if (!r.enabled || (cam.cullingMask & (1 << r.gameObject.layer)) == 0) continue;
                Bounds b = r.bounds;
                if (b.extents == Vector3.zero || !cam.Sees(b)) continue;
                Vector3 p = cam.WorldToScreenPoint(b.center);
                lines.Add(string.Format(CultureInfo.InvariantCulture, "[{0}] {1} at ({2:F0}, {3:F0}) {4}", cam.name, PathOf(r.transform), p.x, p.y, ContentOf(r)));
            }
        }
        return lines;
    }

    public static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    private static string ContentOf(Renderer r)
    {
        ILookContent content = r.GetComponent<ILookContent>();
        if (content != null) return content.LookContent;
        TextMesh text = r.GetComponent<TextMesh>();
        if (text != null) return "text \"" + text.text + "\"";
        Material m = r.sharedMaterial;
        if (m != null && m.mainTexture != null)
        {
            // A picture loaded at run time has no name: its size tells it.
            Texture t = m.mainTexture;
            return "texture " + (t.name != "" ? t.name : "(loaded " + t.width + "x" + t.height + ")");
        }
        return m != null ? "material " + m.name : "";
    }

    /// <summary>Carries out one command line; false when the program should end.</summary>
    public bool Execute(string line)
    {
        string[] w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        try
        {
            switch (w[0])
            {
                case "tap": Tap(F(w[1]), F(w[2])); break;
                case "drag": Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4]), w.Length > 5 ? F(w[5]) : 0.5f); break;
                case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
                case "wait": Wait(F(w[1])); break;
                case "look": foreach (string l in Look()) output.WriteLine(l); break;
                case "scene":
                    if (KnownScene(w[1])) { Engine.LoadScene(w[1]); Frames(1); }
                    break;
                case "quit": return false;
                default: output.WriteLine("Unknown command '" + w[0] + "': tap X Y, drag X1 Y1 X2 Y2 [SECONDS], key NAME, wait SECONDS, look, scene NAME, quit"); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            output.WriteLine("Bad command '" + line.Trim() + "': " + e.Message);
        }
        return !Engine.quitRequested;
    }

    private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
