/*
 * Serializable research facility record: name, SerializableVector3 slot id, ResearchFacilitySaves
 * and IsABuidingSaves.
 */
using System;

[Serializable]
public class SavedResearchFacility
{
    public string identificationName;
    public SerializableVector3 slotId;
    public ResearchFacilitySaves identifier;
    public IsABuidingSaves buildingSaves;
}
