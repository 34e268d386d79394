/*
 * Keeps a dragon's shield bar facing along the camera and filled to the shield's remaining
 * fraction, hiding it while the shield is full. It expects a "ShieldBar" child whose first child
 * holds the Image, which SpellEffect creates before adding this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShieldBarController : MonoBehaviour
{
    MultiplayerDragon multiplayerDragon;

    GameObject shieldBarCanvas;
    Image shieldBar;

    Camera mainCamera;
    Vector3 direction;

    void Start()
    {
        multiplayerDragon = GetComponent<MultiplayerDragon>();

        shieldBarCanvas = transform.Find("ShieldBar").gameObject;
        shieldBar = shieldBarCanvas.transform.GetChild(0).GetComponent<Image>();

        shieldBar.color = new Color(0, 191 / 255f, 1);

        shieldBar.gameObject.SetActive(false);

        mainCamera = Camera.main;
        // Plane 4 is the near plane, whose normal points along the view direction, so LookRotation
        // makes the bar face the same way as the camera. It is computed once, so later camera
        // turns are not followed.
        direction = GeometryUtility.CalculateFrustumPlanes(mainCamera)[4].normal;

        shieldBar.transform.localPosition = new Vector3(0, GetComponent<Collider>().bounds.size.y / 2 + 0.25f, 0);
    }

    void Update()
    {
        shieldBar.transform.rotation = Quaternion.LookRotation(direction);

        // e.g. 30 of 60 shield health gives 0.5, and the bar is shown.
        shieldBar.fillAmount = multiplayerDragon.shieldHealth / multiplayerDragon.shieldMaxHealth;

        if (shieldBar.fillAmount == 1)
        {
            shieldBar.gameObject.SetActive(false);
        }
        else
        {
            shieldBar.gameObject.SetActive(true);
        }
    }
}
