/// <summary>
/// A window of the main menu that MainMenuHandler shows and hides.
/// </summary>
public interface IMainMenuWindow {

    void Show();

    void Hide();

}
