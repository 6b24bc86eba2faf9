/*
 * Runs one level: Awake finds the player, game status, spawners and pickups, turns off the event
 * cameras and, when a GameStatus exists, counts enemies, bosses and items and publishes them as
 * the level's targets in static GameStatus fields. Each frame Update checks the chosen exit
 * conditions against kill, item, key and destroyed-object counts, and starts coroutines that open
 * a gate or unlock the exit. The intro, gate, unlock and completion sequences share one countdown,
 * introDuration, and the flags introIsPlaying and busy. While these run, Update swallows input,
 * and a key press or touch skips the sequence by zeroing the countdown. Every camera switch goes
 * through ChangeCamera, which tracks the active camera so the main one can be restored.
 * LevelCompleted records the score and fades to the score level, while intro levels stream and
 * load the next level instead.
 */
using UnityEngine;
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Level Status")]
public class LevelStatus : MonoBehaviour {
/// <summary>
/// Static references filled in Awake, so they point at the current level's objects only after this
/// component has awoken.
/// </summary>
public static GameStatus gameStatus;
public static UnderwaterEffects underwaterScript;
public static Player player;
public static GameObject playerObject;
public static bool introIsPlaying;
/// <summary>
/// The single countdown for every timed sequence in this class; Update sets it to 0 on a skip
/// input, which ends whichever sequence is running.
/// </summary>
public static float introDuration;
/// <summary>
/// Copied from the inspector values in Awake, and only when a GameStatus exists; the alive counters
/// are reset to zero at the same point.
/// </summary>
public static int maxFriends;
public static int maxEnemies;
public static int friendAliveCount;
public static int enemyAliveCount;
public string levelNameToShow;
public int maxFriendsOnLevel;
public int maxEnemiesOnLevel;
/// <summary>
/// A value of 0 here or in bossesOnLevel or itemsNeeded means "count from the scene"; Awake
/// overwrites all three with the values it publishes to GameStatus.
/// </summary>
public int enemiesOnLevel;
public int bossesOnLevel;
public int itemsNeeded;
public int scoreNeeded;
/// <summary>
/// If none of these four flags is set, Awake marks the exit unlocked from the start; scoreNeeded is
/// checked separately in LevelScore.
/// </summary>
public bool needToKillAllEnemies;
public bool needToFindAllItems;
public bool needToOpenAllDoors;
public bool needToDestroyObjects;
public GameObject[] objectsToDestroy;
public NegativeScore negativeScore = new NegativeScore();
public Intro intro = new Intro();
public Gate gate = new Gate();
public GameObject exitGateway;
public GameObject unlockedGateCamera;
public AudioClip unlockedGateSound;
public string unlockedGateText = "Exit Unlocked";
public float unlockedGateTime = 2f;
public bool useLevelGoal = true;
public GameObject levelGoal;
public GameObject levelCompleteCamera;
public AudioClip levelCompleteSound;
public string levelCompleteText = "Level Completed";
public float levelCompleteTime = 2f;
public bool hidePlayer;
EnemyRespawn[] enemySpawns;
EnemyMassRespawn[] enemyMassSpawns;
Pickup[] pickups;
int enemiesInSpawns;
int bossesInSpawns;
int itemsInPickups;
/// <summary>
/// mainCamera is the scene's main camera at load; currCamera is whichever camera ChangeCamera last
/// activated, and it is used to restore or replace it.
/// </summary>
GameObject mainCamera;
GameObject currCamera;
MonoBehaviour pauseEffect;
Animation exitGatewayAnim;
Animation levelGoalAnim;
/// <summary>
/// unlocked stops the exit from unlocking twice, busy marks a gate or unlock camera sequence, and
/// isLoading makes OnGUI drive the streamed level load.
/// </summary>
bool unlocked;
bool busy;
bool isLoading;
public void Awake()
{
playerObject = GameObject.FindWithTag("Player");
gameStatus = (GameStatus) FindObjectOfType(typeof(GameStatus));
underwaterScript = (UnderwaterEffects) FindObjectOfType(typeof(UnderwaterEffects));
player = (Player) FindObjectOfType(typeof(Player));
enemySpawns = (EnemyRespawn[]) FindObjectsOfType(typeof(EnemyRespawn));
enemyMassSpawns = (EnemyMassRespawn[]) FindObjectsOfType(typeof(EnemyMassRespawn));
pickups = (Pickup[]) FindObjectsOfType(typeof(Pickup));

if (Camera.main != null)
{
mainCamera = Camera.main.gameObject;
currCamera = mainCamera;
}

// The intro camera stays active only for a camera intro played at level start; otherwise it waits
// until ChangeCamera enables it.
if (intro.introCamera != null)
if (intro.introType != IntroType.IntroCamera || !intro.introOnLevelStart)
intro.introCamera.SetActive(false);

if (gate.gateCamera != null)
gate.gateCamera.SetActive(false);

if (unlockedGateCamera != null)
unlockedGateCamera.SetActive(false);

if (levelCompleteCamera != null)
levelCompleteCamera.SetActive(false);

if (gate.gateObject!=null)
{
// Automatic playback is turned off so the gate, exit and goal animations run only when OpenGate,
// UnlockLevelExit or LevelCompleted call Play.
gate.gateAnim = gate.gateObject.GetComponentInChildren<Animation>();
if (gate.gateAnim != null)
gate.gateAnim.playAutomatically = false;
}

if (exitGateway != null)
{
exitGatewayAnim = exitGateway.GetComponentInChildren<Animation>();
if (exitGatewayAnim != null)
exitGatewayAnim.playAutomatically = false;
}

if (levelGoal != null)
{
levelGoalAnim = levelGoal.GetComponentInChildren<Animation>();
if (levelGoalAnim != null)
levelGoalAnim.playAutomatically = false;
// The goal stays hidden until UnlockLevelExit shows it.
levelGoal.gameObject.SetActive(false);
}

if (!needToKillAllEnemies && !needToFindAllItems && !needToOpenAllDoors && !needToDestroyObjects)
unlocked = true;

// Without a GameStatus the scene is treated as a loading or intro scene: a progress bar is created
// at screen centre in viewport coordinates and hidden, and its starting inset is saved so OnGUI
// can stretch it.
if (gameStatus == null)
{
if (intro.isIntroLevel && intro.introProgressBarPrefab != null)
{
intro.progressBar = (GameObject) Instantiate(intro.introProgressBarPrefab, new Vector3(0.5f,0.5f,0), Quaternion.identity);
intro.progressBarGUI = intro.progressBar.GetComponent<GUITexture>();
intro.originalPixelRect = intro.progressBarGUI.pixelInset;
intro.progressBarGUI.enabled = false;
}
}
else
{
// A spawner adds its whole numberOfEnemies to the enemy total if any prefab is flagged as an
// enemy, and the same number to the boss total if any prefab is a boss. For example, prefabs
// [enemy, boss] with numberOfEnemies 5 add 5 enemies and 5 bosses. CharacterDamage is read in
// preference to DamageReceiver.
if (enemySpawns.Length > 0)
{
int enemyPrefabCount=0;
int bossPrefabCount=0;
foreach (EnemyRespawn enemy in enemySpawns)
{
// The counters are reset for each spawner, so one spawner's flags never carry into the next.
enemyPrefabCount=0;
bossPrefabCount=0;
foreach (GameObject enemyPrefab in enemy.enemyPrefab)
if (enemyPrefab!=null)
{
CharacterDamage characterDamage = enemyPrefab.GetComponent<CharacterDamage>();
DamageReceiver damageReceiver = enemyPrefab.GetComponent<DamageReceiver>();
if (characterDamage!=null)
{
if (characterDamage.isEnemy==true)
enemyPrefabCount+=1;
if (characterDamage.isBoss==true)
bossPrefabCount+=1;
}
else if (damageReceiver!=null)
{
if (damageReceiver.isEnemy==true)
enemyPrefabCount+=1;
if (damageReceiver.isBoss==true)
bossPrefabCount+=1;
}
}

if (enemyPrefabCount>0)
enemiesInSpawns+=enemy.numberOfEnemies;
if (bossPrefabCount>0)
bossesInSpawns+=enemy.numberOfEnemies;
}
}

if (enemyMassSpawns.Length > 0)
{
int enemyPrefabCount=0;
int bossPrefabCount=0;
foreach (EnemyMassRespawn enemyMass in enemyMassSpawns)
{
enemyPrefabCount=0;
bossPrefabCount=0;
foreach (GameObject enemyPrefab in enemyMass.enemyPrefab)
if (enemyPrefab!=null)
{
CharacterDamage characterDamage = enemyPrefab.GetComponent<CharacterDamage>();
DamageReceiver damageReceiver = enemyPrefab.GetComponent<DamageReceiver>();
if (characterDamage!=null)
{
if (characterDamage.isEnemy==true)
enemyPrefabCount+=1;
if (characterDamage.isBoss==true)
bossPrefabCount+=1;
}
else if (damageReceiver!=null)
{
if (damageReceiver.isEnemy==true)
enemyPrefabCount+=1;
if (damageReceiver.isBoss==true)
bossPrefabCount+=1;
}
}

if (enemyPrefabCount>0)
enemiesInSpawns+=enemyMass.numberOfEnemies;
if (bossPrefabCount>0)
bossesInSpawns+=enemyMass.numberOfEnemies;
}
}

// Only pickups of type Item count toward the items total.
if (pickups.Length > 0)
{
foreach (Pickup pickup in pickups)
if (pickup.pickupType==PickupType.Item)
itemsInPickups+=1;
}

GameStatus.currentLevelName = levelNameToShow;
// A non-zero designer value wins; otherwise the scene count is used. For example, enemiesOnLevel 0
// with 12 spawned gives 12, while enemiesOnLevel 8 gives 8 whatever the spawners hold.
GameStatus.enemiesOnLevel = (enemiesOnLevel==0 && enemiesInSpawns>0 ? enemiesInSpawns : enemiesOnLevel);
GameStatus.bossesOnLevel = (bossesOnLevel==0 && bossesInSpawns>0 ? bossesInSpawns : bossesOnLevel);
GameStatus.itemsOnLevel = (itemsNeeded==0 && itemsInPickups>0 ? itemsInPickups : itemsNeeded);

// The published totals are written back so Update compares against the same numbers GameStatus
// holds.
enemiesOnLevel = GameStatus.enemiesOnLevel;
bossesOnLevel = GameStatus.bossesOnLevel;
itemsNeeded = GameStatus.itemsOnLevel;

maxFriends = maxFriendsOnLevel;
maxEnemies = maxEnemiesOnLevel;
friendAliveCount = 0;
enemyAliveCount = 0;
}
}

public void Start()
{
if (gameStatus != null)
gameStatus.ResetScore(player);

if (intro.introOnLevelStart)
StartCoroutine(PlayIntro());
}

public void Update()
{
// During an intro, an intro level or a camera sequence, exit checks are skipped. ResetInputAxes
// clears this frame's input, so the skip press is not also read as gameplay input.
if (introIsPlaying || intro.isIntroLevel || busy)
{
if (Input.GetKeyDown("escape") || Input.GetKeyDown("return") || Input.GetButtonDown("Action") || Input.touchCount > 0)
introDuration = 0;
Input.ResetInputAxes();
}
else
{
if (!unlocked)
{
// Each nested test passes when its condition is either not required or met. The kill test needs
// exact equality of kills and totals for both enemies and bosses, while items only need to reach
// the total.
if (needToKillAllEnemies ? GameStatus.enemiesOnLevel == GameStatus.enemiesKilled && GameStatus.bossesOnLevel == GameStatus.bossesKilled : !needToKillAllEnemies)
if (!needToFindAllItems ? !needToFindAllItems : GameStatus.itemsFound >= GameStatus.itemsOnLevel)
if (needToOpenAllDoors ? player.firstKeyUsed && player.secondKeyUsed && player.thirdKeyUsed : !needToOpenAllDoors)
if (!needToDestroyObjects ? !needToDestroyObjects : CheckObjects())
{
StartCoroutine(UnlockLevelExit());
// Set right after starting the coroutine so the unlock fires only once, even though Update keeps
// running.
unlocked = true;
}
}

// A gate opens on its own condition only before the exit is unlocked; OpenGate sets gateUsed at
// once, so the next frame does not start it again.
GateType gType = gate.gateType;
if (gType==GateType.AllEnemiesKilled)
{
if (gate.gateObject!=null && !gate.gateUsed && !unlocked && GameStatus.enemiesOnLevel == GameStatus.enemiesKilled && GameStatus.bossesOnLevel == GameStatus.bossesKilled)
StartCoroutine(OpenGate());
}
else if (gType == GateType.AllItemsFound)
{
if (gate.gateObject!=null && !gate.gateUsed && !unlocked && GameStatus.itemsFound >= GameStatus.itemsOnLevel)
StartCoroutine(OpenGate());
}
else if (gType == GateType.AllDoorsOpened)
{
if (gate.gateObject!=null && !gate.gateUsed && !unlocked && player.firstKeyUsed && player.secondKeyUsed && player.thirdKeyUsed)
StartCoroutine(OpenGate());
}
else if (gType == GateType.AllObjectsDestroyed)
{
if (gate.gateObject!=null && !gate.gateUsed && !unlocked && CheckObjects())
StartCoroutine(OpenGate());
}
}
}

public void OnGUI()
{
// The movie intro is drawn each GUI pass: first the backdrop is stretched over the screen, then
// the movie is fitted on top. The movie is restarted if it stops before the countdown ends.
if (introIsPlaying && intro.backdropTexture != null && intro.introMovie != null)
{
GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), intro.backdropTexture, ScaleMode.StretchToFill, false, 0);
GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), intro.introMovie, ScaleMode.ScaleToFit, true, 0);
if (!intro.introMovie.isPlaying)
intro.introMovie.Play();
}

