// Stand-in for Unity (not Unity): renderers, animators, UI, TextMesh Pro, scenes and the application.
// Nothing is drawn: each keeps what is set, so that the host can print it.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Material : Object { }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    // A trigger leads to the state the host named for it, or to a state of the trigger's own name.
    public class Animator : Behaviour
    {
        public Dictionary<string, string> transitions = new Dictionary<string, string>();
        public string state;
        public void SetTrigger(string trigger) => state = transitions.GetValueOrDefault(trigger, trigger);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { name = state };
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string n) => name == n;
    }

    public static class Application
    {
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    // The host registers how each scene is built; a load takes effect at the start of the next frame.
    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active;
        internal static string loading;

        public static void LoadScene(string name) => loading = name;
        public static Scene GetActiveScene() => new Scene { name = active };

        internal static void Load()
        {
            foreach (GameObject g in Loop.objects.ToArray()) Loop.Drop(g);
            active = loading;
            loading = null;
            scenes[active]();
        }
    }
}
