/*
 * Serializable golden tree record with only a slot id and GoldenTreeSaves.
 */
using System;

[Serializable]
public class SavedGoldenTree
{
    public SerializableVector3 slotId;
    public GoldenTreeSaves identifier;
}