if (isLoading)
{
if (intro.introGuiSkin != null)
GUI.skin = intro.introGuiSkin;
GUI.color = intro.introGuiColor;
// Stream progress runs from 0 to 1. The bar width becomes xMin + progress × width − x; with xMin
// 100, width 200, x 100 and progress 0.5, the width is 100.
float loadProgress = Application.GetStreamProgressForLevel(intro.introNextLevel);

if (intro.progressBar != null)
{
intro.progressBarGUI.enabled = true;
intro.progressBarGUI.pixelInset = new Rect(intro.progressBarGUI.pixelInset.x, intro.progressBarGUI.pixelInset.y, intro.originalPixelRect.xMin + loadProgress * intro.originalPixelRect.width - intro.progressBarGUI.pixelInset.x, intro.progressBarGUI.pixelInset.height);
}

GUI.Label(new Rect(0, Screen.height * 0.5f, Screen.width, 20), "Loaded " + Mathf.RoundToInt(loadProgress * 100).ToString() + "%", intro.loadingTextGuiStyle);

// Once the level is fully streamed, it fades out and loads with either the fade texture or the
// fade colour, and isLoading is cleared so the load starts only once.
if (loadProgress == 1 && Application.CanStreamedLevelBeLoaded(intro.introNextLevel))
{
if (intro.progressBar != null)
intro.progressBarGUI.enabled = false;
if (intro.introFadeTexture != null) 
LevelLoadFade.FadeAndLoadLevel (intro.introNextLevel, intro.introFadeTexture, intro.introFadeTime); 
else
LevelLoadFade.FadeAndLoadLevel (intro.introNextLevel, intro.introFadeColor, intro.introFadeTime); 
isLoading = false;
}
}
}

