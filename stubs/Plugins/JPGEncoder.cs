// Replacement of the JPGEncoder plug-in: encodes a texture's pixels as JPEG on a worker thread,
// handing the encoding on to StbImageWriteSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using StbImageWriteSharp;
using UnityEngine;

public class JPGEncoder
{
    private readonly byte[] pixels;
    private readonly int width;
    private readonly int height;
    private readonly ColorComponents components;
    private readonly int quality;
    private byte[] bytes;

    public JPGEncoder(Texture2D texture, float quality)
    {
        pixels = texture.GetRawTextureData();
        width = texture.width;
        height = texture.height;
        components = texture.format == TextureFormat.RGB24 ? ColorComponents.RedGreenBlue : ColorComponents.RedGreenBlueAlpha;
        this.quality = (int)quality;
    }

    /// <summary>Encodes on a worker, then calls done there.</summary>
    public void EncodeAsync(Action done)
    {
        Task.Run(() =>
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(pixels, width, height, components, ms, quality);
                bytes = ms.ToArray();
            }
            done();
        });
    }

    public byte[] GetBytes() { return bytes; }
}
