/*
 * Runs the pause and main-menu state and draws the whole menu GUI with Unity's immediate-mode GUI.
 * LateUpdate watches Escape and changes in cursor lock, then calls PauseGame or UnPauseGame. Those
 * two switch Time.timeScale, audio pause, cursor lock, a camera pause effect and every
 * HideGuiWhenPaused component. IsGamePaused reads the paused state back from isMainMenu or a zero
 * time scale, so the time scale is the shared state. OnGUI then draws the title, the in-game
 * control panel or the level name, and the page that currentPage selects, each page wrapped by
 * BeginPage and EndPage. Start must run first, because later code uses the gameStatus it looks up
 * without a null check.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Shooter Engine/GUI/Pause Menu")]
public class PauseMenuGUI : MonoBehaviour
{
    /// <summary>
    /// When set, the menu is always up: IsGamePaused returns true, time is never frozen, the first
    /// button reads "New Game", and Escape cannot close the main page.
    /// </summary>
    public bool isMainMenu;
    /// <summary>
    /// None means no pause page is drawn. PauseGame sets Main, UnPauseGame sets None, and the page
    /// buttons move between the other values.
    /// </summary>
    private Page currentPage;
    private GameStatus gameStatus;
    private LevelStatus levelStatus;
    private Player player;
    /// <summary>
    /// Camera component whose type is GameStatus.pauseEffect. It is enabled while paused, and OnGUI
    /// draws the alternate background only when it is null.
    /// </summary>
    private MonoBehaviour pauseEffect;
    private float savedTimeScale;
    /// <summary>
    /// Selected tab index into toolbarStrings; ShowToolbar's switch maps 0 to 3 onto the audio,
    /// graphics, game and system panels.
    /// </summary>
    private int toolbarInt;
    private string[] toolbarStrings = new string[] { "Audio", "Graphics", "Game", "System" };
    /// <summary>
    /// One scroll offset shared by the level list and the resolution list, so scrolling one view
    /// also moves the other.
    /// </summary>
    private Vector2 scrollPosition;
    /// <summary>
    /// Looked up again on every pause and unpause, so components spawned in between are included.
    /// </summary>
    private HideGuiWhenPaused[] hideScripts;
    private bool ingameMenu;
    /// <summary>
    /// Cursor-lock state seen in the last LateUpdate, used to catch the one frame where the lock
    /// changes.
    /// </summary>
    private bool wasLocked;
    /// <summary>
    /// True only during the five-second window that ShowLevelName opens.
    /// </summary>
    private bool levelName;
    /// <summary>
    /// Set only by GameOver. It blocks Escape, shows "Game Over" instead of "Paused" and hides the
    /// Continue button.
    /// </summary>
    private bool gameOver;

    public void Start()
    {
        // Starts the scene unfrozen, since the paused state is read from Time.timeScale.
        Time.timeScale = 1f;
        if (Screen.fullScreen)
            GameStatus.fullscreenMode = true;
        // Records the starting screen size so that UnPauseGame and the fullscreen switch can
        // reapply it.
        GameStatus.savedRes.width = Screen.width;
        GameStatus.savedRes.height = Screen.height;
        // OnGUI and every page dereference gameStatus, so the scene needs a GameStatus object.
        // LevelStatus is optional, and player stays null without it.
        gameStatus = Object.FindObjectOfType(typeof(GameStatus)) as GameStatus;
        levelStatus = Object.FindObjectOfType(typeof(LevelStatus)) as LevelStatus;
        if (levelStatus != null)
            player = LevelStatus.player;
        scrollPosition = new Vector2(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight * 0.5f);
        // The main-menu scene opens straight onto the Main page; a gameplay scene starts running
        // with the cursor locked.
        if (isMainMenu)
            PauseGame();
        else
            Screen.lockCursor = true;
        StartCoroutine(ShowLevelName());
    }

    public void LateUpdate()
    {
        // Escape opens the menu from play, closes it from the Main page outside the main menu, and
        // goes back to Main from any sub-page. After a game over, it does nothing.
        if (Input.GetKeyDown("escape") && !gameOver)
        {
            if (currentPage == Page.None)
            {
                PauseGame();
            }
            else if (currentPage == Page.Main)
            {
                if (!isMainMenu)
                    UnPauseGame();
            }
            else
            {
                currentPage = Page.Main;
            }
        }

        // A left click during play locks the cursor again.
        if (Input.GetMouseButton(0) && !IsGamePaused())
            Screen.lockCursor = true;

        // Reacts to lock changes from any source. Losing the lock pauses and regaining it
        // unpauses. wasLocked is updated so each change is handled only once.
        if (!Screen.lockCursor && wasLocked)
        {
            if (!IsGamePaused())
                PauseGame();
            wasLocked = false;
        }
        else if (Screen.lockCursor && !wasLocked)
        {
            if (IsGamePaused())
                UnPauseGame();
            wasLocked = true;
        }
    }

    public void OnGUI()
    {
        // The skin is replaced only when one is set, but the colour is always applied.
        if (gameStatus.mainMenu.guiSkin != null)
            GUI.skin = gameStatus.mainMenu.guiSkin;
        GUI.color = gameStatus.mainMenu.guiColor;

        if (isMainMenu)
        {
            GUI.Label(new Rect(0f, Screen.height * 0.05f, Screen.width, Screen.height * 0.1f), gameStatus.mainMenu.gameTitle, gameStatus.mainMenu.titlesGuiStyle);
        }
        else if (IsGamePaused())
        {
            // Covers the screen with the alternate background only when no camera pause effect was
            // found.
            if (pauseEffect == null && gameStatus.mainMenu.alternateBackground != null)
            {
                GUIStyle backgroundStyle = new GUIStyle();
                backgroundStyle.normal.background = gameStatus.mainMenu.alternateBackground;
                GUI.Label(new Rect(0f, 0f, Screen.width, Screen.height), string.Empty, backgroundStyle);
            }
            // Title bar across the top of the screen: from 5% to 15% of the screen height, full
            // width.
            GUI.Label(new Rect(0f, Screen.height * 0.05f, Screen.width, Screen.height * 0.1f), !gameOver ? "Paused" : "Game Over", gameStatus.mainMenu.titlesGuiStyle);
        }
        else
        {
            // These draw only during play: the in-game panel when toggled, and the level name in
            // the bottom tenth of the screen.
            if (ingameMenu)
                ShowInGameMenu();
            if (levelName)
                GUI.Label(new Rect(0f, Screen.height - Screen.height * 0.1f, Screen.width, Screen.height * 0.1f), GameStatus.currentLevelName, gameStatus.mainMenu.textGuiStyle);
        }

        // Menu pages are hidden while a level is loading, even if the game is paused.
        if (IsGamePaused() && !GameStatus.isLoading)
        {
            if (currentPage == Page.Main)
                PauseMenu();
            else if (currentPage == Page.LoadLevels)
                ShowLevels();
            else if (currentPage == Page.Options)
                ShowToolbar();
            else if (currentPage == Page.Credits)
                ShowCredits();
        }

        ShowLegal();
    }

    public void PauseMenu()
    {
        // Main page is three quarters the width of the other pages.
        BeginPage(gameStatus.mainMenu.menuWidth * 0.75f, gameStatus.mainMenu.menuHeight);
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();

        // In the main menu, "New Game" also loads levels[0]. In play, "Continue" only unpauses.
        if (!gameOver && GUILayout.Button(!isMainMenu ? "Continue" : "New Game"))
        {
            UnPauseGame();
            if (isMainMenu)
                GameStatus.LoadLevelWithProgress(gameStatus.levels[0].level, gameStatus.levels[0].loadFadeTexture);
        }

        // Restart is offered during play, and after a game over only when whenGameOver is
        // RestartLevelMenu. It reloads the current scene, fading with currTexture if set,
        // otherwise with the fade colour.
        if (!isMainMenu && (!gameOver || gameStatus.mainMenu.whenGameOver == WhenGameOver.RestartLevelMenu))
        {
            if (GUILayout.Button("Restart Level"))
            {
                UnPauseGame();
                if (GameStatus.currTexture != null)
                    LevelLoadFade.FadeAndLoadLevel(Application.loadedLevelName, GameStatus.currTexture, gameStatus.mainMenu.fadeTime);
                else
                    LevelLoadFade.FadeAndLoadLevel(Application.loadedLevelName, gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime);
            }
        }

        // Needs more than one level and the first level done; otherwise there would be nothing for
        // ShowLevels to list.
        if (gameStatus.levels.Length > 1 && gameStatus.levels[0].levelDone && GUILayout.Button("Load Game"))
            currentPage = Page.LoadLevels;

        // Unpauses first so the next scene does not start with time frozen, then resets game state
        // before loading the main-menu level.
        if (!isMainMenu && GUILayout.Button("Main Menu"))
        {
            UnPauseGame();
            gameStatus.ResetGame();
            if (gameStatus.mainMenu.fadeTexture != null)
                LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel, gameStatus.mainMenu.fadeTexture, gameStatus.mainMenu.fadeTime);
            else
                LevelLoadFade.FadeAndLoadLevel(gameStatus.mainMenuLevel, gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime);
        }

        if (GUILayout.Button("Options"))
            currentPage = Page.Options;
        if (GUILayout.Button("Credits"))
            currentPage = Page.Credits;
        // Quit is not offered in a web player.
        if (!IsBrowser() && GUILayout.Button("Quit"))
            Application.Quit();

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        EndPage();
    }

    public void InGameMenu()
    {
        // Toggles the panel, but forces it off when there is no active player. Example: false
        // becomes true with an active player, and true always becomes false.
        ingameMenu = player != null && player.gameObject.activeInHierarchy && !ingameMenu;
    }

    public void ShowInGameMenu()
    {
        // Draws nothing while the player is missing or inactive, even if ingameMenu is still true.
        if (player == null || !player.gameObject.activeInHierarchy)
            return;

        IngameMenu menu = gameStatus.ingameMenu;

        // Panel centred horizontally, 5% from the top of the screen, sized by the ingameMenu
        // settings.
        GUILayout.BeginArea(new Rect((Screen.width - menu.ingameWidth) * 0.5f, Screen.height * 0.05f, menu.ingameWidth, menu.ingameHeight), string.Empty, menu.backGuiStyle);
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();

        GUILayout.BeginVertical();
        GUILayout.Label("Player controls:");
        GUILayout.BeginHorizontal();

        // Shows a single button offering the other camera view: FPS while third person is on, TPS
        // otherwise.
        if (player.tpsCam != null)
        {
            if (player.tpsCam.startThirdPerson && GUILayout.Button(new GUIContent(menu.fpsView), menu.buttonsGuiStyle))
                player.tpsCam.startThirdPerson = false;
            else if (!player.tpsCam.startThirdPerson && GUILayout.Button(new GUIContent(menu.tpsView), menu.buttonsGuiStyle))
                player.tpsCam.startThirdPerson = true;
        }

        // With a TPS camera, both the read and the write use TPSCamera.downSight. Otherwise the
        // state is read from FPSCamera.downSight but written to FPSCamera.downSightToggled.
        bool hasTpsCam = player.tpsCam != null;
        bool inSight = hasTpsCam ? TPSCamera.downSight : FPSCamera.downSight;
        if (!inSight && GUILayout.Button(new GUIContent(menu.inSight), menu.buttonsGuiStyle))
        {
            if (hasTpsCam)
                TPSCamera.downSight = true;
            else
                FPSCamera.downSightToggled = true;
        }
        else if (inSight && GUILayout.Button(new GUIContent(menu.outOfSight), menu.buttonsGuiStyle))
        {
            if (hasTpsCam)
                TPSCamera.downSight = false;
            else
                FPSCamera.downSightToggled = false;
        }

        // Reads the crouch flag from the TPS animator if present, else the FPS one. Both buttons
        // call the same Crouch method; the flag only picks the label.
        bool hasTpsAnim = player.tpsAnim != null;
        bool crouched = hasTpsAnim ? player.tpsAnim.crouch : player.fpsAnim.crouch;
        if (!crouched && GUILayout.Button(new GUIContent(menu.crouched), menu.buttonsGuiStyle))
        {
            if (hasTpsAnim)
                player.tpsAnim.Crouch();
            else
                player.fpsAnim.Crouch();
        }
        else if (crouched && GUILayout.Button(new GUIContent(menu.standing), menu.buttonsGuiStyle))
        {
            if (hasTpsAnim)
                player.tpsAnim.Crouch();
            else
                player.fpsAnim.Crouch();
        }

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical();
        GUILayout.Label("Weapon controls:");
        GUILayout.BeginHorizontal();

        // Weapon in the player's current slot. Mode and primary/secondary buttons appear only when
        // it is non-null.
        var weapon = player.weapons[player.currentWeapon].weapon;
        if (weapon != null)
        {
            if (weapon.switchModes)
            {
                // Each press steps the mode once: Auto to Single, Single to Burst, Burst to Auto.
                if (weapon.burstMode == BurstMode.Auto && GUILayout.Button(new GUIContent(menu.singleFireMode), menu.buttonsGuiStyle))
                    weapon.burstMode = BurstMode.Single;
                else if (weapon.burstMode == BurstMode.Single && GUILayout.Button(new GUIContent(menu.burstFireMode), menu.buttonsGuiStyle))
                    weapon.burstMode = BurstMode.Burst;
                else if (weapon.burstMode == BurstMode.Burst && GUILayout.Button(new GUIContent(menu.autoFireMode), menu.buttonsGuiStyle))
                    weapon.burstMode = BurstMode.Auto;
            }

            if (!player.primary && GUILayout.Button(new GUIContent(menu.privaryMode), menu.buttonsGuiStyle))
                SwitchCurrentWeaponMode();
            else if (player.primary && GUILayout.Button(new GUIContent(menu.secondaryMode), menu.buttonsGuiStyle))
                SwitchCurrentWeaponMode();
        }

        // Previous, next and drop work on the player's weapon slots even when the current slot
        // holds no weapon object.
        if (GUILayout.Button(new GUIContent(menu.previousWeapon), menu.buttonsGuiStyle))
            PlayerWeapons.PreviousWeapon();
        if (GUILayout.Button(new GUIContent(menu.nextWeapon), menu.buttonsGuiStyle))
            PlayerWeapons.NextWeapon();
        if (player.weapons[player.currentWeapon].hasWeapon && GUILayout.Button(new GUIContent(menu.dropWeapon), menu.buttonsGuiStyle))
            player.Drop(player.currentWeapon, true);

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Go to pause menu:");
        GUILayout.FlexibleSpace();
        // Closes the panel before pausing, so it does not reappear on unpause.
        if (GUILayout.Button(new GUIContent(menu.pauseMenu), menu.buttonsGuiStyle))
        {
            ingameMenu = false;
            PauseGame();
        }
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Calls SwitchWeapon on every switcher whose primary or secondary index matches the current
    /// weapon slot; if none match, nothing changes.
    /// </summary>
    private void SwitchCurrentWeaponMode()
    {
        foreach (SwitchWeapons switcher in player.switchWeapons)
        {
            if (switcher.primaryIndex == player.currentWeapon || switcher.secondaryIndex == player.currentWeapon)
                switcher.SwitchWeapon();
        }
    }

    /// <summary>
    /// Always frees the cursor and opens the Main page. Freezing time, pausing audio, the pause
    /// effect and hiding scripts apply only outside the main menu.
    /// </summary>
    public void PauseGame()
    {
        savedTimeScale = Time.timeScale;
        Screen.lockCursor = false;
        currentPage = Page.Main;
        if (!isMainMenu)
        {
            // A zero time scale is what makes IsGamePaused report true during play.
            Time.timeScale = 0f;
            AudioListener.pause = true;
            pauseEffect = Camera.main.GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
            if (pauseEffect != null)
                pauseEffect.enabled = true;
            hideScripts = Object.FindObjectsOfType(typeof(HideGuiWhenPaused)) as HideGuiWhenPaused[];
            foreach (HideGuiWhenPaused hideScript in hideScripts)
                hideScript.DidPause(true);
        }
    }

    /// <summary>
    /// Reapplies the saved resolution in fullscreen mode, then closes all pages. The rest mirrors
    /// PauseGame and also saves mouse sensitivity to PlayerPrefs.
    /// </summary>
    public void UnPauseGame()
    {
        if (GameStatus.fullscreenMode)
            Screen.SetResolution(GameStatus.savedRes.width, GameStatus.savedRes.height, true);
        currentPage = Page.None;
        if (!isMainMenu)
        {
            Time.timeScale = 1f;
            Screen.lockCursor = true;
            AudioListener.pause = false;
            pauseEffect = Camera.main.GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
            if (pauseEffect != null)
                pauseEffect.enabled = false;
            hideScripts = Object.FindObjectsOfType(typeof(HideGuiWhenPaused)) as HideGuiWhenPaused[];
            foreach (HideGuiWhenPaused hideScript in hideScripts)
                hideScript.DidPause(false);
            PlayerPrefs.SetFloat("mouseSensitivityX", GameStatus.mouseSensitivityX);
            PlayerPrefs.SetFloat("mouseSensitivityY", GameStatus.mouseSensitivityY);
        }
    }

    /// <summary>
    /// Centres an area of the given size. Example: 400x300 on a 1280x720 screen starts at x 440, y
    /// 210. Each call must be paired with EndPage.
    /// </summary>
    public void BeginPage(float width, float height)
    {
        GUILayout.BeginArea(new Rect((Screen.width - width) * 0.5f, (Screen.height - height) * 0.5f, width, height), string.Empty, gameStatus.mainMenu.backGuiStyle);
    }

    public void ShowBackButton()
    {
        if (GUILayout.Button("Back"))
            currentPage = Page.Main;
    }

    /// <summary>
    /// Adds a Back button on every page except Main, then closes the area that BeginPage opened.
    /// </summary>
    public void EndPage()
    {
        if (currentPage != Page.Main)
            ShowBackButton();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Finds the index after the last completed level. Example: with four levels and levels 0 and 1
    /// done, currentLevel is 2. Looping only to Length - 1 keeps i + 1 in range.
    /// </summary>
    public void ShowLevels()
    {
        BeginPage(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight);
        GUILayout.Box("Select level to load:");

        int currentLevel = 0;
        for (int i = 0; i < gameStatus.levels.Length - 1; i++)
        {
            if (gameStatus.levels[i].levelDone)
                currentLevel = i + 1;
        }
        // "Load current" appears only past the second level and only while that level is not yet
        // done.
        if (currentLevel > 1 && !gameStatus.levels[currentLevel].levelDone)
            ShowHorizontal(currentLevel, "Load current", 120);

        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        // Lists level i + 1 for each completed level i, so only levels whose predecessor is done
        // can be loaded.
        for (int i = 0; i < gameStatus.levels.Length - 1; i++)
        {
            if (gameStatus.levels[i].levelDone)
                ShowHorizontal(i + 1, "Load", 60);
        }
        GUILayout.EndScrollView();
        EndPage();
    }

    /// <summary>
    /// One row for a level: thumbnail if set, then its description, or its level name when the
    /// description is empty, then a load button that unpauses before loading.
    /// </summary>
    public void ShowHorizontal(int index, string text, int buttonWidth)
    {
        GUILayout.BeginHorizontal("box");
        if (gameStatus.levels[index].levelThumbnail != null)
            GUILayout.Label(gameStatus.levels[index].levelThumbnail);
        if (gameStatus.levels[index].levelDescription != string.Empty)
            GUILayout.Label(gameStatus.levels[index].levelDescription);
        else
            GUILayout.Label(gameStatus.levels[index].level);
        if (GUILayout.Button(text, GUILayout.Width(buttonWidth)))
        {
            UnPauseGame();
            GameStatus.LoadLevelWithProgress(gameStatus.levels[index].level, gameStatus.levels[index].loadFadeTexture);
        }
        GUILayout.EndHorizontal();
    }

    public void ShowToolbar()
    {
        BeginPage(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight);
        // The toolbar returns the clicked tab, or the previous value when nothing was clicked.
        toolbarInt = GUILayout.Toolbar(toolbarInt, toolbarStrings);
        switch (toolbarInt)
        {
            case 0:
                VolumeControl();
                break;
            case 1:
                Qualities();
                QualityControl();
                break;
            case 2:
                GameSettings();
                break;
            case 3:
                ShowDevice();
                break;
        }
        EndPage();
    }

    public void VolumeControl()
    {
        GUILayout.Label("Volume: " + GameStatus.listenerVolume.ToString("f1"));
        // Slider clamps to 0 to 1. The value is pushed to AudioListener.volume on every GUI pass
        // while this tab is shown.
        GameStatus.listenerVolume = GUILayout.HorizontalSlider(GameStatus.listenerVolume, 0f, 1f);
        AudioListener.volume = GameStatus.listenerVolume;
    }

    public void Qualities()
    {
        Resolution[] resolutions = Screen.resolutions;
        // The resolution picker appears only when more than one resolution is available, or in the
        // editor.
        if (resolutions.Length > 1 || Application.isEditor)
        {
            if (!Screen.fullScreen)
                GUILayout.Label("Select fullscreen resolution:");
            else
                GUILayout.Label("Select resolution:");

            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            foreach (Resolution resolution in resolutions)
            {
                if (GUILayout.Button(resolution.width + "x" + resolution.height))
                {
                    // In fullscreen or in a web player, a chosen resolution is applied fullscreen;
                    // otherwise it is applied in a window. Either way it becomes the saved
                    // resolution.
                    if (Screen.fullScreen || IsBrowser())
                    {
                        Screen.SetResolution(resolution.width, resolution.height, true);
                        GameStatus.fullscreenMode = true;
                    }
                    else
                    {
                        Screen.SetResolution(resolution.width, resolution.height, false);
                        GameStatus.fullscreenMode = false;
                    }
                    GameStatus.savedRes = resolution;
                }
            }
            GUILayout.EndScrollView();

            // Fullscreen mode is taken from either the real screen state or the stored flag, so a
            // pending switch already shows as fullscreen.
            if (Screen.fullScreen || GameStatus.fullscreenMode)
            {
                GUILayout.Label("Fullscreen mode: " + GameStatus.savedRes.width + "x" + GameStatus.savedRes.height);
                if (GUILayout.Button("Exit fullscreen mode"))
                {
                    GameStatus.fullscreenMode = false;
                    if (Screen.fullScreen)
                        Screen.fullScreen = false;
                }
            }
            else
            {
                GUILayout.Label("Window mode: " + Screen.width + "x" + Screen.height);
                if (!IsBrowser() && GUILayout.Button("Switch to fullscreen mode"))
                {
                    GameStatus.fullscreenMode = true;
                    Screen.SetResolution(GameStatus.savedRes.width, GameStatus.savedRes.height, true);
                }
            }
        }

        string[] qualityNames = QualitySettings.names;
        // Scans the quality names for the active level's index and prints only that one.
        for (int i = 0; i < qualityNames.Length; i++)
        {
            if (i == QualitySettings.GetQualityLevel())
                GUILayout.Label("Quality: " + qualityNames[i]);
        }
    }

    public void QualityControl()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Decrease"))
            QualitySettings.DecreaseLevel();
        if (GUILayout.Button("Increase"))
            QualitySettings.IncreaseLevel();
        GUILayout.EndHorizontal();
    }

    public void GameSettings()
    {
        // Control toggles exist only in third-person games, and radar settings only when
        // showRadarMenu is set.
        if (GameStatus.gameType == GameType.ThirdPerson)
        {
            GameStatus.combinedControls = GUILayout.Toggle(GameStatus.combinedControls, "Use combined controls for Player");
            GameStatus.scrollSelectsWeapons = GUILayout.Toggle(GameStatus.scrollSelectsWeapons, "Select weapons with mouse scroll");
        }
        if (gameStatus.showRadarMenu)
        {
            GameStatus.showRadar = GUILayout.Toggle(GameStatus.showRadar, "Show Radar");
            GUILayout.Label("Radar Map Scale: " + Radar.radarScale.ToString("f2"));
            Radar.radarScale = GUILayout.HorizontalSlider(Radar.radarScale, 0.25f, 4f);
        }
        GUILayout.Label("Mouse Sensitivity X: " + GameStatus.mouseSensitivityX.ToString("f1"));
        // Horizontal sensitivity ranges from 1 to 20, vertical from 0.5 to 10.
        GameStatus.mouseSensitivityX = GUILayout.HorizontalSlider(GameStatus.mouseSensitivityX, 1f, 20f);
        GUILayout.Label("Mouse Sensitivity Y: " + GameStatus.mouseSensitivityY.ToString("f1"));
        GameStatus.mouseSensitivityY = GUILayout.HorizontalSlider(GameStatus.mouseSensitivityY, 0.5f, 10f);
        GUILayout.Label("Max number of blood projectors: " + gameStatus.maxProjectors);
        // The cast truncates the slider value. Example: 7.9 becomes 7, so the count stays whole
        // within 0 to 20.
        gameStatus.maxProjectors = (int)GUILayout.HorizontalSlider(gameStatus.maxProjectors, 0f, 20f);
    }

    public void ShowDevice()
    {
        GUILayout.Label("Unity player version: " + Application.unityVersion);
        GUILayout.Label("Graphics: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsMemorySize + "MB\n" + SystemInfo.graphicsDeviceVersion + "\n" + SystemInfo.graphicsDeviceVendor);
        GUILayout.Label("Shadows: " + SystemInfo.supportsShadows);
        GUILayout.Label("Image Effects: " + SystemInfo.supportsImageEffects);
        GUILayout.Label("Render Textures: " + SystemInfo.supportsRenderTextures);
    }

    public void ShowCredits()
    {
        BeginPage(gameStatus.mainMenu.menuWidth, gameStatus.mainMenu.menuHeight);
        GUILayout.Box("Credits:");
        // Text lines are listed first, then all icons in one row.
        foreach (string credit in gameStatus.mainMenu.credits)
            GUILayout.Label(credit);
        GUILayout.BeginHorizontal();
        foreach (Texture creditIcon in gameStatus.mainMenu.creditIcons)
            GUILayout.Label(creditIcon);
        GUILayout.EndHorizontal();
        EndPage();
    }

    /// <summary>
    /// Marks the game over before pausing, so the first Main page drawn already hides Continue.
    /// </summary>
    public void GameOver()
    {
        gameOver = true;
        PauseGame();
    }

    public void ShowLegal()
    {
        // Draws a 130x30 label in the bottom-right corner whenever IsLegal is false.
        if (!IsLegal())
            GUI.Label(new Rect(Screen.width - 130, Screen.height - 30, 130f, 30f), "shooterkit.example");
    }

    /// <summary>
    /// The first yield waits one frame. The routine then waits until the intro duration is zero or
    /// less, then one more second, and shows the level name for five seconds. These waits are
    /// scaled, so a pause stretches them.
    /// </summary>
    public IEnumerator ShowLevelName()
    {
        yield return Time.timeSinceLevelLoad > 0;
        while (LevelStatus.introDuration > 0)
            yield return null;
        yield return new WaitForSeconds(1f);
        levelName = true;
        yield return new WaitForSeconds(5f);
        levelName = false;
    }

    /// <summary>
    /// The main menu always counts as paused; during play, only a zero time scale does.
    /// </summary>
    public bool IsGamePaused()
    {
        return isMainMenu || Time.timeScale == 0;
    }

    public bool IsLegal()
    {
        // True outside a web player. Inside one, true only when the page address starts with a
        // fixed prefix.
        return !IsBrowser() || Application.absoluteURL.StartsWith("http://shooterkit.example/");
    }

    public static bool IsDashboard()
    {
        return Application.platform == RuntimePlatform.OSXDashboardPlayer;
    }

    public static bool IsBrowser()
    {
        // True only for the Windows and OS X web players.
        return Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer;
    }

    /// <summary>
    /// Clicking this object's collider during play locks the cursor again.
    /// </summary>
    public void OnMouseDown()
    {
        if (!IsGamePaused())
            Screen.lockCursor = true;
    }

    public void OnApplicationPause(bool pause)
    {
        // While paused, audio follows the application's pause state. During play, audio is left as
        // it is.
        if (IsGamePaused())
            AudioListener.pause = pause;
    }
}

/// <summary>
/// Page values that OnGUI uses to pick which menu page to draw.
/// </summary>
public enum Page { None, Main, LoadLevels, Options, Credits }
