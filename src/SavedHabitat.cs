/*
 * Serializable habitat record: name, SerializableVector3 slot id, HabitatSaves and
 * IsABuidingSaves.
 */
using System;

[Serializable]
public class SavedHabitat
{
    public string identificationName;
    public SerializableVector3 slotId;
    public HabitatSaves identifier;
    public IsABuidingSaves buildingSaves;
}
