/*
 * Turns taps on the island scene into building menus, resource collection, dragon moves, battle
 * spawns and purchases. Update casts a ray on a short tap (a touch that ended without moving for
 * more than one frame and not over UI) and dispatches on the hit object's tag or name to fill and
 * open one of the canvas fields. The component it finds is cached in a field, so the public button
 * handlers (RemoveObstacle, Sell, UpgradeHall, the SpeedUp methods, StartBreeding, HatchEgg) later
 * act on that same object. Moving a dragon takes two steps: MoveDragon or MovePhotonicDragon sets
 * canMoveDragon, the next tap on a matching habitat completes the move in Update, and StopMoving
 * ends the mode. Coins and gems go through MoneyManager, and each change is followed by a save
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Money;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UnityEngine.Analytics;

using UnityEngine.Serialization;

/// <summary>
/// Public fields are serialized by Unity, so they can be set in the Inspector; most are canvases
/// that Update switches on and fills according to what was tapped.
/// </summary>
public class BuildingMenu : MonoBehaviour
{
	public GameObject shopButton;

	public GameObject habitatCanvas;
	public GameObject farmCanvas;
	public GameObject obstacleCanvas;
	public GameObject gemsExtractorCanvas;
	public GameObject pathCanvas;
	public GameObject breedingCaveCanvas;
	public GameObject hallCanvas;
	public GameObject remainingTimeCanvas;
	public GameObject breedingCanvas;
	public GameObject hatchEggCanvas;
	public GameObject parkCanvas;
	public GameObject dragonMoveCanvas;
	public GameObject buyIslandCanvas;
	public GameObject battleCanvas;
	public GameObject spellFactoryCanvas;
	public GameObject rebuildDragonsUnionCastleCanvas;
	public GameObject noConnectionCanvas;
	public GameObject dragonsUnionCastleCanvas;
	public GameObject supplyDropCanvas;
	public GameObject trainingCampCanvas;
	/// <summary>
	/// Indexed by reward type when a supply crate is opened: 0 coins, 1 gems, 2 time bonus, 3
	/// empty, 4 builder dragon.
	/// </summary>
	public GameObject[] supplyDropRewardCanvas;
	public GameObject trainingDragonsCanvas;
	public GameObject supplyDropProbabilityCanvas;
	public GameObject buyResearchFacilityCanvas;
	public GameObject researchFacilityCanvas;
	public GameObject researchCanvas;
	public GameObject merchantCanvas;
	public GameObject growParkCanvas;
	public GameObject christmasTreeCanvas;
	public GameObject warningDragonsText;

	/// <summary>
	/// Gathered once in Start by the "Firework" tag and played together by UpgradeHall.
	/// </summary>
	private GameObject[] allFireworks;

	public BuildingPlacement buildingPlacement;
	public DragonsPlacement dragonsPlacement;
	public BuildingMovement buildingMovement;
	public FloatingText floatingText;
	public SaveManager savingManager;
	public TouchCamera touchCamera;
	public TutorialManager tutorialManager;
	public TrainingCampManager trainingCampManager;

	public GameObject textPrefab;
	public GameObject hallTextPrefab;
	public GameObject placeTextPrefab;
	public GameObject dragonSpawnParticlesPrefab;
	public GameObject slotPrefab;

	public GameObject animationBuilder;
	/// <summary>
	/// Builder created by StartBuilderBridgeAnimation and destroyed again by
	/// EndBuilderBridgeAnimation.
	/// </summary>
	private GameObject spawnedBuilder;
	public GameObject leafFallParicles;
	public GameObject dragonTrainingButtonPrefab;
	public GameObject supplyBoxPrefab;
	public GameObject battleStandardPrefab;
	public GameObject researchParticles;

	public AllDragons allDragons;
	public LevelsManager levelsManager;
	public SoundsManager soundsManager;

	/// <summary>
	/// A touch counts as a tap only while stationary is below this value. With 2, a touch may
	/// report the Moved phase in at most one frame (stationary 0 or 1) and still count.
	/// </summary>
	int sensitivity = 2;

	/// <summary>
	/// Filled from the first breeding slot by StartBreeding and set back to null by CloseBreeding
	/// after every attempt.
	/// </summary>
	private AllDragon dragonToBreed;


	private AllDragon secondDragonToBreed;
	/// <summary>
	/// Holds the HabitatIdentifier of the last object hit by a tap, or null when that object has
	/// none. Sell, OnSell and the move code in Update read this cached value, not the current tap.
	/// </summary>
	private HabitatIdentifier habitatIdentifier;
	/// <summary>
	/// The identifiers below are cached when their building is tapped, so the speed-up, upgrade and
	/// breeding handlers act on the building whose menu was opened last.
	/// </summary>
	private BreedingCaveIdentifier breedingCaveIdentifier;
	private FarmIdentifier farmIdentifier;
	private ParkIdentifier parkIdentifier;
	private GemsextractorIdentifier gemsextractorIdentifier;
	private SupplyDropPlatformIdentifier supplyDropPlatformIdentifier;
	private TrainingCampIdentifier trainingCampIdentifier;
	private ResearchFacilityIdentfier researchFacilityIdentfier;
	private Ray ray;
	/// <summary>
	/// Kept as a field: RemoveObstacle, Sell and SpawnMultiplayerDragon use the transform or point
	/// from the most recent raycast, so any later tap changes what they act on.
	/// </summary>
	private RaycastHit hit;

	public Sprite farmIcon;
	public Sprite upgradedFarmIcon;
	public Sprite gemsExtractorIcon;
	public Sprite upgradedGemsExtractorIcon;
	/// <summary>
	/// Breeding cave transform from the last cave tap. StartBreeding reparents both chosen dragons
	/// under it.
	/// </summary>
	private Transform hitTransform;

	/// <summary>
	/// IsABuilding of the last tapped object. Sell reads its sellValue and SpeedUpBuilding finishes
	/// its construction.
	/// </summary>
	private IsABuilding isABuildingComponent;
	private Text firstText;

	private Text secondText;

	public Text levelText;
	
	public Transform breedingSlotsContent;
	public Transform dragonsToTrainContent;
	public Transform slot1;
	public Transform slot2;
	
	/// <summary>
	/// Added to MultiplayerManager.spawnedBuildings each time a dragon is spawned inside the
	/// training zone.
	/// </summary>
	public List<Transform> trainingTargets = new List<Transform>();

	/// <summary>
	/// Counts Moved frames of the current touch. It is forced to 200 while the pointer is over UI,
	/// which blocks tap handling until a touch ends off UI or a tap is processed, both of which
	/// reset it to 0.
	/// </summary>
	private int stationary = 0;

	/// <summary>
	/// When true, the tap branch of Update runs once without any touch, and the flag is cleared
	/// there.
	/// </summary>
	private bool onEditor = false;
	/// <summary>
	/// Set when a building menu opens and cleared by CanOpenObstacleCanvas, which Start hooks to
	/// every close and confirm button. While it is set, tapping an obstacle does not open the
	/// obstacle canvas.
	/// </summary>
	private bool notObstacleCanvas = false;

	/// <summary>
	/// While true, Update treats the next press as the choice of a target habitat for dragonToMove.
	/// </summary>
	private bool canMoveDragon = false;
	private HabitatDragon dragonToMove;
	/// <summary>
	/// Tags of habitats the moving dragon may enter, copied from its Dragon type's movingHabitats.
	/// </summary>
	private string[] habitatsToMove;
	/// <summary>
	/// True when the moving dragon comes from a park, so it is removed from parkIdentifier rather
	/// than from the cached habitat.
	/// </summary>
	private bool isFromAPark;

	/// <summary>
	/// Computed as current level + 1 when the hall canvas opens. UpgradeHall applies it, so the
	/// hall canvas must be opened before UpgradeHall is called.
	/// </summary>
	private int upgradingLevel = 0;

	/// <summary>
	/// Price of the pending hall upgrade, taken from the Level entry matching upgradingLevel.
	/// </summary>
	private int cost;
	private int obstacleCost;
	/// <summary>
	/// Set when a golden obstacle is tapped and reset only by a successful RemoveObstacle. While
	/// set, removals are neither saved nor counted toward the achievement.
	/// </summary>
	private bool isGoldenObstacle;

	/// <summary>
	/// Shared gem price for the building, breeding, training and research speed-ups. It is set when
	/// one of those canvases opens, so each SpeedUp method charges whatever was computed for the
	/// canvas opened last.
	/// </summary>
	private int speedUpCost;

	/// <summary>
	/// Static flag that makes HatchEggUI hatch the Santa dragon. It is set by a Christmas tree tap
	/// and cleared by CloseEggUI or by a normal hatch.
	/// </summary>
	public static bool isASantaEgg;
	
	private void Start()
	{
		// Fireworks are collected once; objects tagged later are not played by UpgradeHall.
		allFireworks = GameObject.FindGameObjectsWithTag("Firework");

		levelText.text = "" + levelsManager.level;
		
		// A value of 1 is written by BuyIsland. Here the unlock is replayed on load by removing
		// the bridge rock and the island's tile covers.
		if (PlayerPrefs.GetInt("IslandUnlocked") == 1)
		{
			Destroy(GameObject.Find("BridgeRock"));
			UnlockIsland();
		}

		// The true argument also includes inactive buttons, so buttons on canvases that are still
		// hidden get the listener that lets the obstacle canvas open again.
		List<Button> obstacleButtons = GameObject.Find("Canvas").transform.GetComponentsInChildren<Button>(true).Where(x => x.transform.name == "CloseButton" || x.transform.name == "ConfirmButton").ToList();
		foreach (Button button in obstacleButtons)
		{
			button.onClick.AddListener(CanOpenObstacleCanvas);
		}
	}

	private void Update()
	{
		// Any frame with the pointer over UI makes the current touch too "moved" to count as a
		// tap, so a touch that ends on a menu does not also select the object behind it.
		if (EventSystem.current.IsPointerOverGameObject(0))
		{
			stationary = 200;
		}

		if (canMoveDragon)
		{
			// Mouse clicks and single-touch begins both select a target, but a press over UI is
			// ignored by the raycast check below.
			if (Input.GetMouseButtonDown(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began))
			{
				ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit, 100000f) && !EventSystem.current.IsPointerOverGameObject(0))
				{
					// This local shadows the field: the local is the target habitat just tapped,
					// and this.habitatIdentifier is the habitat the dragon is leaving.
					HabitatIdentifier habitatIdentifier = hit.transform.GetComponent<HabitatIdentifier>();

					string movingHabitat = null;
					if (habitatIdentifier != null)
					{
						// The tapped habitat's tag must appear in the moving dragon's allowed
						// tags; otherwise the move is rejected with "Wrong habitat".
						foreach (string movHab in habitatsToMove)
						{
							if (movHab == hit.transform.tag)
							{
								movingHabitat = movHab;
								break;
							}
						}
						
						if (movingHabitat != null)
						{
							if (!habitatIdentifier.GetComponent<IsABuilding>().isBuilding)
							{
								if (habitatIdentifier.space < habitatIdentifier.maxSpace)
								{
									// The dragon is removed from where it was before being added
									// to the target. The Photonic dragon is skipped because it is
									// not in any container yet.
									if (isFromAPark)
									{
										parkIdentifier.allDragons.Remove(dragonToMove);
										parkIdentifier.space--;
									}
									else if (dragonToMove.name != "Photonic Dragon")
									{
										this.habitatIdentifier.allDragons.Remove(dragonToMove);
										this.habitatIdentifier.space--;
									}
									
									// Finds the lowest slot index not used by any dragon in the
									// target. Example: maxSpace 3 with dragons at 0 and 2 gives 0
									// taken, then 1 free, so spawnPos is 1. If every slot is
									// taken, spawnPos stays 0.
									int spawnPos = 0;
									bool possiblePos = true;
									for (int i = 0; i < habitatIdentifier.maxSpace; i++)
									{
										foreach (HabitatDragon d in habitatIdentifier.allDragons)
										{
											if (i == d.spawnPos)
											{
												possiblePos = false;
											}
										}

										if (possiblePos)
										{
											spawnPos = i;
											break;
										}

										// Reset for the next index, because one match above marks
										// the index as taken.
										possiblePos = true;
									}

									Transform dragon = null;

									// An existing dragon keeps its GameObject, found through the
									// AllDragon entry that links it to this HabitatDragon.
									if (dragonToMove.name != "Photonic Dragon")
									{
										foreach (AllDragon d in allDragons.allDragons)
										{
											if (d.habitatDragon == dragonToMove)
											{
												dragon = d.dragonGameobject.transform;
												break;
											}
										}
									}
									
									else
									{
										// The Photonic dragon has no object yet, so one is created
										// from the first type whose identificationName is
										// "PhotonicDragon" and registered in All.allDragons.
										Dragon newDragon = All.dragonsPlacement.allDragonsType.Where(x => x.identificationName == "PhotonicDragon").ToList()[0];
										
										var gameObject = Instantiate(newDragon.prefab);
										
										AllDragon all = new AllDragon();
										all.dragonGameobject = gameObject;
										all.dragonName = newDragon.name;
										all.habitatDragon = dragonToMove;
										all.isBreeding = false;
										All.allDragons.allDragons.Add(all);

										dragon = gameObject.transform;
									}


									// Parenting to the tapped habitat makes its spawnPos entries
									// local offsets for the dragon.
									dragon.parent = hit.transform;
									dragon.localPosition = habitatIdentifier.spawnPos[spawnPos];

									// Growing time is cleared, so a dragon leaving a park counts
									// as fully grown in its habitat.
									dragonToMove.remaingGrowingTime = 0;
									dragonToMove.spawnPos = spawnPos;
									habitatIdentifier.allDragons.Add(dragonToMove);
									habitatIdentifier.space++;

									// Placing the Photonic dragon ends its event: the spawn marker
									// is hidden, the completion flag is stored and the dragon is
									// unlocked in the dragopedia.
									if (dragonToMove.name == "Photonic Dragon")
									{
										FindObjectOfType<InvitesManager>().photonicSpawn.SetActive(false);
										VelvilorEngine.Prefs.AdvancedPrefs.SetBool("InvitationCompleted", true);
										All.dragopediaManager.UnlockDragon("Photonic Dragon");
									}
									

									// Ends move mode. Failed attempts below leave the mode on so
									// another habitat can be tried.
									StopMoving();
								}
								else
								{
									floatingText.Create("No more space aviable");
								}
							}
							else
							{
								floatingText.Create("Habitat is building");
							}
						}
						else
						{
							floatingText.Create("Wrong habitat");
						}
					}
					else
					{
						floatingText.Create("Not a habitat");
					}
				}
			}
		}
		
		// && binds tighter than ||, so onEditor alone is enough to enter. Otherwise a touch must
		// end with stationary under sensitivity and the pointer off UI.
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended && stationary < sensitivity && !EventSystem.current.IsPointerOverGameObject(0) || onEditor)
		{
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// Counters are reset before the raycast, so even a tap that hits nothing starts the
			// next touch fresh.
			stationary = 0;
			onEditor = false;
			if (Physics.Raycast(ray, out hit, 100000f))
			{
				// Cached for every hit, including null when the object is not a habitat, which
				// later tells OnSell and Sell whether dragons are involved.
				habitatIdentifier = hit.transform.gameObject.GetComponent<HabitatIdentifier>();
				isABuildingComponent = hit.transform.GetComponent<IsABuilding>();

				// Releases the object from kinematic mode and applies an explosion force at the
				// hit point.
				if (hit.transform.name == "Banana")
				{
					var hitRB = hit.transform.GetComponent<Rigidbody>();
					hitRB.isKinematic = false;
					hitRB.useGravity = true;
					hitRB.AddExplosionForce(3500, hit.point, 200);
					PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_BANANA_SLAPPER");
				}

				// The play area is detected either by the camera sitting at x equal to -300 or by
				// PlayAreaManager's flag.
				var inPlayArea = ( FindObjectOfType<Camera>().gameObject.transform.position.x==-300 || PlayAreaManager.isInPlayArea);

				// A selected spell is launched when in battle or in the play area, with at most
				// two objects tagged "Spell" in the scene at once.
				if (MultiplayerManager.selectedSpell != null&& (TouchCamera.inBattle || inPlayArea))
				{
					if (GameObject.FindGameObjectsWithTag("Spell").Length < 2)
					{
						var spell = Instantiate(MultiplayerManager.selectedSpell.prefab);

						// Dropped 30 units above the tapped point and pushed along the negative up
						// axis of this component's own transform, with a spin.
						spell.transform.position = hit.point + new Vector3(0, 30, 0);
						spell.GetComponent<Rigidbody>().AddForce(-transform.up * 1000);
						spell.GetComponent<Rigidbody>().AddTorque(Vector3.left * 500);

						// Logged before the button may clear the selection below.
						Analytics.CustomEvent("spellUsed",
							new Dictionary<string, object> {
								{ "Name: " , MultiplayerManager.selectedSpell.name }
							});

						// Outside the play area, each launch uses one charge of the selected
						// button; at 0 the button is destroyed and the spell selection cleared.
						if (!inPlayArea)
						{
							FindObjectOfType<MultiplayerManager>().selectedButton.GetComponent<DragonButton>().count--;
							if (FindObjectOfType<MultiplayerManager>().selectedButton.GetComponent<DragonButton>().count ==0)
							{
								Destroy(FindObjectOfType<MultiplayerManager>().selectedButton);
								MultiplayerManager.selectedSpell = null;
							}

							// The first launch or spawn of a battle switches MultiplayerManager's
							// first timer to the second timer's maximum, once.
							if (!FindObjectOfType<MultiplayerManager>().firstTimerFinished)
							{
								FindObjectOfType<MultiplayerManager>().firstTimer = MultiplayerManager.maxSecondTimer;
								FindObjectOfType<MultiplayerManager>().firstTimerFinished = true;
							}
						}

					
						PlayGamesManager.IncrementAchievement("ACHIEVEMENT_ID_DRAGON_LAUNCHER");
					}
					else
					{
						floatingText.Create("There are already 2 spells");
					}
				}

				// Battle spawning runs for a "Slot" hit in battle or in the training zone, or for
				// any hit in the play area.
				if ((hit.transform.name == "Slot" && TouchCamera.inBattle) || inPlayArea || (hit.transform.name=="Slot" && TrainingZoneManager.isInTrainingZone))
				{
					if (MultiplayerManager.selectedDragon == null && MultiplayerManager.selectedSpell == null)
					{
						// Only a warning: the loop below still runs but finds nothing to spawn.
						floatingText.Create("Select a dragon");
					}
					foreach (Dragon d in dragonsPlacement.allDragonsType)
					{
						// Spawning also needs either dragon buttons under the battle canvas, the
						// play area, or entries in the training zone content.
						if ((battleCanvas.transform.GetChild(0).GetChild(0).childCount > 0 || inPlayArea || FindObjectOfType<TrainingZoneManager>().content.childCount>0))
						{
							if (MultiplayerManager.selectedDragon != null && MultiplayerManager.selectedDragon != new Dragon())
							{
								// Ordinary dragons are spawned once for the type whose
								// identificationName matches the selection. The two special items
								// are handled by name and break out of the loop after the first
								// pass.
								if (MultiplayerManager.selectedDragon.name != "SupplyDrop" && MultiplayerManager.selectedDragon.name != "BattleStandard")
								{
									if (d.identificationName == MultiplayerManager.selectedDragon.identificationName)
									{
										SpawnMultiplayerDragon(d, new Vector3(hit.point.x, hit.point.y, hit.point.z), false);
									}
								}
								else
								{
									if (MultiplayerManager.selectedDragon.name == "SupplyDrop")
									{
										SpawnMultiplayerSupplyDrop(hit.point);
										break;
									}
									if (MultiplayerManager.selectedDragon.name == "BattleStandard")
									{
										SpawnMultiplayerBattleStandard(hit.point);
										break;
									}
								}
							}
						}
					}
				}

				// Building menus open only when no placement, building move, dragon move or battle
				// is in progress.
				if (!buildingPlacement.instantied && !dragonsPlacement.instantied && !buildingMovement.canSelect &&
				    !buildingMovement.canMove && !canMoveDragon && !TouchCamera.inBattle)
				{
					bool obstacleCanvasOpened = false;
					// Obstacles open their canvas only after the tutorial (FirstTime not 0) and
					// only while notObstacleCanvas is clear.
					if ((hit.transform.CompareTag("Obstacle") || hit.transform.name == "GoldenObstacle") &&
					    PlayerPrefs.GetInt("FirstTime") != 0 && !TouchCamera.inBattle && !notObstacleCanvas)
					{
						obstacleCanvasOpened = true;
						obstacleCanvas.SetActive(true);
						obstacleCost = hit.transform.GetComponent<ObstacleCost>().cost;
						if (hit.transform.name == "GoldenObstacle")
						{
							isGoldenObstacle = true;
						}
						
						// The remove button may sit directly under the canvas or under its
						// "Animator" child; both layouts are handled.
						if (obstacleCanvas.transform.Find("RemoveButton") != null)
						{
							obstacleCanvas.transform.Find("RemoveButton").GetChild(0).GetComponent<Text>().text =
								"Remove " + obstacleCost;
						}
						else
						{
							obstacleCanvas.transform.Find("Animator").Find("RemoveButton").GetChild(0)
								.GetComponent<Text>().text = "Remove " + obstacleCost;
						}
					}
					else
					{
						// Any tap that is not an obstacle closes the obstacle canvas.
						obstacleCanvas.GetComponent<CanvasAnimator>().Close();
					}

					if (!obstacleCanvasOpened && isABuildingComponent != null)
					{
						// Opening a building menu blocks the obstacle canvas until one of the
						// close or confirm buttons calls CanOpenObstacleCanvas.
						notObstacleCanvas = true;
						if (!isABuildingComponent.isBuilding)
						{
							if (habitatIdentifier != null && PlayerPrefs.GetInt("FirstTime") != 0)
							{
								// timerActive true means coins are still accumulating, so the info
								// panel is shown. Otherwise the tap collects the stored coins.
								if (habitatIdentifier.timerActive)
								{
									habitatCanvas.SetActive(true);
									GetTextInChild(habitatCanvas, "Title").text = habitatIdentifier.habitatName;
									habitatCanvas.transform.Find("Image").GetComponent<Image>().sprite = isABuildingComponent.icon;
									GetTextInChild(habitatCanvas, "SpaceText").text = "Space: " + habitatIdentifier.space +
									                                                  " / " + habitatIdentifier.maxSpace;

									GetTextInChild(habitatCanvas, "DragonsText").text = "Dragons:";

									var dragons = habitatCanvas.transform.Find("Dragons");
									// A one-slot habitat uses only the middle child (index 1) and
									// hides the side children. A three-slot habitat maps children
									// 0 to 2 to spawnPos 0 to 2. Other sizes leave the children as
									// they were.
									if (habitatIdentifier.maxSpace == 1)
									{
										dragons.GetChild(0).gameObject.SetActive(false);
										dragons.GetChild(2).gameObject.SetActive(false);
										
										if (habitatIdentifier.space == 1)
										{
											dragons.GetChild(1).GetChild(0).gameObject.SetActive(true);
											dragons.GetChild(1).GetComponent<Button>().interactable = true;
											// Listeners are replaced on each opening so that
											// repeated openings do not stack sell or move actions.
											dragons.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
											dragons.GetChild(1).GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);
											// Clicking the dragon sells it through DragonSelling,
											// using the AllDragon entry linked to this
											// HabitatDragon. ChangeHabitatButton also passes this
											// button to DragonSelling.
											dragons.GetChild(1).GetComponent<Button>().onClick.AddListener(() => FindObjectOfType<DragonSelling>().SellDragon(All.allDragons.allDragons.Where(x => x.habitatDragon == habitatIdentifier.allDragons[0]).ToList()[0]));
											Button habitatButton = dragons.GetChild(1).GetComponent<Button>();
											dragons.GetChild(1).GetComponent<Button>().onClick.AddListener(()=> ChangeHabitatButton(habitatButton));
											Dragon dg = All.dragonsPlacement.allDragonsType
												.Where(x => x.name == habitatIdentifier.allDragons[0].name).ToList()[0];
											dragons.GetChild(1).GetChild(0).GetComponent<Image>().sprite = dg.icon;
											// A breeding dragon shows the breeding marker, loses
											// the move button and cannot be clicked.
											if (habitatIdentifier.allDragons[0].isBreeding)
											{
												dragons.GetChild(1).GetChild(0).GetChild(0).gameObject.SetActive(true);
												dragons.GetChild(1).GetChild(1).gameObject.SetActive(false);
												dragons.GetChild(1).GetComponent<Button>().interactable = false;
											}
											else
											{
												dragons.GetChild(1).GetChild(0).GetChild(0).gameObject.SetActive(false);
												dragons.GetChild(1).GetChild(1).gameObject.SetActive(true);
												dragons.GetChild(1).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
												dragons.GetChild(1).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
												{
													// The lambda reads the habitatIdentifier field when
													// clicked, not when it was added.
													MoveDragon(habitatIdentifier.allDragons[0], false);
												});
												dragons.GetChild(1).GetComponent<Button>().interactable = true;
											}
										}
										else
										{
											dragons.GetChild(1).GetChild(0).gameObject.SetActive(false);
											dragons.GetChild(1).GetChild(1).gameObject.SetActive(false);
											dragons.GetChild(1).GetComponent<Button>().interactable = false;
										}
									}
									else if (habitatIdentifier.maxSpace == 3)
									{
										dragons.GetChild(0).gameObject.SetActive(true);
										dragons.GetChild(2).gameObject.SetActive(true);
										
										for (int i = 0; i < habitatIdentifier.maxSpace; i++)
										{
											// Looks for the dragon whose spawnPos equals this slot
											// index; empty slots are greyed out below.
											bool spot = false;
											HabitatDragon habDragon = null;
											foreach (HabitatDragon d in habitatIdentifier.allDragons)
											{
												if (d.spawnPos == i)
												{
													habDragon = d;
													spot = true;
												}
											}

											if (spot)
											{
												dragons.GetChild(i).GetChild(0).gameObject.SetActive(true);
												dragons.GetChild(i).GetComponent<Button>().interactable = true;
												dragons.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
												dragons.GetChild(i).GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);
												dragons.GetChild(i).GetComponent<Button>().onClick.AddListener(() => FindObjectOfType<DragonSelling>().SellDragon(All.allDragons.allDragons.Where(x => x.habitatDragon == habDragon).ToList()[0]));
												Button habitatButton = dragons.GetChild(i).GetComponent<Button>();
												dragons.GetChild(i).GetComponent<Button>().onClick.AddListener(()=> ChangeHabitatButton(habitatButton));
												Dragon dg = All.dragonsPlacement.allDragonsType.Where(x => x.name == habDragon.name).ToList()[0];
												dragons.GetChild(i).GetChild(0).GetComponent<Image>().sprite = dg.icon;
												
												if (habDragon.isBreeding)
												{
													dragons.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(true);
													dragons.GetChild(i).GetChild(1).gameObject.SetActive(false);
													dragons.GetChild(i).GetComponent<Button>().interactable = false;
												}
												else
												{
													dragons.GetChild(i).GetChild(0).GetChild(0).gameObject.SetActive(false);
													dragons.GetChild(i).GetChild(1).gameObject.SetActive(true);
													dragons.GetChild(i).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
													dragons.GetChild(i).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
													{
														MoveDragon(habDragon, false);
													});
													dragons.GetChild(i).GetComponent<Button>().interactable = true;
												}
											}
											else
											{
												dragons.GetChild(i).GetChild(0).gameObject.SetActive(false);
												dragons.GetChild(i).GetChild(1).gameObject.SetActive(false);
												dragons.GetChild(i).GetComponent<Button>().interactable = false;
											}
										}
									}


									// Stored money is fractional, so it is floored for display and
									// for collection alike.
									GetTextInChild(habitatCanvas, "CurrentMoney").text =
										("Current Coins: " + Mathf.Floor(habitatIdentifier.currentMoney));
									GetTextInChild(habitatCanvas, "MaxMoney").text =
										("Max Coins: " + habitatIdentifier.maxMoney);
									GetTextInChild(habitatCanvas, "MoneyPerMinuteText").text =
										("Coins/Minute: " + habitatIdentifier.moneyPerMinute);
								}
								else
								{
									// Collecting floors the amount, saves it, empties the habitat
									// and restarts its timer. The "canExit" trigger plays the
									// coin's leaving animation.
									MoneyManager.AddMoney(Mathf.FloorToInt(habitatIdentifier.currentMoney));
									MoneyManager.SaveMoney();
									habitatIdentifier.currentMoney = 0;
									habitatIdentifier.timerActive = true;
									habitatIdentifier.instatiedCoin.GetComponent<Animator>().SetTrigger("canExit");
									soundsManager.PlayEffect("coin");
								}
							}

							if (hit.transform.CompareTag("Farm") && PlayerPrefs.GetInt("FirstTime") != 0)
							{
								farmIdentifier = hit.transform.GetComponent<FarmIdentifier>();
								if (farmIdentifier.timerActive)
								{
									farmCanvas.SetActive(true);
									GetTextInChild(farmCanvas, "CurrentMoney").text =
										"Current Coins: " + Mathf.Floor(farmIdentifier.currentMoney);
									GetTextInChild(farmCanvas, "MaxMoney").text = "Max Coins: " + farmIdentifier.maxMoney;
									GetTextInChild(farmCanvas, "MoneyPerMinuteText").text =
										"Coins/Minute: " + farmIdentifier.moneyPerMinute;

									// Once upgraded, the upgrade button is hidden and the upgraded
									// icon is shown. The canvas is reused, so both states are set
									// explicitly.
									if (farmIdentifier.upgradedFarm)
									{
										farmCanvas.transform.Find("UpgradeButton").gameObject.SetActive(false);
										farmCanvas.transform.Find("Image").GetComponent<Image>().sprite =
											upgradedFarmIcon;
									}
									else
									{
										farmCanvas.transform.Find("UpgradeButton").gameObject.SetActive(true);
										farmCanvas.transform.Find("Image").GetComponent<Image>().sprite = farmIcon;
									}
								}
								else
								{
									MoneyManager.AddMoney(Mathf.FloorToInt(farmIdentifier.currentMoney));
									MoneyManager.SaveMoney();
									farmIdentifier.instatiedCoin.GetComponent<Animator>().SetTrigger("canExit");
									farmIdentifier.currentMoney = 0;
									farmIdentifier.timerActive = true;
									soundsManager.PlayEffect("coin");
								}
							}

							if (hit.transform.CompareTag("Hall") && !TouchCamera.inBattle && tutorialManager.canOpenHall)
							{
								// When VendingMachine is 1, tapping the hall starts placing a
								// vending machine instead of opening the upgrade menu.
								if (PlayerPrefs.GetInt("VendingMachine") != 1)
								{
									// Upgrades are offered while level is below Count - 1.
									// Example: with 10 level entries, levels 0 to 8 can upgrade.
									if (levelsManager.level < levelsManager.allLevels.Count - 1)
									{
										hallCanvas.SetActive(true);

										var unlocks = hallCanvas.transform.Find("Unlocks").GetChild(0);
										// Resets the unlock list's scroll position before it is
										// rebuilt.
										unlocks.GetComponent<RectTransform>().localPosition = Vector3.zero;
										
										Text costText = hallCanvas.transform.Find("CostText").GetComponent<Text>();
										
										// Destroy takes effect at the end of the frame, so the new
										// entries added below coexist briefly with the old ones.
										foreach (Transform child in unlocks)
										{
											Destroy(child.gameObject);
										}

										// Finds the Level entry for level + 1 and adds one icon
										// per unlock.
										upgradingLevel = levelsManager.level + 1;
										foreach (Level l in levelsManager.allLevels)
										{
											if (upgradingLevel == l.level)
											{
												foreach (Unlock unlock in l.whatToUnlock)
												{
													GameObject spawnedObject = Instantiate(hallTextPrefab, unlocks);
													spawnedObject.transform.GetChild(0).GetComponent<Image>().sprite = unlock.icon;
													if (unlock.name == "Spell Factory")
													{
														spawnedObject.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
														spawnedObject.transform.GetChild(0).GetComponent<RectTransform>().localPosition = new Vector2(0, 0);
													}
													
													// Cost is set inside the unlock loop, so a level
													// with no unlocks leaves cost and its label from the
													// previous opening.
													cost = l.cost;
													costText.text = "Cost: " + cost;
												}

												break;
											}
										}
									}
									else
									{
										floatingText.Create("Maximum level reached");
									}

									if (PlayerPrefs.GetInt("FirstTime") == 0)
									{
										tutorialManager.FirstUpgrade();
									}
								}
								else
								{
									buildingPlacement.InstantiateBuilding("VendingMachine");
								}
							}

							if (hit.transform.CompareTag("GemsExtractor"))
							{
								gemsextractorIdentifier = hit.transform.GetComponent<GemsextractorIdentifier>();
								if (gemsextractorIdentifier.timerActive)
								{
									gemsExtractorCanvas.SetActive(true);
									GetTextInChild(gemsExtractorCanvas, "CurrentMoney").text =
										"Current Gems: " + Mathf.Floor(gemsextractorIdentifier.currentMoney);
									GetTextInChild(gemsExtractorCanvas, "MaxMoney").text =
										"Max Gems: " + gemsextractorIdentifier.maxMoney;
									// The rate is stored per minute and shown per hour. Example:
									// 0.5 per minute is shown as 30 gems per hour.
									GetTextInChild(gemsExtractorCanvas, "MoneyPerMinuteText").text =
										"Gems/Hour: " + Mathf.RoundToInt(gemsextractorIdentifier.moneyPerMinute * 60);

									if (gemsextractorIdentifier.upgradedGemsExtractor)
									{
										gemsExtractorCanvas.transform.Find("UpgradeButton").gameObject.SetActive(false);
										gemsExtractorCanvas.transform.Find("Image").GetComponent<Image>().sprite =
											upgradedGemsExtractorIcon;
									}
									else
									{
										gemsExtractorCanvas.transform.Find("UpgradeButton").gameObject.SetActive(true);
										gemsExtractorCanvas.transform.Find("Image").GetComponent<Image>().sprite =
											gemsExtractorIcon;
									}
								}
								else
								{
									MoneyManager.AddCustomMoney("Gems", Mathf.FloorToInt(gemsextractorIdentifier.currentMoney));
									MoneyManager.SaveCustomMoney("Gems");
									gemsextractorIdentifier.instatiedGem.GetComponent<Animator>().SetTrigger("canExit");
									gemsextractorIdentifier.currentMoney = 0;
									gemsextractorIdentifier.timerActive = true;
									soundsManager.PlayEffect("coin");
								}
							}

							if (hit.transform.CompareTag("SpellFactory"))
							{
								spellFactoryCanvas.SetActive(true);
								var spells = hit.transform.GetComponent<SpellFactoryIdentifier>().spellsInProduction;
								foreach (Spell s in spells)
								{
									if (s.remainingTime > 0)
									{
										// Remaining seconds are shown as rounded minutes. Example:
										// 170 s gives 2.83, shown as "3m".
										s.button.transform.Find("Text").GetComponent<Text>().text = Mathf.RoundToInt(s.remainingTime/60) + "m";
									}
									if (s.remainingTime<=0)
									{
										s.button.transform.Find("Text").GetComponent<Text>().text = "Ready";
									}
								}
							}

							if (hit.transform.CompareTag("TrainingCamp"))
							{
								trainingCampIdentifier = hit.transform.GetComponent<TrainingCampIdentifier>();
								// An empty trained-dragon name means the camp is idle, so the
								// picker is shown.
								if (trainingCampIdentifier.dragonGettingTrained == "")
								{
									trainingCampCanvas.SetActive(true);
									
									if (PlayerPrefs.GetInt("DragonsBook") > 0 && PlayerPrefs.GetInt("BookUsed") == 0)
									{
										trainingCampCanvas.transform.Find("BookButton").gameObject.SetActive(true);
									}
									else
									{
										trainingCampCanvas.transform.Find("BookButton").gameObject.SetActive(false);
									}
									
									dragonsToTrainContent.DestroyChildren();

									// Builds the distinct Dragon types the player owns, in
									// allDragonsType order, with one button each.
									var dragonsToTrain = new List<Dragon>();
									foreach (Dragon d in dragonsPlacement.allDragonsType)
									{
										foreach (AllDragon e in allDragons.allDragons)
										{
											if (e.dragonName == d.name && !dragonsToTrain.Contains(d))
											{
												dragonsToTrain.Add(d);
											}
										}
									}

									foreach(Dragon dragonToTrain in dragonsToTrain)
									{
										GameObject button = Instantiate(dragonTrainingButtonPrefab, dragonsToTrainContent);
										button.transform.Find("Image").GetComponent<Image>().sprite = dragonToTrain.icon;
										int dragonLevel = trainingCampManager.allDragonsLevel[dragonToTrain.identificationName];
										// Stored levels start at 0 and are shown starting from 1.
										button.transform.Find("Text").GetComponent<Text>().text = (dragonLevel + 1).ToString();
										button.GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);

										// Only dragons below trainingCampManager.maximumLevel get
										// a training action; the rest report the maximum.
										if (dragonLevel + 1 < trainingCampManager.maximumLevel)
										{
											button.GetComponent<Button>().onClick.AddListener(()=>trainingCampManager.OpenTrainDragonCanvas(dragonToTrain, dragonLevel));
										}
										else
										{
											button.GetComponent<Button>().onClick.AddListener(()=>floatingText.Create("Maximum level reached"));
										}
									}
								}
								else
								{
									if(trainingCampIdentifier.trainFinished)
									{
										trainingCampIdentifier.FinishTrain();
									}
									else
									{
										trainingDragonsCanvas.SetActive(true);
										// "Dragon" and spaces are stripped from the name. Example:
										// "X Dragon" becomes "X".
										GetTextInChild(trainingDragonsCanvas, "Title").text = "Training " + trainingCampIdentifier.dragonGettingTrained.Replace("Dragon", "").Replace(" ", "") + " type";
										TimeSpan span = TimeSpan.FromSeconds(trainingCampIdentifier.remainingTime);
										// Cost is half the whole remaining minutes, rounded down.
										// Example: 3700 s gives 61 minutes, so 30 gems.
										speedUpCost = (int) (trainingCampIdentifier.remainingTime/60) / 2;
										// TimeSpan.Hours excludes whole days, so times of 24 hours
										// or more show only the hours left over.
										GetTextInChild(trainingDragonsCanvas, "RemainingTime").text = "Remaining time: " + span.Hours + "h " + span.Minutes + "m " ;
										trainingDragonsCanvas.transform.Find("SpeedUpButton").GetChild(0)
											.GetComponent<Text>().text = speedUpCost.ToString();
									}
								}
							}

							if (hit.transform.CompareTag("ResearchFacility"))
							{
								researchFacilityIdentfier = hit.transform.GetComponent<ResearchFacilityIdentfier>();
								// Taps are ignored while the facility plays its research
								// animation.
								if (!researchFacilityIdentfier.onAnimation)
								{
									// An empty selected research name means nothing is running, so
									// the picker canvas opens.
									if (researchFacilityIdentfier.selectedResearch.name == "")
									{
										researchFacilityCanvas.SetActive(true);
									}
									else
									{
										researchCanvas.SetActive(true);
										TimeSpan span = TimeSpan.FromSeconds(researchFacilityIdentfier.remainingTime);
										speedUpCost = (int) (researchFacilityIdentfier.remainingTime / 60) / 2;
										GetTextInChild(researchCanvas, "RemainingTime").text = "Remaining time: " + span.Hours + "h " + span.Minutes + "m ";
										researchCanvas.transform.Find("SpeedUpButton").GetChild(0)
											.GetComponent<Text>().text = speedUpCost.ToString();
									}
								}
							}

							if (hit.transform.CompareTag("Castle"))
							{
								// The connection check runs as a coroutine, so the castle canvas
								// opens later, from the callback, or the no-connection canvas
								// opens instead.
								StartCoroutine(All.dragonsUnionManager.InternetConnection(
									success =>
									{
										if (success)
										{
											dragonsUnionCastleCanvas.SetActive(true);
											Transform supplyBox = dragonsUnionCastleCanvas.transform.Find("SupplyBox");
																
											// An empty "DonatedDragon" preference hides the supply
											// box. Otherwise the donated type is looked up by
											// identificationName to show its icon and name.
											if (PlayerPrefs.GetString("DonatedDragon") == "")
											{
												supplyBox.gameObject.SetActive(false);
											}
											else
											{
												supplyBox.gameObject.SetActive(true);
												Dragon dragon = All.dragonsPlacement.allDragonsType
													.Where(x => x.identificationName == PlayerPrefs.GetString("DonatedDragon")).ToList()[0];
															
												supplyBox.Find("DragonImage").GetComponent<Image>().sprite = dragon.icon;
												supplyBox.Find("Dragon").GetComponent<Text>().text = dragon.name;
											}

											// If the clan section was left open, it is refreshed
											// through OpenMyUnion.
											if (dragonsUnionCastleCanvas.transform.Find("Sections").Find("MyClanSection")
												.gameObject.activeSelf)
											{
												FindObjectOfType<DragonsUnionManager>().OpenMyUnion();
											}
														
										}
										else
										{
											All.dragonsUnionManager.OpenNoConnectionCanvas();
										}
									}));
							}

							if (hit.transform.CompareTag("SupplyDropPlatform"))
							{
								supplyDropPlatformIdentifier = hit.transform.GetComponent<SupplyDropPlatformIdentifier>();
								// Supply drops can be ordered only while none is pending. The
								// buttons are built 0.06 s later through Invoke rather than in
								// this frame.
								if (!supplyDropPlatformIdentifier.ordered)
								{
									supplyDropCanvas.SetActive(true);
									Invoke(nameof(SpawnSupplyDropsButtons), 0.06f);
								}
							}

							if (hit.transform.CompareTag("BreedingCave") && tutorialManager.canOpenBreedingCave)
							{
								hitTransform = hit.transform;
								breedingCaveIdentifier = hit.transform.GetComponent<BreedingCaveIdentifier>();
								if (!breedingCaveIdentifier.isBreeding)
								{
									breedingCaveCanvas.SetActive(true);

									// The previous picker list and both breeding slots are
									// cleared, so an earlier selection does not remain in the
									// slots.
									foreach (Transform child in breedingSlotsContent)
									{
										Destroy(child.gameObject);
									}

									if (slot1.childCount > 0)
									{
										Destroy(slot1.GetChild(0).gameObject);
									}

									if (slot2.childCount > 0)
									{
										Destroy(slot2.GetChild(0).gameObject);
									}

									foreach (AllDragon dragon in allDragons.allDragons)
									{
										//if not already breeding, not in a park and not a special dragon
										if (!dragon.isBreeding && dragon.dragonGameobject.transform.parent.tag != "Park" && 
										    dragon.dragonName != "Rainbow Dragon" && dragon.dragonName != "Moon Dragon" && dragon.dragonName != "Sun Dragon" &&
										    dragon.dragonName != "Banana Dragon" && dragon.dragonName != "Golden Dragon" && dragon.dragonName != "Photonic Dragon")
										{
											GameObject button = Instantiate(slotPrefab, breedingSlotsContent);

											Sprite spriteDrag = null;
											// The small icon shows the habitat the dragon lives
											// in, taken from its parent's IsABuilding.
											Sprite spriteHab =
												dragon.dragonGameobject.transform.parent.GetComponent<IsABuilding>().icon;
											foreach (Dragon d in dragonsPlacement.allDragonsType)
											{
												if (dragon.dragonName == d.name)
												{
													spriteDrag = d.icon;
													break;
												}
											}

											button.transform.GetChild(0).GetComponent<Image>().sprite = spriteDrag;
											button.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite =
												spriteHab;
											// StartBreeding reads this dragon back from the
											// AllDragonDrag placed in a slot.
											button.transform.GetChild(0).GetComponent<AllDragonDrag>().dragon = dragon;
										}
									}
								}
								else
								{
									// A cave that is breeding shows the remaining time until the
									// egg appears, then the hatch canvas.
									if (!breedingCaveIdentifier.eggSpawned)
									{
										breedingCanvas.SetActive(true);

										var speedUpButton = breedingCanvas.transform.Find("SpeedUpButton").gameObject;

										TimeSpan span = TimeSpan.FromSeconds(breedingCaveIdentifier.eggTimer);
										// eggTimer is in seconds. Example: 1800 s gives 30
										// minutes, so 15 gems.
										speedUpCost = (int) (breedingCaveIdentifier.eggTimer / 60) / 2;
										GetTextInChild(breedingCanvas, "RemainingTime").text = "Remaining Time: " +
										                                                       span.Hours + " h " +
										                                                       span.Minutes + " m";
										GetTextInChild(speedUpButton, "Text").text = speedUpCost.ToString();
									}
									else
									{
										hatchEggCanvas.SetActive(true);
									}
								}

								if (PlayerPrefs.GetInt("FirstTime") == 0)
								{
									tutorialManager.FirstBreedingCaveBreed();
								}
							}

							if (hit.transform.CompareTag("Park") && tutorialManager.canOpenPark)
							{
								parkCanvas.SetActive(true);
								parkIdentifier = hit.transform.GetComponent<ParkIdentifier>();
								GetTextInChild(parkCanvas, "SpaceText").text = "Space: " + parkIdentifier.space + " / " + parkIdentifier.maxSpace;
								var dragons = parkCanvas.transform.Find("Dragons");
								// Each park slot child is matched to the dragon whose spawnPos
								// equals its index.
								for (int i = 0; i < parkIdentifier.maxSpace; i++)
								{
									HabitatDragon habitatDragon = null;
									foreach (HabitatDragon d in parkIdentifier.allDragons)
									{
										if (d.spawnPos == i)
										{
											habitatDragon = d;
											break;
										}
									}

									var currenDragonCanvas = dragons.GetChild(i);
									if (habitatDragon != null)
									{
										currenDragonCanvas.GetChild(0).gameObject.SetActive(true);
										currenDragonCanvas.GetChild(1).gameObject.SetActive(true);
										currenDragonCanvas.GetComponent<Button>().interactable = true;
										currenDragonCanvas.GetComponent<Button>().onClick.RemoveAllListeners();
										currenDragonCanvas.GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);

										var dragon = All.dragonsPlacement.allDragonsType
											.Where(x => x.name == habitatDragon.name).ToList()[0];
										
										currenDragonCanvas.GetChild(0).GetComponent<Image>().sprite = dragon.icon;

										currenDragonCanvas.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
										currenDragonCanvas.GetChild(1).GetComponent<Button>().onClick.AddListener(All.soundsManager.PlayUIEffect);
										
										// The second child opens the dragopedia entry for this
										// dragon's type.
										currenDragonCanvas.GetChild(1).GetComponent<Button>().onClick.AddListener(()=>All.dragopediaManager.OpenDragonInformationMenu(dragon));
										
										// A growing dragon gets a shrunk icon and opens the grow
										// canvas; a grown one can be moved to a habitat.
										if (habitatDragon.remaingGrowingTime > 0)
										{
											currenDragonCanvas.GetChild(0).GetChild(0).gameObject.SetActive(false);
											currenDragonCanvas.GetChild(0)
												.GetComponent<RectTransform>().localScale = 
												new Vector2(0.75f, 0.75f);
											// Unlike the other speed-ups, this one rounds up.
											// Example: 300 s gives 5 / 2 = 2.5, which becomes 3
											// gems.
											int speedCost =
												(int) Math.Ceiling(habitatDragon.remaingGrowingTime / 60f / 2);
											// Both the cost and the span are captured when the
											// park canvas opens, so the grow canvas shows those
											// values, not the current time.
											TimeSpan span = TimeSpan.FromSeconds(habitatDragon.remaingGrowingTime);

											currenDragonCanvas.GetComponent<Button>().onClick.AddListener(() =>
											{
												growParkCanvas.SetActive(true);

												UnityAction speedUp = () => { SpeedUpDragonGrow(speedCost, habitatDragon); };
												
												// Each time this opens, the shared button's speed-up
												// listener is replaced by this dragon's.
												growParkCanvas.transform.Find("SpeedUpButton").GetComponent<Button>()
													.onClick.RemoveAllListeners();
												growParkCanvas.transform.Find("SpeedUpButton").GetComponent<Button>()
													.onClick.AddListener(speedUp);
												
												ChangeText(growParkCanvas.transform.Find("SpeedUpButton").GetChild(0).GetComponent<Text>(), speedCost.ToString());
												ChangeText(growParkCanvas.transform.Find("RemainingTime").GetComponent<Text>(), "Remaining time: " + span.Hours + "h " + span.Minutes + "m ");
											});


										}
										else
										{
											currenDragonCanvas.GetChild(0).GetChild(0).gameObject.SetActive(true);
											currenDragonCanvas.GetChild(0)
												.GetComponent<RectTransform>().localScale = Vector2.one;
											// Moving from a park passes true, so the dragon leaves
											// parkIdentifier, and the park canvas closes through
											// the next listener.
											currenDragonCanvas.GetComponent<Button>().onClick.AddListener(() => MoveDragon(habitatDragon, true));
											currenDragonCanvas.GetComponent<Button>().onClick.AddListener(() =>
											{
												parkCanvas.GetComponent<CanvasAnimator>().Close();
											});
										}
									}
									else
									{
										currenDragonCanvas.GetComponent<Button>().interactable = false;
										currenDragonCanvas.GetComponent<RectTransform>().localScale = Vector2.one;
										currenDragonCanvas.GetChild(0).gameObject.SetActive(false);
										currenDragonCanvas.GetChild(1).gameObject.SetActive(false);
									}
								}
							}

							// Decorations share one canvas; only the dragon statue shows its extra
							// child.
							if (hit.transform.CompareTag("Path") || hit.transform.CompareTag("Pine") || hit.transform.CompareTag("Rose") ||
							    hit.transform.CompareTag("Fountain") || hit.transform.CompareTag("DragonStatue") || hit.transform.CompareTag("VendingMachine") ||
							    hit.transform.CompareTag("BattleStatue") || hit.transform.CompareTag("FlowersBush"))
							{
								pathCanvas.SetActive(true);
								if (hit.transform.CompareTag("DragonStatue"))
								{
									pathCanvas.transform.Find("DragonStatue").gameObject.SetActive(true);
								}
								else
								{
									pathCanvas.transform.Find("DragonStatue").gameObject.SetActive(false);
								}
							}
						}
						else
						{
							// The building is still under construction, so the remaining time and
							// speed-up price are shown.
							remainingTimeCanvas.SetActive(true);
							var speedUpButton = remainingTimeCanvas.transform.Find("SpeedUpButton").gameObject;
							// IsABuilding.remainingTime is in minutes here. Example: 45 minutes
							// costs 45 / 2 = 22 gems by integer division.
							TimeSpan span = TimeSpan.FromMinutes(isABuildingComponent.remainingTime);
							speedUpCost = isABuildingComponent.remainingTime / 2;
							GetTextInChild(remainingTimeCanvas, "RemainingTime").text = "Remaining Time: " + span.Hours + "h " + span.Minutes + "m";
							GetTextInChild(speedUpButton, "Text").text = speedUpCost.ToString();

							// During the tutorial, opening a building under construction advances
							// the farm step.
							if (PlayerPrefs.GetInt("FirstTime") == 0)
							{
								tutorialManager.FirstMenuFarm();
							}
						}
					}
					else if (!obstacleCanvasOpened)
					{
						// These objects are not buildings and open their own canvases.
						if (hit.transform.CompareTag("EmptySlot") && PlayerPrefs.GetInt("FirstTime") != 0)
						{
							buyIslandCanvas.SetActive(true);
						}

						if (hit.transform.name == "DragonsUnionCastle_Ruin" && PlayerPrefs.GetInt("FirstTime") != 0)
						{
							rebuildDragonsUnionCastleCanvas.SetActive(true);
						}

						if (hit.transform.CompareTag("GoldenTree"))
						{
							GoldenTreeIdentifier goldenTreeIdentifier = hit.transform.GetComponent<GoldenTreeIdentifier>();
							// An empty golden tree takes the egg from the first breeding cave that
							// has one, and shows "Egg missing" if none does.
							if (goldenTreeIdentifier.egg == "" && !goldenTreeIdentifier.eggGolden)
							{
								bool noBreed = true;
								string eggName = "";
								var allBreedingCaves = FindObjectsOfType<BreedingCaveIdentifier>();
								BreedingCaveIdentifier breedingCaveWithEgg = null;
								if (allBreedingCaves.Length == 0)
								{
									noBreed = true;
								}
								else
								{
									foreach(var bc in allBreedingCaves)
									{
										if(bc.eggSpawned && bc.eggName != "")
										{
											noBreed = false;
											eggName = bc.eggName;
											breedingCaveWithEgg = bc;
											break;
										}
									}
								}
								
								if (noBreed)
								{
									floatingText.Create("Egg missing");
								}
								else
								{
									// As in HatchEgg, the cave is reset and its parents return to
									// their habitats' slots before the egg moves to the tree.
									breedingCaveWithEgg.isBreeding = false;
									breedingCaveWithEgg.eggSpawned = false;
									var allHabitats = FindObjectsOfType<HabitatIdentifier>();
									foreach (HabitatIdentifier habitat in allHabitats)
									{
										foreach (HabitatDragon dragon in habitat.allDragons)
										{
											foreach (BreedingDragon breedingDragon in breedingCaveWithEgg.allBreedingDragons)
											{
												if (dragon == breedingDragon.originalDragon)
												{
													dragon.isBreeding = false;
													foreach (AllDragon d in allDragons.allDragons)
													{
														if (d.habitatDragon == dragon)
														{
															d.dragonGameobject.transform.parent =habitat.gameObject.transform;
															d.dragonGameobject.transform.localPosition = habitat.spawnPos[dragon.spawnPos];
															d.isBreeding = false;
														}
													}
												}
											}
										}
									}
									breedingCaveWithEgg.allBreedingDragons = new List<BreedingDragon>();
									// The cave's first child is destroyed before GoldenTreeManager
									// spawns an egg with the same name at the tree.
									Destroy(breedingCaveWithEgg.transform.GetChild(0).gameObject);
									FindObjectOfType<GoldenTreeManager>().SpawnEgg(eggName, true);
									soundsManager.PlayUIEffect();
								}
							}
							else if(goldenTreeIdentifier.eggGolden && !goldenTreeIdentifier.isRoot)
							{
								// A golden egg hatches into a park; the tree becomes a root only
								// when HatchEgg finds space and returns true.
								if (HatchEgg(true, false))
								{
									goldenTreeIdentifier.isRoot = true;
									Destroy(goldenTreeIdentifier.transform.GetChild(1).gameObject);
									goldenTreeIdentifier.BecomeRoot();

									soundsManager.PlayEffect("leaf");
									Instantiate(leafFallParicles, goldenTreeIdentifier.transform.position,
										Quaternion.identity);
								}
							}
						}

						if (hit.transform.name == "SupplyDrop")
						{
							var supplyDrop = hit.transform.GetComponent<SupplyDropController>();
							if (supplyDrop.arrived)
							{
								// One weighted roll picks the reward. The first reward whose
								// inclusive min to max range holds the roll wins, so with
								// overlapping ranges the earlier entry takes precedence.
								float rand = FindObjectOfType<SupplyDropPlatformIdentifier>().CurveWeightedRandom();
								
								
								print(rand);
								foreach (Reward reward in supplyDrop.possibleRewards)
								{
									if (reward.min <= rand && reward.max >= rand)
									{
										if (reward.rewardType == RewardType.Money)
										{
											supplyDropRewardCanvas[0].SetActive(true);
											supplyDropRewardCanvas[0].transform.Find("Description").GetComponent<Text>().text = "You found \n" + (int)reward.amount + " coins!";
											MoneyManager.AddMoney((int)reward.amount);
											MoneyManager.SaveMoney();
										}

										if (reward.rewardType == RewardType.Gems)
										{
											supplyDropRewardCanvas[1].SetActive(true);
											supplyDropRewardCanvas[1].transform.Find("Description").GetComponent<Text>().text = "You found \n" + (int)reward.amount + " gems!";
											MoneyManager.AddCustomMoney("Gems", (int) reward.amount);
											MoneyManager.SaveCustomMoney("Gems");
										}
										
										if (reward.rewardType == RewardType.TimeBonus)
										{
											supplyDropRewardCanvas[2].SetActive(true);
											supplyDropRewardCanvas[2].transform.Find("Description").GetComponent<Text>().text = "You found a \ntime bonus of " + "\n" + (int)reward.amount + " minutes!";
											// Game time runs 8 times faster during the bonus. The
											// coroutine waits amount × 60 × 8 scaled seconds,
											// which at scale 8 is amount real minutes. Example: 5
											// gives 2400 scaled seconds, which is 300 real
											// seconds.
											Time.timeScale = 8;
											StartCoroutine(TimeBonusCoroutine(reward.amount));
										}

										if (reward.rewardType == RewardType.Empty)
										{
											supplyDropRewardCanvas[3].SetActive(true);
										}

										// For builder rewards, amount is an index into
										// builderDragons, not a quantity.
										if (reward.rewardType == RewardType.Builder)
										{
											var builderDragonsManager = FindObjectOfType<BuilderDragonsManager>();
											supplyDropRewardCanvas[4].SetActive(true);
											supplyDropRewardCanvas[4].transform.Find("Description").GetComponent<Text>().text =
												"You found a \n" + builderDragonsManager.builderDragons[(int) reward.amount].name
													.Replace(" Dragon", "\nDragon") + "!";
											supplyDropRewardCanvas[4].transform.Find("Image").GetComponent<Image>().sprite =
												builderDragonsManager.builderDragons[(int) reward.amount].icon;
											builderDragonsManager.SetBuilderDragon((int)reward.amount);
										}
										
										break;
									}
								}

								// The crate is removed and the platform reset, so the supply drop
								// canvas can order again.
								Destroy(hit.transform.gameObject);
								FindObjectOfType<SupplyDropPlatformIdentifier>().currentSupplyDrop = "";
								FindObjectOfType<SupplyDropPlatformIdentifier>().ordered = false;
							}
						}
						
						if (hit.transform.name == "AltarEffect")
						{
							buyResearchFacilityCanvas.SetActive(true);
						}

						if (hit.transform.name == "Merchant" && PlayerPrefs.GetInt("FirstTime") == 1)
						{
							merchantCanvas.SetActive(true);
						}

						if (hit.transform.name == "PhotonicSpawn" )
						{
							MovePhotonicDragon();
						}

						if (hit.transform.name == "ChristmasTree" && PlayerPrefs.GetInt("FirstTime") == 1)
						{
							// The tree canvas opens unless the gift number equals 5 and Santa is
							// still locked. In that case the hatch canvas opens marked as a Santa
							// egg.
							if (VelvilorEngine.Prefs.AdvancedPrefs.GetInt("GiftNumber") != 5 ||
							    VelvilorEngine.Prefs.AdvancedPrefs.GetBool("SantaUnlocked"))
							{
								christmasTreeCanvas.SetActive(true);
							}
							else
							{
								hatchEggCanvas.SetActive(true);
								isASantaEgg = true;
							}
						}
					}
				}
			}
			else
			{
				// A tap that hits nothing closes the obstacle canvas.
				obstacleCanvas.GetComponent<CanvasAnimator>().Close();
			}
		}
		
		
		// Runs after the tap check, so a touch ending this frame is judged with its count before
		// the reset.
		if (Input.touchCount > 0 && !EventSystem.current.IsPointerOverGameObject(0))
		{
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				stationary++;
			}
			else if (Input.GetTouch(0).phase == TouchPhase.Ended && !EventSystem.current.IsPointerOverGameObject(0))
			{
				stationary = 0;
			}
		}
	}
	
	/// <summary>
	/// Creates a physics-driven battle copy of a dragon type 6 units above position, applies
	/// training boosts, registers it with the battle lists and uses up its button charge. Returns
	/// the new object so callers can adjust it.
	/// </summary>
	public GameObject SpawnMultiplayerDragon(Dragon dragon, Vector3 position, bool supplyBoxDragon)
	{
		// Only the camera position is checked here, not PlayAreaManager.isInPlayArea.
		var inPlayArea = ( FindObjectOfType<Camera>().gameObject.transform.position.x==-300);
		
		
		var spawnedDragon = Instantiate(dragon.prefab);
		spawnedDragon.transform.position = new Vector3(position.x, position.y + 6, position.z);
		spawnedDragon.transform.tag = "Multiplayer";
		spawnedDragon.transform.name = dragon.identificationName;
		// Removing the Animator and DragonMover, then adding a Rigidbody with X and Z rotation
		// frozen and high angular drag, keeps the dragon upright while it falls and fights.
		Destroy(spawnedDragon.GetComponent<Animator>());
		Destroy(spawnedDragon.GetComponent<DragonMover>());
		spawnedDragon.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX;
		spawnedDragon.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezeRotationZ;
		spawnedDragon.GetComponent<Rigidbody>().angularDrag = 100;
		spawnedDragon.AddComponent<BoxCollider>();
		spawnedDragon.AddComponent<MultiplayerDragon>();
		spawnedDragon.AddComponent<AudioSource>();

		foreach (DragonBoost dragonBoost in trainingCampManager.dragonBoosts)
		{
			// Boosts whose name matches the type raise damage and health and shorten attackDelay.
			// For BuilderDragon, every entry in dragonBoosts is added to its TurretBoost.
			if (dragon.identificationName != "BuilderDragon")
			{
				if (dragonBoost.name == dragon.identificationName)
				{
					spawnedDragon.GetComponent<DragonIdentifier>().damage+=(int) dragonBoost.damage;
					spawnedDragon.GetComponent<DragonIdentifier>().maxHealth+=(int) dragonBoost.health;
					spawnedDragon.GetComponent<DragonIdentifier>().attackDelay-=dragonBoost.attackSpeed;
				}
			}
			else
			{
				var turretBoost = spawnedDragon.GetComponent<TurretBoost>();
				turretBoost.damage += (int) dragonBoost.damage;
				turretBoost.health += (int) dragonBoost.health;
			}
		}


		// In the play area, the PlayAreaManager.defenders flag marks the dragon as a defender and
		// lists it in spawnedDefenseDragons. Otherwise it joins spawnedMultiplayerDragons.
		if (inPlayArea)
		{
			spawnedDragon.GetComponent<MultiplayerDragon>().isADefenseDragon = PlayAreaManager.defenders;
			if (PlayAreaManager.defenders)
			{
				MultiplayerManager.spawnedDefenseDragons.Add(spawnedDragon.transform);
			}
		}

		if (!PlayAreaManager.defenders)
		{
			MultiplayerManager.spawnedMultiplayerDragons.Add(spawnedDragon.transform);
		}

		if (TrainingZoneManager.isInTrainingZone)
		{
			// Training zone dragons always attack, with trainingTargets as their buildings.
			spawnedDragon.GetComponent<MultiplayerDragon>().isADefenseDragon = false;
			MultiplayerManager.spawnedBuildings.AddRange(trainingTargets);
		}

		// Dragons released from a supply box skip the particles and do not use a button charge.
		if (!supplyBoxDragon)
		{
			// Particles appear at the last raycast's hit point and are destroyed after 4 seconds.
			Destroy(Instantiate(dragonSpawnParticlesPrefab, hit.point, Quaternion.identity), 4);
			if (!PlayAreaManager.isSimulating)
			{
				var selectedButton = FindObjectOfType<MultiplayerManager>().selectedButton.GetComponent<DragonButton>();
			
				if (spawnedDragon.GetComponent<DragonIdentifier>().isAMasterDragon)
				{
					// A master dragon keeps a reference to the button that spawned it as its
					// ability button.
					spawnedDragon.GetComponent<MasterDragonController>().abilityButton = selectedButton.gameObject;
				}

				// Non-negative counts are charges used up outside the play area. A count of -5 is
				// changed to -10, which clears the selection and restores the button's scale.
				if (selectedButton.count >= 0)
				{
					if (!inPlayArea)
					{
						selectedButton.count--;
						if (selectedButton.count == 0)
						{
							Destroy(selectedButton.gameObject);
							MultiplayerManager.selectedDragon = null;
						}
					}
				}
				else if (selectedButton.count == -5)
				{
					selectedButton.count = -10;
					MultiplayerManager.selectedDragon = null;
					selectedButton.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
				}
				
				if (!inPlayArea && !FindObjectOfType<MultiplayerManager>().firstTimerFinished)
				{
					FindObjectOfType<MultiplayerManager>().firstTimer = MultiplayerManager.maxSecondTimer;
					FindObjectOfType<MultiplayerManager>().firstTimerFinished = true;
				}
			}
		}

		Analytics.CustomEvent("dragonUsed",
			new Dictionary<string, object> {
				{ "Name: " , dragon.name }
			});
		
		return spawnedDragon;
	}

	private void SpawnMultiplayerSupplyDrop(Vector3 position)
	{
		// The crate is dropped from 50 units above the tapped point; outside the play area its
		// button is consumed in a single use.
		var spawnedDrop = Instantiate(supplyBoxPrefab, new Vector3(position.x, position.y + 50, position.z), Quaternion.identity);
		
		var inPlayArea = ( FindObjectOfType<Camera>().gameObject.transform.position.x==-300);
		
		if (!inPlayArea)
		{
			Destroy(FindObjectOfType<MultiplayerManager>().selectedButton);
			MultiplayerManager.selectedDragon = null;
		}
	}
	
	private void SpawnMultiplayerBattleStandard(Vector3 position)
	{
		// The banner keeps its prefab rotation, cannot rotate, and is pushed down along its own up
		// axis.
		var spawnedBanner = Instantiate(battleStandardPrefab, new Vector3(position.x, position.y + 50, position.z), battleStandardPrefab.transform.localRotation);
		spawnedBanner.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
		spawnedBanner.GetComponent<Rigidbody>().AddForce(-spawnedBanner.transform.up * 3000);

		var inPlayArea = (FindObjectOfType<Camera>().gameObject.transform.position.x == -300);
		
		if (!inPlayArea)
		{
			Destroy(FindObjectOfType<MultiplayerManager>().selectedButton);
			MultiplayerManager.selectedDragon = null;
		}
	}

	/// <summary>
	/// The warning about dragons is shown only when the last tapped object was a habitat.
	/// </summary>
	public void OnSell()
	{
		if (habitatIdentifier == null)
		{
			warningDragonsText.SetActive(false);
			return;
		}

		warningDragonsText.SetActive(true);
	}

	public void RemoveObstacle()
	{
		// The price was read from the obstacle when its canvas opened, and hit must still be that
		// obstacle.
		if (MoneyManager.HasMoney(obstacleCost))
		{
			if (!isGoldenObstacle)
			{
				// Ordinary obstacles are stored by position in the save manager; the achievement
				// unlocks when that list reaches exactly 30 entries.
				savingManager.obstaclesToDestroy.Add((SerializableVector3)hit.transform.position);
				if (savingManager.obstaclesToDestroy.Count == 30)
				{
					PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_OBSTACLE_CLEARER");
				}
			}

			Destroy(hit.transform.gameObject);
			floatingText.Create("Obstacle removed");
			soundsManager.PlayEffect("obstacle");
			MoneyManager.RemoveMoney(obstacleCost);
			MoneyManager.SaveMoney();
			if (!isGoldenObstacle)
			{
				PlayGamesManager.IncrementAchievement("ACHIEVEMENT_ID_OBSTACLE_CLEARER");
			}
			isGoldenObstacle = false;
		}
		else
		{
			floatingText.Create("Not enough coins");
		}
	}

	public void Sell()
	{
		// Starts from the building's own sell value and adds the value of each dragon inside.
		int money = isABuildingComponent.sellValue;
		bool canSell = true;

		List<HabitatDragon> dragonsToRemove = new List<HabitatDragon>();
		
		if (habitatIdentifier != null)
		{
			foreach (HabitatDragon dragon in habitatIdentifier.allDragons)
			{
				// A single breeding dragon blocks the whole sale.
				if (dragon.isBreeding)
				{
					canSell = false;
				}
				else
				{
					dragonsToRemove.Add(dragon);
				}
			}
		}

		if (canSell)
		{
			foreach (HabitatDragon dragon in dragonsToRemove)
			{
				money += dragon.sellValue;

				foreach (AllDragon d in allDragons.allDragons)
				{
					if (d.habitatDragon == dragon)
					{
						// Each dragon's AllDragon entry is removed. The loop breaks right after
						// Remove, so the list is never enumerated again after it changes.
						allDragons.allDragons.Remove(d);
						break;
					}
				}
			}

			// Destroying the building also destroys its child objects, including dragons parented
			// to it.
			Destroy(hit.transform.gameObject);
			CloseBreeding();
			MoneyManager.AddMoney(money);
			MoneyManager.SaveMoney();
			
			floatingText.Create("Building sold for " + money);
			soundsManager.PlayEffect("coin");
		}
		else
		{
			floatingText.Create("There is a dragon breeding");
		}
	}

	public void StartBreeding()
	{
		// Both breeding slots must hold a dropped dragon; otherwise "No dragon selected" is shown
		// and the choice cleared.
		if (slot1.childCount > 0)
		{
			dragonToBreed = slot1.GetChild(0).GetComponent<AllDragonDrag>().dragon;
		}

		if (slot2.childCount > 0)
		{
			secondDragonToBreed = slot2.GetChild(0).GetComponent<AllDragonDrag>().dragon;
		}

		if (dragonToBreed != null && secondDragonToBreed != null)
		{
			breedingCaveCanvas.GetComponent<CanvasAnimator>().Close();
			BreedingDragon firstBreedingDragon = new BreedingDragon();
			firstBreedingDragon.name = dragonToBreed.dragonName;
			firstBreedingDragon.originalDragon = dragonToBreed.habitatDragon;

			BreedingDragon secondBreedingDragon = new BreedingDragon();
			secondBreedingDragon.name = secondDragonToBreed.dragonName;
			secondBreedingDragon.originalDragon = secondDragonToBreed.habitatDragon;

			breedingCaveIdentifier.allBreedingDragons.Add(firstBreedingDragon);
			breedingCaveIdentifier.allBreedingDragons.Add(secondBreedingDragon);

			// The original habitats are stored on the cave before the dragons are reparented under
			// it.
			breedingCaveIdentifier.firstOriginalHabitat = dragonToBreed.dragonGameobject.transform.parent.gameObject;
			breedingCaveIdentifier.secondOriginalHabitat = secondDragonToBreed.dragonGameobject.transform.parent.gameObject;

			dragonToBreed.dragonGameobject.transform.parent = hitTransform;
			secondDragonToBreed.dragonGameobject.transform.parent = hitTransform;

			dragonToBreed.dragonGameobject.transform.localPosition = breedingCaveIdentifier.spawnPos[0];
			secondDragonToBreed.dragonGameobject.transform.localPosition = breedingCaveIdentifier.spawnPos[1];
			// The breeding flag is set on both the AllDragon entries and the HabitatDragons, since
			// menus check either one.
			foreach (AllDragon d in allDragons.allDragons)
			{
				if (d == dragonToBreed || d == secondDragonToBreed)
				{
					d.isBreeding = true;
				}
			}

			var allHabitats = FindObjectsOfType<HabitatIdentifier>();

			foreach (HabitatIdentifier habitat in allHabitats)
			{
				foreach (HabitatDragon dragon in habitat.allDragons)
				{
					if (dragon == dragonToBreed.habitatDragon || dragon == secondDragonToBreed.habitatDragon)
					{
						dragon.isBreeding = true;
					}
				}
			}

			breedingCaveIdentifier.eggTimer = 0;
			breedingCaveIdentifier.eggTime = 0;
			// Each parent adds the breeding time of the first EggType with its name, and that
			// EggType joins eggsDragons.
			foreach (BreedingDragon breedingDragon in breedingCaveIdentifier.allBreedingDragons)
			{
				foreach (EggType egg in breedingCaveIdentifier.eggsType)
				{
					if (breedingDragon.name == egg.dragonName)
					{
						breedingCaveIdentifier.eggTime += egg.breedingTime;
						breedingCaveIdentifier.eggsDragons.Add(egg);
						break;
					}
				}
			}

			// The summed time is multiplied by 30 to get seconds. Example: times 4 and 6 give 10,
			// so 300 s, and the notification is scheduled that many seconds ahead.
			breedingCaveIdentifier.eggTimer = breedingCaveIdentifier.eggTime * 30;
			breedingCaveIdentifier.transform.GetComponent<IsABuilding>().notificationIdentifier = NotificationManager.SendNotification("Breeding Cave", "Your dragons breeded and made an egg ♥", DateTime.UtcNow.AddSeconds(breedingCaveIdentifier.eggTimer));
			Analytics.CustomEvent("dragonsBreeded",
				new Dictionary<string, object> {
					{ "Dragon 1: " , firstBreedingDragon.name },
					{ "Dragon 2: " , secondBreedingDragon.name }
				});
			
			breedingCaveIdentifier.startedBreeding = true;
			breedingCaveIdentifier.isBreeding = true;
			
			PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_ARTIFICIAL_MATCHMAKING");
			PlayGamesManager.IncrementAchievement("ACHIEVEMENT_ID_BREEDING_MASTER");
			CloseBreeding();
		}
		else
		{
			floatingText.Create("No dragon selected");
			CloseBreeding();
		}
	}

	public void CloseBreeding()
	{
		dragonToBreed = null;
		secondDragonToBreed = null;
	}

	/// <summary>
	/// Uses upgradingLevel and cost computed when the hall canvas opened, and charges only after
	/// the level, unlocks and spells are applied.
	/// </summary>
	public void UpgradeHall()
	{
		if (MoneyManager.HasMoney(cost))
		{
			levelsManager.level = upgradingLevel;
			PlayerPrefs.SetInt("Level", upgradingLevel);
			levelText.text = "" + upgradingLevel;
			foreach (Level l in levelsManager.allLevels)
			{
				if (upgradingLevel == l.level)
				{
					foreach (Unlock unlock in l.whatToUnlock)
					{
						unlock.unlocked = true;
					}

					break;
				}
			}

			// Plays every firework collected in Start, with one sound per firework.
			foreach (GameObject firework in allFireworks)
			{
				firework.GetComponent<ParticleSystem>().Play();
				soundsManager.PlayEffect("firework");
			}

			FindObjectOfType<SpellsManager>().UnlockSpells();

			MoneyManager.RemoveMoney(cost);
			MoneyManager.SaveMoney();
			
			Analytics.CustomEvent("hallUpgraded");
		}
		else
		{
			floatingText.Create("Not enough coins");
		}
	}

	/// <summary>
	/// Finishes the building cached by the last tap and cancels its scheduled notification.
	/// </summary>
	public void SpeedUpBuilding()
	{
		if (MoneyManager.HasCustomMoney("Gems", speedUpCost))
		{
			isABuildingComponent.FinishedBuilding();
			isABuildingComponent.isBuilding = false;
			MoneyManager.RemoveCustomMoney("Gems", speedUpCost);
			MoneyManager.SaveCustomMoney("Gems");
			soundsManager.PlayEffect("building");
			floatingText.Create("Finished building");
			NotificationManager.CancelNotification(isABuildingComponent.notificationIdentifier);
		}
		else
		{
			floatingText.Create("Not enough gems");
		}

		// The tutorial step advances whether or not the gems were enough.
		if (PlayerPrefs.GetInt("FirstTime") == 0)
		{
			tutorialManager.FirstSpeedFarm();
		}
	}

	public void SpeedUpBreeding()
	{
		if (MoneyManager.HasCustomMoney("Gems", speedUpCost))
		{
			// Completes the breeding early through SpawnEgg on the cave from the last tap.
			breedingCaveIdentifier.SpawnEgg();
			floatingText.Create("Finished breeding");
			NotificationManager.CancelNotification(breedingCaveIdentifier.GetComponent<IsABuilding>().notificationIdentifier);
			
			MoneyManager.RemoveCustomMoney("Gems", speedUpCost);
			MoneyManager.SaveCustomMoney("Gems");
		}
		else
		{
			floatingText.Create("Not enough gems");
		}
	}

	public void SpeedUpTraining()
	{
		if (MoneyManager.HasCustomMoney("Gems", speedUpCost))
		{
			// Only the timer is zeroed; the camp then reports the training as finished, and the
			// next tap calls FinishTrain.
			trainingCampIdentifier.remainingTime = 0;
			floatingText.Create("Finished training");
			NotificationManager.CancelNotification(trainingCampIdentifier.transform.GetComponent<IsABuilding>().notificationIdentifier);
			
			MoneyManager.RemoveCustomMoney("Gems", speedUpCost);
			MoneyManager.SaveCustomMoney("Gems");
		}
		else
		{
			floatingText.Create("Not enough gems");
		}
	}
	
	public void SpeedUpResearch()
	{
		if (MoneyManager.HasCustomMoney("Gems", speedUpCost))
		{
			// Only the remaining time is zeroed; the facility itself completes the research.
			researchFacilityIdentfier.remainingTime = 0;
			floatingText.Create("Research completed");
			NotificationManager.CancelNotification(researchFacilityIdentfier.transform.GetComponent<IsABuilding>().notificationIdentifier);
			
			MoneyManager.RemoveCustomMoney("Gems", speedUpCost);
			MoneyManager.SaveCustomMoney("Gems");
		}
		else
		{
			floatingText.Create("Not enough gems");
		}
	}

	/// <summary>
	/// Charges the price captured by the park slot's lambda, not speedUpCost, then sets the dragon
	/// as fully grown.
	/// </summary>
	public void SpeedUpDragonGrow(int cost, HabitatDragon dragon)
	{
		if (MoneyManager.HasCustomMoney("Gems", cost))
		{
			dragon.remaingGrowingTime = 0;
			parkCanvas.GetComponent<CanvasAnimator>().Close();
			MoneyManager.RemoveCustomMoney("Gems", cost);
			MoneyManager.SaveCustomMoney("Gems");
			NotificationManager.CancelNotification(dragon.notificationIdentifier);
			All.soundsManager.PlayEffect("grow");
		}
		else
		{
			floatingText.Create("Not enough gems");
		}
	}

	public void HatchEggUI(bool santa)
	{
		// The argument is replaced by the static isASantaEgg flag, so that flag alone decides
		// which egg hatches.
		santa = isASantaEgg;
		if (santa)
		{
			HatchEgg(false, true);
		}
		else
		{
			isASantaEgg = false;
			HatchEgg(false, false);
		}
	}

	public void CloseEggUI()
	{
		isASantaEgg = false;
	}
	
	/// <summary>
	/// Hatches an egg into the first park with free space that is not under construction, returning
	/// false without changes if there is none. isGolden and isSanta choose a fixed type; otherwise
	/// the egg named by the cached breeding cave hatches and its parents go home.
	/// </summary>
	public bool HatchEgg(bool isGolden, bool isSanta)
	{
		var allParks = FindObjectsOfType<ParkIdentifier>();
		bool thereIsSpace = false;
		ParkIdentifier parkToSpawn = null;
		foreach (ParkIdentifier park in allParks)
		{
			var isa = park.GetComponent<IsABuilding>();
			if (park.space < park.maxSpace && !isa.isBuilding)
			{
				thereIsSpace = true;
				parkToSpawn = park;
				break;
			}
		}

		if (!thereIsSpace)
		{
			floatingText.Create("No park avaiable");
			return false;
		}
		
		if (!isGolden && !isSanta)
		{
			breedingCaveIdentifier.isBreeding = false;
			breedingCaveIdentifier.eggSpawned = false;
			var allHabitats = FindObjectsOfType<HabitatIdentifier>();
			// Parents return to their habitat's slot and lose the breeding flag on both
			// HabitatDragon and AllDragon.
			foreach (HabitatIdentifier habitat in allHabitats)
			{
				foreach (HabitatDragon dragon in habitat.allDragons)
				{
					foreach (BreedingDragon breedingDragon in breedingCaveIdentifier.allBreedingDragons)
					{
						if (dragon == breedingDragon.originalDragon)
						{
							dragon.isBreeding = false;
							foreach (AllDragon d in allDragons.allDragons)
							{
								if (d.habitatDragon == dragon)
								{
									d.dragonGameobject.transform.parent = habitat.gameObject.transform;
									d.dragonGameobject.transform.localPosition = habitat.spawnPos[dragon.spawnPos];
									d.isBreeding = false;
								}
							}
						}
					}
				}
			}
		}
		
		// The park's space is counted before the new dragon is added.
		parkToSpawn.space++;
		
		foreach (Dragon egg in dragonsPlacement.allDragonsType)
		{
			string eggToHatch = "";
			if (isGolden)
			{
				eggToHatch = "Golden Dragon";
			}else if (isSanta)
			{
				eggToHatch = "Santa Dragon";
			}
			else
			{
				eggToHatch = breedingCaveIdentifier.eggName;
			}
			if (eggToHatch == egg.name)
			{
				GameObject hatchedDragon =
					Instantiate(egg.prefab, parkToSpawn.gameObject.transform);
				// Hatchlings start at 0.75 scale and are marked as small for DragonMover.
				hatchedDragon.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
				hatchedDragon.GetComponent<DragonMover>().smallDragon = true;
				int spawnPos = 0;
				bool possiblePos = true;
				// Same lowest free slot search as a dragon move. Example: park slots 0 and 1 taken
				// gives spawnPos 2.
				for (int i = 0; i < parkToSpawn.maxSpace; i++)
				{
					foreach (HabitatDragon d in parkToSpawn.allDragons)
					{
						if (i == d.spawnPos)
						{
							possiblePos = false;
						}
					}

					if (possiblePos)
					{
						spawnPos = i;
                        break;
					}

					possiblePos = true;
				}
				hatchedDragon.transform.localPosition = parkToSpawn.spawnPos[spawnPos];
				{
					HabitatDragon newDragon = new HabitatDragon();
					newDragon.spawnPos = spawnPos;
					newDragon.name = egg.name;
					newDragon.earning = egg.moneyPerMinute;
					// Sell value is two-thirds of the price using integer division. Example: 1000
					// gives 333 × 2 = 666.
					newDragon.sellValue = (egg.cost / 3) * 2;
					// growingTime is in minutes and is stored as seconds; the notification fires
					// when that time has passed.
					newDragon.remaingGrowingTime = egg.growingTime * 60;
					newDragon.notificationIdentifier = NotificationManager.SendNotification("Park", "Your " + newDragon.name + " has grown 🧁", DateTime.UtcNow.AddSeconds(newDragon.remaingGrowingTime));
					if (newDragon.name == "Banana Dragon")
					{
						PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_APPLE_A_DAY");
					}
					parkToSpawn.allDragons.Add(newDragon);
					FindObjectOfType<DragopediaManager>().UnlockDragon(newDragon.name);
					break;
				}
			}
		}

		// Only a cave egg clears the breeding list and destroys the cave's first child.
		if (!isGolden && !isSanta)
		{
			breedingCaveIdentifier.allBreedingDragons = new List<BreedingDragon>();
		}

		if (!isGolden && !isSanta)
		{
			Destroy(breedingCaveIdentifier.transform.GetChild(0).gameObject);
		}
		
		
		// A Santa egg is hatched only once; it stores SantaUnlocked, and ChristmasManager disables
		// its egg.
		if (isSanta)
		{
			VelvilorEngine.Prefs.AdvancedPrefs.SetBool("SantaUnlocked", true);
			FindObjectOfType<ChristmasManager>().DisableEgg();
		}

		soundsManager.PlayEffect("egg");
		
		return true;
	}

	public void UpgradeFarm()
	{
		// The upgrade has a fixed price and applies to the farm cached by the last farm tap.
		if (MoneyManager.HasMoney(2880))
		{
			farmIdentifier.upgradedFarm = true;
			farmIdentifier.UpgradeFarm();
			soundsManager.PlayEffect("building");
			MoneyManager.RemoveMoney(2880);
			MoneyManager.SaveMoney();
		}
		else
		{
			floatingText.Create("Not enough coins");
		}
	}



	public void UpgradeGemsExtractor()
	{
		// The upgrade has a fixed price and applies to the extractor cached by the last tap.
		if (MoneyManager.HasMoney(22680))
		{
			gemsextractorIdentifier.upgradedGemsExtractor = true;
			gemsextractorIdentifier.UpgradeGemsExtractor();
			soundsManager.PlayEffect("building");
			MoneyManager.RemoveMoney(22680);
			MoneyManager.SaveMoney();
		}
		else
		{
			floatingText.Create("Not enough coins");
		}
	}

	/// <summary>
	/// Enters move mode for dragon. The habitat canvas is closed only when the dragon comes from a
	/// habitat, and the shop button stays hidden until StopMoving.
	/// </summary>
	public void MoveDragon(HabitatDragon dragon, bool fromAPark)
	{
		if (!fromAPark)
		{
			habitatCanvas.GetComponent<CanvasAnimator>().Close();
		}
		dragonMoveCanvas.SetActive(true);
		shopButton.SetActive(false);

		// Allowed target tags come from the last Dragon type with the same name.
		foreach (Dragon d in dragonsPlacement.allDragonsType)
		{
			if (d.name == dragon.name)
			{
				habitatsToMove = d.movingHabitats;
			}
		}
		
		floatingText.Create("Select an habitat");
		dragonToMove = dragon;
		canMoveDragon = true;
		isFromAPark = fromAPark;
	}

	/// <summary>
	/// Creates a HabitatDragon with a fixed earning and sell value that is not in any habitat or
	/// park yet; Update creates its GameObject when a target habitat is tapped.
	/// </summary>
	public void MovePhotonicDragon()
	{
		dragonMoveCanvas.SetActive(true);
		shopButton.SetActive(false);

		var photonic = new HabitatDragon();
		photonic.name = "Photonic Dragon";
		photonic.earning = 13;
		photonic.sellValue = 6200;
		
		foreach (Dragon d in dragonsPlacement.allDragonsType)
		{
			if (d.name == photonic.name)
			{
				habitatsToMove = d.movingHabitats;
			}
		}
		
		floatingText.Create("Select an habitat");
		dragonToMove = photonic;
		canMoveDragon = true;
		isFromAPark = false;
	}

	public void StopMoving()
	{
		shopButton.SetActive(true);
		dragonMoveCanvas.SetActive(false);
		// Camera panning is re-enabled when the mode ends.
		touchCamera.canMove = true;
		dragonToMove = null;
		canMoveDragon = false;
		isFromAPark = false;
	}

	public void BuyIsland()
	{
		// The island has a fixed price. The preference is saved so Start unlocks it again on load.
		if (MoneyManager.HasMoney(75000))
		{
			UnlockIsland();
			PlayerPrefs.SetInt("IslandUnlocked", 1);
			
			MoneyManager.RemoveMoney(75000);
			MoneyManager.SaveMoney();
			soundsManager.PlayEffect("coin");
			StartBuilderBridgeAnimation();
		}
		else
		{
			floatingText.Create("Not enough coins");
		}
	}

	/// <summary>
	/// The builder is handed to TouchCamera as bridgeBuilder and the orthographic size is set to 10
	/// for the animation.
	/// </summary>
	public void StartBuilderBridgeAnimation()
	{
		spawnedBuilder = Instantiate(animationBuilder);
		FindObjectOfType<TouchCamera>().bridgeBuilder = spawnedBuilder.transform;
		FindObjectOfType<Camera>().orthographicSize = 10;
	}

	/// <summary>
	/// Releases the camera from the builder, moves it to a fixed position and restores orthographic
	/// size 30 before the fireworks.
	/// </summary>
	public void EndBuilderBridgeAnimation()
	{
		FindObjectOfType<TouchCamera>().bridgeBuilder = null;
		FindObjectOfType<TouchCamera>().gameObject.transform.position = new Vector3(50, 0, 0);
		FindObjectOfType<Camera>().orthographicSize = 30;
		PlayBridgeFireworks();
		Destroy(spawnedBuilder);
	}

	public void PlayBridgeFireworks()
	{
		// Uses the "IslandFirework" tag; this local shadows the field of hall fireworks.
		var allFireworks = GameObject.FindGameObjectsWithTag("IslandFirework");
		foreach (GameObject firework in allFireworks)
		{
			firework.GetComponent<ParticleSystem>().Play();
			soundsManager.PlayEffect("firework");
		}
	}

	public void DestroyBridgeRocks()
	{
		soundsManager.PlayEffect("rock");

		GameObject bridgeRock = GameObject.Find("BridgeRock");

		// One fixed child of the bridge rock is hidden before FracturedObject explodes it with
		// force 600.
		bridgeRock.transform.GetChild(15).gameObject.SetActive(false);
		bridgeRock.GetComponent<FracturedObject>().Explode(bridgeRock.transform.position, 600);
	}

	private void UnlockIsland()
	{
		// Removes the first child of every tile under Terrain_2's first child.
		foreach (Transform tile in GameObject.Find("Terrain_2").transform.GetChild(0))
		{
			Destroy(tile.GetChild(0).gameObject);
		}

		PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_ISLAND_EXPLORER");
	}

	public void RebuildDragonsUnionCastle()
	{
		// Charges a fixed price, then the castle object plays fireworks and rebuilds itself.
		if (MoneyManager.HasMoney(10000))
		{
			MoneyManager.RemoveMoney(10000);
			MoneyManager.SaveMoney();
			PlayGamesManager.UnlockAchievement("ACHIEVEMENT_ID_CASTLE_BUILDER");
			GameObject.Find("DragonsUnionCastle_Ruin").GetComponent<DragonsUnionCastleIdentifer>().SpawnFireworks();
			GameObject.Find("DragonsUnionCastle_Ruin").GetComponent<DragonsUnionCastleIdentifer>().Rebuild();
		}
		else
		{
			floatingText.Create("Not enough coins");
		}
	}

	/// <summary>
	/// Shows only the reward child matching name, plus "Requirements" and "Unlocks", and binds the
	/// research button to that research.
	/// </summary>
	public void OpenResearch(string name)
	{
		var childCanvas = researchFacilityCanvas.transform.Find("Animator").Find("Reward");
		var selectText = researchFacilityCanvas.transform.Find("Animator").Find("ResearchButton").GetChild(0).GetComponent<Text>();
		childCanvas.gameObject.SetActive(true);
		researchFacilityCanvas.transform.Find("Animator").Find("NoSelect").gameObject.SetActive(false);
		foreach (Transform canvas in childCanvas)
		{
			if (canvas.transform.name != name && canvas.transform.name != "Requirements" && canvas.transform.name != "Unlocks")
			{
				canvas.gameObject.SetActive(false);
			}
			else
			{
				canvas.gameObject.SetActive(true);
				var selectedResearch = researchFacilityIdentfier.allResearches.Where(x => x.name == name).ToList()[0];
				// researchTime is divided by 60 to show hours. Example: 90 is shown as 1.5h.
				selectText.text = "Research" + Environment.NewLine + "t: " + selectedResearch.researchTime/60f + "h";
				selectText.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
				selectText.transform.parent.GetComponent<Button>().onClick.AddListener(() =>Research(selectedResearch));
			}
		}
	}
	
	public void Research(Research research)
	{
		// Requires every required dragon name to appear among the owned dragons' names.
		if (research.requirements.All(x => allDragons.allDragons.Select(y => y.dragonName).ToList().Contains(x)))
		{
			researchFacilityCanvas.GetComponent<CanvasAnimator>().Close();

			// For each requirement, the dragon taken by SpawnResearchParticles is removed from its
			// habitat or park, destroyed and dropped from allDragons.
			foreach (AllDragon dragon in SpawnResearchParticles(research))
			{
				if (dragon.dragonGameobject.transform.parent.GetComponent<HabitatIdentifier>() != null)
				{
					HabitatIdentifier habitat = dragon.dragonGameobject.transform.parent.GetComponent<HabitatIdentifier>();
					habitat.allDragons.Remove(dragon.habitatDragon);
					habitat.space = habitat.space - 1;
				}
				else
				{
					ParkIdentifier park = dragon.dragonGameobject.transform.parent.GetComponent<ParkIdentifier>();
					park.allDragons.Remove(dragon.habitatDragon);
					park.space = park.space - 1;
				}

				Destroy(dragon.dragonGameobject);
				allDragons.allDragons.Remove(dragon);
			}

			// onAnimation blocks taps on the facility; the facility itself clears it.
			researchFacilityIdentfier.onAnimation = true;
			
		}
		else
		{
			floatingText.Create("Requirements not fullfilled");
		}
	}

	/// <summary>
	/// For each requirement, takes the first owned dragon with that name and sends a particle from
	/// it to the facility, named "Research" followed by the research name.
	/// </summary>
	List<AllDragon> SpawnResearchParticles(Research research)
	{
		List<AllDragon> researchedNeededDragons = new List<AllDragon>();
		foreach (var requirement in research.requirements)
		{
			var dragon = allDragons.allDragons.Where(x => x.dragonName == requirement).ToList()[0];
			researchedNeededDragons.Add(dragon);
			var researchParticleInstance = Instantiate(researchParticles);
			researchParticleInstance.transform.position = dragon.dragonGameobject.transform.position;
			researchParticleInstance.transform.name = "Research" + research.name;
			researchParticleInstance.GetComponent<ResearchParticles>().startPosition =
				dragon.dragonGameobject.transform.position;
			researchParticleInstance.GetComponent<ResearchParticles>().endPosition =
				researchFacilityIdentfier.transform.position;
		}

		return researchedNeededDragons;
	}

	public void BuySupplyDrop(string supplyDrop)
	{
		// Does nothing until a supply drop platform has been tapped and cached.
		if (supplyDropPlatformIdentifier != null)
		{
			supplyDropPlatformIdentifier.BuySupplyDrops(supplyDrop, false);
		}
	}

	public void OpenSupplyDropProbabilityCanvas(string supplyDrop)
	{
		supplyDropProbabilityCanvas.SetActive(true);
		
		// Hides every probability panel, then shows only the one named supplyDrop.
		foreach (Transform d in supplyDropProbabilityCanvas.transform.Find("Drops"))
		{
			d.gameObject.SetActive(false);
		}
		
		supplyDropProbabilityCanvas.transform.Find("Drops").Find(supplyDrop).gameObject.SetActive(true);
	}

	public void SwitchSupplyDropView()
	{
		var switchButton = supplyDropCanvas.transform.Find("Animator").Find("SwitchButton").gameObject;
		
		// The view is chosen from the current button label: "Shop" switches to the shop, "Orders"
		// switches to the orders list and rebuilds it.
		if (switchButton.transform.Find("Text").GetComponent<Text>().text.Contains("Shop"))
		{
			supplyDropCanvas.transform.Find("Animator").Find("SupplyDrops").gameObject.SetActive(true);
			supplyDropCanvas.transform.Find("Animator").Find("Orders").gameObject.SetActive(false);
			switchButton.transform.Find("Text").GetComponent<Text>().text = "Orders";
		}
		else if (switchButton.transform.Find("Text").GetComponent<Text>().text.Contains("Orders"))
		{
			supplyDropCanvas.transform.Find("Animator").Find("SupplyDrops").gameObject.SetActive(false);
			supplyDropCanvas.transform.Find("Animator").Find("Orders").gameObject.SetActive(true);
			SpawnSupplyDropsButtons();
			switchButton.transform.Find("Text").GetComponent<Text>().text = "Shop";
		}
	}

	public void SpawnSupplyDropsButtons()
	{
		// The orders list is rebuilt from scratch each time.
		foreach (Transform d in supplyDropCanvas.transform.Find("Animator").Find("Orders").GetChild(0))
		{
			Destroy(d.gameObject);
		}
		foreach (SupplyDrop supplyDrop in supplyDropPlatformIdentifier.allSupplyDrops)
		{
			int counter = 0;
			// Counts how many orders of this type are in the inventory; types with no orders get
			// no button.
			foreach (var sd in supplyDropPlatformIdentifier.inventorySupplyDrops)
			{
				if (sd.name == supplyDrop.name)
				{
					counter++;
				}
			}
			
			if (counter > 0)
			{
				GameObject prefab = null;

				// Clones the shop button whose name contains the type name with spaces removed.
				foreach (Transform d in supplyDropCanvas.transform.Find("Animator").Find("SupplyDrops").GetChild(0))
				{
					if (d.name.Contains(supplyDrop.name.Replace(" ", "")))
					{
						prefab = d.gameObject;
						break;
					}
				}

				GameObject button = Instantiate(prefab, supplyDropCanvas.transform.Find("Animator").Find("Orders").GetChild(0));
				button.transform.Find("Text").GetComponent<Text>().text = "x" + counter;
				Destroy(button.transform.Find("Info").gameObject);
				// The clone's first persistent listener is switched off, and the button gets a
				// listener that spawns this drop.
				button.GetComponent<Button>().onClick.SetPersistentListenerState(0, UnityEventCallState.Off);
				button.GetComponent<Button>().onClick.AddListener(()=>supplyDropPlatformIdentifier.SpawnSupplyDrop(supplyDrop.name));
				button.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
			}
		}
	}

	/// <summary>
	/// The wait uses scaled time, so at timescale 8 it lasts time real minutes before timescale
	/// returns to 1.
	/// </summary>
	IEnumerator TimeBonusCoroutine(float time)
	{
		yield return  new WaitForSeconds(time * 60 * 8);
		Time.timeScale = 1;
	}

	public void CanOpenObstacleCanvas()
	{
		// Hooked in Start to every close and confirm button, so closing any menu lets obstacles
		// open their canvas again.
		notObstacleCanvas = false;
	}

	public void ChangeHabitatButton(Button habitatButton)
	{
		// Tells DragonSelling which habitat slot button started the sale.
		FindObjectOfType<DragonSelling>().habitatButton = habitatButton;
	}

	private Text GetTextInChild(GameObject parent, string textName)
	{
		// Transform.Find here searches only the named direct child or a slash path, not deeper
		// descendants.
		return parent.transform.Find(textName).GetComponent<Text>();
	}

	/// <summary>
	/// Used by the park slot lambdas to set the grow canvas texts when the slot is clicked.
	/// </summary>
	private void ChangeText(Text text, string newText)
	{
		text.text = newText;
	}
}
