/*
 * Shows a frame-rate counter on screen, averaged over windows of at least half a second of real
 * time.
 */
using UnityEngine;

public class FPS : MonoBehaviour {
    float lastInterval;
    float updateInterval = 0.5f;

    float frames;
    float fps;

    GUIStyle style = new GUIStyle();

    void Start() {
        style.normal.textColor = Color.green;
        style.fontSize = 18;
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void OnGUI() {
        GUI.Label(new Rect(5, 5, 100, 50), string.Format("FPS:{0}", fps), style);
    }

    void Update() {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval) {
            // For example, 30 frames over 0.5 s gives 60; using real time keeps the reading
            // independent of Time.timeScale.
            fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
        }
    }
}
