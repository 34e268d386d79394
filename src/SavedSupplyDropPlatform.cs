/*
 * Serializable entry for SavingData's allSupplyDropPlatforms: a name, a position and two saves.
 */
using System;

[Serializable]
public class SavedSupplyDropPlatform
{
    public string identificationName;
    public SerializableVector3 slotId;
    public SupplyDropPlatformSaves identifier;
    public IsABuidingSaves buildingSaves;
}
