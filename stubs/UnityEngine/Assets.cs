// Stand-in for Unity's art and text assets (the engine is not on this machine): Sprite, Texture,
// Material and AudioClip are blank placeholders; TextAsset holds the text of a Resources file.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        internal Texture2D()
        {
        }
    }

    public class Texture2DArray : Texture
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; } = new Texture2D();
    }

    public class Material : Object
    {
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }
}
