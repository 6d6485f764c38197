// Stand-in for Easy Save 2's type system (ES2Type, ES2TypeManager, ES2Writer, ES2Reader, ES2_float, ES2_int).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public abstract class ES2Type
{
    public int key;
    public int hash;
    public Type type;

    protected ES2Type(Type type)
    {
        this.type = type;
        hash = 0;
        foreach (char c in type.FullName)
        {
            hash = unchecked(hash * 31 + c);
        }
    }

    public abstract void Write(object data, ES2Writer writer);

    public abstract object Read(ES2Reader reader);

    public virtual void Read(ES2Reader reader, object obj)
    {
    }
}

public static class ES2TypeManager
{
    static Dictionary<Type, ES2Type> types;

    static Dictionary<Type, ES2Type> Types
    {
        get
        {
            if (types == null)
            {
                types = new Dictionary<Type, ES2Type>();
                string stubs = typeof(ES2Type).Assembly.GetName().Name;
                var found = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == typeof(ES2Type).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == stubs))
                    .SelectMany(a => a.GetTypes()).Where(t => t.IsSubclassOf(typeof(ES2Type)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
                foreach (Type t in found)
                {
                    Register((ES2Type)Activator.CreateInstance(t));
                }
            }
            return types;
        }
    }

    public static void Register(ES2Type es2Type)
    {
        Types[es2Type.type] = es2Type;
    }

    public static ES2Type GetES2Type(Type type)
    {
        return Types.TryGetValue(type, out ES2Type t) ? t : null;
    }

    public static ES2Type GetES2Type(int hash)
    {
        return Types.Values.FirstOrDefault(t => t.hash == hash);
    }
}

public class ES2Writer : IDisposable
{
    public BinaryWriter writer;

    public ES2Writer(Stream stream)
    {
        writer = new BinaryWriter(stream);
    }

    public void Write<T>(T param)
    {
        ES2TypeManager.GetES2Type(param.GetType()).Write(param, this);
    }

    public void Write<T>(T[] param)
    {
        ES2Type t = ES2TypeManager.GetES2Type(typeof(T));
        writer.Write(param.Length);
        foreach (T item in param)
        {
            t.Write(item, this);
        }
    }

    public void Dispose()
    {
        writer.Flush();
    }
}

public class ES2Reader : IDisposable
{
    public BinaryReader reader;

    public ES2Reader(Stream stream)
    {
        reader = new BinaryReader(stream);
    }

    public T Read<T>()
    {
        return (T)ES2TypeManager.GetES2Type(typeof(T)).Read(this);
    }

    public void Read<T>(ES2Type type, T obj)
    {
        type.Read(this, obj);
    }

    public T[] ReadArray<T>(ES2Type type)
    {
        var result = new T[reader.ReadInt32()];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = (T)type.Read(this);
        }
        return result;
    }

    public void Dispose()
    {
    }
}

public sealed class ES2_float : ES2Type
{
    public ES2_float() : base(typeof(float))
    {
    }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((float)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadSingle();
    }
}

public sealed class ES2_int : ES2Type
{
    public ES2_int() : base(typeof(int))
    {
    }

    public override void Write(object data, ES2Writer writer)
    {
        writer.writer.Write((int)data);
    }

    public override object Read(ES2Reader reader)
    {
        return reader.reader.ReadInt32();
    }
}
