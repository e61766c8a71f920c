/*
 * Runs the character creator overlay. It edits an ISkeleton through an eight-row cursor menu,
 * renders a live preview through a spawned camera prefab, and hands the result to the OnOk
 * callback before loading the "Overmap" scene. Awake builds the menu and hides the window. Show
 * must then supply the skeleton and spawn the camera before any edit, rotate or refresh, because
 * those all use the skeleton and skeletonCamera fields. Every part change follows the same
 * sequence: rebuild the sprite sheet, pass it to the camera, then rewrite the row index texts.
 * Language and input-device events are subscribed until OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class Window_EditCharacterCreator : MonoBehaviour {

    /// <summary>
    /// Set in Awake; the static Show, Hide and IsVisible_Static all go through it.
    /// </summary>
    public static Window_EditCharacterCreator instance;

    private CursorMenu cursorMenu;

    /// <summary>
    /// Prefab assigned in the inspector; a fresh copy is spawned on every Show.
    /// </summary>
    public Transform pfSkeleton_Camera;
    private Skeleton_Camera skeletonCamera;

    private float animTimer;
    /// <summary>
    /// Index into animDirList; Rotate advances it and Show resets it to 0.
    /// </summary>
    private int animDir;
    private List<Vector3> animDirList;


    /// <summary>
    /// Show_Instance assigns this field directly, so each Show replaces any earlier handler instead
    /// of adding to it.
    /// </summary>
    public event OnOkEventHandler OnOk;
    public delegate void OnOkEventHandler(ISkeleton skeleton);

    private enum SkeletonType {
        BodyParts,
        FullKnight,
    }
    /// <summary>
    /// Records the current kind so that SetSkeletonType does nothing when the same kind is picked
    /// again. Show_Instance derives it from the skeleton it is given.
    /// </summary>
    private SkeletonType skeletonType;

    // Starting character
    private ISkeleton skeleton;
    private MyUtils.DelVoid onChangeLanguage;
    
    /// <summary>
    /// Builds the rotation order down, right, up, left as 2D facing vectors. Rotate walks this list
    /// in that order.
    /// </summary>
    public Window_EditCharacterCreator() {
        this.animTimer = .7f;
        List<Vector3> directionList = new List<Vector3>();
        directionList.Add(new Vector3(0, -1));
        directionList.Add(new Vector3(1, 00));
        directionList.Add(new Vector3(0, +1));
        directionList.Add(new Vector3(-1, 0));
        this.animDirList = directionList;
    }

    private void Awake() {
        instance = this;

        // Zeroing both offsets stretches the panel to the full size of its anchors.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;

        onChangeLanguage = () => {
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
            transform.Find("SpriteControls").Find("Label_Next").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("SpriteControls").Find("Label_Previous").GetComponent<Text>().font = Localization.GetFont();

            // The title, Rotate, Ok, Next and Previous texts are upper-cased, and the Name label
            // gets a trailing colon.
            transform.Find("Label_CharacterCreator").GetComponent<Text>().text = Localization.GetString(Localization.Key.CharacterCreator).ToUpper();
            transform.Find("Label_Name").GetComponent<Text>().text = Localization.GetString(Localization.Key.Name) + ":";
            transform.Find("Helmet").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Helmet);
            transform.Find("Body").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Body);
            transform.Find("Weapon").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Weapon);
            transform.Find("SkinColor").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SkinColor);
            transform.Find("Gloves").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Gloves);
            transform.Find("RandomizeAll").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.RandomizeAll);
            transform.Find("Rotate").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Rotate).ToUpper();
            transform.Find("BeginBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();

            transform.Find("SpriteControls").Find("Label_Next").GetComponent<Text>().text = Localization.GetString(Localization.Key.Next).ToUpper();
            transform.Find("SpriteControls").Find("Label_Previous").GetComponent<Text>().text = Localization.GetString(Localization.Key.Previous).ToUpper();
        };
        onChangeLanguage();
        // Localization keeps the subscription until OnDestroy, so labels update even while the
        // window is hidden.
        Localization.onChangeLanguage += onChangeLanguage;

        cursorMenu = new CursorMenu();
        // Eight rows, 0 to 7, joined in a ring as in the other menus: row 0 links back to 7 and
        // row 7 on to 0. Row 0 only toggles its background and opens the type chooser.
        cursorMenu.AddCursorAction(0, 7, 1, -1, -1, SetBackgroundVisibility("SkeletonTypeBtn", false), SetBackgroundVisibility("SkeletonTypeBtn", true), Button_SkeletonType);
        // On the four cycling rows, selecting shows the Next and Previous hints. The closure after
        // the select one steps forward and the last steps back, in line with the hint icons that
        // OnChangeInput binds to the select and second action buttons.
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Helmet", false), () => {
            transform.Find("Helmet").Find("Background").gameObject.SetActive(true);
            SetSpriteControlsVisibility(true);
        }, () => {
            Change_Helmet(true);
        }, null, () => {
            Change_Helmet(false);
        });
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Body", false), () => {
            transform.Find("Body").Find("Background").gameObject.SetActive(true);
            SetSpriteControlsVisibility(true);
        }, () => {
            Change_Body(true);
        }, null, () => {
            Change_Body(false);
        });
        cursorMenu.AddCursorAction(3, 2, 4, -1, -1, SetBackgroundVisibility("Weapon", false), () => {
            transform.Find("Weapon").Find("Background").gameObject.SetActive(true);
            SetSpriteControlsVisibility(true);
        }, () => {
            Change_Weapon(true);
        }, null, () => {
            Change_Weapon(false);
        });
        cursorMenu.AddCursorAction(4, 3, 5, -1, -1, SetBackgroundVisibility("SkinColor", false), () => {
            transform.Find("SkinColor").Find("Background").gameObject.SetActive(true);
            SetSpriteControlsVisibility(true);
        }, () => {
            Change_SkinColor(true);
        }, null, () => {
            Change_SkinColor(false);
        });
        // Gloves only steps forward on click, so selecting this row hides the Next and Previous
        // hints instead of showing them.
        cursorMenu.AddCursorAction(5, 4, 6, -1, -1, SetBackgroundVisibility("Gloves", false), () => {
            transform.Find("Gloves").Find("Background").gameObject.SetActive(true);
            SetSpriteControlsVisibility(false);
        }, Change_Gloves);
        cursorMenu.AddCursorAction(6, 5, 7, -1, -1, SetBackgroundVisibility("RandomizeAll", false), SetBackgroundVisibility("RandomizeAll", true), Randomize);
        cursorMenu.AddCursorAction(7, 6, 0, -1, -1, SetBackgroundVisibility("BeginBtn", false), SetBackgroundVisibility("BeginBtn", true), Button_Begin);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        // The hints start hidden because the first row is the type button, which does not cycle
        // anything.
        SetSpriteControlsVisibility(false);

        // The window starts hidden and stays inactive until Show is called.
        Hide_Instance();
    }

    /// <summary>
    /// Unlike the credits panel, this version only toggles the "Background" child and plays no
    /// tween.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Swaps the three button icons for the sprites of the current input device. Show_Instance also
    /// calls it directly, so the icons are correct on opening even if no change event has fired.
    /// </summary>
    private void OnChangeInput() {
        transform.Find("Rotate").Find("RotateButton").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
        transform.Find("SpriteControls").Find("Image_Next").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("SpriteControls").Find("Image_Previous").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_2);
    }

    private void SetSpriteControlsVisibility(bool set) {
        transform.Find("SpriteControls").gameObject.SetActive(set);
    }
    
    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= onChangeLanguage;
        InputHandler.onChangeInput -= OnChangeInput;
    }

    /// <summary>
    /// While the chooser is open the cursor menu is disabled so the same input does not also drive
    /// this window; each choice turns it back on before applying its type. The Full Knight choice
    /// is only offered when GameSettings.HasFullKnights returns true.
    /// </summary>
    private void Button_SkeletonType() {
        List<Window_MultipleChoice.Choice> list = new List<Window_MultipleChoice.Choice>();
        list.Add(new Window_MultipleChoice.Choice("Body Parts", () => {
            cursorMenu.active = true;
            SetSkeletonType(SkeletonType.BodyParts);
        }));
        if(GameSettings.HasFullKnights()) {
            list.Add(new Window_MultipleChoice.Choice("Full Knight", () => {
                cursorMenu.active = true;
                SetSkeletonType(SkeletonType.FullKnight);
            }));
        }
        Window_MultipleChoice.Show("Skeleton Type", list.ToArray());
        cursorMenu.active = false;
    }

    /// <summary>
    /// Picking the current type again keeps the skeleton and its edits. A new type replaces the
    /// skeleton with a fresh default one, so earlier part choices are lost. Full knights reuse the
    /// Helmet row as the knight selector, labelled Body, and mark the other rows "-".
    /// </summary>
    private void SetSkeletonType(SkeletonType skeletonType) {
        if(skeletonType != this.skeletonType) {
            this.skeletonType = skeletonType;
            switch (skeletonType) {
                // Any unlisted value falls through to the body-parts branch.
                default:
                case SkeletonType.BodyParts:
                    this.skeleton = new GameState.Skeleton();
                    transform.Find("Helmet").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Helmet);
                    transform.Find("Body").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Body);
                    transform.Find("Weapon").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Weapon);
                    transform.Find("SkinColor").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SkinColor);
                    transform.Find("Gloves").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Gloves);
                    break;
                case SkeletonType.FullKnight:
                    this.skeleton = new GameState.SkeletonFullKnight(false, GameSettings.GetDefaultFullKnight(), false);
                    transform.Find("Helmet").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Body);
                    transform.Find("Body").Find("Text").GetComponent<Text>().text = "-";
                    transform.Find("Weapon").Find("Text").GetComponent<Text>().text = "-";
                    transform.Find("SkinColor").Find("Text").GetComponent<Text>().text = "-";
                    transform.Find("Gloves").Find("Text").GetComponent<Text>().text = "-";
                    break;
            }
            // Same sequence as a part change: rebuild the sheet, hand it to the camera, then
            // rewrite the index texts.
            skeleton.ReBuildSpriteSheet();
            RefreshSkeletonCamera();
            UpdateSelectedIndexes();
        }
    }

    /// <summary>
    /// OnOk gets the skeleton before the scene load starts. With no handler set, the scene is still
    /// loaded.
    /// </summary>
    public void Button_Begin() {
        if(OnOk != null) {
            OnOk(skeleton);
        }
        Loader.Load("Overmap");
    }

    /// <summary>
    /// Workshop skeletons are only logged and left unchanged, and full knights are not randomized
    /// either. The preview and indexes are refreshed in every case.
    /// </summary>
    private void Randomize() {
        if(skeleton.IsWorkshop()) {
            Debug.Log("Workshop skeleton");
        }
        else if(skeleton is GameState.Skeleton) {
            (skeleton as GameState.Skeleton).Randomize();
            (skeleton as GameState.Skeleton).ReBuildSpriteSheet();
        }
        RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    /// <summary>
    /// Writes each row as a 1-based position over the number of options: a part at position 2 of 5
    /// possible indexes shows "3/5". Skin color instead uses its raw index plus one over
    /// GameState.GetMaxSkinColorCount. The Gloves row has no index text here.
    /// </summary>
    private void UpdateSelectedIndexes() {
        if(skeleton is GameState.SkeletonFullKnight) {
            this.transform.Find("Helmet").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.FullKnight, (skeleton as GameState.SkeletonFullKnight).fullKnightSpriteName) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.FullKnight).Count;
            this.transform.Find("Body").Find("Index").GetComponent<Text>().text = "-";
            this.transform.Find("Weapon").Find("Index").GetComponent<Text>().text = "-";
            this.transform.Find("SkinColor").Find("Index").GetComponent<Text>().text = "-";
        }
        if(skeleton is GameState.Skeleton) {
            this.transform.Find("Helmet").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.Helmet_Down, (skeleton as GameState.Skeleton).helmetIndex) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Helmet_Down).Count;
            this.transform.Find("Body").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.Body_Down, (skeleton as GameState.Skeleton).bodyIndex) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Body_Down).Count;
            this.transform.Find("Weapon").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.Weapon, (skeleton as GameState.Skeleton).weaponIndex) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Weapon).Count;
            this.transform.Find("SkinColor").Find("Index").GetComponent<Text>().text = ((skeleton as GameState.Skeleton).skinColorIndex + 1) + "/" + GameState.GetMaxSkinColorCount();
        }
    }

    /// <summary>
    /// On a full knight the Helmet row cycles the knight itself; otherwise it cycles the helmet.
    /// The sheet has to be rebuilt before RefreshSkeletonCamera, which passes the rebuilt sheet to
    /// the preview.
    /// </summary>
    private void Change_Helmet(bool next) {
        if(skeleton is GameState.SkeletonFullKnight) {
            if(next) {
                (skeleton as GameState.SkeletonFullKnight).NextKnight();
            }
            else {
                (skeleton as GameState.SkeletonFullKnight).PrevKnight();
            }
        }
        else {
            if(next) {
                (skeleton as GameState.Skeleton).NextHelmet();
            }
            else {
                (skeleton as GameState.Skeleton).PrevHelmet();
            }
        }
        skeleton.ReBuildSpriteSheet();
        RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    /// <summary>
    /// Full knights have no separate body, so the call does nothing; its row shows "-".
    /// </summary>
    private void Change_Body(bool next) {
        if(skeleton is GameState.SkeletonFullKnight) {
            return;
        }
        if(next) {
            (skeleton as GameState.Skeleton).NextBody();
        }
        else {
            (skeleton as GameState.Skeleton).PrevBody();
        }
        (skeleton as GameState.Skeleton).ReBuildSpriteSheet();
        RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    /// <summary>
    /// Returns at once for full knights, whose Weapon row is marked "-".
    /// </summary>
    private void Change_Weapon(bool next) {
        if(skeleton is GameState.SkeletonFullKnight) {
            return;
        }
        if(next) {
            (skeleton as GameState.Skeleton).NextWeapon();
        }
        else {
            (skeleton as GameState.Skeleton).PrevWeapon();
        }
        (skeleton as GameState.Skeleton).ReBuildSpriteSheet();
        RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    /// <summary>
    /// Returns at once for full knights, whose SkinColor row is marked "-".
    /// </summary>
    private void Change_SkinColor(bool next) {
        if(skeleton is GameState.SkeletonFullKnight) {
            return;
        }
        if(next) {
            (skeleton as GameState.Skeleton).NextSkinColor();
        }
        else {
            (skeleton as GameState.Skeleton).PrevSkinColor();
        }
        (skeleton as GameState.Skeleton).ReBuildSpriteSheet();
        RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    /// <summary>
    /// Moves forward only and skips UpdateSelectedIndexes, since no gloves index is shown.
    /// </summary>
    private void Change_Gloves() {
        if(skeleton is GameState.SkeletonFullKnight) {
            return;
        }
        (skeleton as GameState.Skeleton).NextGloves();
        (skeleton as GameState.Skeleton).ReBuildSpriteSheet();
        RefreshSkeletonCamera();
    }

    /// <summary>
    /// Needs the skeletonCamera spawned by Show_Instance.
    /// </summary>
    private void RefreshSkeletonCamera() {
        skeletonCamera.ChangeSpriteSheet(skeleton.GetSkeletonSpriteSheet());
    }

    private void Update() {
        cursorMenu.Update();

        // The same button whose icon OnChangeInput places on the Rotate label.
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_1)) {
            Rotate();
        }
    }

    private void Rotate() {
        // Wraps around the four directions: from 3 (left), (3 + 1) % 4 gives 0 (down).
        animDir = (animDir + 1) % animDirList.Count;
        skeletonCamera.unitAnimation.PlayAnim(UnitAnimType.Idle, animDirList[animDir]);
    }

    private void Show_Instance(string name, ISkeleton skeleton, OnOkEventHandler OnOk) {
        gameObject.SetActive(true);
        this.skeleton = skeleton;
        // Keeps skeletonType in step with the given skeleton, so a later SetSkeletonType compares
        // against the right kind.
        skeletonType = skeleton is GameState.SkeletonFullKnight ? SkeletonType.FullKnight : SkeletonType.BodyParts;

        this.OnOk = OnOk;

        this.transform.Find("Name").Find("Text").GetComponent<Text>().text = name;

        // Opening the creator hides the overmap timer and turns off overmap controls; this file
        // does not turn them back on.
        OvermapWindow_Timer.Hide();

        OvermapControls.isEnabled = false;

        UpdateSelectedIndexes();

        // Character camera; the one from an earlier show is destroyed.
        if (skeletonCamera != null) {
            Destroy(skeletonCamera.renderTexture);
            Destroy(skeletonCamera.gameObject);
        }
        // Spawns the preview at (-1000, -2000) in world space with no rotation.
        skeletonCamera = Instantiate(pfSkeleton_Camera, new Vector3(-1000, -2000), Quaternion.identity).GetComponent<Skeleton_Camera>();
        skeletonCamera.Setup(skeleton.GetSkeletonSpriteSheet(), 1024);
        skeletonCamera.camera.orthographicSize = 10f;

        // Always starts facing down, so the first Rotate turns right.
        skeletonCamera.unitAnimation.PlayAnim(UnitAnimType.Idle, new Vector3(0, -1));
        animDir = 0;

        skeletonCamera.skeleton.transform.position = skeletonCamera.skeleton.transform.position;

        // Each Show creates a new camera with its own render texture, so the RawImage has to be
        // pointed at it again.
        this.transform.Find("SkeletonCamera").GetComponent<RawImage>().texture = skeletonCamera.renderTexture;

        // The cursor returns to the first row every time the window opens, where the hints hide.
        cursorMenu.SelectFirstAction();
        SetSpriteControlsVisibility(false);

        OnChangeInput();
    }
    
    /// <summary>
    /// Only deactivates the window; the preview camera stays until the next Show replaces it or the
    /// scene ends.
    /// </summary>
    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(string name, ISkeleton skeleton, OnOkEventHandler OnOk) {
        instance.Show_Instance(name, skeleton, OnOk);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
