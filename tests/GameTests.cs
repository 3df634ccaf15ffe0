/*
 * Tests level0 as Level0.Build makes it, driving it frame by frame through Level0.Run and
 * Engine.Click and reading canvas nodes, PlayerPrefs, PlayerRole's static fields and object
 * positions. Start rebuilds the scene and plays the intro, Meet walks until the talk with the
 * passer-by begins, and Click turns a screen point into one frame's mouse press. The scene list,
 * PlayerPrefs, PlayerRole's statics, Screen.currentResolution and the Advertisement fields are
 * static and outlive each test, so the tests run one at a time, and settings a test changes
 * outside the scene (the screen size, the ad flag, _end) are put back.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static Transform Ui => UiController.ui_transform;
    static UiController Canvas => Ui.GetComponent<UiController>();
    /// <summary>
    /// Transform.Find reaches nodes under inactive parents and activeSelf ignores the parents, so
    /// this tells only whether the node itself is switched on.
    /// </summary>
    static bool Shown(string node) => Ui.Find(node).gameObject.activeSelf;
    static string Said(string node) => Ui.Find(node).GetComponent<Text>().text;
    static Transform Find(string name) => GameObject.Find(name).transform;

    // level0 after its intro: the hero stands in state 1.
    static GameObject Start()
    {
        PlayerRole._end = false;
        var hero = Level0.Build();
        Level0.Run(0.1f);
        return hero;
    }

    static void Meet()
    {
        Canvas.long_down();
        Level0.Run(10, () => PlayerRole.state == 3);
        Level0.Run(0.05f);
    }

    static void Click(float x, float y)
    {
        Engine.Click(new Vector3(x, y, 0));
        Level0.Run(0.1f);
    }

    [Fact]
    public void LayerScrollsWhileWalkingAndStopsAtItsLimit()
    {
        Start();
        var layer = Find("layer2");
        PlayerRole.state = 2;
        Level0.Run(1);
        // In state 2 layer2 moves -0.36 per second here; from -51.1 half a second more would take
        // it to -51.28, but it stops between -51.21 and -51.2.
        Assert.Equal(-0.36f, layer.position.x, 2);
        layer.position = new Vector3(-51.1f, 0, 0);
        Level0.Run(0.5f);
        Assert.InRange(layer.position.x, -51.21f, -51.2f);
    }

    [Fact]
    public void CanvasMatchesWidthOnTallScreensAndHeightOnWideOnes()
    {
        Level0.Build();
        // The second Build sees the new screen size; the finally block puts back 1920x1080, which
        // the click points in the other tests depend on.
        Assert.Equal(0, Ui.GetComponent<CanvasScaler>().matchWidthOrHeight);
        Screen.currentResolution = new Resolution { width = 2400, height = 1080 };
        try
        {
            Level0.Build();
            Assert.Equal(1, Ui.GetComponent<CanvasScaler>().matchWidthOrHeight);
        }
        finally
        {
            Screen.currentResolution = new Resolution { width = 1920, height = 1080 };
        }
    }

    [Fact]
    public void LanguageToggleChoosesTheTalkColumnsAndLevel0ResetsIt()
    {
        Start();
        Canvas.CheckToggleIsTrue(false);
        // Off stores 2 and on stores 1; with 2 the talk shows the English column, and the next
        // Start puts 1 back, giving the Chinese lines.
        Assert.Equal(2, PlayerPrefs.GetInt("语言"));
        Canvas.CheckToggleIsTrue(true);
        Assert.Equal(1, PlayerPrefs.GetInt("语言"));
        Canvas.CheckToggleIsTrue(false);
        Meet();
        Assert.Equal(("Passer-by", "Good morning. Where are you going?"), (Said("name"), Said("say")));
        Start();
        Assert.Equal(1, PlayerPrefs.GetInt("语言"));
        Meet();
        Assert.Equal(("路人", "早上好，你要去哪里？"), (Said("name"), Said("say")));
    }

    [Fact]
    public void LongPressWalksReleaseStopsAndEventsSetAudioAndButtons()
    {
        var hero = Level0.Build();
        Assert.True(Shown("language") && Shown("story") && !Shown("long_press"));
        Level0.Run(0.1f);
        var voice = hero.GetComponent<AudioSource>();
        var music = Camera.main.GetComponent<AudioSource>();
        Assert.True(Shown("long_press") && Shown("open_back") && !Shown("language") && !Shown("story"));
        Canvas.long_down();
        Level0.Run(0.1f);
        // Walking gives music 0.45 and voice 1; standing gives 1 and 0, and the talk 0.78 and 0.
        Assert.Equal((2, 0.45f, 1f), (PlayerRole.state, music.volume, voice.volume));
        Canvas.long_up();
        Level0.Run(0.1f);
        Assert.Equal((1, 1f, 0f), (PlayerRole.state, music.volume, voice.volume));
        PlayerRole.state = 0;
        Canvas.long_down();
        // No Run follows, so Animate never plays this trigger; from state 0 a press only queues
        // Turn_r.
        Assert.Equal(new[] { "Turn_r" }, PlayerRole._animator.triggers);
        Canvas.open_back("back");
        hero.SendMessage("_state3", 3);
        Assert.Equal((3, 0.78f, 0f), (PlayerRole.state, music.volume, voice.volume));
        Assert.False(Shown("long_press") || Shown("open_back") || Shown("back"));
    }

    [Fact]
    public void WalkingHeroTalksWithThePasserbyUntilMarkZero()
    {
        Start();
        Meet();
        // The talk zooms to size 2; three clicks finish it and put back 3.6 and (0, 0, -10).
        Assert.Equal(("路人", 2f), (Said("name"), Camera.main.orthographicSize));
        Click(960, 100);
        Assert.Equal(("主角", "我要去山那边。"), (Said("name"), Said("say")));
        Click(960, 100);
        Assert.Equal("一路平安！", Said("say"));
        Click(960, 100);
        Assert.Equal((1, false, 3.6f), (PlayerRole.state, Shown("say"), Camera.main.orthographicSize));
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
    }

    [Fact]
    public void ClickedItemIsSavedShownAndFadesAwayAndThePanelShowsEarlierPicks()
    {
        PlayerPrefs.SetInt("flower", 0);
        Start();
        var item = GameObject.Find("flower");
        Assert.False(Ui.Find("back/group/flower").gameObject.activeSelf);
        Click(1110, 540);
        Assert.Equal(1, PlayerPrefs.GetInt("flower"));
        Assert.True(Ui.Find("back/group/flower").gameObject.activeSelf);
        Assert.InRange(item.GetComponent<SpriteRenderer>().color.a, 0.5f, 0.99f);
        Click(1110, 540); // again while it fades
        Level0.Run(1.7f);
        Assert.False(item.activeInHierarchy);
        // PlayerPrefs outlives the rebuild, so the saved 1 shows in the new level's panel.
        Start();
        Assert.True(Ui.Find("back/group/flower").gameObject.activeSelf);
    }

    [Fact]
    public void ClickOnTheGroundOrOnAColliderNotTaggedGoodsPicksNothing()
    {
        PlayerPrefs.SetInt("flower", 0);
        Start();
        // (100, 1000) maps to about (-5.73, 3.07), where nothing stands; (630, 300) maps to x = (2
        // * 630 / 1920 - 1) * 6.4 = -2.2 and y = (2 * 300 / 1080 - 1) * 3.6 = -1.6, the hero's
        // collider, tagged role.
        Click(100, 1000);
        Click(630, 300); // the hero
        Assert.Equal(0, PlayerPrefs.GetInt("flower"));
        Assert.True(GameObject.Find("flower").activeInHierarchy);
    }

    [Fact]
    public void PanelButtonsSceneButtonAndWaitNotice()
    {
        Start();
        Canvas.open_back("back");
        Assert.True(Shown("back"));
        Canvas.close_back("back");
        Assert.False(Shown("back"));
        Canvas.ShowWaitDevelopment();
        // The notice is still shown after 84 frames and gone after 96.
        Level0.Run(1.4f);
        Assert.True(Shown("wait_deve"));
        Level0.Run(0.2f);
        Assert.False(Shown("wait_deve"));
        // The scene switch destroys every object, so GameObject.Find no longer returns the old
        // canvas.
        Canvas.to_scene("level1");
        Assert.Equal("level1", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("Canvas"));
    }

    [Fact]
    public void SpawnerPutsSceneryAtItsStartXAndItDrifts()
    {
        Start();
        var scenery = Find("spawner").Cast<Transform>().Single();
        Assert.InRange(scenery.position.y, 0.5f, 2.5f);
        Assert.InRange(scenery.position.x, 11.9f, 12f);
        float x = scenery.position.x;
        Level0.Run(1);
        // After 60 frames the drift equals su_speed, -0.2 or -0.4 per second.
        Assert.Equal(x + scenery.GetComponent<su_move>().su_speed, scenery.position.x, 2);
    }

    [Fact]
    public void SceneryOutsideItsBoundsGoesAndAnUnknownLayerStandsStill()
    {
        Start();
        var right = Find("spawner").Cast<Transform>().Single();
        // The copy carries the spawned piece's su_move values; both pieces are then put 15.5 out
        // to either side.
        var left = Object.Instantiate(right.gameObject).transform;
        left.SetParent(Find("spawner"), false);
        right.position = new Vector3(15.5f, 1, 0);
        left.position = new Vector3(-15.5f, 1, 0);
        var layer = new GameObject("layer9");
        layer.AddComponent<s_move>().layer = 9;
        PlayerRole.state = 2;
        Level0.Run(0.1f);
        Assert.False(right.gameObject.activeInHierarchy || left.gameObject.activeInHierarchy);
        Assert.Equal(0, layer.transform.position.x);
    }

    [Fact]
    public void UnitsMoveOnlyInStatesOneAndTwoAndGoOutsideTheirBoundsOrByDel()
    {
        Start();
        var exit = Find("exit");
        // Over 6 frames exit moves left only in states 1 and 2; states 0 and 3 leave it still.
        foreach (var (state, moves) in new[] { (0, false), (1, true), (2, true), (3, false) })
        {
            PlayerRole.state = state;
            float x = exit.position.x;
            Level0.Run(0.1f);
            Assert.Equal(moves, exit.position.x < x);
        }
        var passerby = Find("passerby").gameObject;
        var copy = Object.Instantiate(passerby);
        copy.transform.SetParent(Find("units"), false);
        // _del with 0 leaves the passer-by; with 1 it goes, and exit at x 161 and the copy at x
        // -16 go for being out of bounds.
        passerby.SendMessage("_del", 0);
        Assert.True(passerby.activeInHierarchy);
        passerby.SendMessage("_del", 1);
        exit.position = new Vector3(161, 0, 0);
        copy.transform.position = new Vector3(-16, 0, 0);
        Level0.Run(0.1f);
        Assert.False(passerby.activeInHierarchy || exit.gameObject.activeInHierarchy || copy.activeInHierarchy);
    }

    [Fact]
    public void ExitMetWhileWalkingLeavesForTheNextLevelWithOrWithoutAnAd()
    {
        foreach (var ready in new[] { false, true })
        {
            Advertisement.ready = ready;
            int shown = Advertisement.shown;
            var hero = Start();
            // Without the passer-by nothing stops the walk before the exit unit reaches the hero.
            Object.Destroy(GameObject.Find("passerby"));
            Canvas.long_down();
            Level0.Run(20, () => PlayerRole._end);
            Level0.Run(0.1f);
            float x = hero.transform.position.x;
            Level0.Run(1);
            Assert.Equal(0, PlayerRole.state);
            // In the final state 0 the hero keeps moving right at 2.5 per second and leaves at x
            // 5.8 to 5.9.
            Assert.Equal(x + 2.5f, hero.transform.position.x, 2);
            Level0.Run(10, () => SceneManager.GetActiveScene().name != "level0");
            Assert.Equal(("level1", false), (SceneManager.GetActiveScene().name, PlayerRole._end));
            Assert.InRange(hero.transform.position.x, 5.8f, 5.9f);
            // An ad is counted only when IsReady reports the ready flag.
            Assert.Equal(shown + (ready ? 1 : 0), Advertisement.shown);
        }
        Advertisement.ready = false;
    }

    [Fact]
    public void AnIdOrColumnThatTheTableLacksGivesEmptyText()
    {
        Start();
        // An id the table lacks, and then a column it lacks, give empty strings rather than an
        // error.
        Find("passerby").GetComponent<u_move>().unit_ID = 9;
        Meet();
        Assert.Equal(("", ""), (Said("name"), Said("say")));
        var lookup = typeof(UiController).GetMethod("GetDataByIdAndName", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal("", lookup.Invoke(Canvas, new object[] { 1, "年龄" }));
    }

    [Fact]
    public void PressDoesNothingOnceEndIsSetOrInTheWrongState()
    {
        Start();
        // Each press comes in a state, or with _end set, that blocks it, so no trigger is queued.
        PlayerRole.state = 3;
        Canvas.long_down();
        PlayerRole.state = 1;
        Canvas.long_up();
        PlayerRole._end = true;
        Canvas.long_down();
        PlayerRole.state = 2;
        Canvas.long_up();
        PlayerRole._end = false;
        Assert.Empty(PlayerRole._animator.triggers);
    }

    [Fact]
    public void UnitsTouchedWhileTheHeroStandsStartNothing()
    {
        Start();
        // exit starts at x 3 and passes the hero at -2.2 within 6 s while state stays 1, and the
        // contact starts neither talk nor exit.
        Find("exit").localPosition = new Vector3(3, -1.6f, 0);
        Level0.Run(6);
        Assert.True(Find("exit").position.x < -2.2f);
        Assert.Equal((1, false, false), (PlayerRole.state, PlayerRole._end, Shown("say")));
        Assert.Empty(PlayerRole._animator.triggers);
    }
}
