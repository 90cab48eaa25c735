/*
 * Starts asynchronous scene loads by resource path and switches the soundtrack between gameplay
 * and menu music. The static loaders can be called from any code. The parameterless instance
 * methods wrap them one to one and discard the returned AsyncOperation, and Start and Update are
 * empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager: MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static AsyncOperation loadMainSceneStatic()
    {
        // The gameplay soundtrack is set before the load starts, while loadStartScreenStatic sets
        // the menu soundtrack after starting its load.
        AudioManager.setSoundtrack(AudioManager.GAMEPLAY_SOUNDTRACK);
        return SceneManager.LoadSceneAsync("Scenes/MainScene");
    }

    public static void loadOptionsStatic()
    {
        SceneManager.LoadSceneAsync("Scenes/Options");
    }

    public static void loadStartScreenStatic()
    {
        SceneManager.LoadSceneAsync("Scenes/StartScreen");
        AudioManager.setSoundtrack(AudioManager.MENU_SOUNDTRACK);
    }

    public static AsyncOperation loadLeaderBoardStatic() {
        return SceneManager.LoadSceneAsync("Scenes/AndroidLeaderBoard");
    }

    public static AsyncOperation loadAchievementsStatic() {
        return SceneManager.LoadSceneAsync("Scenes/Achievements");
    }

    public void loadMainScene()
    {
        loadMainSceneStatic();
    }

    public void loadOptions()
    {
        loadOptionsStatic();
    }

    public void loadStartScreen()
    {
        loadStartScreenStatic();
    }

    public void loadAchievements() {
        loadAchievementsStatic();
    }

    public void loadLeaderBoard() {
        loadLeaderBoardStatic();
    }
}
