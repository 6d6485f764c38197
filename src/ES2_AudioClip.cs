/*
 * Saves an AudioClip as a field count followed by its name, sample length, channel count,
 * frequency and sample data, and rebuilds a clip from those fields. Read takes the fields in the
 * same order, one per loop pass, so the write order below must match its switch cases.
 */
using UnityEngine;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_AudioClip : ES2Type
{
    public ES2_AudioClip() : base(typeof(AudioClip))
    {
        this.key = 25;
    }
    
    public override void Write(object data, ES2Writer writer)
    {
        AudioClip clip = (AudioClip)data;
        // Field count that Read loops over; it matches the five values written after it.
        writer.writer.Write((byte)5);
        // Channels are interleaved, so the buffer needs samples times channels floats; for
        // example, 1000 stereo samples need 2000 floats.
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        
        writer.writer.Write(clip.name);
        writer.writer.Write(clip.samples);
        writer.writer.Write(clip.channels);
        writer.writer.Write(clip.frequency);
        writer.Write(samples);
    }

    public override object Read(ES2Reader reader)
    { 
        AudioClip clip = null;
        string name = "";
        int lenght = 0;
        int channels = 0;
        int frequency = 0;

        // A count below five ends the loop before case 4 runs, so the method returns null.
        int count = reader.reader.ReadByte();
        for (int i = 0; i < count; i++)
        {
            switch (i)
            {
                case 0:
                    name = reader.reader.ReadString();
                    break;
                case 1:
                    lenght = reader.reader.ReadInt32();
                    break;
                case 2:
                    channels = reader.reader.ReadInt32();
                    break;
                case 3:
                    frequency = reader.reader.ReadInt32();
                    break;
                case 4:
                    // The clip is created only after the name and all three numbers have been
                    // read; the last argument false makes it non-streamed.
                    clip = AudioClip.Create(name, lenght, channels, frequency, false);
                    clip.SetData(reader.ReadArray<float>(new ES2_float()), 0);
                    break;
                default:
                    return clip; 
            }
        }
        return clip;
    }
}
