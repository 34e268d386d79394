using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a world-space bar facing the camera, its fill and colour tracking the current/max health
/// ratio.
/// </summary>
public class HealthBarController : MonoBehaviour
{
    DragonIdentifier identifier;
    GameObject healthBarCanvas;
    Image healthBar;

    Camera mainCamera;
    Vector3 direction;

    void Start ()
    {
        identifier = GetComponent<DragonIdentifier>();

        healthBarCanvas = transform.Find("HealthBar").gameObject;
        healthBar = healthBarCanvas.transform.GetChild(0).GetComponent<Image>();
        healthBar.gameObject.SetActive(false);

        mainCamera = Camera.main;
        // Calculate the view direction once for all health bar (its the near plane of the camera rotated towards -Z by 90 degrees since this is the horizontal rotation of the canvas as it's fixed in world space)
        direction = GeometryUtility.CalculateFrustumPlanes(mainCamera)[4].normal;

        // Bar sits half the collider height above the pivot, less 0.5: a 4-unit-tall collider
        // gives y = 1.5.
        healthBar.transform.localPosition = new Vector3(0, transform.GetComponent<Collider>().bounds.size.y / 2 - 0.5f, 0);
    }

    private void Update()
    {
        healthBar.transform.rotation = Quaternion.LookRotation(direction);
        healthBar.fillAmount = identifier.currentHealth / identifier.maxHealth;

        // Image clamps fillAmount to 0..1, so health above max also reads as full and hides the
        // bar.
        if(healthBar.fillAmount == 1)
        {
            healthBar.gameObject.SetActive(false);
        }
        else
        {
            healthBar.gameObject.SetActive(true);
        }

        // Above 70% is green, above 40% orange, otherwise red: 50 of 100 shows orange.
        if (identifier.currentHealth / identifier.maxHealth > 0.7)
        {
            healthBar.color = Color.green;
        }
        else if(identifier.currentHealth / identifier.maxHealth > 0.4)
        {
            healthBar.color = new Color(1f, 127f / 255f, 0f);
        }
        else
        {
            healthBar.color = Color.red;
        }
    }
}
