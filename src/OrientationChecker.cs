/*
 * Polls the screen every CheckDelay seconds from a coroutine started in Start, raising
 * OnResolutionChange when the size changes and OnOrientationChange when the device orientation
 * changes. Each pass also sets the screen orientation to match the device, ignoring face-up,
 * face-down and unknown readings. After an orientation change it waits one delay, then asks the
 * game and animation scripts to lay themselves out again.
 */
using UnityEngine;
using System.Collections;

public class OrientationChecker : MonoBehaviour
{
    private static Vector2 resolution;
    private static DeviceOrientation orientation;
    public static float CheckDelay = 0.5f;

    /// <summary>
    /// Static, so OnDestroy ends the loop and the next instance's Start turns it back on.
    /// </summary>
    private static bool isAlive = true;

    public static event System.Action<Vector2> OnResolutionChange;
    public static event System.Action<DeviceOrientation, bool> OnOrientationChange;

    public GameScript gameScript;
    public animationScript animationScript;

    private void Start()
    {
        isAlive = true;
        StartCoroutine(CheckForChange());
    }

    private System.Collections.IEnumerator CheckForChange()
    {
        // These first readings are only baselines; no event fires for them.
        resolution = new Vector2(Screen.width, Screen.height);
        orientation = Input.deviceOrientation;

        while (isAlive)
        {
            // Check for a Resolution Change
            if (resolution.x != Screen.width || resolution.y != Screen.height)
            {
                resolution = new Vector2(Screen.width, Screen.height);
                if (OnResolutionChange != null) OnResolutionChange(resolution);
            }

            // Check for an Orientation Change
            switch (Input.deviceOrientation)
            {
                case DeviceOrientation.LandscapeLeft:
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                    break;
                case DeviceOrientation.LandscapeRight:
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                    break;
                case DeviceOrientation.Portrait:
                    Screen.orientation = ScreenOrientation.Portrait;
                    break;
                case DeviceOrientation.PortraitUpsideDown:
                    Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                    break;
                case DeviceOrientation.Unknown:
                    break;
            }
            // The event and relayout run once per change; with the default 0.5 s the relayout
            // follows the event by 0.5 s, and another 0.5 s passes before the next check.
            if (orientation != Input.deviceOrientation)
            {
                orientation = Input.deviceOrientation;
                if (OnOrientationChange != null) OnOrientationChange(orientation, false);
                Debug.Log("orientation changed to: " + orientation + ", event fired");
                yield return new WaitForSeconds(CheckDelay);
                if (gameScript != null)
                    gameScript.CalculatePositions(orientation, false);
                if (animationScript != null)
                    animationScript.AdjustView(orientation, false);
            }

            yield return new WaitForSeconds(CheckDelay);
        }
    }

    void OnDestroy()
    {
        isAlive = false;
    }
}
