// Stand-in for the Unity engine (UnityEngine.Texture, UnityEngine.Texture2D): image assets. Nothing is drawn; a
// texture keeps its size and, when loaded from an encoded image, those bytes.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        [NonSerialized] internal int m_Width;
        [NonSerialized] internal int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        [NonSerialized] private byte[] m_Encoded = new byte[0];

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        // Keeps the encoded image and reads its size from a PNG header; false when the data is no PNG or JPEG.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 4) return false;
            bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47;
            bool jpeg = data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpeg) return false;
            m_Encoded = data;
            if (png)
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }

    }
}
