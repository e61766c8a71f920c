/*
 * Runs the character creation window, where a row of cursor actions edits the player's name and
 * the skeleton held in GameState.playerInfo. A preview camera renders that skeleton into a
 * RawImage. Awake sets up the localized labels and the cursor actions, then hides the window, and
 * Show builds a fresh preview camera. Each edit rebuilds the skeleton's sprite sheet where needed,
 * hands the sheet to the preview and refreshes the position labels. While the name keyboard or the
 * skeleton-type choice is open, cursorMenu.active is off, and only their callbacks turn it back
 * on. Begin either sets up a tutorial battle or loads the overmap, depending on the game mode.
 */
using CodeMonkey.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_CharacterCreator : MonoBehaviour {

    /// <summary>
    /// Set by the most recent Awake; the static Show, Hide and IsVisible_Static all go through it,
    /// so they need that Awake to have run.
    /// </summary>
    public static Window_CharacterCreator instance;

    /// <summary>
    /// The kind of skeleton being edited; BodyParts is the enum's default value, so it is also the
    /// skeletonType field's value before any choice is made.
    /// </summary>
    enum SkeletonType {
        BodyParts,
        FullKnight,
    }


    /// <summary>
    /// Holds the eleven selectable rows and buttons, with ids 0 to 10 assigned in Awake.
    /// </summary>
    private CursorMenu cursorMenu;
    public Transform pfSkeleton_Camera;
    /// <summary>
    /// Assigned only in Show_Instance, so anything that touches the preview needs the window to
    /// have been shown once.
    /// </summary>
    private Skeleton_Camera skeletonCamera;
    private float animTimer = .7f;
    /// <summary>
    /// Index into animDirList for the preview's current facing; Show_Instance resets it to 0.
    /// </summary>
    private int animDir;
    /// <summary>
    /// Facings in the order Rotate steps through them: down, right, up, left.
    /// </summary>
    private List<Vector3> animDirList = new List<Vector3> {
        new Vector3(0f, -1f),
        new Vector3(1f, 0f),
        new Vector3(0f, 1f),
        new Vector3(-1f, 0f),
    };
    /// <summary>
    /// SetSkeletonType compares against this, so choosing the current type again leaves the
    /// skeleton untouched.
    /// </summary>
    private SkeletonType skeletonType;
    private MyUtils.DelVoid SetLanguage;


    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;

        // Sets the current language's font and text on every label; it runs once here and again on
        // each language change.
        SetLanguage = () => {
            transform.Find("Label_CharacterCreator").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_Name").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Helmet").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Body").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Weapon").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("SkinColor").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Gloves").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("RandomizeAll").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Rotate").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BeginBtn").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BackBtn").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("SpriteControls").Find("Label_Next").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("SpriteControls").Find("Label_Previous").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_CharacterCreator").GetComponent<Text>().text = Localization.GetString(Localization.Key.CharacterCreator).ToUpper();
            transform.Find("Label_Name").GetComponent<Text>().text = Localization.GetString(Localization.Key.Name) + ":";
            transform.Find("Helmet").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Helmet);
            transform.Find("Body").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Body);
            transform.Find("Weapon").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Weapon);
            transform.Find("SkinColor").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SkinColor);
            transform.Find("Gloves").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Gloves);
            transform.Find("RandomizeAll").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.RandomizeAll);
            transform.Find("Rotate").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Rotate).ToUpper();
            transform.Find("BeginBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Begin).ToUpper();
            transform.Find("BackBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("SpriteControls").Find("Label_Next").GetComponent<Text>().text = Localization.GetString(Localization.Key.Next).ToUpper();
            transform.Find("SpriteControls").Find("Label_Previous").GetComponent<Text>().text = Localization.GetString(Localization.Key.Previous).ToUpper();
        };
        SetLanguage();
        // Kept in a field so OnDestroy can remove it.
        Localization.onChangeLanguage += SetLanguage;

        // In each call, the four numbers after the action's own id are other actions' ids, with -1
        // for no link; for example Name (0) links to 1 (Helmet) and 7 (RandomBtn). Next come a
        // callback that hides the row's Background, one that shows it, and the action.
        cursorMenu = new CursorMenu();
        cursorMenu.AddCursorAction(0, -1, 1, -1, 7, SetBackgroundVisibility("Name", false), () => { transform.Find("Name").Find("Background").gameObject.SetActive(true); SetSpriteControlsVisibility(false); }, Change_Name);
        // Helmet, Body, Weapon and SkinColor pass a next action and, after a null slot, a previous
        // one, and show the next/previous sprite controls when selected; Name and Gloves hide
        // those controls, as Gloves only steps forward.
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Helmet", false), () => { transform.Find("Helmet").Find("Background").gameObject.SetActive(true); SetSpriteControlsVisibility(true); }, () => Change_Helmet(true), null, () => Change_Helmet(false));
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Body", false), () => { transform.Find("Body").Find("Background").gameObject.SetActive(true); SetSpriteControlsVisibility(true); }, () => Change_Body(true), null, () => Change_Body(false));
        cursorMenu.AddCursorAction(3, 2, 4, -1, -1, SetBackgroundVisibility("Weapon", false), () => { transform.Find("Weapon").Find("Background").gameObject.SetActive(true); SetSpriteControlsVisibility(true); }, () => Change_Weapon(true), null, () => Change_Weapon(false));
        cursorMenu.AddCursorAction(4, 3, 5, -1, -1, SetBackgroundVisibility("SkinColor", false), () => { transform.Find("SkinColor").Find("Background").gameObject.SetActive(true); SetSpriteControlsVisibility(true); }, () => Change_SkinColor(true), null, () => Change_SkinColor(false));
        cursorMenu.AddCursorAction(5, 4, 8, -1, -1, SetBackgroundVisibility("Gloves", false), () => { transform.Find("Gloves").Find("Background").gameObject.SetActive(true); SetSpriteControlsVisibility(false); }, Change_Gloves);
        cursorMenu.AddCursorAction(6, 8, -1, 9, -1, SetBackgroundVisibility("BeginBtn", false), SetBackgroundVisibility("BeginBtn", true), Button_Begin);
        cursorMenu.AddCursorAction(7, -1, 1, 0, 10, SetBackgroundVisibility("RandomBtn", false), SetBackgroundVisibility("RandomBtn", true), RandomizeName);
        cursorMenu.AddCursorAction(8, 5, 6, -1, -1, SetBackgroundVisibility("RandomizeAll", false), SetBackgroundVisibility("RandomizeAll", true), Randomize);
        cursorMenu.AddCursorAction(9, 8, -1, -1, 6, SetBackgroundVisibility("BackBtn", false), SetBackgroundVisibility("BackBtn", true), Button_Back);
        cursorMenu.AddCursorAction(10, -1, 1, 7, -1, SetBackgroundVisibility("SkeletonTypeBtn", false), SetBackgroundVisibility("SkeletonTypeBtn", true), Button_SkeletonType);

        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        SetSpriteControlsVisibility(false);

        // The window starts inactive, so Unity holds back Start, and with it the input
        // subscription, until the first Show activates the object.
        Hide_Instance();
    }

    /// <summary>
    /// Returns a closure that looks the row up by name each time it runs, so the cursor callbacks
    /// hold no cached references.
    /// </summary>
    MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
    }

    /// <summary>
    /// Points the rotate, next and previous icons at InputHandler's sprites for their button
    /// actions; Show_Instance also calls it, so the icons are right before any change event fires.
    /// </summary>
    void OnChangeInput() {
        transform.Find("Rotate").Find("RotateButton").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);

        transform.Find("SpriteControls").Find("Image_Next").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("SpriteControls").Find("Image_Previous").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_2);
    }

    void SetSpriteControlsVisibility(bool set) {
        transform.Find("SpriteControls").gameObject.SetActive(set);
    }

    void Start() {
        // Subscribed in Start, not Awake; removed in OnDestroy.
        InputHandler.onChangeInput += OnChangeInput;
    }

    void OnDestroy() {
        Localization.onChangeLanguage -= SetLanguage;
        InputHandler.onChangeInput -= OnChangeInput;
    }


    void Button_Back() {
        Loader.Load("MainMenu");
    }


    /// <summary>
    /// Full Knight is listed only when GameSettings.HasFullKnights() is true. The menu is switched
    /// off once the choice window opens, and each choice's callback switches it back on before
    /// applying its type.
    /// </summary>
    void Button_SkeletonType() {
        List<Window_MultipleChoice.Choice> choiceList = new List<Window_MultipleChoice.Choice>();
        choiceList.Add(new Window_MultipleChoice.Choice("Body Parts", () => {
            cursorMenu.active = true;
            SetSkeletonType(SkeletonType.BodyParts);
        }));
        if (GameSettings.HasFullKnights()) {
            choiceList.Add(new Window_MultipleChoice.Choice("Full Knight", () => {
                cursorMenu.active = true;
                SetSkeletonType(SkeletonType.FullKnight);
            }));
        }
        Window_MultipleChoice.Show("Skeleton Type", choiceList.ToArray());
        cursorMenu.active = false;
    }


    /// <summary>
    /// Replaces GameState.playerInfo.skeleton with a fresh skeleton of the chosen type, so edits
    /// made to the previous one are lost. In FullKnight mode the Helmet row becomes the knight
    /// selector, labelled Body, and the other rows show "-". The sheet is rebuilt before the
    /// preview is refreshed, so the camera gets the new look.
    /// </summary>
    void SetSkeletonType(SkeletonType skeletonType) {
        if (skeletonType != this.skeletonType) {
            this.skeletonType = skeletonType;
            switch (skeletonType) {
                case SkeletonType.BodyParts:
                    GameState.playerInfo.skeleton = new GameState.Skeleton();
                    transform.Find("Helmet").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Helmet);
                    transform.Find("Body").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Body);
                    transform.Find("Weapon").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Weapon);
                    transform.Find("SkinColor").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SkinColor);
                    transform.Find("Gloves").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Gloves);
                    break;
                case SkeletonType.FullKnight:
                    GameState.playerInfo.skeleton = new GameState.SkeletonFullKnight(false, GameSettings.GetDefaultFullKnight(), false);
                    transform.Find("Helmet").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Body);
                    transform.Find("Body").Find("Text").GetComponent<Text>().text = "-";
                    transform.Find("Weapon").Find("Text").GetComponent<Text>().text = "-";
                    transform.Find("SkinColor").Find("Text").GetComponent<Text>().text = "-";
                    transform.Find("Gloves").Find("Text").GetComponent<Text>().text = "-";
                    break;
            }
            GameState.playerInfo.skeleton.ReBuildSpriteSheet();
            RefreshSkeletonCamera();
            UpdateSelectedIndexes();
        }
    }




    /// <summary>
    /// Spends the chosen skeleton through TriggerUsageCount and spawns the starting heroes on the
    /// overmap before branching on the game mode.
    /// </summary>
    public void Button_Begin() {
        GameState.playerInfo.skeleton.TriggerUsageCount();
        Overmap.SpawnInitialHeroes(Overmap.map);
        // The campaign starts with a tutorial battle: the node's army holder supplies the enemy,
        // the node's soldier maximum and its base are both set from that army's size, and the
        // player's army is on the other side.
        if (GameState.IsGameMode_Campaign()) {
            OvermapNode startNode = new OvermapNode();
            startNode.type = OvermapNode.Type.Tutorial;
            startNode.SetupNodeMap(OvermapNode.NodeMap.Tutorial);
            startNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(startNode, true, 1);
            startNode.armySoldierAmountMax = startNode.overmapNodeArmyHolder.GetArmy().soldierAmount;
            startNode.armySoldierAmountMaxBase = startNode.armySoldierAmountMax;
            ArmyCombined myArmy = new ArmyCombined(new List<Army> { GameState.playerInfo.GetArmy() });
            ArmyCombined enemyArmy = new ArmyCombined(new List<Army> { startNode.overmapNodeArmyHolder.GetArmy() });

            // The node, the fighting armies and Overmap.temporaryNode are all set, and
            // reinforcements are disabled on the node, before Loader.Load, which is the last step.
            GameHandler.overmapNode = startNode;
            GameHandler.mapArmiesFighting = new MapArmiesFighting(myArmy, enemyArmy);

            Overmap.temporaryNode = GameHandler.overmapNode;
            Overmap.temporaryNode.DisablePlayerReinforcements();

            Loader.Load("GameScene");
        } else if (GameState.IsGameMode_NewGamePlus()) {
            Loader.Load("Overmap");
        }
    }

    /// <summary>
    /// Show_Instance calls this, so each opening starts with a new random name in both GameState
    /// and the Name label.
    /// </summary>
    void RandomizeName() {
        GameState.playerInfo.playerName = Hero_Info.GetRandomHeroName();
        transform.Find("Name").Find("Text").GetComponent<Text>().text = GameState.playerInfo.playerName;
    }

    /// <summary>
    /// A workshop skeleton is only logged, not changed; a GameState.Skeleton is randomized and
    /// rebuilt. The preview and the index labels are refreshed in every case.
    /// </summary>
    void Randomize() {
        if (GameState.playerInfo.skeleton.IsWorkshop()) {
            Debug.Log("Workshop skeleton");
        } else if (GameState.playerInfo.skeleton is GameState.Skeleton) {
            (GameState.playerInfo.skeleton as GameState.Skeleton).Randomize();
            (GameState.playerInfo.skeleton as GameState.Skeleton).ReBuildSpriteSheet();
        }

        RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    /// <summary>
    /// Writes each row's "position/count" label; the +1 makes the position one-based, so position 0
    /// in a list of 5 reads "1/5". Skin color uses skinColorIndex directly against
    /// GetMaxSkinColorCount rather than a possible-index list. Gloves has no counter.
    /// </summary>
    void UpdateSelectedIndexes() {
        // A full knight shows its position among the FullKnight sprites on the Helmet row and "-"
        // on the others.
        if (GameState.playerInfo.skeleton is GameState.SkeletonFullKnight) {
            transform.Find("Helmet").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.FullKnight, (GameState.playerInfo.skeleton as GameState.SkeletonFullKnight).fullKnightSpriteName) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.FullKnight).Count;
            transform.Find("Body").Find("Index").GetComponent<Text>().text = "-";
            transform.Find("Weapon").Find("Index").GetComponent<Text>().text = "-";
            transform.Find("SkinColor").Find("Index").GetComponent<Text>().text = "-";
        }
        if (GameState.playerInfo.skeleton is GameState.Skeleton) {
            transform.Find("Helmet").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.Helmet_Down, (GameState.playerInfo.skeleton as GameState.Skeleton).helmetIndex) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Helmet_Down).Count;
            transform.Find("Body").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.Body_Down, (GameState.playerInfo.skeleton as GameState.Skeleton).bodyIndex) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Body_Down).Count;
            transform.Find("Weapon").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.Weapon, (GameState.playerInfo.skeleton as GameState.Skeleton).weaponIndex) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Weapon).Count;
            transform.Find("SkinColor").Find("Index").GetComponent<Text>().text = ((GameState.playerInfo.skeleton as GameState.Skeleton).skinColorIndex + 1) + "/" + GameState.GetMaxSkinColorCount();
        }
    }

    /// <summary>
    /// The keyboard opens with the current name; SetName is its callback and re-enables the menu.
    /// </summary>
    void Change_Name() {
        cursorMenu.active = false;
        Window_GamepadKeyboard.Show(Localization.GetString(Localization.Key.PlayerName), GameState.playerInfo.playerName, SetName, 30);
    }
    /// <summary>
    /// Surrounding whitespace is trimmed, so a name made only of spaces is stored as an empty
    /// string.
    /// </summary>
    void SetName(string newName) {
        newName = newName.Trim();
        cursorMenu.active = true;
        GameState.playerInfo.playerName = newName;
        transform.Find("Name").Find("Text").GetComponent<Text>().text = GameState.playerInfo.playerName;
    }

    /// <summary>
    /// For a full knight this row steps through knights, otherwise through helmets; then the sheet
    /// is rebuilt, the preview refreshed and the counters updated, in that order.
    /// </summary>
    void Change_Helmet(bool next) {
        if (GameState.playerInfo.skeleton is GameState.SkeletonFullKnight) {
            // Full Knight
            if (next) {
                (GameState.playerInfo.skeleton as GameState.SkeletonFullKnight).NextKnight();
            } else {
                (GameState.playerInfo.skeleton as GameState.SkeletonFullKnight).PrevKnight();
            }
        } else {
            // Normal Skeleton
            if (next) {
                (GameState.playerInfo.skeleton as GameState.Skeleton).NextHelmet();
            } else {
                (GameState.playerInfo.skeleton as GameState.Skeleton).PrevHelmet();
            }
        }

        GameState.playerInfo.skeleton.ReBuildSpriteSheet();

        RefreshSkeletonCamera();
        UpdateSelectedIndexes();

    }
    /// <summary>
    /// Body, weapon and skin color do not apply to a full knight, so these methods return before
    /// touching the skeleton.
    /// </summary>
    void Change_Body(bool next) {
        if(GameState.playerInfo.skeleton is GameState.SkeletonFullKnight) {
            // Full Knight, not applicable
            return;
        }

        if (next) {
            (GameState.playerInfo.skeleton as GameState.Skeleton).NextBody();
        } else {
            (GameState.playerInfo.skeleton as GameState.Skeleton).PrevBody();
        }

        (GameState.playerInfo.skeleton as GameState.Skeleton).ReBuildSpriteSheet();

        RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }
    void Change_Weapon(bool next) {
        if (GameState.playerInfo.skeleton is GameState.SkeletonFullKnight) {
            // Full Knight, not applicable
            return;
        }

        if (next) {
            (GameState.playerInfo.skeleton as GameState.Skeleton).NextWeapon();
        } else {
            (GameState.playerInfo.skeleton as GameState.Skeleton).PrevWeapon();
        }

        (GameState.playerInfo.skeleton as GameState.Skeleton).ReBuildSpriteSheet();

        RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }
    void Change_SkinColor(bool next) {
        if (GameState.playerInfo.skeleton is GameState.SkeletonFullKnight) {
            // Full Knight, not applicable
            return;
        }

        if (next) {
            (GameState.playerInfo.skeleton as GameState.Skeleton).NextSkinColor();
        } else {
            (GameState.playerInfo.skeleton as GameState.Skeleton).PrevSkinColor();
        }

        (GameState.playerInfo.skeleton as GameState.Skeleton).ReBuildSpriteSheet();

        RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    /// <summary>
    /// Gloves only step forward and have no counter, so UpdateSelectedIndexes is not called.
    /// </summary>
    void Change_Gloves() {
        if (GameState.playerInfo.skeleton is GameState.SkeletonFullKnight) {
            // Full Knight, not applicable
            return;
        }
        (GameState.playerInfo.skeleton as GameState.Skeleton).NextGloves();
        (GameState.playerInfo.skeleton as GameState.Skeleton).ReBuildSpriteSheet();
        RefreshSkeletonCamera();
    }

    /// <summary>
    /// Hands the player's current sprite sheet to the preview; this needs Show_Instance to have
    /// created the camera.
    /// </summary>
    void RefreshSkeletonCamera() {
        skeletonCamera.ChangeSpriteSheet(GameState.playerInfo.GetSkeletonSpriteSheet());
    }

    /// <summary>
    /// Unity calls Update only while the window is active. Rotation is read here rather than
    /// through a cursor action, so it works whatever row is selected and even while
    /// cursorMenu.active is off.
    /// </summary>
    void Update() {
        cursorMenu.Update();

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_1)) {
            Rotate();
        }
    }

    /// <summary>
    /// Steps to the next facing and wraps after the last one: from 3 (left), (3 + 1) % 4 gives 0
    /// (down).
    /// </summary>
    void Rotate() {
        animDir = (animDir + 1) % animDirList.Count;
        skeletonCamera.unitAnimation.PlayAnim(myNameSpace.UnitAnimType.Idle, animDirList[animDir]);
    }

    /// <summary>
    /// Each show creates a new preview camera and destroys the previous one.
    /// </summary>
    void Show_Instance() {
        gameObject.SetActive(true);
        OvermapWindow_Timer.Hide();
        OvermapControls.isEnabled = false;
        UpdateSelectedIndexes();
        RandomizeName();

        // The render texture is destroyed on its own, since destroying the camera's GameObject
        // does not release it.
        if (skeletonCamera != null) {
            Destroy(skeletonCamera.renderTexture);
            Destroy(skeletonCamera.gameObject);
        }
        skeletonCamera = Instantiate(pfSkeleton_Camera, new Vector3(-1000, -2000), Quaternion.identity).GetComponent<Skeleton_Camera>();
        skeletonCamera.Setup(GameState.playerInfo.GetSkeletonSpriteSheet(), 1024);
        skeletonCamera.camera.orthographicSize = 10f;
        // Starts facing down, matching animDir 0, the first entry of animDirList.
        skeletonCamera.unitAnimation.PlayAnim(myNameSpace.UnitAnimType.Idle, new Vector3(0, -1));
        animDir = 0;
        skeletonCamera.skeleton.transform.position = skeletonCamera.skeleton.transform.position;

        // The preview appears in the window through this RawImage, which displays the camera's
        // render texture.
        transform.Find("SkeletonCamera").GetComponent<RawImage>().texture = skeletonCamera.renderTexture;
        cursorMenu.SelectFirstAction();
        OnChangeInput();
    }

    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
