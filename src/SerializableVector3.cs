using System;
using UnityEngine;

/// <summary>
/// A position that BinaryFormatter can write, as Vector3 cannot.
/// </summary>
[Serializable]
public class SerializableVector3
{
    public float x;
    public float y;
    public float z;

    public static implicit operator SerializableVector3(Vector3 vector)
    {
        return new SerializableVector3 { x = vector.x, y = vector.y, z = vector.z };
    }
}
