/*
 * Serializable breeding cave record: name, SerializableVector3 slot id, BreedingCaveSaves,
 * IsABuidingSaves.
 */
using System;

[Serializable]
public class SavedBreedingCave
{
    public string identificationName;
    public SerializableVector3 slotId;
    public BreedingCaveSaves identifier;
    public IsABuidingSaves buildingSaves;
}
