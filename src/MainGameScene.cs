/*
 * Runs one timed level of a tree-replanting game: the scene scrolls, cuts front-row trees at
 * random, and the player drags a nut from a button onto a cut tree of the matching type to score.
 * Start lays out the scene from the screen extents and picks the level. SetupGame builds the
 * buttons, parallax layers and trees. WaitThenInit then calls Init, which resets the round. Each
 * frame, Update moves the characters, nuts, scenery and trees, handles the drag and advances the
 * progress bar until time runs out. GameOver then shows popup type 10, whose close event either
 * loads the next level or restarts through ResetGame and Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


using ValnoNor;
using ValnoNor.Base;
using ValnoNor.Data;
using ValnoNor.Utils;
using ValnoNor.Cam;
using ValnoNor.Popups;
using ValnoNor.Controls;
using ValnoNor.User;
using ValnoNor.Scenes;
using ValnoNor.Sound;
using ValnoNor.Games.MainGame;
using ValnoNor.Games.Common.VO;

/// <summary>
/// Holds all round state in fields, so the methods below rely on one another's side effects rather
/// than on return values.
/// </summary>
public class MainGameScene : SB_GameScene
{
	/// <summary>
	/// Local game phase, kept apart from the inherited _state; Update does its per-frame game work
	/// only while this is GSTATE_PLAYING.
	/// </summary>
	private const int GSTATE_INTRO = 0;
	private const int GSTATE_PLAYING = 1;
	
	/// <summary>
	/// Drag phase: idle until a button is pressed, dragging until the pointer is released.
	/// </summary>
	private const int DSTATE_IDLE = 0;
	private const int DSTATE_DRAGGING = 1;
	
	private const int MAX_PARALAX_LAYERS = 3;
	
	/// <summary>
	/// Counts the distance-based voice prompts already played this round (0, 1 or 2), so
	/// UpdateDistance plays each one once.
	/// </summary>
	private int _encourageCount = 0;
	
	private LevelDataVO _levelData;
	private int _currentLevel;
	
	
	// STATES
	private int _gameState;
	private int _dragState;
	
	/// <summary>
	/// World-space size of the screen after ZoomPoint; every layout position below is measured from
	/// its half-extents.
	/// </summary>
	private float _screenWidth = 0f;
	private float _screenHeight = 0f;
	
	// GAME OBJECTS
	private GameObject _dragItem;
	private GameObject _gruffalo;
	private GameObject _mouse;
	private tk2dSpriteAnimator _mouseAnim;
	
	private bool _mouseDown;
	
	private SB_TextField _scoreTxt;
	
	private int _score;
	private int _highscore;
	
	/// <summary>
	/// Seconds played this round; compared with _totalDist to give the fraction of the level done.
	/// </summary>
	private float _dist;
	
	private int _progressTotalSteps;
	
	
	/// <summary>
	/// Indexed by _currentLevel (0 to 2); Start copies the chosen entry's distance and tree-type
	/// count into the fields below.
	/// </summary>
	private LevelDataVO[] LEVEL_DATA = new LevelDataVO[]
	{
		new LevelDataVO(1, 30f, 5, 12, 16),
		new LevelDataVO(2, 45f, 9, 17, 25),
		new LevelDataVO(3, 60f, 15, 24, 35)
	};
    
    /// <summary>
    /// Scales the frame's delta time before any scrolling, so every layer and the trees speed up or
    /// slow down together.
    /// </summary>
    private float _scrollSpeed = 0.6f;
    /// <summary>
    /// One ArrayList per parallax layer, each holding that layer's items ordered left to right.
    /// </summary>
    private ArrayList _paralaxLayers = new ArrayList();
    
    /// <summary>
    /// Every tree on screen, ordered left to right; MoveParalax scrolls only this list and recycles
    /// only its first entry.
    /// </summary>
    private ArrayList _trees = new ArrayList();
    private ArrayList _treeYs = new ArrayList();
    /// <summary>
    /// Shuffle bag of row indices into _treeYs; each row is drawn once before the bag is refilled.
    /// </summary>
    private ArrayList _treeYsRemaining = new ArrayList();
    /// <summary>
    /// Front-row trees (rows 0 and 1) not yet cut; only these can be cut, and only cut trees accept
    /// a nut.
    /// </summary>
    private ArrayList _uncutTrees = new ArrayList();
    private ArrayList _cutTrees = new ArrayList();
    
    /// <summary>
    /// Both bounds are 30, so trees are always spaced exactly 30 units apart.
    /// </summary>
    private float _treeGapMin = 30f;
    private float _treeGapMax = 30f;
    
    private int _treeTypes = 3;
    
    /// <summary>
    /// Bounds, in seconds, of the random wait between tree cuts.
    /// </summary>
    private float _treeRateMin = 1.0f;
    private float _treeRateMax = 2.0f;
    
    /// <summary>
    /// Counts down to the next tree cut; it is reset only when a cut actually happens.
    /// </summary>
    private float _treeCounter = 2.0f;
    
    /// <summary>
    /// CutTree acts only while more than this many uncut trees remain.
    /// </summary>
    private int _treeStartCut = 4;
    private int _treeEndCut = 5;
    
    private ArrayList _nuts = new ArrayList();
    
    /// <summary>
    /// ThrowNut sets this to 2000 before it adds a nut, so every nut that MoveNuts moves falls at
    /// 2000 units per second squared.
    /// </summary>
    private float _gravity = 300f;
    
    // Buttons
    private ArrayList _buttons = new ArrayList();
    /// <summary>
    /// Horizontal spacing of the nut buttons; the row is centred on x = 0.
    /// </summary>
    private float _buttonGap = 100f;
    
    /// <summary>
    /// Keeps the dragged nut 10 units above the pointer.
    /// </summary>
    private Vector2 _dragOffset = new Vector2(0f, 10f);
    /// <summary>
    /// Index of the button being dragged; button index a stands for nut and tree sprite number a +
    /// 1 and is compared with TreeData.type.
    /// </summary>
    private int _dragChoice = -1;
    
    private float _totalDist = 100f;
    
    // Progress
    private ArrayList _progress = new ArrayList();
    /// <summary>
    /// 26 paw sprites of 22 fill steps each make up the progress bar.
    /// </summary>
    private int _progressPoints = 26;
    private int _progressSteps = 22;
    
    /// <summary>
    /// Remembers the game-over choice until the popup reports that it has closed.
    /// </summary>
    private string _gameOverPopupOption = string.Empty;
    
    // Idle
    private float _idleCounter = 10f;
    /// <summary>
    /// Seconds without a press or release before an idle voice line plays.
    /// </summary>
    private float _idleMax = 10f;
    
    private float _gruffaloStart, _gruffaloEnd;
    private float _mouseStart, _mouseEnd;
    
    /// <summary>
    /// Offsets from the left screen edge: the characters start off-screen at -60 and walk in to
    /// their ready positions.
    /// </summary>
    private const float GRUFFALO_START = -60f;
    private const float GRUFFALO_READY = 60f;
    
    private const float MOUSE_START = -60f;
    private const float MOUSE_READY = 90f;
    
    /// <summary>
    /// Starts at 2 so that, with _wrongMax 3, the first miss of a round takes it to 0 and plays the
    /// hint voice, and every third miss after that does the same.
    /// </summary>
    private int _wrongCount = 2;
    private int _wrongMax = 3;
    
    /// <summary>
    /// Filled by ResetGame; PlayIdleVO picks a random entry from it.
    /// </summary>
    private ArrayList IDLE_VOICE = new ArrayList();
    private ArrayList ENCOURAGEMENT_VOICE = new ArrayList();
    
    private int _idleNum;
    private int _voMax;
    
    /// <summary>
    /// Seconds until the next random look or blink; PlayGruffaloAnim resets it to 2 to 3 seconds.
    /// </summary>
    private float _gruffaloIdleCount = 5f;
    
    /// <summary>
    /// Cleared when the player chooses replay, so the level's intro voice is not played again on
    /// restart.
    /// </summary>
    private bool _playVoiceOnGameStart = true;
    
    public MainGameScene()
    {
    }
    
	// Use this for initialization
	void Start () 
	{
        // The camera extents are scaled by ZoomPoint so layout matches the world units at the
        // current zoom.
        _screenWidth = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.x);
        _screenHeight = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.y);
        
        // Sky
        GameObject sky = transform.Find("Game/Sky").gameObject;
        sky.transform.position = new Vector3(sky.transform.position.x, _screenHeight / 2f, sky.transform.position.z);
		
		// Gruffalo
		_gruffalo = transform.Find("Game/Gruffalo").gameObject;
        // The gruffalo starts 60 units past the left edge, off-screen, and walks in during Update.
        _gruffalo.transform.position = new Vector3(-_screenWidth / 2f + GRUFFALO_START, -_screenHeight / 2f + 20f, _gruffalo.transform.position.z);
        
        // The walk bounds are cached so ResetScreen can put the characters back at the start.
        _gruffaloStart = -_screenWidth / 2f + GRUFFALO_START;
        _gruffaloEnd = -_screenWidth / 2f + GRUFFALO_READY;
        
        // Mouse
        _mouse = transform.Find("Game/Mouse").gameObject;
        _mouse.transform.position = new Vector3(-_screenWidth / 2f + MOUSE_START, -_screenHeight / 2f + 15f, _mouse.transform.position.z);
        
        _mouseStart = -_screenWidth / 2f + MOUSE_START;
        _mouseEnd = -_screenWidth / 2f + MOUSE_READY;
        
        _mouseAnim = _mouse.transform.Find("Mouse").gameObject.GetComponent<tk2dSpriteAnimator>();
        
        // Drag
        _dragItem = transform.Find("Game/DragNut").gameObject;
        
        // Score
        GameObject score = transform.Find("Game/GameText/ScoreTitle").gameObject;
        score.transform.position = new Vector3(-_screenWidth / 2f + 50f, +_screenHeight / 2f - 20f, score.transform.position.z);
        GameObject scoreTxt = transform.Find("Game/GameText/ScoreText").gameObject;
        scoreTxt.transform.position = new Vector3(-_screenWidth / 2f + 50f, +_screenHeight / 2f - 46f, scoreTxt.transform.position.z);
        
        _scoreTxt = scoreTxt.GetComponent<SB_TextField>();
        _scoreTxt.text = "0";
        
        // Progress
        GameObject prog1 = transform.Find("Game/Paw").gameObject;
        _progress.Add(prog1);
        
        tk2dBaseSprite pawSprite = prog1.GetComponent<tk2dBaseSprite>();
        // Each paw is spaced at 82% of its width, so neighbouring paws overlap.
        float pawWidth = pawSprite.GetBounds().size.x * 0.82f;
        for (int a=1; a<_progressPoints; a++)
        {
            GameObject prog = (GameObject)Instantiate(transform.Find("Game/Paw").gameObject);
            _progress.Add(prog);
        }

        // Left position that centres the 26-paw row; with a paw width of 40 the spacing is 32.8
        // and pawLeft = 20 - 426.4 = -406.4.
        float pawLeft = pawSprite.GetBounds().size.x / 2f - pawWidth * _progressPoints / 2f;
        for (int a=0; a<_progressPoints; a++)
        {
            GameObject prog = (GameObject)_progress[a];
            // Even paws sit 12 units higher than odd ones, giving an alternating footprint trail.
            prog.transform.position = new Vector3(pawLeft + a * pawWidth, -_screenHeight / 2f + 25f + (1 - (a % 2)) * 12f, 1f);
            // Odd paws are also flipped vertically.
            if (a % 2 == 1)
            {
                prog.transform.localScale = new Vector2(1f, -1f);
            }
        }
        
        // 26 × 22 = 572 fill steps across the whole bar.
        _progressTotalSteps = _progressSteps * _progressPoints;
        
        // Levels
        if(SB_Globals.GAME_LEVEL != -1)
        {
        	// A level handed over through SB_Globals is consumed once and reset to -1, so later
        	// loads fall back to the default.
        	_currentLevel = SB_Globals.GAME_LEVEL;
        	SB_Globals.GAME_LEVEL = -1;
        }
        
        if(SB_BaseScene.SCENE_CONFIG_OBJECT != null)
        {
        	error("FOUND SCENE_CONFIG_OBJECT DATA!!!");
        	if(SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("stage") != null)
        	{
        		error("SCENE_CONFIG_OBJECT contains stage'");
        		error("SCENE_CONFIG_OBJECT.stage = " + SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("stage"));
        		// The config stage is 1-based and overrides the global value, so stage 2 gives
        		// index 1.
        		_currentLevel = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("stage") - 1;
        	}
        }
        
        
        // setup gameVO
        _gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_IDS[_currentLevel].ToString());
        // The level's config node and the help popup are set up before base.Start() is called.
        _gameHelpPopupVO = new SB_PopupVO(SB_Globals.POPUP_HELP, "Games/MainGame/MainGame_GameHelp_Prefab", string.Empty, string.Empty, null);

		base.Start();

        // _currentLevel is used unchecked as an index here and in GameConfig.GAME_IDS, so it must
        // be 0, 1 or 2.
        _levelData = LEVEL_DATA[_currentLevel];
        
        _totalDist = _levelData.totalDist;
        
        _treeTypes = _levelData.treeTypes;
		
		// setup animation states
		_animationStates = new List<string>(new string[]{"Intro", "Game", "Gamestart", "Outro"});
        
        // init controller
        _animationController.animationStates = _animationStates;
        
        // Only the pause button is shown during play.
        _uiControls.ShowButtons(new List<string>(new string[]{"ui_pause_btn"}));
        
        // The level's tree-type count must be set before this call, because it controls how many
        // buttons and which tree types are built.
        SetupGame();
        
        // START tracking level here
        LogSceneEvent("LevelStarted_" + (_currentLevel + 1));
        
        // Init is deferred to a coroutine rather than called directly from Start.
        StartCoroutine(WaitThenInit());
	}
	
	/// <summary>
	/// IntroComplete runs first; Init follows after a 0.01-second wait, so it runs on a later frame
	/// than Start.
	/// </summary>
	protected virtual IEnumerator WaitThenInit() {
        IntroComplete();
        
        yield return new WaitForSeconds(0.01f);
		
		Init();
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Converts a camera-space size into world units at the current zoom; if defaultZoom /
	/// ZoomFactor were 0.5, a width of 1024 would become 512.
	/// </summary>
	private float ZoomPoint(float pt)
    {
        float zoomF = (SB_GameCamera.defaultZoom / tk2dCamera.Instance.ZoomFactor);
        
        return pt * zoomF;
    }
    
    /// <summary>
    /// Called when a game-over option is chosen: the characters go back off-screen to walk in
    /// again, and cut trees play TreeIdle.
    /// </summary>
    private void ResetScreen()
    {
        _gruffalo.transform.position = new Vector3(_gruffaloStart, _gruffalo.transform.position.y, _gruffalo.transform.position.z);
        
        _mouse.transform.position = new Vector3(_mouseStart, _mouse.transform.position.y, _mouse.transform.position.z);
        
        // Emptied trees are not returned to _uncutTrees, so CutTree cannot pick them again.
        while(_cutTrees.Count > 0)
        {
            GameObject tg = (GameObject)_cutTrees[0];
            TreeData td = tg.GetComponent<TreeData>();
            
            Animator anim = tg.GetComponent<Animator>();
            anim.Play("TreeIdle");
            
            _cutTrees.RemoveAt(0);
        }
    }
    
    /// <summary>
    /// Resets the per-round counters; Init calls this, and the popup close path calls it before
    /// Init as well.
    /// </summary>
    private void ResetGame()
    {
        resetIdle();
        
        _score = 0;
        _scoreTxt.text = "0";
        
        _dist = 0f;
        
        // Restores the miss counter so the first miss of the new round plays the hint voice, as
        // described at the field.
        _wrongCount = 2;
        
        
        IDLE_VOICE.Add("Localised/VO/Gruffalo/VO_DragTheTree_3");
        IDLE_VOICE.Add("Localised/VO/Gruffalo/VO_MatchTheTrees_6");
        IDLE_VOICE.Add("Localised/VO/Gruffalo/VO_HaveAGoPlanting_5");
        
        // The first cut comes 1 to 2 seconds into the round.
        _treeCounter = UnityEngine.Random.Range(_treeRateMin, _treeRateMax);
        
        _encourageCount = 0;
    }
    
    /// <summary>
    /// Loads the next level's scene, or the title screen after the last level.
    /// </summary>
    private void NextLevel()
    {
        // Converts the 0-based current index into the 1-based number of the next level, so index 0
        // gives level 2.
        int nextLevelNum = _currentLevel +2;
        
        warn("NextLevel() _currentLevel: " + _currentLevel + " nextLevelNum: " + nextLevelNum);
        
        _uiControls.ButtonsEnabled(true);
        
        // With three levels, index 2 gives 4 and falls through to the title screen.
        if(nextLevelNum <= 3)
        {
        	GameDataVO currentGameVO = SB_UserProfileManager.instance.CurrentProfile.gameData[nextLevelNum-1];
        	
        	KeyValueObject config = new KeyValueObject();
        	config.SetKeyValue("stage", nextLevelNum);//next level
        	config.SetKeyValue("skillLevel", currentGameVO.skillLevel);//stickers unlocked
        	
        	warn("About to load next level... config: " + config.ToString());
        	
        	LoadScene("MainGame", config, true);
        }
        else
        {
        	warn("All levels finished, returning to title screen");
        	
        	LoadScene("Title", null, true);
        }
    }
    
    /// <summary>
    /// Sets the next random look or blink for 2 to 3 seconds ahead.
    /// </summary>
    private void ResetGruffaloIdle()
    {
        _gruffaloIdleCount = UnityEngine.Random.Range(2f, 3f);
    }
    
	/// <summary>
	/// Starts a round: it resets counters, enters the playing state, loads the saved high score and
	/// may show a fact sheet before the level's voice line.
	/// </summary>
	protected void Init() 
	{
        ResetGame();
        
		_gameState = GSTATE_PLAYING;
		SetState(STATE_PLAYING);
		
		// gameData is indexed by the 0-based level; the high score is stored under "highscore" in
		// userContent as set by GameOver.
		GameDataVO vo = SB_UserProfileManager.instance.CurrentProfile.gameData[_currentLevel];
		if(vo.userContent != null && vo.userContent.GetValue("highscore") != null)
		{
			_highscore = int.Parse(vo.userContent.GetValue("highscore").ToString());
		}
        
		// Stays empty for any level index other than 0 to 2, and then no voice plays.
		string voToPlay = string.Empty;

        if (_currentLevel == 0)
        {
	        voToPlay = "Localised/VO/Gruffalo/VO_EnglishOak_4";
		}
        else if (_currentLevel == 1)
        {
	        voToPlay = "Localised/VO/Gruffalo/VO_SilverBirch_10";
        }
        else if (_currentLevel == 2)
        {
	        voToPlay = "Localised/VO/Gruffalo/VO_Hazel_5";
        }

		// Device-wide flag that defaults to 1; it is cleared the first time a fact sheet is shown.
		int isFirstTimePlaying = PlayerPrefs.GetInt("isFirstTimePlaying", 1);
		// The fact sheet appears only while the level has no stickers and _gameDataVO is not yet
		// marked as played, which GameOver sets.
		if(vo.skillLevel == 0 && !_gameDataVO.hasBeenPlayed)
		{
			KeyValueObject config = new KeyValueObject();
			config.SetKeyValue("voiceToPlay", voToPlay);
			config.SetKeyValue("currentLevel", _currentLevel + 1);
			
			
			// Only the first fact sheet on this device is flagged as the first play.
			if(isFirstTimePlaying == 1)
			{
				config.SetKeyValue("isFirstTimePlaying", true);
				PlayerPrefs.SetInt("isFirstTimePlaying", 0);
			}
			
			
			SB_PopupVO popupVO = new SB_PopupVO(SB_PopupVO.TYPE_FACTSHEET, "Prefabs/Factsheet_Popup_Prefab", string.Empty, string.Empty, config);
			 ShowPopup(SB_PopupVO.TYPE_FACTSHEET, popupVO);
		}
		
		// The level voice is skipped whenever a popup such as the fact sheet is open.
		if(_playVoiceOnGameStart && _popupManager.CurrentPopupObject == null && voToPlay.Length > 0)
		{
			SB_SoundManager.instance.PlayVoice(voToPlay, 1f);
		}
	}
	
	/// <summary>
	/// Restarts the idle countdown and then plays a random idle line.
	/// </summary>
	public void PlayIdle()
    {
        resetIdle();
        PlayIdleVO();
    }
    
    /// <summary>
    /// The line is played only if no voice is already playing.
    /// </summary>
    private void PlayIdleVO()
    {
        int idleNum = UnityEngine.Random.Range(0, IDLE_VOICE.Count);
        SB_SoundManager.instance.PlayVoiceIfNotPlaying((string)IDLE_VOICE[idleNum], 1f);
    }
    
    /// <summary>
    /// Builds the level layout once per scene: a row of nut buttons, three parallax layers filled
    /// past both screen edges, and trees covering the screen plus 200 units to the right.
    /// </summary>
    private void SetupGame()
    {
        // Buttons
        float xpos = 0f - (_treeTypes - 1) * _buttonGap / 2f;
        float ypos = _screenHeight / 2f - 50f;
        
        _buttons.Add(transform.Find("Game/LogButton").gameObject);
        transform.Find("Game/LogButton").gameObject.transform.position = new Vector3(xpos, ypos, -1f);
        
        // The scene's own LogButton is button 0; each clone gets the sprites numbered a + 1, so
        // button index a matches tree and nut type a + 1.
        for(int a=1; a<_treeTypes; a++)
        {
            GameObject nl = (GameObject)Instantiate(transform.Find("Game/LogButton").gameObject);
            _buttons.Add(nl);
            
            tk2dBaseSprite t1 = nl.transform.Find("Tree").gameObject.GetComponent<tk2dBaseSprite>();
            t1.SetSprite("log_game_tree" + (a+1));
        
            tk2dBaseSprite n1 = nl.transform.Find("Nut").gameObject.GetComponent<tk2dBaseSprite>();
            n1.SetSprite("log_game_nut" + (a+1));
            
            xpos += _buttonGap;
            nl.transform.position = new Vector3(xpos, ypos, -1f);
        }
        
        // Paralax
        for(int a=0; a<3; a++)
        {
            // Layer 0 sits highest and layer 2 lowest, measured from the bottom edge.
            float ypParalax = -_screenHeight / 2f;
            
            if(a == 0)
            {
                ypParalax += 200f;
            }
            else if(a == 1)
            {
                ypParalax += 25f;
            }
            else if(a == 2)
            {
                ypParalax += -20f;
            }
            
            ArrayList lr = new ArrayList();
            _paralaxLayers.Add(lr);
            
            float xpos0 = 0f;
            float lrw = 50f;
            
            if(a == 0)
            {
                lrw = 200f;
            }
            else if(a == 1)
            {
                lrw = 200f;
            }
            else if(a == 2)
            {
                lrw = 50f;
            }
            
            // Every layer uses a margin of 250, set here after the per-layer choices above.
            lrw = 250f;
            
            // Items are placed from 250 units left of the screen until the row reaches the right
            // edge, so the layer starts wider than the view.
            while(xpos0 < _screenWidth + lrw)
            {
                GameObject np = GetParalaxItem(a);
                np.transform.position = new Vector3(-(_screenWidth / 2f + lrw) + xpos0, ypParalax, 1f);
                
                // Each next item starts at the previous item's width minus the layer's shrink, so
                // items overlap slightly.
                xpos0 += GetParalaxItemWidth(np, a);

                lr.Add(np);
            }
        }
        
        // Trees
        float h1 = -_screenHeight / 2f + 60f;
        
        // Five tree rows, 15 units apart, starting 60 units above the bottom edge.
        _treeYs.Add(h1);
        _treeYs.Add(h1 + 15f);
        _treeYs.Add(h1 + 30f);
        _treeYs.Add(h1 + 45f);
        _treeYs.Add(h1 + 60f);
        
        // Must fill the shuffle bag before the first AddTreeAt draws from it.
        ResetTreeYs();
        
        // Trees start at the left edge and continue 200 units past the right edge, one every 30
        // units.
        float trees = -_screenWidth / 2f;
        float maxTrees = _screenWidth / 2f + 200f;
        
        while(trees < maxTrees)
        {
            AddTreeAt(trees);
            trees += UnityEngine.Random.Range(_treeGapMin, _treeGapMax);
        }
	}
    
    /// <summary>
    /// Appends every row index; it is called only when the bag is empty, so no row appears twice in
    /// one pass.
    /// </summary>
    private void ResetTreeYs()
    {
        for(int a=0; a<_treeYs.Count; a++)
        {
            _treeYsRemaining.Add(a);
        }
    }
    
    /// <summary>
    /// Creates one tree at x, drawing its row from the shuffle bag; only trees in the two lowest
    /// rows can later be cut.
    /// </summary>
    private void AddTreeAt(float xpos)
    {
        // Draws a random remaining row so the five rows are used in a varied order.
        int tindex = UnityEngine.Random.Range(0, _treeYsRemaining.Count);
        int treeYIndex = (int)_treeYsRemaining[tindex];
        float treeYpos = (float)_treeYs[treeYIndex];
        
        _treeYsRemaining.RemoveAt(tindex);
        
        // Refills as soon as the last row is taken, so the next call never draws from an empty
        // bag.
        if(_treeYsRemaining.Count <= 0)
        {
            ResetTreeYs();
        }
        
        // Front-row trees use only the level's tree types, so every cuttable tree has a matching
        // button.
        int treeType = UnityEngine.Random.Range(0, _treeTypes);
        
        // Rows 2 to 4 are never cut, so they may use any of the three tree prefabs.
        if(treeYIndex >= 2)
        {
            treeType = UnityEngine.Random.Range(0, 3);
        }
        
        // The prefab Tree1, Tree2 or Tree3 is chosen by the tree type.
        GameObject t = (GameObject)Instantiate(transform.Find("Game/Tree" + (treeType+1)).gameObject);
        // Higher rows get a slightly larger z; a row 60 units up adds 0.06.
        t.transform.position = new Vector3(xpos, treeYpos, 1f + (treeYpos / 1000f));
        
        TreeData tdata = t.GetComponent<TreeData>();
        tdata.layer = treeYIndex;
        
        _trees.Add(t);
        
        // Only rows 0 and 1 join the cuttable list.
        if(treeYIndex < 2)
        {
            _uncutTrees.Add(t);
        }
    }
    
    /// <summary>
    /// Tries to cut one random uncut tree; it returns false when too few remain or when the chosen
    /// tree lies outside the allowed x range.
    /// </summary>
    private bool CutTree()
    {
        // With _treeStartCut 4, at least 5 uncut trees must remain.
        if(_uncutTrees.Count > _treeStartCut)
        {
            int ui = UnityEngine.Random.Range(0, _uncutTrees.Count);
            GameObject tg = (GameObject)_uncutTrees[ui];
            
            // Only trees from the centre to 50 units short of the right edge are cut; any other
            // pick fails this call, and Update retries on the next frame.
            if(tg.transform.position.x < _screenWidth / 2f - 50f)
            {
                if(tg.transform.position.x >= 0)
                {
                    Animator anim = tg.GetComponent<Animator>();
                    anim.Play("TreeCut");
                    
                    _uncutTrees.Remove(tg);
                    _cutTrees.Add(tg);
					
					SB_SoundManager.instance.PlaySound("Audio/SFX/Games/SndRemove", 0.5f);
					
                    return true;
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Handles a released nut at pos: the first cut tree under the point whose type matches the nut
    /// is scored and sent a nut, and any other release counts as a miss.
    /// </summary>
    private void ReplantTree(Vector3 pos)
    {
        // Don't reseed when there is a miss animation
        if(_mouseAnim.IsPlaying("Mouse/miss1"))
        {
            // A release while a miss animation plays only returns the mouse to walking and is
            // neither scored nor counted.
            _mouseAnim.Play("Mouse/walk");
        }
        else if(_mouseAnim.IsPlaying("Mouse/miss2"))
        {
            _mouseAnim.Play("Mouse/walk");
        }
        else if(_mouseAnim.IsPlaying("Mouse/miss3"))
        {
            _mouseAnim.Play("Mouse/walk");
        }
        else
        {
            bool reseeded = false;
            
            // Tests every cut tree's collider against the drop point.
            for(int a=0; a<_cutTrees.Count; a++)
            {
                GameObject tg = (GameObject)_cutTrees[a];
                
                BoxCollider2D bc = tg.GetComponent<BoxCollider2D>();
                // The point takes the collider's z so that Contains compares x and y only.
                pos.z = bc.transform.position.z;
                
                if(bc.bounds.Contains(pos))
                {
                    TreeData td = tg.GetComponent<TreeData>();
                    
                    // The tree type must equal the button index; a cut tree of another type under
                    // the point does not count.
                    if(td.type == _dragChoice)
                    {
                        _score++;
                        _scoreTxt.text = _score.ToString();
                        
                        _cutTrees.Remove(tg);
                        // Jumps the index to the end so the loop stops after the first match; the
                        // list has also just shrunk.
                        a = _cutTrees.Count;
                        
                        reseeded = true;
                        
                        ThrowNut(tg, td.type + 1);
                    }
                }
            }
            
            if(reseeded)
            {
                PlayGruffaloAnim("hit");
            }
            else
            {
                PlayGruffaloAnim("miss");
                PlayMouseAnim("miss" + (_dragChoice+1));
               
                // Only levels after the first count misses toward the hint voice.
                if(_currentLevel > 0)
                {
                    // With _wrongMax 3 the count cycles 0, 1, 2; the voice plays each time it
                    // wraps to 0.
                    _wrongCount = (_wrongCount+1) % _wrongMax;

                    if(_wrongCount == 0)
                    {
                        SB_SoundManager.instance.PlayVoice("Localised/VO/Gruffalo/VO_TryADifferentTree_1", 1f);
                    }
                }
                SB_SoundManager.instance.PlaySound("Audio/SFX/Games/SndMiss", 1f);
            }
        }
    }
    
    /// <summary>
    /// Launches a nut from the mouse toward the target tree; MoveNuts flies it and triggers the
    /// regrow when it passes the tree.
    /// </summary>
    private void ThrowNut(GameObject target, int nutType)
    {
        GameObject n = (GameObject)Instantiate(transform.Find("Game/ThrowNut").gameObject);
        tk2dSprite spr1 = n.transform.GetComponent<tk2dSprite>();
        spr1.SetSprite("log_game_nut" + nutType);
        
        // The nut starts 8 units above the mouse.
        n.transform.position = new Vector3(_mouse.transform.position.x, _mouse.transform.position.y + 8f, n.transform.position.z);
        
        float nutX = target.transform.position.x - n.transform.position.x;
        float nutY = target.transform.position.x - n.transform.position.y;
        
        float nutLength = Mathf.Sqrt(nutX * nutX + nutY * nutY);
        
        ThrowNutData tnd = n.GetComponent<ThrowNutData>();
        tnd.target = target;
        
        // Gravity and launch speed are set together.
        _gravity = 2000f;
        // Horizontal speed is twice the x gap, so the nut reaches the tree's start x in about half
        // a second; over 0.5 s it rises about 700·0.5 − 2000·0.25/2 = 100 units.
        tnd.velocity = new Vector2(nutX * 2f, 700f);
        
        _nuts.Add(n);
        
        PlayMouseAnim("hit");
        
        SB_SoundManager.instance.PlaySound("Audio/SFX/Games/SndThrow", 1f);
    }
    
    /// <summary>
    /// Steps every nut with frame-based Euler motion and removes each one once it passes its
    /// target's x.
    /// </summary>
    private void MoveNuts()
    {
        for(int a=0; a<_nuts.Count; a++)
        {
            GameObject nut = (GameObject)_nuts[a];
            ThrowNutData tnd = nut.GetComponent<ThrowNutData>();
            
            // Velocity is updated before position, so each frame's move already includes that
            // frame's gravity.
            float vy = tnd.velocity.y - _gravity * Time.deltaTime;
            tnd.velocity = new Vector2(tnd.velocity.x, vy);
            
            nut.transform.position = new Vector3(nut.transform.position.x + Time.deltaTime * tnd.velocity.x, nut.transform.position.y + Time.deltaTime * tnd.velocity.y, nut.transform.position.z);
            
            if(tnd.target != null)
            {
                // Arrival is judged only by x passing the tree's x.
                if(nut.transform.position.x > tnd.target.transform.position.x)
                {
                    Animator anim = tnd.target.GetComponent<Animator>();
                    anim.Play("TreeGrow");
                    
                    tk2dSpriteAnimator anim2 = tnd.target.transform.Find("Tree").gameObject.GetComponent<tk2dSpriteAnimator>();
                    anim2.Play("anim");
                    
                    // Removing the nut shifts later entries down, so the index is stepped back to
                    // avoid skipping one.
                    _nuts.Remove(nut);
                    Destroy(nut);
                    a--;
                    
                    SB_SoundManager.instance.PlaySound("Audio/SFX/Games/SndGrow", 0.1f);
                    SB_SoundManager.instance.PlaySound("Audio/SFX/Games/SndRustle", 0.5f);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns the sprite width minus a per-layer overlap: 10 for layer 0, 2 for layer 2 and 1 for
    /// layer 1.
    /// </summary>
    private float GetParalaxItemWidth(GameObject obj, int layer)
    {
        float shrinkW = 1f;
        
        if(layer == 0)
        {
            shrinkW = 10f;
        }
        else if(layer == 2)
        {
            shrinkW = 2f;
        }
        
        tk2dBaseSprite spr1 = obj.GetComponent<tk2dBaseSprite>();
        Bounds bnd1 = spr1.GetBounds();
        // A sprite 120 wide on layer 0 therefore advances the row by 110.
        float w1 = bnd1.size.x - shrinkW;
        
        return w1;
    }
    
    private GameObject GetParalaxItem(int layer)
    {
        GameObject np = (GameObject)Instantiate(transform.Find("Game/Layer" + (layer+1) + "Item1").gameObject);
        
        return np;
    }
    
    /// <summary>
    /// Scrolls the parallax layers and the trees left by the frame time, recycling any item that
    /// has left the left edge to the right end of its row.
    /// </summary>
    private void MoveParalax(float dist)
    {
        // The frame time is scaled by 0.6, so a 1-second frame becomes 0.6.
        dist *= _scrollSpeed;
    
        for(int a=0; a<3; a++)
        {
            ArrayList lr = (ArrayList)_paralaxLayers[a];
            
            // Layer speeds are 50, 100 and 110; times 0.6, that is 30, 60 and 66 units per second,
            // so lower layers move faster.
            float speed = 50f;
            
            if(a == 1)
            {
                speed = 100f;
            }
            else if(a == 2)
            {
                speed = 110f;
            }
            
            // Every item in a layer moves the same amount, which keeps the overlaps intact.
            float movex = speed * dist;
            
            for(int b=0; b<lr.Count; b++)
            {
                GameObject li = (GameObject)lr[b];
                
                tk2dBaseSprite spr1 = li.GetComponent<tk2dBaseSprite>();
                Bounds bnd1 = spr1.GetBounds();
                
                li.transform.position = new Vector3(li.transform.position.x - movex, li.transform.position.y, li.transform.position.z);
                
                // Only the first item is tested, because rows are kept ordered left to right.
                if(b == 0)
                {
                    if(li.transform.position.x + GetParalaxItemWidth(li, a) < -_screenWidth / 2f)
                    {
                        lr.Remove(li);
                        Destroy(li);
                        
                        // The replacement goes right after the last item's overlapped edge, so the
                        // row stays continuous.
                        GameObject li2 = (GameObject)lr[lr.Count-1];
                        
                        GameObject np = GetParalaxItem(a);
                        np.transform.position = new Vector3(li2.transform.position.x + GetParalaxItemWidth(li2, a), li2.transform.position.y, 1f);
                        
                        lr.Add(np);
                        
                        // The next item has moved into slot b, so b is stepped back to process it
                        // this frame.
                        b--;
                    }
                }
            }
        }
        
        // Trees move 100 × 0.6 = 60 units per second, the same as layer 1.
        float movet = dist * 100f;
        
        for(int a=0; a<_trees.Count; a++)
        {
            GameObject tree = (GameObject)_trees[a];
            
            tree.transform.position = new Vector3(tree.transform.position.x - movet, tree.transform.position.y, tree.transform.position.z);
            
            if(a == 0)
            {
                // A tree is recycled once it is 60 units past the left edge.
                if(tree.transform.position.x < -(_screenWidth / 2f + 60f))
                {
                    _trees.Remove(tree);
                    _uncutTrees.Remove(tree);
                    _cutTrees.Remove(tree);
                    Destroy(tree);
                    
                    GameObject lastTree = (GameObject)_trees[_trees.Count-1];
                    // The new tree goes 30 units after the current last tree; it is dropped from
                    // all three lists first, so no stale reference remains.
                    AddTreeAt(lastTree.transform.position.x + UnityEngine.Random.Range(_treeGapMin, _treeGapMax));
                    
                    a--;
                }
            }
        }
    }
    
    /// <summary>
    /// Starts a drag for any button under the pointer; if several overlap, the last one found is
    /// kept.
    /// </summary>
    private void SelectButton(Vector3 pos)
    {
        for(int a=0; a<_treeTypes; a++)
        {
            GameObject li = (GameObject)_buttons[a];
            
            BoxCollider2D bc = li.GetComponent<BoxCollider2D>();
            pos.z = bc.transform.position.z;
            
            if(bc.bounds.Contains(pos))
            {
                // Update calls this every frame while the button is held and no drag is active, so
                // sliding onto a button also starts a drag.
                StartDrag(a);
            }
        }
    }
    
    private void PlayButtonAnim(int id, string anim)
    {
        GameObject button = (GameObject)_buttons[id];
        Animator anim2 = button.GetComponent<Animator>();
        anim2.Play(anim);
    }
    
    /// <summary>
    /// Sets the dragged sprite to the chosen nut and marks its button as selected.
    /// </summary>
    private void StartDrag(int id)
    {
        _dragChoice = id;
        tk2dBaseSprite spr1 = _dragItem.GetComponent<tk2dBaseSprite>();
        spr1.SetSprite("log_game_nut" + (id+1));

        _dragState = DSTATE_DRAGGING;
        
        PlayButtonAnim(_dragChoice, "LogButtonSelect");
    }
    
    /// <summary>
    /// Does nothing when no drag is active, so GameOver can call it in any drag state.
    /// </summary>
    private void StopDrag()
    {
        if(_dragState == DSTATE_IDLE)
        {
            return;
        }
        
        // Hides the dragged nut by moving it far above the view rather than disabling it.
        _dragItem.transform.position = new Vector3(0f, 1000f, _dragItem.transform.position.z);// Move off screen
        
        _dragState = DSTATE_IDLE;
        
        PlayButtonAnim(_dragChoice, "LogButtonUnselect");
    }
    
    /// <summary>
    /// Any face animation also postpones the next random look or blink.
    /// </summary>
    private void PlayGruffaloAnim(string anim)
    {
        ResetGruffaloIdle();
        tk2dSpriteAnimator anim2 = _gruffalo.transform.Find("Head/Face").gameObject.GetComponent<tk2dSpriteAnimator>();
        anim2.Play("Head/" + anim);
    }
    
    private void PlayMouseAnim(string anim)
    {
        _mouseAnim.Play("Mouse/" + anim);
    }
    
    /// <summary>
    /// Restarts the 10-second idle countdown.
    /// </summary>
    private void resetIdle()
    {
        _idleCounter = _idleMax;
    }
    
    /// <summary>
    /// Plays an idle line after 10 seconds without a press or release; PlayIdle restarts the
    /// countdown.
    /// </summary>
    private void UpdateIdle()
    {
        _idleCounter -= Time.deltaTime;
        
        if(_idleCounter <= 0f)
        {
            PlayIdle();
        }
    }
    
    /// <summary>
    /// Plays two voice prompts, each once per round, when the level fraction rounds to 0.10 and
    /// then to 0.80.
    /// </summary>
    private void UpdateDistance(float dist)
    {
        // Rounds to two decimals; with a total of 30 the value reads 0.10 from about 2.85 s to
        // 3.15 s, long enough to be caught over several frames.
        float roundDist = Mathf.Round(dist * 100f) / 100f;
        
        // The count check makes the first prompt fire only once, and makes the second wait for the
        // first.
        if(roundDist == 0.1f && _encourageCount == 0)
        {
            PlayIdleVO();
            _encourageCount++;
        }
        else if(roundDist == 0.8f && _encourageCount == 1)
        {
            int encourageNum = UnityEngine.Random.Range(0, 2);
            
            if(encourageNum == 0)
            {
                SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Gruffalo/VO_AlmostThere_6", 1f);
            }
            else
            {
                SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Gruffalo/VO_TheWholeWood_4", 1f);
            }
            
            _encourageCount++;
        }
    }
	
	/// <summary>
	/// Runs each frame only while the base state is playing: the pointer state, idle timer,
	/// characters, nuts, scrolling, cutting, dragging and progress bar, in that order.
	/// </summary>
	void Update () 
	{
        // The pointer is tracked before the game-state check, so a press counts as activity even
        // outside the playing phase.
        if (_state == STATE_PLAYING) 
		{
            UpdateIdle();
            
            if(Input.GetMouseButtonDown(0))
            {   			
                _mouseDown = true;
                resetIdle();
            }
            else if(Input.GetMouseButtonUp(0))
            {
                _mouseDown = false;
                resetIdle();
            }
            
            Vector3 mpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

			// Everything below needs the local playing phase as well as the base state.
			if(_gameState == GSTATE_PLAYING)
			{
                // Eyes
                _gruffaloIdleCount -= Time.deltaTime;
                
                // Whichever animation plays, PlayGruffaloAnim sets a new 2 to 3 second countdown.
                if(_gruffaloIdleCount <= 0f)
                {
                    int gid = UnityEngine.Random.Range(0, 2);
                    
                    if(gid == 0)
                    {
                        PlayGruffaloAnim("look");
                    }
                    else
                    {
                        PlayGruffaloAnim("blink");
                    }
                }
                
                // Gruffalo walk
                if(_gruffalo.transform.position.x < _gruffaloEnd)
                {
                    // The gruffalo walks 60 units per second and is clamped at its ready x; the
                    // 120-unit walk takes 2 seconds.
                    float gwalk = Time.deltaTime * 60f;
                    _gruffalo.transform.position = new Vector3(_gruffalo.transform.position.x + gwalk, _gruffalo.transform.position.y, _gruffalo.transform.position.z);
                    
                    if(_gruffalo.transform.position.x > _gruffaloEnd)
                    {
                        _gruffalo.transform.position = new Vector3(_gruffaloEnd, _gruffalo.transform.position.y, _gruffalo.transform.position.z);
                    }
                }
                
                // Mouse walk
                if(_mouse.transform.position.x < _mouseEnd)
                {
                    // The mouse walks 70 units per second over 150 units, about 2.1 seconds, and
                    // is then clamped.
                    float mwalk = Time.deltaTime * 70f;
                    _mouse.transform.position = new Vector3(_mouse.transform.position.x + mwalk, _mouse.transform.position.y, _mouse.transform.position.z);
                    
                    if(_mouse.transform.position.x > _mouseEnd)
                    {
                        _mouse.transform.position = new Vector3(_mouseEnd, _mouse.transform.position.y, _mouse.transform.position.z);
                    }
                }
                
                // Mouse anim
                if(!_mouseAnim.IsPlaying("Mouse/walk") && !_mouseAnim.IsPlaying("Mouse/hit") && !_mouseAnim.IsPlaying("Mouse/miss3") && !_mouseAnim.IsPlaying("Mouse/miss2") && !_mouseAnim.IsPlaying("Mouse/miss1"))
                {
                    // Falls back to walking once none of the walk, hit or miss clips is playing.
                    _mouseAnim.Play("Mouse/walk");
                }
                
                // Nuts
                MoveNuts();
                
                // Go to planting
                MoveParalax(Time.deltaTime);
                
                // Cut trees
                _treeCounter -= Time.deltaTime;
                // The counter stays expired until a cut succeeds, so a failed CutTree is retried
                // every frame.
                if(_treeCounter <= 0.0f && CutTree())
                {
                    _treeCounter = UnityEngine.Random.Range(_treeRateMin, _treeRateMax);
                }
                
                
                // While idle a held press looks for a button; while dragging a held press moves
                // the nut, and release drops it.
                if(_dragState == DSTATE_IDLE)
                {
                    if(_mouseDown)
                    {
                        SelectButton(mpos);
                    }
                }
                else if(_dragState == DSTATE_DRAGGING)
                {
                    if(_mouseDown)
                    {
                        // The dragged nut follows the pointer with the 10-unit lift.
                        _dragItem.transform.position = new Vector3(mpos.x + _dragOffset.x, mpos.y + _dragOffset.y, _dragItem.transform.position.z);
                    }
                    else
                    {
                        // The drop is resolved before StopDrag, because StopDrag leaves the drag
                        // state and is followed by the next round of input.
                        ReplantTree(mpos);
                        StopDrag();
                    }
                }
                
                // Update distance and progress
                _dist += Time.deltaTime;
                // Fraction of the level done, from 0 upward; it passes 1 once _dist exceeds
                // _totalDist.
                float bdist = _dist / _totalDist;
                
                UpdateDistance(bdist);
                
                // The bar is clamped at full once time is up.
                if(bdist > 1f)
                {
                    bdist = 1f;
                    GameOver();
                }
                
                // Fill steps to show; at a fraction of 0.5 this is 286 of 572.
                int bsteps = (int)(_progressTotalSteps * bdist);
                
                for(int a=0; a<_progressPoints; a++)
                {
                    GameObject p = (GameObject)_progress[a];
                    tk2dBaseSprite spr1 = p.GetComponent<tk2dBaseSprite>();
                    
                    // Fill for paw a, clamped to 0..22; at 286 steps paws 0 to 12 are full and the
                    // rest empty.
                    int pp = bsteps - a * _progressSteps;
                    
                    if(pp > _progressSteps)
                    {
                        pp = _progressSteps;
                    }
                    else if(pp < 0)
                    {
                        pp = 0;
                    }
                    
                    // Uses sprites progress_loaded0 to progress_loaded22.
                    spr1.SetSprite("progress_loaded" + pp);
                }
			}
		}
	}
    
    /// <summary>
    /// Passes button events to the base only while playing, so buttons are ignored during popups
    /// and the intro.
    /// </summary>
    protected override void OnBtnHandler(SB_Button btn, string eventType)
	{
        if (_state == STATE_PLAYING) 
        {
            base.OnBtnHandler(btn, eventType);
        }
       
    }
    
    /// <summary>
    /// Acts on game-over choices when the game-over popup closes rather than when the option is
    /// picked.
    /// </summary>
    protected override void HandleOnPopupEvent(SB_BasePopup popup, string eventType) 
	{
		base.HandleOnPopupEvent(popup, eventType);
		
        log("GAME - OnPopupHandler - eventType: " +eventType);
		
		int t = _popupManager.CurrentPopupType;
        
        switch(eventType)
		{
        // Next level: the scene is reset now, and NextLevel runs on close.
        case "optionNextLevel":
        {
            ResetScreen();
            _gameOverPopupOption = eventType;
        }
		break;
        
        // Replay: as for next level, but the level voice is not repeated.
        case "optionReplay":
        {
            ResetScreen();
            _gameOverPopupOption = eventType;
            _playVoiceOnGameStart = false;
        }
		break;
        
        case "optionMenu":
        {
            LoadScene("Title", null, true);
        }
		break;
        
		// Only the close of the game-over popup, type 10, acts on the stored option.
		case "popupClosed":
			
				// Check which popup is closing
				if(popup.vo.popupType == 10)
				{
                    // Any option other than next level restarts the same level, including when
                    // none was stored.
                    if(_gameOverPopupOption == "optionNextLevel")
                    {
                        NextLevel();
                    }
                    else
                    {
                        ResetGame();
                        Init();
                    }
                    
                    _gameOverPopupOption = string.Empty;
				}
            
            // Clears the held press so the close does not start a drag until the next press.
            _mouseDown = false;
            resetIdle();
			
		break;
        
        case "gatingSuccess":
            // Start reads this on the next scene load and clears it.
            SB_Globals.GAME_LEVEL = _currentLevel;
        break;
        }
	}
    
    /// <summary>
    /// Ends the round: it saves progress, works out stickers and the high score, and shows the
    /// game-over popup with the results.
    /// </summary>
    protected override void GameOver() 
	{
        _gameDataVO.hasBeenPlayed = true;
        
        // Ends any drag in progress so no nut is left in hand.
        StopDrag();
        
        // Drops queued voice lines, such as the distance prompts.
        SB_SoundManager.instance.ClearVOQueue();
        
        GameDataVO gameVO = SB_UserProfileManager.instance.CurrentProfile.gameData[_currentLevel];
        int oldSticker = gameVO.skillLevel;
        
        // Each threshold can only raise the sticker level, never lower it.
        if(_score >= _levelData.sticker1Target && _gameDataVO.skillLevel < 1)
        {
            _gameDataVO.skillLevel = 1;
        }
        if(_score >= _levelData.sticker2Target && _gameDataVO.skillLevel < 2)
        {
            _gameDataVO.skillLevel = 2;
        }
        if(_score >= _levelData.sticker3Target && _gameDataVO.skillLevel < 3)
        {
            _gameDataVO.skillLevel = 3;
        }
        
        // This round's result alone: 0 to 3 by the highest threshold the score meets.
        int achievement = 0;
        
        if(_score >= _levelData.sticker3Target)
        {
            achievement = 3;
        }
        else if(_score >= _levelData.sticker2Target)
        {
            achievement = 2;
        }
        else if(_score >= _levelData.sticker1Target)
        {
            achievement = 1;
        }
       
        
        // The user content is replaced with a new object holding only the high score.
        if(_score > _highscore)
        {
            _highscore = _score;
            
            KeyValueObject kvo = new KeyValueObject();
            kvo.SetKeyValue("highscore", _highscore);
            // The new high score is stored on the profile entry that Init reads on the next round.
            gameVO.userContent = kvo;
        }
        
        KeyValueObject config = new KeyValueObject();
        config.SetKeyValue("score", _score);
        config.SetKeyValue("highscore", _highscore);
        config.SetKeyValue("currentLevel", _currentLevel);
        config.SetKeyValue("achievement", achievement);
        config.SetKeyValue("existingStickers", oldSticker);
        config.SetKeyValue("newStickers", _gameDataVO.skillLevel);
        
		// The base game-over runs before the results popup is shown.
		base.GameOver();
		
		// Popup type 10 is the type that HandleOnPopupEvent checks when the popup closes.
		SB_PopupVO popupVo = new SB_PopupVO(10, "Prefabs/SB_GameOverPopup_Prefab", string.Empty, string.Empty, config);
		ShowPopup(10, popupVo);
	}
    
    /// <summary>
    /// Clears the lists, destroys the characters and the drag nut, and drops the references.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        IDLE_VOICE.Clear();
        IDLE_VOICE = null;
        ENCOURAGEMENT_VOICE.Clear();
        ENCOURAGEMENT_VOICE = null;
        _paralaxLayers.Clear();
        _paralaxLayers = null;
        _trees.Clear();
        _trees = null;
        _treeYs.Clear();
        _treeYs = null;
        _treeYsRemaining.Clear();
        _treeYsRemaining = null;
        _uncutTrees.Clear();
        _uncutTrees = null;
        _cutTrees.Clear();
        _cutTrees = null;
        _nuts.Clear();
        _nuts = null;
        _buttons.Clear();
        _buttons = null;
        
        if(_dragItem != null)
        {
            Destroy(_dragItem);
        }
        _dragItem = null;
        
        if(_gruffalo != null)
        {
            Destroy(_gruffalo);
        }
        _gruffalo = null;
        
        if(_mouse != null)
        {
            Destroy(_mouse);
        }
        _mouse = null;
        _mouseAnim = null;
        
        _scoreTxt = null;
        
        _progress.Clear();
        _progress = null;
    }
}
