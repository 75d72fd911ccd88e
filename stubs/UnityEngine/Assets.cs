// Stand-in for Unity's art and text assets (the engine is not on this machine): Sprite, Texture,
// Material and AudioClip are blank placeholders; TextAsset holds the text of a Resources file.
// A Material keeps the textures set on it; a Texture2D tells its format and mip count.
using System;
using System.Collections.Generic;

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

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        BC6H = 24,
        BC7 = 25,
        BC4 = 26,
        BC5 = 27,
        DXT1Crunched = 28,
        DXT5Crunched = 29,
        PVRTC_RGB2 = 30,
        PVRTC_RGBA2 = 31,
        PVRTC_RGB4 = 32,
        PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34,
        ETC2_RGB = 45,
        ETC2_RGBA8 = 47,
        ETC_RGB4Crunched = 64,
        ETC2_RGBA8Crunched = 65,
    }

    public class Texture2D : Texture
    {
        /// <summary>An RGBA32 texture with a full mip chain, as Unity makes it.</summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            mipmapCount = 1 + (int)Math.Floor(Math.Log(Math.Max(Math.Max(width, height), 1), 2));
        }

        internal Texture2D()
        {
        }

        public TextureFormat format { get; internal set; } = TextureFormat.RGBA32;

        public int mipmapCount { get; internal set; } = 1;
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
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return m_Textures.TryGetValue(name, out Texture t) ? t : null;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }
}
