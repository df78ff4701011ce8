// The host's scenes and assets: what the Unity editor would hold (the three scenes by build index,
// the prefabs and the placeholder art), built in code with the game's own classes, their fields
// set and their buttons wired as an inspector would.
using System;
using System.Reflection;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Assigned in RegisterAssets; BuildMainMenu hands it to the PopupManager.
    /// </summary>
    public static GameObject PopupPrefab;
    /// <summary>
    /// One prefab per HexagonType value, indexed by that value.
    /// </summary>
    private static GameObject[] HexagonPrefabs;
    private static Animator[] Animations;
    private static GameObject FloatingText, Arrow, Line, Indicator, Clouds;
    private static TutorialEngine Engine;

    /// <summary>
    /// Assets are made first so the fields are set before any scene builder reads them; each scene
    /// is registered with its build index, name and builder.
    /// </summary>
    public static void Register()
    {
        RegisterAssets();
        SceneManager.Register(0, "MainMenu", BuildMainMenu);
        SceneManager.Register(1, "LoadingScreen", BuildLoadingScreen);
        SceneManager.Register(2, "Scene", BuildGame);
    }

    private static void RegisterAssets()
    {
        // Two sprites for each type value 0 to 8, named "<value>_0" and "<value>_1", so Enemy1
        // gets "4_0" and "4_1".
        for (int type = 0; type <= (int)HexagonType.White; type++)
        {
            Resources.Register(type + "_0", Sprite.Create(type + "_0", 128, 128));
            Resources.Register(type + "_1", Sprite.Create(type + "_1", 128, 128));
        }
        foreach (string name in new[] { "UI/Sword", "UI/Bow", "UI/Heal", "transparent" })
        {
            Resources.Register(name, Sprite.Create(name, 64, 64));
        }

        // Registered under "Loot" so it can be loaded by that name.
        GameObject loot = Prefab("Loot");
        loot.AddComponent<SpriteRenderer>();
        loot.AddComponent<Loot>();
        Resources.Register("Loot", loot);

        GameObject audio = Prefab("AudioDict");
        AudioDict dict = audio.AddComponent<AudioDict>();
        // Reflection gives every public AudioClip field of AudioDict a clip named after the field
        // in lower case: fields ending in MUSIC get length 120, all others 0.5, so GAME_MUSIC gets
        // "game_music" at 120.
        foreach (FieldInfo field in typeof(AudioDict).GetFields())
        {
            if (field.FieldType == typeof(AudioClip))
            {
                bool music = field.Name.EndsWith("MUSIC");
                field.SetValue(dict, AudioClip.Create(field.Name.ToLowerInvariant(), music ? 120f : 0.5f));
            }
        }
        Resources.Register("Services/Audio/AudioDict", audio);

        // Screenshot reads a popup's text from the Text under Content, here the Message child.
        GameObject popup = Prefab("Popup", typeof(RectTransform));
        PopupData data = popup.AddComponent<PopupData>();
        GameObject content = Child(popup, "Content");
        content.AddComponent<Image>().sprite = Sprite.Create("popup", 600, 400);
        Child(content, "Message").AddComponent<Text>();
        GameObject close = Child(popup, "Close");
        // The Close button calls DestroySelf on this prefab's PopupData.
        close.AddComponent<Button>().onClick.AddListener(data.DestroySelf);
        // Private fields are set by name, as the inspector would set them.
        SetField(data, "_content", content);
        SetField(data, "_button", close);
        PopupPrefab = popup;

        // White is the last value, so the array holds 9 prefabs.
        HexagonPrefabs = new GameObject[(int)HexagonType.White + 1];
        for (int type = 0; type < HexagonPrefabs.Length; type++)
        {
            // Child order matters: Cell reads child 0 (HP) for the enemy's hit points and
            // Selection reads child 1 (Highlight).
            GameObject hexagon = Prefab("Hexagon" + (HexagonType)type);
            hexagon.AddComponent<SpriteRenderer>();
            Child(hexagon, "HP").AddComponent<TextMesh>();
            Child(hexagon, "Highlight").AddComponent<SpriteRenderer>();
            Child(hexagon, "HealthBar").AddComponent<SpriteRenderer>();
            Child(hexagon, "EnemyMark").AddComponent<SpriteRenderer>();
            HexagonPrefabs[type] = hexagon;
        }
        Animations = new Animator[4];
        for (int i = 0; i < Animations.Length; i++)
        {
            Animations[i] = Prefab("Animation" + i).AddComponent<Animator>();
        }
        FloatingText = Prefab("FloatingText");
        FloatingText.AddComponent<TextMesh>();
        FloatingText.AddComponent<CombatFloatingText>();
        Arrow = Sprited(Prefab("Arrow"));
        Line = Sprited(Prefab("Line"));
        Indicator = Sprited(Prefab("Indicator"));
        Clouds = Sprited(Prefab("Clouds"));
        // Screenshot reports this Finger child as shown or hidden.
        Engine = Prefab("TutorialEngine").AddComponent<TutorialEngine>();
        Engine.finger = Sprited(Child(Engine.gameObject, "Finger"));
    }

    private static void BuildMainMenu()
    {
        MainCamera();
        MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        // These child names, Play and Chest, are what the click command matches.
        ButtonIn(canvas, "Play", menu.StartGame);
        ButtonIn(canvas, "Chest", menu.OpenChest);
        PopupManager popups = new GameObject("PopupManager").AddComponent<PopupManager>();
        SetField(popups, "DefaultPopupPrefab", PopupPrefab);
    }

    private static void BuildLoadingScreen()
    {
        MainCamera();
        new GameObject("Loading", typeof(RectTransform)).AddComponent<Text>().text = "Loading...";
    }

    /// <summary>
    /// Builds the game scene's HUD, panels and Game object, wiring each UIManager and Game field by
    /// hand.
    /// </summary>
    private static void BuildGame()
    {
        Camera camera = MainCamera();
        CameraScript cameraScript = camera.gameObject.AddComponent<CameraScript>();

        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
        ui.UIPanel = Child(canvas, "UIPanel");
        ui.HP = Counter(ui.UIPanel, "HP");
        ui.Food = Counter(ui.UIPanel, "Food");
        ui.Score = Counter(ui.UIPanel, "Score");
        ui.Coin = Counter(ui.UIPanel, "Coin");
        ui.Info = Child(ui.UIPanel, "Info").AddComponent<Text>();
        ui.InfoEffect = Child(ui.UIPanel, "InfoEffect").AddComponent<Text>();
        ui.InfoImage = Child(ui.UIPanel, "InfoImage").AddComponent<Image>();
        // Info, InfoEffect, InfoImage, UIPanel and most panels start inactive; only BottomPanel is
        // visible at first, so only it is listed under Panels.
        ui.Info.gameObject.SetActive(false);
        ui.InfoEffect.gameObject.SetActive(false);
        ui.InfoImage.gameObject.SetActive(false);
        ui.UIPanel.SetActive(false);

        ui.TutorialPanel = Child(canvas, "TutorialPanel");
        Child(ui.TutorialPanel, "TutorialText").AddComponent<Text>().text = "Drag from your hero over tiles of one colour";
        ButtonIn(ui.TutorialPanel, "Ok", ui.HideTutorial);
        ui.TutorialPanel.SetActive(false);

        ui.BottomPanel = Child(canvas, "BottomPanel");
        ButtonIn(ui.BottomPanel, "Exit", ui.BackToHomeButton);

        ui.ExitGamePanel = Child(canvas, "ExitGamePanel");
        Child(ui.ExitGamePanel, "Question").AddComponent<Text>().text = "Back to the main menu?";
        ButtonIn(ui.ExitGamePanel, "Yes", ui.BackToHome);
        ButtonIn(ui.ExitGamePanel, "No", ui.ReturnToGame);
        ui.ExitGamePanel.SetActive(false);

        ui.GameOverPanel = Child(canvas, "GameOverPanel");
        Child(ui.GameOverPanel, "GameOverText").AddComponent<Text>().text = "Game over";
        ButtonIn(ui.GameOverPanel, "Restart", ui.Restart);
        ui.GameOverPanel.SetActive(false);

        Game game = new GameObject("Game").AddComponent<Game>();
        // Retry sits in UIPanel, so it shows only while UIPanel is active.
        ButtonIn(ui.UIPanel, "Retry", game.Restart);
        game.HexagonPrefabs = HexagonPrefabs;
        game.Animations = Animations;
        game.floatingText = FloatingText;
        game.arrow = Arrow;
        game.line = Line;
        game.indicator = Indicator;
        game.engine = Engine;
        cameraScript.cloudsPrefab = Clouds;
    }

    private static Camera MainCamera()
    {
        GameObject go = new GameObject("Main Camera");
        // The MainCamera tag lets Camera.main find it, which Drag relies on.
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        // Orthographic, 10 units back from the origin, with a view half-height of 1.5.
        camera.orthographicSize = 1.5f;
        return camera;
    }

    private static GameObject Prefab(string name, params Type[] components)
    {
        return Resources.MakeAsset(new GameObject(name, components));
    }

    private static GameObject Sprited(GameObject go)
    {
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        // worldPositionStays false keeps the child's local values under its parent.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    private static ScoreText Counter(GameObject parent, string name)
    {
        GameObject counter = Child(parent, name);
        // The Text starts at "0", and the ScoreText is added on the same object, which is where
        // Program.Text reads it.
        counter.AddComponent<Text>().text = "0";
        return counter.AddComponent<ScoreText>();
    }

    private static void ButtonIn(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        // The child's name is the name the click command uses.
        Child(parent, name).AddComponent<Button>().onClick.AddListener(onClick);
    }

    private static void SetField(object target, string name, object value)
    {
        // Finds public or private instance fields; a wrong name makes GetField return null, and
        // SetValue then throws.
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
