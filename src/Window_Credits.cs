/*
 * Runs the credits panel of the main menu: five link rows that the player steps through with a
 * cursor menu. Selecting a row animates it and shows its background, and clicking opens a web page
 * in the Steam overlay. Label fonts and texts come from Localization and are refreshed on every
 * language change until the object is destroyed. The back button hands control to the main window
 * through MainMenuHandler.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using myNameSpace;
using cakeslice;

public class Window_Credits : MonoBehaviour, IMainMenuWindow {
    
    private CursorMenu cursorMenu;
    /// <summary>
    /// Kept in a field so that OnDestroy can unsubscribe the same delegate instance that Awake
    /// added.
    /// </summary>
    private MyUtils.DelVoid onChangeLanguage;

    private void Awake() {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Each label is found by child name on every call, so renaming a child in the scene stops
        // its label from updating.
        onChangeLanguage = () => {
            transform.Find("Label_Developer").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_CheckOut").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_ThankYou").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_Developer").GetComponent<Text>().text = Localization.GetString(Localization.Key.Developer);
            transform.Find("Label_CheckOut").GetComponent<Text>().text = Localization.GetString(Localization.Key.CheckOutSteamDiscussions);
            transform.Find("Label_ThankYou").GetComponent<Text>().text = Localization.GetString(Localization.Key.ThankYouForSupport);
        };
        // Called once directly because the event only fires on later changes, and without this
        // call the labels would show their scene text until then.
        onChangeLanguage();
        Localization.onChangeLanguage += onChangeLanguage;

        cursorMenu = new CursorMenu();
        // Rows are numbered 0 to 4, and the next two numbers name the row before and after, so the
        // rows form a ring: row 0 links back to 4 and row 4 on to 0. The false closure comes
        // before the true one, followed by the click handler.
        cursorMenu.AddCursorAction(0, 4, 1, -1, -1, SetBackgroundVisibility("Twitter", false), SetBackgroundVisibility("Twitter", true), Click_Twitter);
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Facebook", false), SetBackgroundVisibility("Facebook", true), Click_Facebook);
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Forum", false), SetBackgroundVisibility("Forum", true), Click_Forum);
        cursorMenu.AddCursorAction(3, 2, 4, -1, -1, SetBackgroundVisibility("Website", false), SetBackgroundVisibility("Website", true), Click_Website);
        cursorMenu.AddCursorAction(4, 3, 0, -1, -1, SetBackgroundVisibility("Art", false), SetBackgroundVisibility("Art", true), Click_Art);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= onChangeLanguage;
    }

    private void Update() {
        cursorMenu.Update();

        // This window does not hide itself here; switching to the Main window is left to
        // MainMenuHandler.
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Main);
        }
    }

    private void Click_Twitter() {
        SteamFriends.ActivateGameOverlayToWebPage("https://twitter.com/ExampleStudio");
    }

    private void Click_Facebook() {
        SteamFriends.ActivateGameOverlayToWebPage("https://www.facebook.com/ExampleStudio");
    }
    
    private void Click_Art() {
        SteamFriends.ActivateGameOverlayToWebPage("http://artist.example/");
    }

    private void Click_Forum() {
        SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/YOUR_STEAM_APP_ID/discussions/0/");
    }

    private void Click_Website() {
        SteamFriends.ActivateGameOverlayToWebPage("http://www.studio.example/");
    }

    /// <summary>
    /// Returns a closure instead of acting at once, so each row gets its own captured name and
    /// flag. The child and its "Background" are looked up each time it runs. True plays the bubble
    /// tween and shows the background; false plays the out tween and hides it.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => {
            if(visibility) {
                MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
            }
            else {
                MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
            }
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Update only runs while the GameObject is active, so cursor and back input are read only
    /// between Show and Hide.
    /// </summary>
    public void Show() {
        transform.gameObject.SetActive(true);
    }

    public void Hide() {
        transform.gameObject.SetActive(false);
    }


}
