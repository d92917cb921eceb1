/*
 * Shows a single tooltip text on a canvas, then after the given delay fires the animator's "hide"
 * trigger and deactivates the tooltip two seconds later. One instance is found lazily and shared
 * by all the static calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ToolTipBehaviour : MonoBehaviour
{

    private static ToolTipBehaviour Instance
    {
        get
        {
            // Looks in "mainCanvas" first and falls back to "Canvas"; the true argument lets it
            // find a tooltip that is inactive.
            if(_instance == null)
            {
                GameObject obj = GameObject.Find("mainCanvas");
                if(obj == null)
                    obj = GameObject.Find("Canvas");

                _instance = obj.GetComponentInChildren<ToolTipBehaviour>(true);
            }
            return _instance;
        }
    }
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Animator _animator;

    private static ToolTipBehaviour _instance;

    public static void Show(string text, float time)
    {
        // Deactivating first stops any coroutines already running on this object, so an earlier
        // countdown does not hide the new text.
        if (Instance.gameObject.activeInHierarchy)
            Instance.gameObject.SetActive(false);
        
        Instance._text.text = text;
        Instance.gameObject.SetActive(true);
        Instance.StartCoroutine(_instance.Countdown(time));
    }

    IEnumerator Countdown(float time)
    {
        yield return new WaitForSeconds(time);
        Hide();
    }

    public static void Hide()
    {
        // An inactive tooltip is already hidden and can run no coroutine.
        if (!Instance.gameObject.activeInHierarchy)
            return;
        Instance._animator.SetTrigger("hide");
        Instance.StartCoroutine(_instance.HideCountdown());
    }

    IEnumerator HideCountdown()
    {
        yield return new WaitForSeconds(2);
        Instance.gameObject.SetActive(false);
    }
}
