/*
 * Assembles the program's objects in code instead of scene files, then hands control to the host
 * loop. Setup resets the engine and makes the row and item templates outside any scene. It then
 * registers two scene builders that capture those templates. Loading a scene runs its builder,
 * which creates components, sets their fields and wires listeners through the small helpers at the
 * end. Main calls Setup first, so scene 0 is already loaded when the loop starts.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The start: builds the two scenes as Unity's scene files would (objects, components, field values,
/// listeners, prefabs), loads scene 0 and runs the engine stand-in's frame loop on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Setup();
        Host.Run(Console.In);
    }

    /// <summary>
    /// Registers build scene 0 "SampleScene" and 1 "Inventory" and loads scene 0.
    /// </summary>
    public static void Setup()
    {
        // Reset empties the build list and destroys earlier objects, so calling Setup again in one
        // process starts over instead of appending a second pair of scenes.
        Engine.Reset();
        // These templates are made while no builder is running, so they belong to no scene and
        // never become live. Behaviours on them, such as ShowingContainer, get no Awake or Update;
        // the templates are only passed to the scenes as prefab fields.
        GameObject column = new GameObject("Column");
        GameObject cell = new GameObject("Cell");
        Text(cell, "Text");

        // Slot layout: a Name image holding a Text label, and a Time image holding Time and
        // Duration labels.
        GameObject slot = new GameObject("Slot");
        slot.AddComponent<ShowingContainer>();
        Text(Add<Image>("Name", slot).gameObject, "Text");
        GameObject time = Add<Image>("Time", slot).gameObject;
        Text(time, "Time");
        Text(time, "Duration");

        GameObject pick = new GameObject("Pick");
        pick.AddComponent<Image>();
        pick.AddComponent<MovieContainer>();
        Text(pick, "Index");
        // Rename fields start inactive because hidden is true, here and in the episode and film
        // row templates.
        Field(Text(pick, "Name").gameObject, "Rename", true);
        Button(pick, "Delete", null);

        GameObject episode = new GameObject("Episode");
        episode.AddComponent<Image>();
        episode.AddComponent<SeriesContainer>();
        Field(Text(episode, "Name").gameObject, "Rename", true);
        Button(episode, "Up", null);
        Button(episode, "Down", null);

        GameObject filmRow = new GameObject("FilmRow");
        filmRow.AddComponent<MovieInventoryContainer>();
        Slider(filmRow, "Volume", null);
        // The Play button carries a child label named Glyph whose text starts as the play symbol.
        Text(Button(filmRow, "Play", null).gameObject, "Glyph", "►");
        Text(filmRow, "Name");
        Field(filmRow, "Rename", true);

        GameObject seriesBlock = new GameObject("SeriesBlock");
        Text(seriesBlock, "Title");
        // List is a bare child with only its Transform.
        new GameObject("List").transform.SetParent(seriesBlock.transform, false);

        // Each builder closes over the same template objects, so every load of a scene makes fresh
        // scene objects but hands them the same templates. Build indexes follow the AddScene
        // order: SampleScene is 0 and Inventory is 1.
        Engine.AddScene("SampleScene", () => SampleScene(column, cell, slot, pick, episode));
        Engine.AddScene("Inventory", () => Inventory(filmRow, seriesBlock));
        // The builder runs at once, then the scene's roots are refreshed. Awake and OnEnable of
        // SampleScene's live behaviours therefore run inside Setup, while Start waits for the
        // first frame.
        Engine.LoadScene(0);
    }

    static void SampleScene(GameObject column, GameObject cell, GameObject slot, GameObject pick, GameObject episode)
    {
        // Objects given a null parent become roots of the scene being built. Fields are assigned
        // after AddComponent. This order works because the scene is only marked loaded after this
        // method returns, so no Awake has run yet.
        Add<ApplicationControler>("Controller", null);
        TVPlayer tv = Add<TVPlayer>("TV", null);
        tv.videoPlayer = tv.gameObject.AddComponent<VideoPlayer>();
        tv.movieData = ScriptableObject.CreateInstance<MovieData>();

        TwitchStream twitch = Add<TwitchStream>("Twitch", null);
        twitch.player = tv;
        twitch.HelloMessage = "Hello from the TV! Type !help for the commands.";
        TVController keys = Add<TVController>("Keys", null);

        MenuCanvas menu = Add<MenuCanvas>("Menu", null);
        menu.gameObject.AddComponent<AudioSource>();
        menu.player = tv;
        menu.columPrefab = column;
        menu.containerPrefab = cell;
        menu.content = Node("Grid", menu.gameObject).transform;
        Text(Node("Header", menu.gameObject), "Title");
        // The listener drops the slider value and calls OnVolumeChange with no argument.
        menu.elevatorVolume = Slider(menu.gameObject, "MusicVolume", value => menu.OnVolumeChange());
        tv.menuCanvas = menu;
        // One slider, a root of the scene, serves as both the TV's volumeSlider and the menu's
        // movieVolume. Its listener ignores the value and calls SetVolume, and the slider starts
        // inactive.
        tv.volumeSlider = menu.movieVolume = Slider(null, "Volume", value => tv.SetVolume());
        tv.volumeSlider.gameObject.SetActive(false);

        TVSchedule schedule = Add<TVSchedule>("Schedule", null);
        schedule.tvPlayer = tv;
        schedule.slotPrefab = slot;
        tv.tvschedule = schedule;
        AddShowing showings = Add<AddShowing>("Showings", null);
        showings.tv = tv;
        showings.schedule = schedule;
        showings.movieContainer = pick;
        tv.addShowing = showings;
        SeriesInventory series = Add<SeriesInventory>("Series", null);
        series.player = tv;
        series.seriesContainerPrefab = episode;
        tv.seriesInventory = series;
        // Both series buttons start non-interactable, with their listeners already wired to the
        // series inventory.
        Button(series.gameObject, "Add", series.AddMovieToSeries).interactable = false;
        Button(series.gameObject, "Remove", series.RemoveMovieFromSeries).interactable = false;

        FileManagerTest loader = Add<FileManagerTest>("Loader", null);
        loader.tvPlayer = tv;
        loader.showing = showings;
        Add<VideoPlayer>("Reader", loader.gameObject);
        Button(loader.gameObject, "Load", loader.ShowFileDialog);

        // The key controller gets two Canvas roots. The left one holds the date label and buttons,
        // the slot list, the showing fields and Save and Remove. The right one holds the pick and
        // episode lists, the series name field and Create.
        keys.LPanel = Add<Canvas>("LPanel", null);
        GameObject left = keys.LPanel.gameObject;
        schedule.dateText = Text(left, "Date");
        Button(left, "Now", schedule.ChangeViewDateNow);
        Button(left, "DayDown", schedule.ChangeViewDateDayDown);
        Button(left, "DayUp", schedule.ChangeViewDateDayUp);
        Button(left, "MonthDown", schedule.ChangeViewDateMonthDown);
        Button(left, "MonthUp", schedule.ChangeViewDateMonthUp);
        Button(left, "YearDown", schedule.ChangeViewDateYearDown);
        Button(left, "YearUp", schedule.ChangeViewDateYearUp);
        schedule.content = Node("Slots", left).transform;
        showings.indexField = Field(left, "Index");
        showings.yearField = Field(left, "Year");
        showings.monthField = Field(left, "Month");
        showings.dayField = Field(left, "Day");
        showings.hourField = Field(left, "Hour");
        showings.minuteField = Field(left, "Minute");
        showings.secondField = Field(left, "Second");
        Button(left, "Save", showings.SaveShowing);
        Button(left, "Remove", showings.RemoveShowing);

        keys.RPanel = Add<Canvas>("RPanel", null);
        GameObject right = keys.RPanel.gameObject;
        showings.content = Node("Picks", right).transform;
        series.content = Node("Episodes", right).transform;
        series.SeriesNameField = Field(right, "SeriesName");
        Button(right, "Create", tv.CreateSeries);
        // Both panels are switched off before the scene finishes loading. When it loads, neither
        // their Canvas components nor anything under them becomes live.
        left.SetActive(false);
        right.SetActive(false);
    }

    static void Inventory(GameObject filmRow, GameObject seriesBlock)
    {
        InventoryTV library = Add<InventoryTV>("Library", null);
        // The library gets its own VideoPlayer, the two row templates, an empty series list, and
        // child nodes for film rows, series blocks and a series dropdown.
        library.videoPlayer = library.gameObject.AddComponent<VideoPlayer>();
        library.inventoryMoviesPrefab = filmRow;
        library.inventorySeriesPrefab = seriesBlock;
        library.inventorySeries = new List<GameObject>();
        library.inventoryMovies = Node("Films", library.gameObject).transform;
        library.content = Node("SeriesList", library.gameObject).transform;
        library.seriesDropdown = Add<TMP_Dropdown>("SeriesChoice", library.gameObject);

        // This Loader is a separate object from SampleScene's and points at the library instead of
        // the TV.
        FileManagerInventory loader = Add<FileManagerInventory>("Loader", null);
        loader.tvPlayer = library;
        Add<VideoPlayer>("Reader", loader.gameObject);
        Button(loader.gameObject, "Load", loader.ShowFileDialog);
    }

    /// <summary>
    /// With a null parent, the object becomes a root of whichever scene is being built, or of no
    /// scene when called outside a builder.
    /// </summary>
    static GameObject Node(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static T Add<T>(string name, GameObject parent) where T : Component, new() => Node(name, parent).AddComponent<T>();

    /// <summary>
    /// Labels start with empty text unless one is given.
    /// </summary>
    static TextMeshProUGUI Text(GameObject parent, string name, string text = "")
    {
        TextMeshProUGUI label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    static TMP_InputField Field(GameObject parent, string name, bool hidden = false)
    {
        TMP_InputField field = Add<TMP_InputField>(name, parent);
        // hidden makes the field inactive from the start, so nothing under it is live until it is
        // activated.
        field.gameObject.SetActive(!hidden);
        return field;
    }

    static Button Button(GameObject parent, string name, UnityAction onClick)
    {
        Button button = Add<Button>(name, parent);
        // A null action adds no listener; the template buttons are made this way.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Slider Slider(GameObject parent, string name, UnityAction<float> onChange)
    {
        Slider slider = Add<Slider>(name, parent);
        if (onChange != null) slider.onValueChanged.AddListener(onChange);
        return slider;
    }
}