public System.Collections.IEnumerator PlayIntro()
{
// Yielding a plain value makes Unity wait one frame; the bool itself is not awaited.
yield return (Time.timeSinceLevelLoad > 0);

switch (intro.introType)
{
case IntroType.IntroMovie:
StartCoroutine(PlayIntroMovie());
break;
case IntroType.IntroCamera:
StartCoroutine(PlayIntroCamera());
break;
}
}

public System.Collections.IEnumerator PlayIntroMovie()
{
// A 1×1 texture in the fade colour, which OnGUI stretches into a full-screen backdrop.
intro.backdropTexture = new Texture2D(1,1);
intro.backdropTexture.SetPixel(0,0,intro.introFadeColor);
intro.backdropTexture.Apply();

if (intro.introMovie.audioClip != null)
{
// The audio object is placed at the origin with linear rolloff and a minDistance of 10000, so the
// volume does not fall with listener distance inside that range.
intro.movieAudioObj = new GameObject("MovieAudioObject");
intro.movieAudioObj.transform.position = Vector3.zero;
AudioSource movieAudio = intro.movieAudioObj.AddComponent<AudioSource>();
movieAudio.rolloffMode = AudioRolloffMode.Linear;
movieAudio.minDistance = 10000;
movieAudio.playOnAwake = false;
movieAudio.clip = intro.introMovie.audioClip;
movieAudio.Play();
}

// A positive introTime overrides the movie's own duration.
introDuration = intro.introTime>0 ? intro.introTime : intro.introMovie.duration;
introIsPlaying=true;
while (introDuration>0)
{
introDuration -= Time.deltaTime;
yield return null;
}
introIsPlaying=false;

if (intro.introMovie.isPlaying)
intro.introMovie.Stop();
if (intro.backdropTexture != null)
Destroy(intro.backdropTexture);
if (intro.movieAudioObj != null)
Destroy(intro.movieAudioObj);

// After an intro level, loading is handed to GameStatus with the score kept if one exists;
// otherwise OnGUI streams introNextLevel.
if (intro.isIntroLevel)
if (gameStatus != null)
{
gameStatus.GetScore(player);
GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
}
else
isLoading = true;
}

