/*
 * Runs the character-customisation menu of the multiplayer scene, where the player edits the
 * shared `Multiplayer.multiplayerSkeleton` and watches it on a rotating preview. `Setup` registers
 * nine cursor actions whose callbacks lead to the `Change_*`, `Randomize`, name and back handlers,
 * and `Update` feeds that cursor menu every frame. A skeleton is either a parts-based
 * `GameState.Skeleton` or a `GameState.SkeletonFullKnight`, and `skeletonType` mirrors which one
 * is current, choosing the button labels and which handlers act. After each edit a handler
 * rebuilds the sprite sheet, then calls `RefreshSkeletonCamera` (push to the static skeleton
 * camera and save to Options), then usually `UpdateSelectedIndexes`. Dialogs switch
 * `cursorMenu.active` off while open, and their callbacks switch it back on.
 */
using System;
using System.Collections.Generic;
using myNameSpace;

using UnityEngine;
using UnityEngine.UI;

public class MultiplayerScene_Menu_Character : MonoBehaviour
{
    /// <summary>
    /// Used only by `Click_Back`, to return to the main sub-screen.
    /// </summary>
    public MultiplayerScene multiplayerScene;
    /// <summary>
    /// Created in `Setup` during `Awake`, so it exists before the first `Update` or `Show` touches
    /// it.
    /// </summary>
    private CursorMenu cursorMenu;

    /// <summary>
    /// Kept in step with the concrete type of `Multiplayer.multiplayerSkeleton`: set in `Show` from
    /// a type test and in `SetSkeletonType` when the player picks a mode.
    /// </summary>
    enum SkeletonType
    {
        BodyParts = 0,
        FullKnight = 1
    }


    /// <summary>
    /// Position in `animDirList` of the direction the preview faces; only `Rotate` changes it.
    /// </summary>
    private int animDir = 0;
    /// <summary>
    /// Four unit directions, (0,-1), (1,0), (0,1), (-1,0), that the preview steps through in order.
    /// </summary>
    private List<Vector3> animDirList;

    private SkeletonType skeletonType;
    /// <summary>
    /// Held in a field so that `OnDestroy` can unsubscribe the same delegate instance that `Awake`
    /// subscribed.
    /// </summary>
    private MyUtils.DelVoid redraw;

    public MultiplayerScene_Menu_Character() : base()
    {
        // This local hides the field of the same name until it is assigned to the field below; the
        // constructor only fills a list and makes no engine calls.
        List<Vector3> animDirList = new List<Vector3>();
        animDirList.Add(new Vector3(0, -1));
        animDirList.Add(new Vector3(1, 0));
        animDirList.Add(new Vector3(0, 1));
        animDirList.Add(new Vector3(-1, 0));

        this.animDirList = animDirList;
    }

