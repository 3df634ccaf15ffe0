// The engine's part: builds level0 as its scene would hold it, plays the animator controller's
// events, and runs one session as a player would, printing what the game shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

var hero = Level0.Build();
var ui = UiController.ui_transform;
var canvas = ui.GetComponent<UiController>();
var camera = Camera.main;
// shown reads activeSelf of a canvas child found through Transform.Find, which finds inactive
// nodes too; x uses GameObject.Find, which skips inactive and destroyed objects, so its name must
// be active or the call throws.
Func<string, bool> shown = node => ui.Find(node).gameObject.activeSelf;
Func<string, float> x = name => GameObject.Find(name).transform.position.x;
Console.WriteLine($"canvas matchWidthOrHeight: {ui.GetComponent<CanvasScaler>().matchWidthOrHeight}");
Console.WriteLine($"before the intro ends: state {PlayerRole.state}, language {shown("language")}, story {shown("story")}");
// 30 frames; the Animate call after the first one sends the hero's new animator its intro event,
// _state1(1).
Level0.Run(0.5f);
Console.WriteLine($"intro over: state {PlayerRole.state}, long_press {shown("long_press")}, open_back {shown("open_back")}, language {shown("language")}, story {shown("story")}");
canvas.CheckToggleIsTrue(false);
Console.WriteLine($"language toggle off: 语言 = {PlayerPrefs.GetInt("语言")}");

canvas.long_down();
float passerby = x("passerby"), layer = x("layer2");
Level0.Run(1);
Console.WriteLine($"long press: state {PlayerRole.state}, layer2 x {layer:0.00} -> {x("layer2"):0.00}, passer-by x {passerby:0.00} -> {x("passerby"):0.00}, "
    + $"scenery {string.Join(" ", GameObject.Find("spawner").transform.Cast<Transform>().Select(t => t.name + " x " + t.position.x.ToString("0.00")))}");
Level0.Run(30, () => PlayerRole.state == 3);
Console.WriteLine($"the passer-by reaches the hero: state {PlayerRole.state}");
Level0.Run(0.1f);
// Engine.Click makes GetMouseButtonDown(0) true in the first of the next six frames only, so each
// pass prints one line and delivers one click.
while (PlayerRole.state == 3)
{
    Console.WriteLine($"  {ui.Find("name").GetComponent<Text>().text}: {ui.Find("say").GetComponent<Text>().text} (camera {camera.transform.position}, size {camera.orthographicSize})");
    Engine.Click(new Vector3(960, 100, 0));
    Level0.Run(0.1f);
}
Console.WriteLine($"talk over: state {PlayerRole.state}, say shown {shown("say")}, camera {camera.transform.position}, size {camera.orthographicSize}");

canvas.long_down();
Level0.Run(1);
Console.WriteLine($"long press again: state {PlayerRole.state}, layer2 x {x("layer2"):0.00}");
canvas.long_up();
Level0.Run(0.5f);
Console.WriteLine($"long_up: state {PlayerRole.state}, layer2 x {x("layer2"):0.00}");

// Kept as a reference because GameObject.Find stops returning the item once it has faded out of
// the scene, and after open_back makes the same-named icon under back/group active it would return
// the icon, which was created first.
var item = GameObject.Find("flower");
// With the camera at (0, 0) and size 3.6, half the width is 3.6 * 1920 / 1080 = 6.4, so x = (2 *
// 1110 / 1920 - 1) * 6.4 = 1 and y = 0: inside the item's 1x1 box.
Engine.Click(new Vector3(1110, 540, 0)); // where the item stands on screen
Level0.Run(0.5f);
Console.WriteLine($"click on the item: icon in back/group {ui.Find("back/group/flower").gameObject.activeSelf}, saved {PlayerPrefs.GetInt("flower")}, item alpha {item.GetComponent<SpriteRenderer>().color.a:0.00}");
Level0.Run(1.5f);
Console.WriteLine($"1.5 s later: item in the scene {item.activeInHierarchy}");
canvas.open_back("back");
Console.WriteLine($"open_back: back {shown("back")}");
canvas.close_back("back");
Console.WriteLine($"close_back: back {shown("back")}");
canvas.ShowWaitDevelopment();
Console.WriteLine($"ShowWaitDevelopment: wait_deve {shown("wait_deve")}");
Level0.Run(1.6f);
Console.WriteLine($"1.6 s later: wait_deve {shown("wait_deve")}");

canvas.long_down();
Level0.Run(30, () => PlayerRole._end);
Console.WriteLine($"long press: the exit reaches the hero at x {hero.transform.position.x:0.00}, _end {PlayerRole._end}");
// LoadScene destroys every object, yet hero.transform still reads, because that property goes to
// the component list directly while GetComponent would throw on a destroyed object.
Level0.Run(30, () => SceneManager.GetActiveScene().name != "level0");
Console.WriteLine($"the hero walks out at x {hero.transform.position.x:0.00}: scene {SceneManager.GetActiveScene().name}, _end {PlayerRole._end}, ads shown {Advertisement.shown}");