public System.Collections.IEnumerator PlayIntroCamera()
{
ChangeCamera(intro.introCamera);
if (player!=null)
player.HideGUI(true);

// The duration is introTime if positive, otherwise the camera clip's length. Without a clip it
// falls back to introTime, so a zero value ends the loop at once.
introDuration = (intro.introTime>0 ? intro.introTime : intro.introCamera.animation!=null && intro.introCamera.animation.clip!=null ? intro.introCamera.animation.clip.length : intro.introTime);
introIsPlaying=true;
while (introDuration>0)
{
introDuration -= Time.deltaTime;
yield return null;
}
introIsPlaying=false;

if (!intro.isIntroLevel)
{
if (player!=null)
player.HideGUI(false);

// The main camera is restored only if nothing switched cameras during the intro.
if (currCamera==intro.introCamera)
ChangeCamera(mainCamera);
}
else
{
if (gameStatus != null)
{
gameStatus.GetScore(player);
GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
}
else
isLoading = true;
}
}

public System.Collections.IEnumerator OpenGate()
{
gate.gateUsed = true;

// The gate's looping sound is stopped before the opening sound plays at its position.
if (gate.gateObject.GetComponentInChildren<AudioSource>()!=null)
gate.gateObject.GetComponentInChildren<AudioSource>().Stop();
if (gate.gateSound!=null)
AudioSource.PlayClipAtPoint(gate.gateSound, gate.gateObject.transform.position);

// Without a playable clip, the gate is simply deactivated.
if (gate.gateAnim != null && gate.gateAnim.clip!=null)
gate.gateAnim.Play();
else
gate.gateObject.gameObject.SetActive(false);

player.InfoText(gate.gateText);

if (gate.gateCamera!=null)
{
ChangeCamera(gate.gateCamera);
player.HideGUI(true);

// The duration uses the same rule as the intro camera: gateTime if positive, otherwise the clip
// length, otherwise gateTime.
introDuration = gate.gateTime>0 ? gate.gateTime : gate.gateCamera.animation!=null && gate.gateCamera.animation.clip!=null ? gate.gateCamera.animation.clip.length : gate.gateTime;
busy=true;
while (introDuration>0)
{
introDuration -= Time.deltaTime;
yield return null;
}
busy=false;

// If the player died during the sequence, the gate camera is left active.
if (!player.isDead)
{
player.HideGUI(false);
ChangeCamera(mainCamera);
}
}
}

