/*
 * Stand-in for the Unity player on a phone: starts the app in the menu scene and turns typed
 * commands into touches, keys, device turns and frames of 1/60 s. "show" prints the scene: its
 * state, texts, controls, the open message box or tooltip and every pile with its cards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AppodealAds.Unity.Android;
using UnityEngine;
using UnityEngine.UI;

public class Player
{
    readonly TextWriter output;

    public Player(GameScript.Game app, int seed, string prefsFile, int width, int height, TextWriter output)
    {
        this.output = output;
        Engine.Reset(prefsFile, width, height, seed);
        Engine.LogHandler = message => output.WriteLine("log: " + message);
        Scenes.Register(app);
        Engine.LoadScene("menu");
        Engine.Frame();
    }

    public bool Quit { get { return Engine.QuitRequested; } }

    /// <summary>Runs one command line: tap, drag, key, wait, orient, show or quit.</summary>
    public void Run(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0] + "/" + words.Length)
        {
            case "tap/2": Tap(words[1]); break;
            case "drag/3": Drag(words[1], words[2]); break;
            case "key/2" when words[1] == "escape":
                Engine.PressKey(KeyCode.Escape);
                Frames(2);
                break;
            case "wait/2": Frames((int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) * 60)); break;
            case "orient/2" when words[1] == "portrait" || words[1] == "landscape":
                Engine.SetDeviceOrientation(words[1] == "portrait" ? DeviceOrientation.Portrait : DeviceOrientation.LandscapeLeft);
                Frames(1);
                break;
            case "show/1": Show(); break;
            case "quit/1": Application.Quit(); break;
            default: output.WriteLine("commands: tap TARGET | drag TARGET TARGET | key escape | wait SECONDS | orient portrait|landscape | show | quit"); break;
        }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
    }

    void Tap(string target)
    {
        GameObject control = target.Contains(":") ? null : Engine.LiveObjects.FirstOrDefault(go => go.name == target && go.activeInHierarchy
            && (go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null));
        if (control != null)
        {
            Button button = control.GetComponent<Button>();
            Toggle toggle = control.GetComponent<Toggle>();
            try
            {
                if (button != null && !button.interactable) output.WriteLine(target + " is greyed out");
                else if (button != null) button.onClick.Invoke();
                else toggle.isOn = toggle.group != null || !toggle.isOn;
            }
            catch (Exception e) { Engine.LogException(e); }
            Frames(2);
            return;
        }
        Vector3? point = Point(target);
        if (point == null) return;
        Vector3 screen = Camera.main.WorldToScreenPoint(point.Value);
        Engine.SetMouse(screen, true);
        Frames(1);
        Engine.SetMouse(screen, false);
        Frames(2);
    }

    void Drag(string from, string to)
    {
        Vector3? start = Point(from), end = Point(to);
        if (start == null || end == null) return;
        Vector3 a = Camera.main.WorldToScreenPoint(start.Value), b = Camera.main.WorldToScreenPoint(end.Value);
        for (int i = 0; i <= 10; i++)
        {
            Engine.SetMouse(a + (b - a) * (i / 10f), true);
            Frames(1);
        }
        Engine.SetMouse(b, false);
        Frames(2);
    }

    /// <summary>
    /// A point of the object that a finger can touch: the first one, from its top edge down, where
    /// the camera's ray meets the object itself; else the middle of its top edge.
    /// </summary>
    Vector3? Point(string target)
    {
        GameObject go = Find(target);
        if (go == null)
        {
            output.WriteLine("no such target: " + target);
            return null;
        }
        Bounds b = new Bounds(go.transform.position, go.transform.lossyScale);
        Camera cam = Camera.main;
        for (int row = 0; row < 20; row++)
            for (int column = 0; column < 5; column++)
            {
                var p = new Vector3(b.min.x + b.size.x * (0.5f + (column % 2 == 0 ? column : -column - 1) * 0.1f), b.max.y - b.size.y * (0.02f + row * 0.05f), 0);
                RaycastHit hit;
                if (Physics.Raycast(cam.ScreenPointToRay(cam.WorldToScreenPoint(p)), out hit, float.PositiveInfinity) && hit.collider.gameObject == go)
                    return p;
            }
        return new Vector3(b.center.x, b.max.y - b.size.y * 0.02f, 0);
    }

    /// <summary>An object by name, or a card as PILENAME:N (N from 0 at the bottom, or top).</summary>
    static GameObject Find(string target)
    {
        string[] parts = target.Split(':');
        if (parts.Length == 1)
            return Engine.LiveObjects.FirstOrDefault(go => go.name == target && go.activeInHierarchy);
        Pile pile = Piles().FirstOrDefault(p => p.getPileName() == parts[0]);
        if (pile == null || pile.count() == 0) return null;
        int index;
        if (parts[1] == "top") index = pile.count() - 1;
        else if (!int.TryParse(parts[1], out index) || index < 0 || index >= pile.count()) return null;
        return pile.getCardList()[index].gameobject;
    }

    static IEnumerable<Pile> Piles()
    {
        return Engine.LiveObjects.Select(go => go.GetComponent<PileInfoDebug>()).Where(p => p != null).Select(p => p.pileScript);
    }

    void Show()
    {
        var lines = new List<string>();
        bool game = Engine.ActiveScene == "game";
        lines.Add("scene: " + Engine.ActiveScene + (game ? ", " + GameScript.game : ", app " + Initiation.game)
            + string.Format(CultureInfo.InvariantCulture, ", time {0:F2} s, screen {1}x{2}", Time.time, Screen.width, Screen.height));
        if (game)
            lines.Add("state: " + GameScript.gameState + ", move " + GameScript.moveNumber + ", table colour " +
                GameObject.Find("pauseTable").GetComponent<Renderer>().material.color + ", skin " + SkinsManager.skin
                + string.Format(CultureInfo.InvariantCulture, ", bottom bar at y {0:F2}", GameObject.Find("ObjectsToReposition").transform.position.y));
        else
            lines.Add("logo: " + GameObject.Find("mainCanvas").transform.Find("Main/logo").GetComponent<Image>().sprite.name +
                ", background colour " + GameObject.Find("mainCanvas").transform.Find("Main/background").GetComponent<Image>().color);
        GameObject music = GameObject.Find("BackgroundMusic(Clone)");
        AudioSource musicSource = music == null ? null : music.GetComponent<AudioSource>();
        AudioSource effects = GameObject.Find("SoundManager").GetComponent<AudioSource>();
        lines.Add("banner: " + (AndroidAppodealClient.bannerVisible ? "shown" : "hidden")
            + ", music: " + (musicSource != null && musicSource.isPlaying ? string.Format(CultureInfo.InvariantCulture, "playing at {0:F2}", musicSource.volume) : "stopped")
            + ", sound: " + (effects.isPlaying ? effects.clip.name : "none"));
        foreach (string label in Engine.GuiLabels) lines.Add("gui: " + label);

        MessageBoxBehaviour box = MessageBoxBehaviour.Instance;
        if (box != null && box.IsOpened())
            lines.Add("message box: \"" + box.MessageBox.transform.Find("background/Text").GetComponent<Text>().text + "\" " +
                string.Join(" ", box.MessageBox.GetComponentsInChildren<Button>().Select(b => "[" + b.name + "]")));
        foreach (ToolTipBehaviour tip in Active<ToolTipBehaviour>())
            lines.Add("tooltip: \"" + tip.GetComponentInChildren<Text>().text + "\"");

        lines.Add("texts:");
        foreach (Text text in Active<Text>().Where(t => t.text != "" && Path(t.transform).IndexOf("MessageBox/") < 0 && Path(t.transform).IndexOf("ToolTip/") < 0))
            lines.Add("  " + Path(text.transform) + ": " + text.text.Replace("\n", " "));
        lines.Add("buttons: " + string.Join(", ", Active<Button>().Select(b => b.name + (b.interactable ? "" : " (greyed)"))));
        Toggle[] toggles = Active<Toggle>().ToArray();
        if (toggles.Length > 0)
            lines.Add("toggles: " + string.Join(", ", toggles.Select(t => t.name + (t.isOn ? " on" : " off")
                + (t.transform.Find("lock") != null && t.transform.Find("lock").gameObject.activeSelf ? " (locked)" : ""))));
        if (Piles().Any()) lines.Add("piles:");
        foreach (Pile pile in Piles())
            lines.Add("  " + pile.getPileName() + (pile.gameobject.activeInHierarchy ? "" : " (off)") + ": " + string.Join(" ", pile.getCardList().Select(Label)));
        foreach (string line in lines) output.WriteLine(line);
    }

    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    static IEnumerable<T> Active<T>() where T : Component
    {
        return Engine.LiveObjects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).Where(c => c != null);
    }

    /// <summary>Rank and suit, as "10h"; a face-down card in brackets, a selected one with a star.</summary>
    static string Label(Card card)
    {
        string rank = card.hasRang == Card.Rang.Ace ? "A" : card.hasRang > Card.Rang.Ten ? card.hasRang.ToString().Substring(0, 1) : ((int)card.hasRang).ToString();
        string text = rank + "dhsc?"[(int)card.hasSuit];
        if (card.gameobject.GetComponent<Renderer>().material.color == Color.yellow) text += "*";
        return card.isVisible() ? text : "(" + text + ")";
    }
}
