// The scene that the Unity player would load: built by the host from the game's own components, one file per area.
// Roots are kept inactive while they are built, so that every inspector value is in place before Awake, as in Unity.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene
{
    static readonly List<KeyValuePair<GameObject, bool>> roots = new List<KeyValuePair<GameObject, bool>>();

    /// <summary>The shop's building prefabs by identificationName (made by the town area, configured by the others).</summary>
    public static readonly Dictionary<string, GameObject> buildingPrefabs = new Dictionary<string, GameObject>();

    public static void Build()
    {
        BuildManagers();
        BuildTown();
        BuildDragons();
        BuildProduction();
        BuildBattle();
        BuildOnline();
        BuildShop();
        foreach (var root in roots) root.Key.SetActive(root.Value);
    }

    // The areas, one file each (partial: an area not written yet adds nothing).
    static partial void BuildTown();
    static partial void BuildDragons();
    static partial void BuildProduction();
    static partial void BuildBattle();
    static partial void BuildOnline();
    static partial void BuildShop();

    /// <summary>A scene object; a root is held inactive until the whole scene is built.</summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        Place(go, parent, active);
        return go;
    }

    /// <summary>A UI object (RectTransform).</summary>
    public static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        Place(go, parent, active);
        return go;
    }

    /// <summary>A dragon's button prefab (spawn, donation, training): its image, the dragon's picture and a text.</summary>
    static GameObject DragonButtonPrefab(string name)
    {
        var prefab = Engine.Prefab(name);
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>();
        Ui("Image", prefab.transform).AddComponent<Image>();
        Label("Text", prefab.transform);
        return prefab;
    }

    static void Place(GameObject go, Transform parent, bool active)
    {
        if (parent == null)
        {
            roots.Add(new KeyValuePair<GameObject, bool>(go, active));
            go.SetActive(false);
        }
        else
        {
            go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
        }
    }

    public static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        var label = Ui(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Button Btn(string name, Transform parent, UnityAction onClick = null, bool active = true)
    {
        var button = Ui(name, parent, active).AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A placeholder sprite with that name.</summary>
    public static Sprite Icon(string name)
    {
        var sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    /// <summary>A canvas that CanvasAnimator opens and closes: child 0 the backdrop (<paramref name="first"/>), child 1
    /// "Animator", the animated container; later children move into it while it is open.</summary>
    public static GameObject AnimatedCanvas(string name, Transform parent = null, string first = "AntiInteract")
    {
        var go = Ui(name, parent ?? canvas, false);
        Ui(first, go.transform);
        Ui("Animator", go.transform).AddComponent<Animator>();
        go.AddComponent<CanvasAnimator>();
        return go;
    }

    /// <summary>A close button (under parent, or the canvas): the animated close where the canvas has a CanvasAnimator.</summary>
    public static Button CloseButton(GameObject canvasObject, Transform parent = null)
    {
        return Btn("CloseButton", parent ?? canvasObject.transform, () =>
        {
            var animator = canvasObject.GetComponent<CanvasAnimator>();
            if (animator != null) animator.Close();
            else canvasObject.SetActive(false);
        });
    }
}
