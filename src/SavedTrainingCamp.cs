/*
 * Serializable entry for SavingData's allTrainingCamps, with the same fields as the supply drop
 * entry.
 */
using System;

[Serializable]
public class SavedTrainingCamp
{
    public string identificationName;
    public SerializableVector3 slotId;
    public TrainingCampSaves identifier;
    public IsABuidingSaves buildingSaves;
}