    void Awake() 
    {
        Setup();

        redraw = () => 
        {
            // Every lookup here goes by child name, so renaming a child object in the hierarchy
            // makes `Find` return null and this line throw.
            this.transform.Find("Label_PlayerName").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("BtnHelmet").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("BtnBody").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("BtnWeapon").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("BtnSkinColor").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("BtnGloves").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("BtnRandomizeAll").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            this.transform.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            this.transform.Find("Label_PlayerName").GetComponent<Text>().text = Localization.GetString(Localization.Key.Name) + ":";
            this.transform.Find("BtnHelmet").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Helmet);
            this.transform.Find("BtnBody").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Body);
            this.transform.Find("BtnWeapon").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Weapon);
            this.transform.Find("BtnSkinColor").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SkinColor);
            this.transform.Find("BtnGloves").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Gloves);
            this.transform.Find("BtnRandomizeAll").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.RandomizeAll);
            this.transform.Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();
            // Full-knight mode relabels the part buttons.
            UpdateLabels();
        };

        // Called once at once, so the fonts and captions match the current language before the
        // first frame.
        redraw();
        // Keeps button fonts and captions in step with a language change while the screen is
        // alive; the handler captures this component, so OnDestroy removes it.
        Localization.onChangeLanguage += redraw;
    }

    void OnDestroy()
    {
        Localization.onChangeLanguage -= redraw;
    }
    void Start() 
    {
        this.UpdateSelectedIndexes();
        // Shows the shared skeleton camera's render texture in this screen's `RawImage`, so the
        // preview is whatever that camera draws.
        this.transform.Find("SkeletonCamera").GetComponent<RawImage>().texture = MultiplayerScene.skeletonCamera.renderTexture;
    }

    void Update()
    {
        // Navigation, selection and confirm go through the cursor menu. The rotate button below is
        // tested apart from it and without checking `cursorMenu.active`, so it turns the preview
        // whatever is selected.
        cursorMenu.Update();

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_1))
        {
            this.Rotate();
        }
    }

    private void Rotate()
    {
        // Wraps around the list: from 3 the next value is (3 + 1) % 4 = 0, back to the first
        // direction.
        animDir = (animDir + 1) % animDirList.Count;
        MultiplayerScene.skeletonCamera.unitAnimation.PlayAnim(myNameSpace.UnitAnimType.Idle, animDirList[animDir]);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Show() 
    {
        this.gameObject.SetActive(true);
        // The name is read again from saved options on each show rather than kept in this
        // component.
        this.transform.Find("BtnPlayerName").Find("Text").GetComponent<Text>().text = Options.GetMultiplayerName();
        // Each opening puts the cursor back on the first action, whatever was selected when the
        // screen was hidden.
        this.cursorMenu.SelectFirstAction();

        // Any skeleton that is not a `GameState.Skeleton` is treated as a full knight here.
        if (Multiplayer.multiplayerSkeleton is GameState.Skeleton)
        {
            skeletonType = SkeletonType.BodyParts;
        }
        else
        {
            skeletonType = SkeletonType.FullKnight;
        }
        UpdateLabels();
    }

    private void Setup()
    {
        this.cursorMenu = new CursorMenu();

        // Ids 0 and 1 form a top row linked left and right. Ids 2 to 8 form a column, and moving
        // down from 8 wraps to 0, while up from 0 or 1 goes to 8.
        cursorMenu.AddCursorAction(id: 0, up: 8, down: 2, left: -1, right: 1,
            onDeselect: SetBackgroundVisibility("BtnPlayerName", false),
            onSelect: SetBackgroundVisibility("BtnPlayerName", true),
            onConfirm: Change_Name);

        cursorMenu.AddCursorAction(id: 1, up: 8, down: 2, left: 0, right: -1,
            onDeselect: SetBackgroundVisibility("BtnSkeletonType", false),
            onSelect: SetBackgroundVisibility("BtnSkeletonType", true),
            onConfirm: Change_SkeletonType);

        // Confirm steps the helmet forward and the right direction steps it back; no left handler
        // is supplied.
        cursorMenu.AddCursorAction(id: 2, up: 1, down: 3, left: -1, right: -1,
            onDeselect: SetBackgroundVisibility("BtnHelmet", false),
            onSelect: SetBackgroundVisibility("BtnHelmet", true),
            onConfirm: () => 
                {
                    Change_Helmet(true);
                },
            onLeft: null, 
            onRight: () =>
                {
                    this.Change_Helmet(false);
                });

        cursorMenu.AddCursorAction(id: 3, up: 2, down: 4, left: -1, right: -1,
            onDeselect: SetBackgroundVisibility("BtnBody", false),
            onSelect: SetBackgroundVisibility("BtnBody", true),
            onConfirm: () =>
                {
                    this.Change_Body(true);
                },
            onLeft: null,
            onRight: () =>
                {
                    this.Change_Body(false);
                });

        cursorMenu.AddCursorAction(id: 4, up: 3, down: 5, left: -1, right: -1,
            onDeselect: SetBackgroundVisibility("BtnWeapon", false),
            onSelect: SetBackgroundVisibility("BtnWeapon", true),
            onConfirm: () =>
                {
                    this.Change_Weapon(true);
                },
            onLeft: null,
            onRight: () =>
                {
                    this.Change_Weapon(false);
                });

        cursorMenu.AddCursorAction(id: 5, up: 4, down: 6, left: -1, right: -1,
            onDeselect: SetBackgroundVisibility("BtnSkinColor", false),
            onSelect: SetBackgroundVisibility("BtnSkinColor", true),
            onConfirm: () =>
                {
                    this.Change_SkinColor(true);
                },
            onLeft: null,
            onRight: () =>
                {
                    this.Change_SkinColor(false);
                });

        // Confirm and right both call `Change_Gloves`, which only moves forward, so gloves cycle
        // one way.
        cursorMenu.AddCursorAction(id: 6, up: 5, down: 7, left: -1, right: -1,
            onDeselect: SetBackgroundVisibility("BtnGloves", false),
            onSelect: SetBackgroundVisibility("BtnGloves", true),
            onConfirm: () =>
                {
                    this.Change_Gloves();
                },
            onLeft: null,
            onRight: () =>
                {
                    this.Change_Gloves();
                });

        cursorMenu.AddCursorAction(id: 7, up: 6, down: 8, left: -1, right: -1,
            onDeselect: SetBackgroundVisibility("BtnRandomizeAll", false),
            onSelect: SetBackgroundVisibility("BtnRandomizeAll", true),
            onConfirm: Randomize);

        cursorMenu.AddCursorAction(id: 8, up: 7, down: 0, left: -1, right: -1,
            onDeselect: SetBackgroundVisibility("BtnBack", false),
            onSelect: SetBackgroundVisibility("BtnBack", true),
            onConfirm: Click_Back);

        // Runs after all nine actions are registered, before the first selection.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void Click_PlayerName()
    {
        Window_GamepadKeyboard.Show("Player Name", "", (str) => { }, 30, false);
    }

    private void Change_SkeletonType()
    {
        // The "Full Knight" choice is offered only when `GameSettings.HasFullKnights()` is true.
        // Otherwise the dialog lists "Body Parts" alone.
        List<Window_MultipleChoice.Choice> choices = new List<Window_MultipleChoice.Choice>();
        choices.Add(new Window_MultipleChoice.Choice("Body Parts", () => 
            {
                cursorMenu.active = true;
                this.SetSkeletonType(SkeletonType.BodyParts);
            }));
        if (GameSettings.HasFullKnights())
        {
            choices.Add(new Window_MultipleChoice.Choice("Full Knight", () =>
                {
                    cursorMenu.active = true;
                    this.SetSkeletonType(SkeletonType.FullKnight);
                }));
        }
        
        Window_MultipleChoice.Show("Skeleton Type", choices.ToArray());

        // The menu is disabled after the dialog opens. Each choice's callback enables it again
        // before applying the selected type.
        cursorMenu.active = false;
    }
    private void SetSkeletonType(SkeletonType skeletonType)
    {
        // Choosing the type that is already active does nothing: no new skeleton, no rebuild and
        // no save.
        if (skeletonType != this.skeletonType)
        {
            this.skeletonType = skeletonType;

            switch (skeletonType)
            {
                case SkeletonType.BodyParts:
                    // A new skeleton is built on each switch, so the part or knight choices made
                    // before the switch are not kept.
                    Multiplayer.multiplayerSkeleton = new GameState.Skeleton(false, false);
                    break;

                case SkeletonType.FullKnight:
                    Multiplayer.multiplayerSkeleton = new GameState.SkeletonFullKnight(false, GameSettings.GetDefaultFullKnight(), false);
                    break;
            }
            
            // Labels first, then the sprite sheet is rebuilt. The rebuild must come before
            // `RefreshSkeletonCamera`, which reads that sheet, shows it and saves the skeleton.
            this.UpdateLabels();
            Multiplayer.multiplayerSkeleton.ReBuildSpriteSheet();
            this.RefreshSkeletonCamera();
            UpdateSelectedIndexes();
        }
    }

    /// <summary>
    /// Relabels the five part buttons for the current `skeletonType`. In full-knight mode the
    /// helmet button becomes the one knight picker and the other four show "-".
    /// </summary>
    private void UpdateLabels()
    {
        switch (skeletonType)
        {
            case SkeletonType.BodyParts:
                this.transform.Find("BtnHelmet").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Helmet);
                this.transform.Find("BtnBody").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Body);
                this.transform.Find("BtnWeapon").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Weapon);
                this.transform.Find("BtnSkinColor").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.SkinColor);
                this.transform.Find("BtnGloves").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Gloves);
                break;

            case SkeletonType.FullKnight:
                this.transform.Find("BtnHelmet").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Body);
                this.transform.Find("BtnBody").Find("Text").GetComponent<Text>().text = "-";
                this.transform.Find("BtnWeapon").Find("Text").GetComponent<Text>().text = "-";
                this.transform.Find("BtnSkinColor").Find("Text").GetComponent<Text>().text = "-";
                this.transform.Find("BtnGloves").Find("Text").GetComponent<Text>().text = "-";
                break;
        }

    }

    private void Click_Back()
    {
        // Nothing is saved here, because every change has already been written through
        // `RefreshSkeletonCamera`.
        this.multiplayerScene.SetActiveSub(MultiplayerScene.Sub.Main);
    }

    private void Randomize()
    {
        // Only a parts-based skeleton is randomised and rebuilt; a full knight only gets its
        // preview refreshed and saved again.
        if (Multiplayer.multiplayerSkeleton is GameState.Skeleton)
        {
            (Multiplayer.multiplayerSkeleton as GameState.Skeleton).Randomize();
            Multiplayer.multiplayerSkeleton.ReBuildSpriteSheet();
        }
        this.RefreshSkeletonCamera();
    }

    /// <summary>
    /// Writes a "position/count" label beside each button. With the +1, a position of 2 among 5
    /// possible indexes reads "3/5". Gloves have no index label.
    /// </summary>
    private void UpdateSelectedIndexes()
    {
        // In full-knight mode only the helmet button shows a position, here of the current knight
        // sprite; the body, weapon and skin colour labels read "-".
        if (Multiplayer.multiplayerSkeleton is GameState.SkeletonFullKnight)
        {
            this.transform.Find("BtnHelmet").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.FullKnight, (Multiplayer.multiplayerSkeleton as GameState.SkeletonFullKnight).fullKnightSpriteName, false) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.FullKnight, false).Count;
            this.transform.Find("BtnBody").Find("Index").GetComponent<Text>().text = "-";
            this.transform.Find("BtnWeapon").Find("Index").GetComponent<Text>().text = "-";
            this.transform.Find("BtnSkinColor").Find("Index").GetComponent<Text>().text = "-";
        }

        if (Multiplayer.multiplayerSkeleton is GameState.Skeleton)
        {
            this.transform.Find("BtnHelmet").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.Helmet_Down, (Multiplayer.multiplayerSkeleton as GameState.Skeleton).helmetIndex, false) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Helmet_Down, false).Count;
            this.transform.Find("BtnBody").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.Body_Down, (Multiplayer.multiplayerSkeleton as GameState.Skeleton).bodyIndex, false) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Body_Down, false).Count;
            this.transform.Find("BtnWeapon").Find("Index").GetComponent<Text>().text = (GameSettings.GetCurrentIndexInPossibleIndexes(GameSettings.SpriteType.Weapon, (Multiplayer.multiplayerSkeleton as GameState.Skeleton).weaponIndex, false) + 1) + "/" + GameSettings.GetPossibleIndexes(GameSettings.SpriteType.Weapon, false).Count;
            // Skin colour uses the raw `skinColorIndex` plus one against
            // `GameState.GetMaxSkinColorCount()`, not a position in a list of possible indexes.
            this.transform.Find("BtnSkinColor").Find("Index").GetComponent<Text>().text = ((Multiplayer.multiplayerSkeleton as GameState.Skeleton).skinColorIndex + 1) + "/" + GameState.GetMaxSkinColorCount();
        }
    }

    // Change

    private void Change_Name()
    {
        // Disabled while the on-screen keyboard is open. `SetName`, passed as the callback,
        // enables the menu again.
        this.cursorMenu.active = false;
        // The keyboard starts with the currently saved name.
        Window_GamepadKeyboard.Show(Localization.GetString(Localization.Key.PlayerName), Options.GetMultiplayerName(), this.SetName, 30, false);
    }
    private void SetName(string newName)
    {
        this.cursorMenu.active = true;
        Options.SaveMultiplayerName(newName);
        // Shows the name as read back from Options, not the raw `newName` argument.
        this.transform.Find("BtnPlayerName").Find("Text").GetComponent<Text>().text = Options.GetMultiplayerName();
    }
    private void Change_Helmet(bool next)
    {
        // For a full knight the helmet button cycles whole knights; otherwise it cycles helmets.
        if (Multiplayer.multiplayerSkeleton is GameState.SkeletonFullKnight)
        {
            if (next)
            {
                (Multiplayer.multiplayerSkeleton as GameState.SkeletonFullKnight).NextKnight();
            }
            else
            {
                (Multiplayer.multiplayerSkeleton as GameState.SkeletonFullKnight).PrevKnight();
            }
        }
        else
        {
            if (next)
            {
                (Multiplayer.multiplayerSkeleton as GameState.Skeleton).NextHelmet();
            }
            else
            {
                (Multiplayer.multiplayerSkeleton as GameState.Skeleton).PrevHelmet();
            }
        }

        // The same three steps follow every edit: rebuild the sprite sheet, then show and save it,
        // then refresh the index labels.
        Multiplayer.multiplayerSkeleton.ReBuildSpriteSheet();
        this.RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    private void Change_Body(bool next)
    {
        if (Multiplayer.multiplayerSkeleton is GameState.SkeletonFullKnight)
        {
            // Body, weapon, skin colour and glove changes are ignored for a full knight, matching
            // the "-" labels shown on those buttons.
            return;
        }

        if (next)
        {
            (Multiplayer.multiplayerSkeleton as GameState.Skeleton).NextBody();
        } 
        else
        {
            (Multiplayer.multiplayerSkeleton as GameState.Skeleton).PrevBody();
        }

        Multiplayer.multiplayerSkeleton.ReBuildSpriteSheet();
        this.RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    private void Change_Weapon(bool next)
    {
        if (Multiplayer.multiplayerSkeleton is GameState.SkeletonFullKnight)
        {
            return;
        }

        if (next)
        {
            (Multiplayer.multiplayerSkeleton as GameState.Skeleton).NextWeapon();
        }
        else
        {
            (Multiplayer.multiplayerSkeleton as GameState.Skeleton).PrevWeapon();
        }

        Multiplayer.multiplayerSkeleton.ReBuildSpriteSheet();
        this.RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    private void Change_SkinColor(bool next)
    {
        if (Multiplayer.multiplayerSkeleton is GameState.SkeletonFullKnight)
        {
            return;
        }

        if (next)
        {
            (Multiplayer.multiplayerSkeleton as GameState.Skeleton).NextSkinColor();
        }
        else
        {
            (Multiplayer.multiplayerSkeleton as GameState.Skeleton).PrevSkinColor();
        }

        Multiplayer.multiplayerSkeleton.ReBuildSpriteSheet();
        this.RefreshSkeletonCamera();
        UpdateSelectedIndexes();
    }

    private void Change_Gloves()
    {
        if (Multiplayer.multiplayerSkeleton is GameState.SkeletonFullKnight)
        {
            return;
        }

        (Multiplayer.multiplayerSkeleton as GameState.Skeleton).NextGloves();

        // No index refresh follows, since there is no gloves index label to update.
        Multiplayer.multiplayerSkeleton.ReBuildSpriteSheet();
        this.RefreshSkeletonCamera();
    }

    private void RefreshSkeletonCamera()
    {
        // Pushes the skeleton's current sprite sheet to the shared preview camera, then saves the
        // skeleton, so every visible change is stored at once.
        MultiplayerScene.skeletonCamera.ChangeSpriteSheet(Multiplayer.multiplayerSkeleton.GetSkeletonSpriteSheet());
        Options.SaveMultiplayerSkeleton(Multiplayer.multiplayerSkeleton);
    }

    /// <summary>
    /// Each overload returns a closure. The `Background` child is looked up when the closure runs,
    /// not when it is created.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform parent, string transformName, bool visibility)
    {
        return () => { parent.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
    }
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility)
    {
        // This is the overload `Setup` uses: it finds the named child of this object, then its
        // `Background`, on each select or deselect.
        return () => { this.transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
    }
    private MyUtils.DelVoid SetBackgroundVisibility(Transform backgroundParent, bool visibility)
    {
        return () => { backgroundParent.Find("Background").gameObject.SetActive(visibility); };
    }
}
