/*
 * Serializable decoration record with name, slot id and IsABuidingSaves, no identifier field.
 */
using System;

[Serializable]
public class SavedDecoration
{
    public string identificationName;
    public SerializableVector3 slotId;
    public IsABuidingSaves buildingSaves;
}
