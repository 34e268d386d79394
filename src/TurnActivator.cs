/*
 * Unless isBack is set, swaps this UI element with a back object in sibling order and toggles a
 * back button. Activate gives back this element's sibling index, and Deactivate takes back's
 * index. ActivateButton enables the Button, clears the EventSystem selection and hides back. It
 * also resets every Animator trigger and hides back again after 0.02 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TurnActivator : MonoBehaviour
{
    public GameObject back;
    public GameObject backButton;
    public bool isBack;

    public void Activate()
    {
        if (!isBack)
        {
            try
            {
                // Any exception here, e.g. from an unassigned back or backButton, is caught and
                // ignored.
                back.transform.SetSiblingIndex(transform.GetSiblingIndex());
                backButton.SetActive(true);
            }
            catch (System.Exception) { }
        }
    }

    public void Deactivate()
    {
        if (!isBack)
        {
            try
            {
                transform.SetSiblingIndex(back.transform.GetSiblingIndex());
                backButton.SetActive(false);
            }
            catch (System.Exception) { }
        }
    }

    public void ActivateButton()
    {
        if (!isBack)
        {
            GetComponent<Button>().enabled = true;
            EventSystem.current.SetSelectedGameObject(null);
            back.SetActive(false);

            // Resetting every trigger leaves none pending to start a later transition.
            foreach (AnimatorControllerParameter parameter in GetComponent<Animator>().parameters)
            {
                GetComponent<Animator>().ResetTrigger(parameter.name);
            }

            StartCoroutine(DeactiveBackCoroutine());
        }
    }

    IEnumerator DeactiveBackCoroutine()
    {
        yield return new WaitForSeconds(0.02f);
        back.SetActive(false);
    }
}
