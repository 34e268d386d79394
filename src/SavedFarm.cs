/*
 * Serializable farm record: name, SerializableVector3 slot id, FarmSaves and IsABuidingSaves.
 */
using System;

[Serializable]
public class SavedFarm
{
    public string identificationName;
    public SerializableVector3 slotId;
    public FarmSaves identifier;
    public IsABuidingSaves buildingSaves;
}