public static class Level0
{
    // The events that the hero's animation clips send after each trigger.
    static readonly Dictionary<string, (string, int)> events = new Dictionary<string, (string, int)>
    {
        // Key is the trigger name passed to SetTrigger, value the message and argument sent to the
        // hero; a trigger missing here makes Animate throw KeyNotFoundException.
        ["Turn_r"] = ("_state2", 2), ["Turn"] = ("_state1", 1), ["say"] = ("_state3", 3), ["say_w"] = ("_state1", 1)
    };
    /// <summary>
    /// The animator that already got its intro event; each Build makes a new hero and animator, so
    /// each gets _state1(1) once.
    /// </summary>
    static Animator intro;

    /// <summary>
    /// LoadScene first clears every object, pending Invoke and coroutine, so Build can be called
    /// again for a fresh level0; AddComponent runs Awake at once, so the canvas children and the
    /// hero's Animator, AudioSource and Collider exist before UiController and PlayerRole wake.
    /// </summary>
    public static GameObject Build()
    {
        SceneManager.LoadScene("level0");
        var camera = Make("Main Camera", null, 0, 0, "MainCamera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = 3.6f;
        camera.AddComponent<AudioSource>();
        var canvas = Make("Canvas", null);
        canvas.AddComponent<CanvasScaler>();
        foreach (var name in new[] { "language", "story", "long_press", "open_back", "back", "wait_deve", "name", "say" })
        {
            var node = Make(name, canvas.transform);
            node.SetActive(name == "language" || name == "story");
            if (name == "name" || name == "say")
                node.AddComponent<Text>();
        }
        Make("flower", Make("group", canvas.transform.Find("back")).transform).SetActive(false);
        canvas.AddComponent<UiController>();

        var hero = Make("hero", null, -2.2f, -1.6f, "role");
        hero.AddComponent<Animator>();
        hero.AddComponent<AudioSource>();
        hero.AddComponent<Collider>();
        // _scene is assigned after AddComponent has returned, so it is still unset while
        // PlayerRole's Awake runs.
        hero.AddComponent<PlayerRole>()._scene = "level1";
        for (int i = 1; i <= 3; i++)
            Make("layer" + i, null).AddComponent<s_move>().layer = i;
        for (int i = 1; i <= 2; i++)
        {
            var prefab = new GameObject("scene0_" + i);
            prefab.AddComponent<SpriteRenderer>();
            var drift = prefab.AddComponent<su_move>();
            drift.su_speed = -0.2f * i;
            drift.StartX = 12;
            drift.mix_y = 0.5f;
            drift.max_y = 2.5f;
            // Resources.Add takes the prefab out of the scene, so it gets no frame calls and
            // GameObject.Find never returns it.
            Resources.Add("Frefab/scene0_" + i, prefab);
        }
        Make("spawner", null).AddComponent<unit_produce>()._unit = 0;
        var units = Make("units", null);
        Unit(Make("passerby", units.transform, 2, -1.6f, "passerby"), 1);
        Unit(Make("exit", units.transform, 14, -1.6f, "next"), 0);
        var item = Make("flower", null, 1, 0, "goods");
        item.AddComponent<SpriteRenderer>();
        item.AddComponent<Collider>();
        return hero;
    }

    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    static void Unit(GameObject g, int id)
    {
        var unit = g.AddComponent<u_move>();
        unit.unit_ID = id;
        unit.m_speed = -1;
        // The trigger flag lets this box and the hero's plain collider raise OnTriggerEnter, since
        // the frame loop skips pairs with no trigger.
        g.AddComponent<Collider>().isTrigger = true;
    }

    // The animator controller's part: the intro ends with _state1(1), then each trigger plays its clip's event.
    public static void Animate()
    {
        var animator = PlayerRole._animator;
        if (animator == null)
            return;
        if (animator != intro)
        {
            intro = animator;
            animator.gameObject.SendMessage("_state1", 1);
        }
        // Each trigger is removed before its message is sent, in the order set, so a trigger set
        // by that message is played in this same loop.
        while (animator.triggers.Count > 0)
        {
            var (method, value) = events[animator.triggers[0]];
            animator.triggers.RemoveAt(0);
            animator.gameObject.SendMessage(method, value);
        }
    }

    // Runs frames at 60 a second, for that long or until done.
    public static void Run(float seconds, Func<bool> done = null)
    {
        // Frame count is Math.Round(seconds * 60): 0.1 gives 6, 0.05 gives 3; Animate follows each
        // frame so triggers set during it are played before the next.
        for (int frame = 0; frame < Math.Round(seconds * 60) && !(done?.Invoke() ?? false); frame++)
        {
            Engine.Frame(1 / 60f);
            Animate();
        }
    }
}
