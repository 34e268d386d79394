/*
 * Serializable spell factory record: name, slot id, SpellFactorySaves and IsABuidingSaves.
 */
using System;

[Serializable]
public class SavedSpellFactory
{
    public string identificationName;
    public SerializableVector3 slotId;
    public SpellFactorySaves identifier;
    public IsABuidingSaves buildingSaves;
}
