/*
 * Drives the main menu, the credits, both character creators and the multiplayer character menu by
 * keys typed into the host, then checks the text screen and the game state. The constructor runs
 * before each test and clears the save file, PlayerPrefs, the multiplayer skeleton, the hero list
 * and the game state, so no test sees an earlier test's save or settings. Shown and Text read one
 * object's line from the screen. Type clears a text entry and fills it. PartIndex and KnightIndex
 * build the "position/count" label a row should show.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu, the credits, the two character creators and the multiplayer character
/// menu, driven by typed keys in the host's "MainMenu" and "MultiplayerMenu" scenes.
/// </summary>
public class MenuTests {

    public MenuTests() {
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "menu-tests"));
        // With the save removed, Continue finds nothing unless a test saves first, as the Continue
        // test does with AutoSave.
        File.Delete(Path.Combine(Application.persistentDataPath, "save.txt"));
        PlayerPrefs.DeleteAll();
        Multiplayer.multiplayerSkeleton = null;
        Overmap.heroList = new System.Collections.Generic.List<Overmap_Hero>();
        GameState.ResetInit();
    }

    private static void Run(params string[] lines) {
        foreach (string line in lines) Host.Run(line);
    }

    /// <summary>Starts the program at that scene; the keys typed next act at once.</summary>
    private static void Start(string scene) {
        Host.Start(scene, 1);
    }

    /// <summary>What the screen shows at that path, or null when it is not on screen.</summary>
    private static string Shown(string path) {
        string line = EngineLoop.Screen().Split('\n').FirstOrDefault(l => l.StartsWith(path + "  "));
        // Drops the path and its two spaces and keeps the fields: for path Canvas/X, the line
        // "Canvas/X  alpha=1" gives "alpha=1".
        return line == null ? null : line.Substring(path.Length + 2);
    }

    /// <summary>The text shown at that path, or null when it is not on screen.</summary>
    private static string Text(string path) {
        string shown = Shown(path);
        if (shown == null) return null;
        // Takes the text from just after text=" up to the next quote, so a field reading
        // text="Continue" gives Continue.
        int start = shown.IndexOf("text=\"") + 6;
        return shown.Substring(start, shown.IndexOf('"', start) - start);
    }

    /// <summary>The preview at that path shows the sheet facing that way.</summary>
    private static void AssertPreview(string path, Texture2D sheet, string facing) {
        Assert.Equal("alpha=1 texture=" + sheet.name + " facing " + facing, Shown(path));
    }

    /// <summary>Clears the text entry and types the text, then confirms it.</summary>
    private static void Type(string text) {
        // Thirty backspaces clear any entry of up to 30 characters before the new text is typed.
        for (int i = 0; i < 30; i++) Run("press Backspace");
        foreach (char c in text) {
            // Capitals are typed with LeftShift held, a space is sent as the Space key, and the
            // final Return ends the entry.
            if (char.IsUpper(c)) Run("hold LeftShift");
            Run("press " + (c == ' ' ? "Space" : c.ToString()));
            if (char.IsUpper(c)) Run("release LeftShift");
        }
        Run("press Return");
    }

    private static string PartIndex(GameSettings.SpriteType spriteType, int index) {
        // The part's one-based place among its possible indexes, over their count: the first of
        // five gives "1/5".
        return (GameSettings.GetCurrentIndexInPossibleIndexes(spriteType, index) + 1) + "/" + GameSettings.GetPossibleIndexes(spriteType).Count;
    }

    private static string KnightIndex(GameState.SkeletonFullKnight knight) {
        return (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.FullKnight, knight.fullKnightSpriteName) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.FullKnight).Count;
    }

    [Fact]
    public void MainMenu_EachEntryOpensWhatItNames() {
        Start("MainMenu");
        // Return on the first entry opens the character creator in campaign mode and hides the
        // main window, so its entry text is no longer on screen.
        Run("press Return", "wait 1");
        Assert.True(Window_CharacterCreator.IsVisible_Static());
        Assert.True(GameState.IsGameMode_Campaign());
        Assert.Null(Text("Canvas/Window_MainMenu/NewGame/Text"));

        Start("MainMenu");
        Run("press DownArrow", "press Return", "wait 1");
        Assert.True(Window_CharacterCreator.IsVisible_Static());
        Assert.True(GameState.IsGameMode_NewGamePlus());

        // Continue without a save stays on the main window.
        Start("MainMenu");
        Run("press DownArrow", "press DownArrow", "press Return", "wait 1");
        Assert.False(Window_EditCharacterCreator.IsVisible_Static());
        Assert.Equal("Continue", Text("Canvas/Window_MainMenu/Continue/Text"));

        Start("MainMenu");
        // UpArrow from the first entry reaches Credits, and two presses reach the multiplayer
        // entry, so the selection wraps from the top to the bottom.
        Run("press UpArrow", "press Return", "wait 1");
        Assert.Equal("Developer", Text("Canvas/Window_Credits/Label_Developer"));
        Assert.Null(Text("Canvas/Window_MainMenu/Credits/Text"));

        Start("MainMenu");
        Run("press UpArrow", "press UpArrow", "press Return", "wait 10");
        Assert.Equal("MultiplayerMenu", Loader.GetActiveScene());
    }

    [Fact]
    public void Credits_WrapBothWays_OpenTheAddress_FollowTheLanguage_AndGoBack() {
        Start("MainMenu");
        Run("press UpArrow", "press Return", "wait 1");
        StringWriter output = new StringWriter();
        TextWriter console = System.Console.Out;
        // Opening an address prints an overlay line to the console, so the console is captured
        // here. It is put back in finally even if a key throws.
        System.Console.SetOut(output);
        try {
            // Up then Return opens one address, and Down then Return opens the other, so the
            // credits' selection wraps in both directions.
            Run("press UpArrow", "press Return", "press DownArrow", "press Return");
        } finally {
            System.Console.SetOut(console);
        }
        Assert.Equal("[overlay] http://artist.example/\n[overlay] https://twitter.com/ExampleStudio\n", output.ToString().Replace("\r", ""));

        Text label = Window_CharacterCreator.instance.transform.parent.Find("Window_Credits/Label_ThankYou").GetComponent<Text>();
        // Blanking the label and then raising the language change shows that the credits refill
        // their text from Localization.
        label.text = "";
        Localization.onChangeLanguage();
        Assert.Equal(Localization.GetString(Localization.Key.ThankYouForSupport), label.text);

        // Escape closes the credits and brings back the main window with its entry text.
        Run("press Escape");
        Assert.Null(Text("Canvas/Window_Credits/Label_Developer"));
        Assert.Equal("New Campaign", Text("Canvas/Window_MainMenu/NewGame/Text"));

        // Opened again, it does not act on the key that opened it.
        System.Console.SetOut(output = new StringWriter());
        try {
            Run("press Return");
        } finally {
            System.Console.SetOut(console);
        }
        // Nothing is printed, so the Return that reopened the credits did not also open the
        // selected link.
        Assert.Equal("", output.ToString());
        Assert.Equal("Developer", Text("Canvas/Window_Credits/Label_Developer"));
    }

    [Fact]
    public void CharacterCreator_EditsNameTypeAndParts_RotatesTheViewAndBeginsTheTutorial() {
        Start("MainMenu");
        Run("press Return", "wait 1");
        string creator = "Canvas/Window_CharacterCreator/";

        // Typing a name does not turn the preview.
        Run("press Return");
        // The trailing space is not kept in the stored name or in the shown name.
        Type("Ann Lee r ");
        Assert.Equal("Ann Lee r", GameState.playerInfo.playerName);
        Assert.Equal("Ann Lee r", Text(creator + "Name/Text"));
        AssertPreview(creator + "SkeletonCamera", GameState.playerInfo.GetSkeletonSpriteSheet(), "(0.00, -1.00)");
        // RightArrow then Return on the name row replaces the name, and the label follows the new
        // one.
        Run("press RightArrow", "press Return");
        Assert.NotEqual("Ann Lee r", GameState.playerInfo.playerName);
        Assert.Equal(GameState.playerInfo.playerName, Text(creator + "Name/Text"));

        // Skeleton type: Full Knight, then back to body parts; the choice window stays open until a
        // choice, each time it opens.
        Run("press RightArrow", "press Return", "press DownArrow", "press Return");
        // With a Full Knight, the helmet row is relabelled "Body", the body row's index shows "-",
        // and the choice window has closed.
        Assert.IsType<GameState.SkeletonFullKnight>(GameState.playerInfo.skeleton);
        Assert.Equal("Body", Text(creator + "Helmet/Text"));
        Assert.Equal("-", Text(creator + "Body/Index"));
        Assert.Null(Text("Canvas/Window_MultipleChoice/Title"));
        Run("press Return");
        Assert.Equal("Skeleton Type", Text("Canvas/Window_MultipleChoice/Title"));
        // Return reopens the choice window with its title showing, and a second Return there sets
        // a body-part skeleton again.
        Run("press Return");
        GameState.Skeleton skeleton = Assert.IsType<GameState.Skeleton>(GameState.playerInfo.skeleton);

        Run("press DownArrow");
        int helmet = skeleton.helmetIndex;
        // Return steps the helmet and the label shows its new place; Backspace then steps it back
        // to the original.
        Run("press Return");
        Assert.NotEqual(helmet, skeleton.helmetIndex);
        Assert.Equal(PartIndex(GameSettings.SpriteType.Helmet_Down, skeleton.helmetIndex), Text(creator + "Helmet/Index"));
        Run("press Backspace");
        Assert.Equal(helmet, skeleton.helmetIndex);
        int body = skeleton.bodyIndex, weapon = skeleton.weaponIndex, skin = skeleton.skinColorIndex;
        bool gloves = skeleton.usingGloves;
        // Down and Return on each of the next four rows change the body, weapon, skin colour and
        // gloves in turn; skin colour shows a one-based index out of 9.
        Run("press DownArrow", "press Return", "press DownArrow", "press Return", "press DownArrow", "press Return", "press DownArrow", "press Return");
        Assert.NotEqual(body, skeleton.bodyIndex);
        Assert.NotEqual(weapon, skeleton.weaponIndex);
        Assert.Equal(PartIndex(GameSettings.SpriteType.Weapon, skeleton.weaponIndex), Text(creator + "Weapon/Index"));
        Assert.Equal((skeleton.skinColorIndex + 1) + "/9", Text(creator + "SkinColor/Index"));
        Assert.NotEqual(skin, skeleton.skinColorIndex);
        Assert.NotEqual(gloves, skeleton.usingGloves);
        // Save gives the whole look as a string, so comparing it before and after shows that the
        // next row changed some part of it.
        string look = skeleton.Save();
        Run("press DownArrow", "press Return");
        Assert.NotEqual(look, skeleton.Save());

        // LeftControl turns the preview from facing (0, -1) to facing (1, 0).
        Run("press LeftControl");
        AssertPreview(creator + "SkeletonCamera", skeleton.GetSkeletonSpriteSheet(), "(1.00, 0.00)");

        // The next row begins play. After ten waits, GameScene runs the tutorial node, which is
        // also held as Overmap.temporaryNode, with that node's army as the first enemy army.
        Run("press DownArrow", "press Return", "wait 10");
        Assert.Equal("GameScene", Loader.GetActiveScene());
        Assert.Equal(OvermapNode.Type.Tutorial, GameHandler.overmapNode.type);
        Assert.Same(GameHandler.overmapNode, Overmap.temporaryNode);
        Assert.Same(GameHandler.overmapNode.overmapNodeArmyHolder.GetArmy(), GameHandler.mapArmiesFighting.enemyArmy.armyList[0]);
    }

    [Fact]
    public void CharacterCreator_NewGamePlusBeginsOnTheOvermap_AndBackReturnsToTheMainMenu() {
        Start("MainMenu");
        Run("press DownArrow", "press Return", "wait 1");
        // Seven downs reach the last row; in new game plus, Return there loads the Overmap scene.
        for (int i = 0; i < 7; i++) Run("press DownArrow");
        Run("press Return", "wait 10");
        Assert.Equal("Overmap", Loader.GetActiveScene());

        Start("MainMenu");
        Run("press Return", "wait 1");
        for (int i = 0; i < 7; i++) Run("press DownArrow");
        // LeftArrow from that row selects back, which loads the main menu with its window showing
        // again.
        Run("press LeftArrow", "press Return", "wait 10");
        Assert.Equal("MainMenu", Loader.GetActiveScene());
        Assert.Equal("New Campaign", Text("Canvas/Window_MainMenu/NewGame/Text"));
    }

    [Fact]
    public void Continue_EditsTheSavedPlayer_AndOkKeepsTheSkeletonAndLoadsTheOvermap() {
        // Builds and autosaves a campaign with a named player, so that Continue has a save to
        // open.
        GameState.Init(GameState.GameMode.Campaign);
        Overmap.SpawnInitialHeroes(Overmap.Map.Large);
        GameState.playerInfo.playerName = "Saved Knight";
        SaveLoad.AutoSave();

        Start("MainMenu");
        Run("press DownArrow", "press DownArrow", "press Return", "wait 1");
        Assert.True(Window_EditCharacterCreator.IsVisible_Static());
        Assert.Equal("Saved Knight", Text("Canvas/Window_EditCharacterCreator/Name/Text"));

        // Switching to Full Knight and stepping the knight changes only the window; the player's
        // skeleton stays a body-part skeleton until the choice is confirmed.
        Run("press Return", "press DownArrow", "press Return");
        Assert.Equal("Body", Text("Canvas/Window_EditCharacterCreator/Helmet/Text"));
        string firstKnight = Text("Canvas/Window_EditCharacterCreator/Helmet/Index");
        Run("press DownArrow", "press Return");
        string knightIndex = Text("Canvas/Window_EditCharacterCreator/Helmet/Index");
        Assert.NotEqual(firstKnight, knightIndex);
        Assert.IsType<GameState.Skeleton>(GameState.playerInfo.skeleton);

        // Confirming gives the player a Full Knight with the knight index the window showed, then
        // loads the Overmap.
        Run("press UpArrow", "press UpArrow", "press Return");
        Assert.Equal(knightIndex, KnightIndex(Assert.IsType<GameState.SkeletonFullKnight>(GameState.playerInfo.skeleton)));
        Run("wait 10");
        Assert.Equal("Overmap", Loader.GetActiveScene());
    }

    [Fact]
    public void MultiplayerCharacter_EditsAreSaved_AndComeBackAtTheNextStart() {
        Start("MultiplayerMenu");
        Run("press DownArrow", "press Return", "wait 1");
        string menu = "Canvas/Menu_Character/";

        Run("press Return");
        Type("Ann");
        Assert.Equal("Ann", Text(menu + "BtnPlayerName/Text"));

        Run("press DownArrow", "press Return");
        GameState.Skeleton skeleton = Assert.IsType<GameState.Skeleton>(Multiplayer.multiplayerSkeleton);
        Assert.Equal(PartIndex(GameSettings.SpriteType.Helmet_Down, skeleton.helmetIndex), Text(menu + "BtnHelmet/Index"));
        // From the helmet row, three downs reach skin colour, whose label is one-based out of 9.
        Run("press DownArrow", "press DownArrow", "press DownArrow", "press Return");
        Assert.Equal((skeleton.skinColorIndex + 1) + "/9", Text(menu + "BtnSkinColor/Index"));
        string look = skeleton.Save();
        Run("press DownArrow", "press DownArrow", "press Return");
        Assert.NotEqual(look, skeleton.Save());
        look = skeleton.Save();
        // Each edit is written to PlayerPrefs at once under MultiplayerSkeleton, as the Save
        // string.
        Assert.Equal(look, PlayerPrefs.GetString("MultiplayerSkeleton"));
        // Two presses turn the preview from (0, -1) through (1, 0) to (0, 1).
        Run("press LeftControl", "press LeftControl");
        AssertPreview(menu + "SkeletonCamera", skeleton.GetSkeletonSpriteSheet(), "(0.00, 1.00)");

        // Back to the main panel.
        Run("press DownArrow", "press Return", "wait 1");
        Assert.Null(Text(menu + "BtnPlayerName/Text"));
        Assert.Equal("Character", Text("Canvas/Main/BtnCharacter/Text"));

        // Clearing the in-memory skeleton and restarting the scene shows that the name and the
        // look come back from what was saved.
        Multiplayer.multiplayerSkeleton = null;
        Start("MultiplayerMenu");
        Run("press DownArrow", "press Return", "wait 1");
        Assert.Equal("Ann", Text(menu + "BtnPlayerName/Text"));
        Assert.Equal(look, Multiplayer.multiplayerSkeleton.Save());

        // Full Knight: the helmet row steps knights, the other rows show "-"; that too is saved.
        Run("press RightArrow", "press Return", "press DownArrow", "press Return");
        Assert.Equal("-", Text(menu + "BtnBody/Index"));
        // For a knight, the helmet row shows the knight's place, and
        // Options.GetMultiplayerSkeleton reads back a Full Knight.
        Assert.Equal(KnightIndex((GameState.SkeletonFullKnight)Multiplayer.multiplayerSkeleton), Text(menu + "BtnHelmet/Index"));
        Assert.Equal(Multiplayer.multiplayerSkeleton.Save(), PlayerPrefs.GetString("MultiplayerSkeleton"));
        Assert.IsType<GameState.SkeletonFullKnight>(Options.GetMultiplayerSkeleton());
    }

    /// <summary>The objects whose handlers a language or input change calls.</summary>
    private static object[] Listeners() {
        // Collects the targets of every handler on both events; an event that is null adds none.
        return new System.Delegate[] { Localization.onChangeLanguage, InputHandler.onChangeInput }
            .Where(d => d != null).SelectMany(d => d.GetInvocationList()).Select(d => d.Target).ToArray();
    }

    [Fact]
    public void DestroyedMenus_NoLongerListenToLanguageOrInputChanges() {
        // As at the program's start, no handler is left from an earlier test's scene.
        InputHandler.ClearChangeInputFuncs();
        Localization.ClearChangeLanguageFuncs();
        Start("MainMenu");
        Run("press Return", "wait 1");
        Transform canvas = Window_CharacterCreator.instance.transform.parent;
        Window_Credits credits = canvas.Find("Window_Credits").GetComponent<Window_Credits>();
        credits.Show();
        Window_EditCharacterCreator.Show("Ann", GameState.playerInfo.skeleton, null);
        Run("wait 1");
        // Each creator appears twice across the two events, and the credits appear at least once.
        Assert.Equal(2, Listeners().Count(t => t == (object)Window_CharacterCreator.instance));
        Assert.Equal(2, Listeners().Count(t => t == (object)Window_EditCharacterCreator.instance));
        Assert.Contains(credits, Listeners());
        Object.Destroy(canvas.gameObject);
        // Destroy takes effect only after the frame, hence the wait. A destroyed Component
        // compares equal to null through Unity's ==, which is how handlers left on dead objects
        // are found.
        Run("wait 1");
        Assert.DoesNotContain(Listeners(), t => t is Component c && c == null);

        Start("MultiplayerMenu");
        Run("press DownArrow", "press Return", "wait 1");
        // Of the menu handler targets, the live menu is the only one that is not destroyed.
        MultiplayerScene_Menu_Character menu = Listeners().OfType<MultiplayerScene_Menu_Character>().Single(c => c != null);
        Object.Destroy(menu.gameObject);
        Run("wait 1");
        Assert.DoesNotContain(Listeners(), t => t is Component c && c == null);
    }

    [Fact]
    public void CharacterCreators_ShownAgain_KeepOnePreviewCameraEach() {
        Start("MainMenu");
        Run("press Return", "wait 1");
        // Hiding and showing each creator again must not add preview cameras: the screen still
        // lists one skeleton body per creator, two in all, and the edit creator's preview faces
        // (0, -1).
        Window_CharacterCreator.Hide();
        Window_CharacterCreator.Show();
        Window_EditCharacterCreator.Show("Ann", GameState.playerInfo.skeleton, null);
        Window_EditCharacterCreator.Hide();
        Window_EditCharacterCreator.Show("Ann", GameState.playerInfo.skeleton, null);
        Run("wait 1");
        // One preview for each creator, and the one shown is live.
        Assert.Equal("alpha=1 texture=" + GameState.playerInfo.skeleton.GetSkeletonSpriteSheet().name + " facing (0.00, -1.00)", Shown("Canvas/Window_EditCharacterCreator/SkeletonCamera"));
        Assert.Equal(2, EngineLoop.Screen().Split('\n').Count(l => l.StartsWith("pfSkeleton_Camera(Clone)/Skeleton/Body ")));
    }

}
