/*
 * Finds one instance of each scene manager and keeps it in a static field, so other scripts such
 * as the altar and battle shop reach them as All.buildingPlacement or All.soundsManager without
 * their own lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class All : MonoBehaviour
{
    public static DragonsPlacement dragonsPlacement;
    public static BuildingPlacement buildingPlacement;
    public static AllDragons allDragons;
    public static BuildingMenu buildingMenu;
    public static MultiplayerManager multiplayerManager;
    public static DragonsUnionManager dragonsUnionManager;
    public static SoundsManager soundsManager;
    public static LevelsManager levelsManager;
    public static RanksManager ranksManager;
    public static DragopediaManager dragopediaManager;
    public static TutorialManager tutorialManager;

    public List<GameObject> staticPrefabs;

    void Start ()
    {
        // These fields stay null until this Start runs, and FindObjectOfType returns null when no
        // active object of that type is in the scene.
        dragonsPlacement = FindObjectOfType<DragonsPlacement>();
        buildingPlacement = FindObjectOfType<BuildingPlacement>();
        allDragons = FindObjectOfType<AllDragons>();
        buildingMenu = FindObjectOfType<BuildingMenu>();
        dragonsUnionManager = FindObjectOfType<DragonsUnionManager>();
        soundsManager = FindObjectOfType<SoundsManager>();
        levelsManager = FindObjectOfType<LevelsManager>();
        ranksManager = FindObjectOfType<RanksManager>();
        dragopediaManager = FindObjectOfType<DragopediaManager>();
        tutorialManager = FindObjectOfType<TutorialManager>();
    }
}
