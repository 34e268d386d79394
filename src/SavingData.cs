/*
 * Serializable root of a saved game. It holds the positions of obstacles to destroy, a timestamp,
 * one list for each kind of building entry, and two single entries. Every list starts empty, so a
 * new object holds no entries. The two single entries stay null until they are set.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Everything SaveManager writes to SaveGame.dat.
/// </summary>
[Serializable]
public class SavingData
{
    /// <summary>
    /// Obstacles are kept by position alone, as SerializableVector3 values.
    /// </summary>
    public List<SerializableVector3> obstaclesToDestroy = new List<SerializableVector3>();
    /// <summary>
    /// Holds DateTime.MinValue until it is set.
    /// </summary>
    public DateTime lastTime;

    public List<SavedBreedingCave> allBreedingCaves = new List<SavedBreedingCave>();
    public List<SavedHabitat> allHabitats = new List<SavedHabitat>();
    public List<SavedFarm> allFarms = new List<SavedFarm>();
    public List<SavedPark> allParks = new List<SavedPark>();
    public List<SavedGemsExtractor> allGemsExtractors = new List<SavedGemsExtractor>();
    public List<SavedSpellFactory> allSpellFactories = new List<SavedSpellFactory>();
    public List<SavedSupplyDropPlatform> allSupplyDropPlatforms = new List<SavedSupplyDropPlatform>();
    public List<SavedTrainingCamp> allTrainingCamps = new List<SavedTrainingCamp>();
    public List<SavedResearchFacility> allResearchFacilities = new List<SavedResearchFacility>();
    public List<SavedDecoration> allDecorations = new List<SavedDecoration>();

    public SavedDragonsUnionCastle dragonsUnionCastle;
    public SavedGoldenTree goldenTree;
}
