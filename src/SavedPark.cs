/*
 * Serializable park record: name, SerializableVector3 slot id, ParkSaves and IsABuidingSaves.
 */
using System;

[Serializable]
public class SavedPark
{
    public string identificationName;
    public SerializableVector3 slotId;
    public ParkSaves identifier;
    public IsABuidingSaves buildingSaves;
}
