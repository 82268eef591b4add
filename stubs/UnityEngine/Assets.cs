// Stand-in for Unity's asset types (not Unity's code): Sprite, Texture, Texture2D, AudioClip, Font,
// Material, Mesh, TextAsset. Art loaded by Resources is a blank placeholder named after its path.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Font : Object
    {
    }

    public class Material : Object
    {
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