/// <summary>
/// Positive scores add to levelScore and can unlock the exit through scoreNeeded. Negative scores
/// accumulate, and a negative threshold triggers game over. For example, with a threshold of −100,
/// a current −90 and a score of −15, the total is −105, so the game-over text shows and GameOver
/// follows after 3 seconds.
/// </summary>
public System.Collections.IEnumerator LevelScore(int score, bool showScoreInfo)
{
if (score>0)
{
GameStatus.levelScore += score;
if (showScoreInfo && player!=null)
player.InfoText("Score + "+score);

if (scoreNeeded>0 && GameStatus.levelScore >= scoreNeeded && !unlocked)
{
StartCoroutine(UnlockLevelExit());
unlocked = true;
}
}
else if (score<0)
{
GameStatus.negativeScore += score;
if (negativeScore.negativeScoreNeeded<0 && GameStatus.negativeScore<=negativeScore.negativeScoreNeeded)
{
if (player!=null)
player.InfoText(negativeScore.gameOverText);

yield return new WaitForSeconds(3);
((PauseMenuGUI) FindObjectOfType(typeof(PauseMenuGUI))).GameOver();
}
else
{
if (showScoreInfo && player!=null)
player.InfoText(negativeScore.scoreInfoText);
}
}
}

/// <summary>
/// Opens the exit gateway by animation or by hiding it, reveals the goal, and runs the optional
/// unlock camera. Without a level goal, completion follows straight away.
/// </summary>
public System.Collections.IEnumerator UnlockLevelExit()
{
if (exitGateway != null)
{
if (exitGateway.GetComponentInChildren<AudioSource>()!=null)
exitGateway.GetComponentInChildren<AudioSource>().Stop();
if (unlockedGateSound!=null)
AudioSource.PlayClipAtPoint(unlockedGateSound, exitGateway.transform.position);

if (exitGatewayAnim != null && exitGatewayAnim.clip!=null)
exitGatewayAnim.Play();
else
exitGateway.gameObject.SetActive(false);
}

if (levelGoal != null)
levelGoal.gameObject.SetActive(true);

player.InfoText(unlockedGateText);

if (unlockedGateCamera!=null)
{
ChangeCamera(unlockedGateCamera);
player.HideGUI(true);

// The duration uses the same rule as the other camera sequences.
introDuration = (unlockedGateTime>0 ? unlockedGateTime : unlockedGateCamera.animation!=null && unlockedGateCamera.animation.clip!=null ? unlockedGateCamera.animation.clip.length : unlockedGateTime);
busy=true;
while (introDuration>0)
{
introDuration -= Time.deltaTime;
yield return null;
}
busy=false;

if (!player.isDead)
{
player.HideGUI(false);
ChangeCamera(mainCamera);
}
}

// Waits one frame before deciding whether to complete the level directly.
yield return !player.isDead;
if (!useLevelGoal)
StartCoroutine(LevelCompleted());
}

