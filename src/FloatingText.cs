/*
 * Shows a short message by setting the text and firing the Spawned trigger. A new message is
 * ignored, not queued, while the animator's base layer is in the Float state.
 */
using UnityEngine;
using UnityEngine.UI;
public class FloatingText : MonoBehaviour
{
    public GameObject floatingText;
    Animator textAnimator;
    Text textText;
    // Start is called before the first frame update
    void Start()
    {
        textAnimator = floatingText.GetComponent<Animator>();
        textText = floatingText.GetComponent<Text>();
    }
    public void Create(string text)
    {
        if(textAnimator.GetCurrentAnimatorStateInfo(0).IsName("Float")==false)
        {
            textText.text = text;
            textAnimator.SetTrigger("Spawned");
        }
    }
}
