/*
 * Serializable gems extractor record: name, slot id, GemsextractorSaves and IsABuidingSaves.
 */
using System;

[Serializable]
public class SavedGemsExtractor
{
    public string identificationName;
    public SerializableVector3 slotId;
    public GemsextractorSaves identifier;
    public IsABuidingSaves buildingSaves;
}