public System.Collections.IEnumerator LevelCompleted()
{
// The completion sound and goal animation play only when a level goal is in use.
if (levelGoal != null && useLevelGoal)
{
if (levelCompleteSound!=null)
AudioSource.PlayClipAtPoint(levelCompleteSound, levelGoal.transform.position);

if (levelGoalAnim != null && levelGoalAnim.clip!=null)
levelGoalAnim.Play();
}

player.InfoText(levelCompleteText);

if (levelCompleteCamera!=null)
{
player.HideGUI(true);
// The completion camera either hides the whole player, or in third person sends HideHead with
// false to the player's components.
if (hidePlayer)
player.HidePlayer(true);
else if (GameStatus.gameType == GameType.ThirdPerson)
player.BroadcastMessage("HideHead", false);
ChangeCamera(levelCompleteCamera);

introDuration = (levelCompleteTime>0 ? levelCompleteTime : levelCompleteCamera.animation!=null && levelCompleteCamera.animation.clip!=null ? levelCompleteCamera.animation.clip.length : levelCompleteTime);
busy=true;
while (introDuration>0)
{
introDuration -= Time.deltaTime;
yield return null;
}
}
else
yield return new WaitForSeconds(levelCompleteTime);
	
// The score is recorded before the fade to the score level, which uses either the main menu's fade
// texture or its fade colour.
gameStatus.GetScore(player);
if (gameStatus.mainMenu.fadeTexture != null) 
LevelLoadFade.FadeAndLoadLevel (gameStatus.scoreLevel, gameStatus.mainMenu.fadeTexture, gameStatus.mainMenu.fadeTime); 
else
LevelLoadFade.FadeAndLoadLevel (gameStatus.scoreLevel, gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime); 
}

/// <summary>
/// The old camera is untagged and deactivated before the new one is tagged MainCamera, so
/// Camera.main resolves to the new one. The new camera's pause effect is disabled, the underwater
/// effect follows it, and its animation starts if it has a clip.
/// </summary>
public void ChangeCamera(GameObject newCamera)
{
if (currCamera!=null)
{
currCamera.tag = "Untagged";
currCamera.SetActive(false);
}
newCamera.SetActive(true);
newCamera.tag = "MainCamera";

pauseEffect = newCamera.GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
if (pauseEffect != null)
pauseEffect.enabled = false;

if (underwaterScript != null)
underwaterScript.SwitchCamera(newCamera);

if (newCamera.animation != null && newCamera.animation.clip != null)
newCamera.animation.Play();

currCamera = newCamera;
}

/// <summary>
/// Returns true when every listed object is null or destroyed, since destroyed Unity objects
/// compare equal to null; an empty array also returns true.
/// </summary>
public bool CheckObjects()
{
foreach (GameObject go in objectsToDestroy)
if (go!=null)
return false;

return true;
}
}
