/*
 * Holds a Pile reference that can be set on a GameObject in the editor.
 */
using UnityEngine;

public class PileInfoDebug : MonoBehaviour
{
    public Pile pileScript;
}
