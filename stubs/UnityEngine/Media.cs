// Stand-in for the Unity engine's assets and renderers (UnityEngine.Texture2D, Sprite, TextAsset, AudioClip,
// AudioSource, Animator, SpriteRenderer, Canvas): plain state holders; nothing is drawn or heard.
using System.Globalization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture != null ? texture.name : null };
        }
    }

    public class AudioClip : Object { }

    // The clip it holds is the one playing.
    // Nothing is heard: Play writes what plays to the log.
    public class AudioSource : Behaviour
    {
        float m_volume = 1f;
        public AudioClip clip { get; set; }
        public float volume { get { return m_volume; } set { m_volume = System.Math.Clamp(value, 0f, 1f); } }
        public bool loop { get; set; }

        public void Play()
        {
            Debug.Log("[sound] " + clip.name + " volume " + volume.ToString(CultureInfo.InvariantCulture) + (loop ? " loop" : ""));
        }
    }

    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    // Play/CrossFade record the state; GetCurrentAnimatorClipInfo answers it (none before the first).
    public class Animator : Behaviour
    {
        string m_state;
        public void Play(string stateName) { m_state = stateName; }
        /// <summary>
        /// Ignores layer and normalizedTime, unlike Unity, which starts the state there.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { m_state = stateName; }
        /// <summary>
        /// Switches at once, unlike Unity, which blends over the duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { m_state = stateName; }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return m_state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = new AnimationClip { name = m_state } } };
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
