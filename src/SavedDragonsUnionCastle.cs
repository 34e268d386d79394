/*
 * Serializable castle record holding only a slot id and DragonsUnionCastleSaves, nothing more.
 */
using System;

[Serializable]
public class SavedDragonsUnionCastle
{
    public SerializableVector3 slotId;
    public DragonsUnionCastleSaves identifier;
}
