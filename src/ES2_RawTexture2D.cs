/*
 * Saves a Texture2D as a field count, then its size, format, mip flag and raw pixel bytes, then
 * its filter, anisotropy, wrap and mip bias settings. Read applies one field group per loop pass,
 * so the write order must match its switch cases.
 */
using UnityEngine;

public sealed class ES2_RawTexture2D : ES2Type
{
    public ES2_RawTexture2D() : base(typeof(Texture2D)) 
    {
        this.key = 17;
    }

    public override void Write(object data, ES2Writer writer)
    {
        Texture2D texture = (Texture2D)data;
        // Read uses this as its loop bound and stops at the first index after its last case.
        writer.writer.Write((byte) 6);
        
        byte[] textureData = texture.GetRawTextureData();
        // Size, format and mip chain come first, so the reader can shape the texture for the raw
        // bytes.
        writer.writer.Write(texture.width);
        writer.writer.Write(texture.height);
        writer.writer.Write((int)texture.format);
        // Stored as true when there is more than one mip level, then passed back to Resize as its
        // mipmap flag.
        writer.writer.Write(texture.mipmapCount > 1);
        // The length prefix lets Read take exactly this many bytes with ReadBytes.
        writer.writer.Write(textureData.Length);
        writer.writer.Write(textureData);
        writer.writer.Write((int)texture.filterMode);
        writer.writer.Write(texture.anisoLevel);
        writer.writer.Write((int)texture.wrapMode);
        writer.writer.Write(texture.mipMapBias);
    }

    public override object Read(ES2Reader reader)
    {
        // Size and format are read back from the data before the raw bytes are loaded.
        Texture2D texture = new Texture2D(0,0);
        Read(reader, texture);
        return texture;
    }

    public override void Read(ES2Reader reader, object obj)
    {
        Texture2D texture = (Texture2D)obj;
        // Each pass reads one group in the order it was written; a count of zero leaves the
        // texture unchanged.
        int count = reader.reader.ReadByte();
        for (int i = 0; i < count; i++)
        {
            switch (i)
            {
                case 0:
                    // C# evaluates arguments left to right, so width, height, format and mip flag
                    // are read in the order they were written.
                    texture.Resize(reader.reader.ReadInt32(), reader.reader.ReadInt32(), (TextureFormat)reader.reader.ReadInt32(), reader.reader.ReadBoolean());
                    // The inner ReadInt32 reads the length prefix, and that many bytes are then
                    // loaded into the resized texture.
                    texture.LoadRawTextureData(reader.reader.ReadBytes(reader.reader.ReadInt32()));
                    // Apply uploads the loaded pixel data to the GPU.
                    texture.Apply();
                    break;
                case 1:
                    texture.filterMode = (FilterMode)reader.reader.ReadInt32();
                    break;
                case 2:
                    texture.anisoLevel = reader.reader.ReadInt32();
                    break;
                case 3:
                    texture.wrapMode = (TextureWrapMode)reader.reader.ReadInt32();
                    break;
                case 4:
                    texture.mipMapBias = reader.reader.ReadSingle();
                    break;
                default:
                    return;
            }
        }
    }
}
