// Stand-in for the Unity engine's UI, art and sound: UnityEngine.UI Text, Image, InputField,
// Toggle, Button; Texture2D, Sprite, AudioSource, AudioClip; UnityEvent. Nothing is drawn or heard:
// each keeps the state that the host's `show` prints.
using System;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip oneShot) { }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        event Action<T0> listeners;
        public void AddListener(Action<T0> call) => listeners += call;
        public void Invoke(T0 value) => listeners?.Invoke(value);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable { }

    public class InputField : Selectable
    {
        string value = "";
        public readonly UnityEvent<string> onValueChanged = new UnityEvent<string>();

        /// <summary>As in Unity, a new text raises onValueChanged.</summary>
        public string text
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : Selectable
    {
        bool on;
        public readonly UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>As in Unity, a change raises onValueChanged after isOn holds the new state.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
