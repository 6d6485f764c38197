/*
 * Saves a GameObject as the list of its components that have a registered ES2 type, each preceded
 * by that type's hash. Reading fills a new or given object, adding only the components it lacks.
 */
using UnityEngine;
using System.ComponentModel;
using System;
using System.Collections.Generic;

public sealed class ES2_GameObject : ES2Type
{
    public ES2_GameObject() : base(typeof(GameObject)) 
    {

    }

    public override void Write(object data, ES2Writer writer)
    {
        // Components whose type has no ES2 type are left out, so the count written covers only the
        // saved ones.
        Component[] cs = ((GameObject)data).GetComponents(typeof(Component));
        List<Component> list = new List<Component>();
        foreach (Component c in cs)
        {
            if (ES2TypeManager.GetES2Type(c.GetType()) != null)
            {
                list.Add(c);
            }
        }
        
        writer.Write(list.Count);
        foreach (Component c in list)
        {
            ES2Type type = ES2TypeManager.GetES2Type(c.GetType());
            // The hash comes first so that Read can find the type before it reads the component
            // data.
            writer.Write(type.hash);
            writer.Write(c);
        }
    }

    public override void Read(ES2Reader reader, object c)
    {
        GameObject go = (GameObject)c;
        int count = reader.Read<int>();
        for(int i = 0; i < count; i++)
        {
            ES2Type type = ES2TypeManager.GetES2Type(reader.Read<int>());
            // A component of that type that already exists is reused and filled in; only a missing
            // one is added.
            Component component = go.GetComponent(type.type);
            if(component == null)
            {
                component = go.AddComponent(type.type);
            }
            reader.Read<object>(type, component);
        }
    }

    public override object Read(ES2Reader reader)
    {
        // A new empty GameObject is created and filled through the two-argument Read.
        GameObject go = new GameObject();
        Read(reader, go);
        return go;
    }
}
