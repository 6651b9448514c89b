/*
 * Runs the Twitch chat integration. Once enabled from the saved options, it joins the configured
 * channel and routes chat messages through OnChatMessage. Chat tags raise speed-up events, and
 * "#1"-style votes feed a repeating wave poll whose result is handed to WaveManager to spawn
 * enemies. A separate help poll is started by ActivateHelpPoll after a timer unlocks the help
 * button; it collects "#a" to "#d" votes, picks a winner (at random on a tie) and hands it to the
 * UI, whose call to ExecuteHelpPollResults grants the reward and restarts the timer. All timers
 * run on unscaled time, and the wave and help-button timers stand still while gameIsPaused is set
 * by the pause events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using PathologicalGames;
using DG.Tweening;
using I2.Loc;

public class TwitchManager : MonoBehaviour
{
	/// <summary>
	/// One selectable entry of a poll: the command it triggers, its vote tally, the enemy-category
	/// flags used by wave polls, and the users whose votes were counted for it.
	/// </summary>
	[Serializable]
	public class Options
	{
		public string commandID;
		public string commandTag;
		public int votes;
		public bool isBossEnemy;
		public bool isSpecialEnemy;
		public List<TwitchUser> userNames = new List<TwitchUser>();

		/// <summary>
		/// Builds a wave-poll entry; commandTag stays null.
		/// </summary>
		public Options(string _commandID, int _votes, bool _isBoss, bool _isSpecial)
		{
			commandID = _commandID;
			votes = _votes;
			isBossEnemy = _isBoss;
			isSpecialEnemy = _isSpecial;
		}

		/// <summary>
		/// Builds a help-poll entry; both enemy flags stay false.
		/// </summary>
		public Options(string _commandID, string _commandTag, int _votes)
		{
			commandID = _commandID;
			commandTag = _commandTag;
			votes = _votes;
		}

		public Options (string _commandID, bool _isSpecial, bool _isBoss)
		{
			commandID = _commandID;
			isSpecialEnemy = _isSpecial;
			isBossEnemy = _isBoss;
		}
	}

	/// <summary>
	/// A running poll, holding the offered options and a countdown that the timers overwrite each
	/// frame with the whole seconds left modulo 60. The constructor keeps the passed list itself
	/// rather than a copy.
	/// </summary>
	public class Polls
	{
		public int countdown;
		public List<Options> options = new List<Options>();

		public Polls(int _countdown, List<Options> _options)
		{
			countdown = _countdown;
			options = _options;
		}
	}

	/// <summary>
	/// A chat user recorded for a vote, together with the display color the chat message carried.
	/// </summary>
	public class TwitchUser
	{
		public string name;
		public string nameColor;
		public TwitchUser (string _name, string _nameColor)
		{
			name = _name;
			nameColor = _nameColor;
		}
	}

	public LayerMask terrainLayer;
	public TwitchUI twitchUI;
	/// <summary>
	/// Static, so it is shared by every instance and readable without a reference; it is set in
	/// Setup and gates the four tag-info handlers.
	/// </summary>
	public static bool twitchMode;
	public static bool twitchHelpPollActive;
	/// <summary>
	/// Static; it is true only during the voting phase of WavePollTimer and gates wave votes in
	/// OnChatMessage.
	/// </summary>
	public static bool twitchWavePollActive;
	private int wavePollCountdown;
	private int wavePollWaitCountdown;
	private int helpPollCountdown;
	private int helpButtonTimeCountdown;
	private int currentSpecialCount;
	private int currentBossCount;
	private int currentNormalCount;
	/// <summary>
	/// Number of wave polls created so far, compared in CreateWavePoll against the two allow
	/// thresholds below.
	/// </summary>
	private int twitchWaveCount;


	public enum PollType
	{
		wavePoll,
		helpPoll
	}

	public bool allowUserMultipleVotes = true;
	/// <summary>
	/// Chat messages are lowercased before comparison, so these tags must stay lowercase to ever
	/// match.
	/// </summary>
	public string researchTag = "#research";
	public string produceTag = "#produce";
	public string analyzeTag = "#monolith";
	public string reinforcementTag = "#reinforce";

	/// <summary>
	/// Amounts passed in the speed-up events and shown in floating text; Setup overwrites them from
	/// the options.
	/// </summary>
	private int researchSpeedUpValue = 1;
	private int superweaponProduceSpeedUpValue = 1;
	private int analyzeSpeedUpValue = 1;
	private int reinforceSpeedUpValue = 1;

	/// <summary>
	/// Per-poll vote caps for each enemy category, checked by MaxEnemyCheck; -1 means no cap, which
	/// is the default for normal enemies.
	/// </summary>
	private int maxBossEnemies = 3;
	private int maxSpecialEnemies = 30;
	private int maxNormalEnemies = -1;

	/// <summary>
	/// A category becomes eligible once twitchWaveCount is strictly greater than its value; both
	/// values are recomputed from the level's spawn groups when the mode starts.
	/// </summary>
	private int allowSpecialEnemyWaveCount = 3;
	private int allowBossEnemyWaveCount = 5;

	public PollType pollType;
	private Polls wavePoll;
	private Polls helpPoll;
	private int totalWaveVotes;
	private int totalHelpVotes;
	/// <summary>
	/// Private flag that gates help votes, separate from the static wave flag.
	/// </summary>
	private bool helpPollActive;
	public bool gameIsPaused;
	/// <summary>
	/// Users whose vote was already counted in the current poll. Each is replaced with a fresh
	/// dictionary when its poll is created, and it is only used to reject votes when
	/// allowUserMultipleVotes is false.
	/// </summary>
	public Dictionary<string, TwitchUser> wavePolluserNames = new Dictionary<string, TwitchUser>();
	public Dictionary<string, TwitchUser> helpPolluserNames = new Dictionary<string, TwitchUser>();

	/// <summary>
	/// Candidate options configured on the component: wave polls draw up to three of them at
	/// random, and help polls copy the first four.
	/// </summary>
	public List<Options> wavePollOptions = new List<Options>();
	public List<Options> helpPollOptions = new List<Options>();

	private bool twitchModeActive;
	private string twitchChannelName;
	private string twitchOAuth;
	private bool twitchAnonymous;
	private bool debugMode;
	/// <summary>
	/// Kept so GameOver can stop the running wave-poll loop.
	/// </summary>
	private IEnumerator twitchWaveCoroutine;

	/// <summary>
	/// Subscribes nine game-event handlers; OnDisable removes the same nine, so the event manager
	/// holds no handlers while this component is disabled.
	/// </summary>
	void OnEnable ()
	{
		EventManager.instance.AddListener<OnGamePause> (GamePause);
		EventManager.instance.AddListener<OnGameResume> (GameResume);
		EventManager.instance.AddListener<GameOverEvent> (GameOver);
		EventManager.instance.AddListener<StartResearchEvent> (StartResearch);
		EventManager.instance.AddListener<StartSuperweaponProduceEvent> (StartProduceSuperweapon);
		EventManager.instance.AddListener<ReinforcementRequestEvent> (StartReinforcement);
		EventManager.instance.AddListener<AnalyzeMonolithEvent> (AnalyzeMonolith);
		EventManager.instance.AddListener<LanderLandedEvent>(StartTwitchMode);
		EventManager.instance.AddListener<StartGameManuallyEvent> (ManualStart);
	}

	void OnDisable ()
	{
		EventManager.instance.RemoveListener<OnGamePause> (GamePause);
		EventManager.instance.RemoveListener<OnGameResume> (GameResume);
		EventManager.instance.RemoveListener<GameOverEvent> (GameOver);
		EventManager.instance.RemoveListener<StartResearchEvent> (StartResearch);
		EventManager.instance.RemoveListener<StartSuperweaponProduceEvent> (StartProduceSuperweapon);
		EventManager.instance.RemoveListener<ReinforcementRequestEvent> (StartReinforcement);
		EventManager.instance.RemoveListener<AnalyzeMonolithEvent> (AnalyzeMonolith);
		EventManager.instance.RemoveListener<LanderLandedEvent> (StartTwitchMode);
		EventManager.instance.RemoveListener<StartGameManuallyEvent> (ManualStart);
	}

	/// <summary>
	/// Setup runs here only when Twitch mode is on in the saved options; otherwise twitchModeActive
	/// stays false and both start handlers do nothing.
	/// </summary>
	void Start ()
	{
		if (OptionsManager.Instance.options.twitchModeActive)
			Setup ();
	}

	/// <summary>
	/// Copies every Twitch setting from OptionsManager into fields. If a chat client exists, it
	/// then registers OnChatMessage, sets the credentials and joins the channel named in the
	/// settings.
	/// </summary>
	public void Setup ()
	{
		twitchUI.enabled = true;
		twitchWaveCount = 0;
		twitchModeActive = OptionsManager.Instance.options.twitchModeActive;
		twitchMode = twitchModeActive;
		twitchChannelName = OptionsManager.Instance.options.twitchChannelName;
		twitchOAuth = OptionsManager.Instance.options.twitchOAuth;
		allowUserMultipleVotes = OptionsManager.Instance.options.twitchAllowMultipleVotes;
		wavePollCountdown = OptionsManager.Instance.options.twitchWavePollCountdown;
		wavePollWaitCountdown = OptionsManager.Instance.options.twitchWavePollWaitCountdown;
		helpPollCountdown = OptionsManager.Instance.options.twitchHelpPollCountdown;
		helpButtonTimeCountdown = OptionsManager.Instance.options.twitchHelpButtonCountdown;
		maxBossEnemies = OptionsManager.Instance.options.twitchMaxBossSpawn;
		maxSpecialEnemies = OptionsManager.Instance.options.twitchMaxSpecialSpawn;
		maxNormalEnemies = OptionsManager.Instance.options.twitchMaxNormalSpawn;
		researchSpeedUpValue = OptionsManager.Instance.options.twitchResearchSpeedUp;
		superweaponProduceSpeedUpValue = OptionsManager.Instance.options.twitchSuperweaponProduceSpeedUp;
		reinforceSpeedUpValue = OptionsManager.Instance.options.twitchReinforceSpeedUp;
		analyzeSpeedUpValue = OptionsManager.Instance.options.twitchAnalyzeSpeedUp;

		// Without a chat client instance no channel is joined and no chat arrives, though the UI
		// is still enabled above.
		if (TwitchChatClient.singleton != null)
		{
			TwitchChatClient.singleton.AddChatListener (OnChatMessage);
			TwitchChatClient.singleton.userName = twitchChannelName;
			TwitchChatClient.singleton.oAuthPassword = twitchOAuth;
			TwitchChatClient.singleton.JoinChannel (twitchChannelName);
		}

		debugMode = CommandLineReader.DevMode;
	}

	/// <summary>
	/// When the lander lands, starts the wave-poll loop and the help-button timer, but only for
	/// levels without manual start. ManualStart does the same work for manual-start levels, so the
	/// two handlers split the levels between them.
	/// </summary>
	public void StartTwitchMode(LanderLandedEvent _event)
	{
		if(twitchModeActive && !LevelManager.Instance.levelProperties.manualStart)
		{
			twitchUI.ActivateTwitchUI();
			twitchWaveCoroutine = WavePollTimer();
			StartCoroutine(twitchWaveCoroutine);
			ActivateHelpButtonTimer();
			
			// Counts only spawn groups that are real waves, skipping event points and save points.
			int _waveSpawnCount = 0;
			for(int i = 0; i < WaveManager.Instance.waves.spawners.Count; i++)
			{
				for (int j = 0; j < WaveManager.Instance.waves.spawners[i].groups.Count; j++)
				{
					if(!WaveManager.Instance.waves.spawners[i].groups[j].isEventPoint && !WaveManager.Instance.waves.spawners[i].groups[j].isSavepoint)
						_waveSpawnCount++;
				}
			}

			// With 7 wave groups, bosses get 7 - ceil(2.1) = 4 and specials get (int)3.5 = 3.
			// Because CreateWavePoll compares with strictly greater, specials first appear in the
			// fifth poll and bosses in the sixth.
			allowBossEnemyWaveCount = _waveSpawnCount - (int)Mathf.Ceil (_waveSpawnCount * 0.3f);
			allowSpecialEnemyWaveCount = (int)(_waveSpawnCount * 0.5f);
		}
	}

	/// <summary>
	/// Same setup as StartTwitchMode, triggered by the manual start event and only for manual-start
	/// levels.
	/// </summary>
	public void ManualStart(StartGameManuallyEvent _event)
	{
		if(twitchModeActive && LevelManager.Instance.levelProperties.manualStart)
		{
			twitchUI.ActivateTwitchUI();
			twitchWaveCoroutine = WavePollTimer();
			StartCoroutine(twitchWaveCoroutine);
			ActivateHelpButtonTimer();
			
			int _waveSpawnCount = 0;
			for(int i = 0; i < WaveManager.Instance.waves.spawners.Count; i++)
			{
				for (int j = 0; j < WaveManager.Instance.waves.spawners[i].groups.Count; j++)
				{
					if(!WaveManager.Instance.waves.spawners[i].groups[j].isEventPoint && !WaveManager.Instance.waves.spawners[i].groups[j].isSavepoint)
						_waveSpawnCount++;
				}
			}

			allowBossEnemyWaveCount = _waveSpawnCount - (int)Mathf.Ceil (_waveSpawnCount * 0.3f);
			allowSpecialEnemyWaveCount = (int)(_waveSpawnCount * 0.5f);
		}
	}

	/// <summary>
	/// Unhooks the chat listener that Setup registered.
	/// </summary>
	void OnDestroy ()
	{
		if(TwitchChatClient.singleton != null)
			TwitchChatClient.singleton.RemoveChatListener (OnChatMessage);
	}

	/// <summary>
	/// This flag freezes WavePollTimer and HelpButtonTimer; OnChatMessage checks UIManager's own
	/// pause flag instead.
	/// </summary>
	private void GamePause (OnGamePause _event)
	{
		gameIsPaused = true;
	}

	private void GameResume (OnGameResume _event)
	{
		gameIsPaused = false;
	}

	/// <summary>
	/// Stops the wave-poll loop and hides the sidebar. A help poll or help-button timer that is
	/// already running is not stopped here.
	/// </summary>
	void GameOver(GameOverEvent _event)
	{
		if(twitchWaveCoroutine != null)
			StopCoroutine(twitchWaveCoroutine);

		twitchUI.HideTwitchSideBarUI();
	}

	/// <summary>
	/// Posts the research tag to chat only when no tag-info panel is showing, then always shows or
	/// refreshes the panel. The next three handlers follow the same pattern.
	/// </summary>
	private void StartResearch(StartResearchEvent _event)
	{
		if (twitchMode)
		{
			if(!twitchUI.twitchTagInfoActive)
				TwitchChatClient.singleton.SendMessage (twitchChannelName, "type: " + researchTag + " to speed up research");

			twitchUI.ShowTwitchTagInfo(researchTag, researchSpeedUpValue);
		}
	}

	private void StartProduceSuperweapon(StartSuperweaponProduceEvent _event)
	{
		if (twitchMode)
		{
			if(!twitchUI.twitchTagInfoActive)
				TwitchChatClient.singleton.SendMessage (twitchChannelName, "type: " + produceTag + " to speed up superweapon production");
			
			twitchUI.ShowTwitchTagInfo(produceTag, superweaponProduceSpeedUpValue);
		}
	}

	private void StartReinforcement(ReinforcementRequestEvent _event)
	{
		if (twitchMode)
		{
			if(!twitchUI.twitchTagInfoActive)
				TwitchChatClient.singleton.SendMessage (twitchChannelName, "type: " + reinforcementTag + " to speed up reinforcement");
			
			twitchUI.ShowTwitchTagInfo(reinforcementTag, reinforceSpeedUpValue);
		}
	}

	private void AnalyzeMonolith(AnalyzeMonolithEvent _event)
	{
		if (twitchMode)
		{
			if(!twitchUI.twitchTagInfoActive)
				TwitchChatClient.singleton.SendMessage (twitchChannelName, "type: " + analyzeTag + " to speed up monolith analysing");

			twitchUI.ShowTwitchTagInfo(analyzeTag, analyzeSpeedUpValue);
		}
	}

	/// <summary>
	/// Handles one chat message. Each exact tag match raises one speed-up, with no per-user limit.
	/// The same text is then checked as a wave vote and as a help vote.
	/// </summary>
	private void OnChatMessage (ref TwitchChatter.TwitchChatMessage msg)
	{
		if (UIManager.Instance.gamePause)
			return;

		if (msg.chatMessagePlainText.ToLower ().Equals (researchTag))
			ExecuteResearchSpeedUp ();

		if (msg.chatMessagePlainText.ToLower ().Equals (produceTag))
			ExecuteSuperweaponSpeedUp ();

		if (msg.chatMessagePlainText.ToLower ().Equals (analyzeTag))
			ExecuteAnalyzeSpeedUp ();

		if (msg.chatMessagePlainText.ToLower ().Equals (reinforcementTag))
			ExecuteReinforcementSpeedUp ();

		// Wave votes count only during the voting phase. A vote is refused if the user already
		// voted while multiple votes are off, or if the option's enemy category has reached its
		// cap.
		if (wavePoll != null && twitchWavePollActive) {

			bool _allowedVote = true;
			bool _voteCounted = false;
			TwitchUser _usr = null;

			if (!allowUserMultipleVotes) {

				wavePolluserNames.TryGetValue(msg.userName, out _usr);

				if (_usr != null)
					_allowedVote = false;
			}

			if (_allowedVote) {
				
				switch (msg.chatMessagePlainText.ToLower ()) {
				case "#1":
					// The Count guard ignores numbers beyond the options drawn, since
					// CreateWavePoll may offer fewer than three; with two options, "#3" adds
					// nothing.
					if (wavePoll.options.Count > 0 && MaxEnemyCheck (0)) {
						_voteCounted = true;
						totalWaveVotes++;
						wavePoll.options [0].votes++;
						wavePoll.options [0].userNames.Add (new TwitchUser (msg.userName, msg.userNameColor));
						twitchUI.SetWaveVoteUI (0, wavePoll.options [0].votes, totalWaveVotes);
					}
					break;

				case "#2":
					if (wavePoll.options.Count > 1 && MaxEnemyCheck (1)) {
						_voteCounted = true;
						totalWaveVotes++;
						wavePoll.options [1].votes++;
						wavePoll.options [1].userNames.Add (new TwitchUser (msg.userName, msg.userNameColor));
						twitchUI.SetWaveVoteUI (1, wavePoll.options [1].votes, totalWaveVotes);
					}
					break;

				case "#3":
					if (wavePoll.options.Count > 2 && MaxEnemyCheck (2)) {
						_voteCounted = true;
						totalWaveVotes++;
						wavePoll.options [2].votes++;
						wavePoll.options [2].userNames.Add (new TwitchUser (msg.userName, msg.userNameColor));
						twitchUI.SetWaveVoteUI (2, wavePoll.options [2].votes, totalWaveVotes);
					}
					break;

				case "#4":
					if (wavePoll.options.Count > 3 && MaxEnemyCheck (3)) {
						_voteCounted = true;
						totalWaveVotes++;
						wavePoll.options [3].votes++;
						wavePoll.options [3].userNames.Add (new TwitchUser (msg.userName, msg.userNameColor));
						twitchUI.SetWaveVoteUI (3, wavePoll.options [3].votes, totalWaveVotes);
					}
					break;
				}

				// A user is recorded only after a counted vote, and only once, so a refused
				// message never blocks that user's later valid vote.
				wavePolluserNames.TryGetValue (msg.userName, out _usr);

				if (_voteCounted && _usr == null)
					wavePolluserNames.Add (msg.userName, new TwitchUser (msg.userName, msg.userNameColor));
			}
		}

		// Help votes map "#a" through "#d" to option indexes 0 to 3, which relies on
		// CreateHelpPoll building four options.
		if (helpPoll != null && helpPollActive) {

			bool _allowedVote = true;
			bool _voteCounted = false;
			TwitchUser _usr = null;

			if (!allowUserMultipleVotes) {

				helpPolluserNames.TryGetValue(msg.userName, out _usr);

				if (_usr != null)
					_allowedVote = false;
			}

			if (_allowedVote) {
				
				switch (msg.chatMessagePlainText.ToLower ()) {
				case "#a":

					_voteCounted = true;
					totalHelpVotes++;
					helpPoll.options[0].votes++;
					helpPoll.options[0].userNames.Add(new TwitchUser(msg.userName, msg.userNameColor));
					twitchUI.SetHelpVoteUI(0, helpPoll.options[0].votes, totalHelpVotes);
					break;

				case "#b":

					_voteCounted = true;
					totalHelpVotes++;
					helpPoll.options[1].votes++;
					helpPoll.options[1].userNames.Add(new TwitchUser(msg.userName, msg.userNameColor));
					twitchUI.SetHelpVoteUI(1, helpPoll.options[1].votes, totalHelpVotes);
					break;

				case "#c":
					
					// Votes for the free nuke are ignored once the atom bomb is researched,
					// whichever chat prompt was sent.
					bool _atomBombResearched = SuperweaponManager.Instance.isResearched("ATOMBOMB");

					if (!_atomBombResearched) {
						_voteCounted = true;
						totalHelpVotes++;
						helpPoll.options[2].votes++;
						helpPoll.options[2].userNames.Add(new TwitchUser(msg.userName, msg.userNameColor));
						twitchUI.SetHelpVoteUI(2, helpPoll.options[2].votes, totalHelpVotes);
					}
					break;

				case "#d":
					
					_voteCounted = true;
					totalHelpVotes++;
					helpPoll.options[3].votes++;
					helpPoll.options[3].userNames.Add(new TwitchUser(msg.userName, msg.userNameColor));
					twitchUI.SetHelpVoteUI(3, helpPoll.options[3].votes, totalHelpVotes);
					break;
				}

				helpPolluserNames.TryGetValue (msg.userName, out _usr);

				if (_voteCounted && _usr == null)
					helpPolluserNames.Add (msg.userName, new TwitchUser (msg.userName, msg.userNameColor));
			}
		}
	}

	/// <summary>
	/// Checks and consumes one slot of the per-poll cap for the option's category; boss takes
	/// precedence over special when both flags are set. The counters count votes, not options: with
	/// maxBossEnemies at 3, the fourth boss vote in a poll is refused whichever boss option it
	/// targets. CreateWavePoll resets the counters.
	/// </summary>
	private bool MaxEnemyCheck (int _index)
	{
		if (wavePoll.options [_index].isBossEnemy) {

			if (currentBossCount < maxBossEnemies || maxBossEnemies == -1) {
				currentBossCount++;
				return true;
			} else
				return false;

		} else if (wavePoll.options [_index].isSpecialEnemy) {
			if (currentSpecialCount < maxSpecialEnemies || maxSpecialEnemies == -1) {
				currentSpecialCount++;
				return true;
			} else
				return false;

		} else {
			
			if (currentNormalCount < maxNormalEnemies || maxNormalEnemies == -1) {
				currentNormalCount++;
				return true;
			} else
				return false;
		}
	}

	/// <summary>
	/// Loops once per wave: a wait phase, then a voting phase, then spawning the result, repeated
	/// until the UI reports the last wave. Both phases advance on unscaled delta time and hold
	/// still on paused frames.
	/// </summary>
	IEnumerator WavePollTimer ()
	{
		bool _timerRunning = true;

		while (_timerRunning) {

			float _startTime = Time.unscaledDeltaTime;

			float _countdown = wavePollWaitCountdown;
			float _currentCountdown = _countdown;
			float _elapsedTime = 0;

			//NOTE: WAIT TIMER
			twitchUI.SetupWait (wavePollWaitCountdown);

			while (_elapsedTime < wavePollWaitCountdown) {

				if(gameIsPaused)
					yield return null;
				else
				{
					_elapsedTime += Time.unscaledDeltaTime;
					_countdown -= Time.unscaledDeltaTime;

					// Shows whole seconds modulo 60, so 75.4 seconds left displays as 15.
					_currentCountdown = (int)_countdown % 60;
					twitchUI.SetWavePollCountdown (wavePollWaitCountdown, (int)_currentCountdown, _countdown);
					yield return null;
				}
			}

			// Voting opens only after the new poll is built and shown, so votes never land on the
			// previous poll's options.
			pollType = TwitchManager.PollType.wavePoll;
			wavePoll = CreateWavePoll ();
			twitchUI.SetupPoll (wavePoll);
			twitchWavePollActive = true;
			string _optionText = string.Empty;

			// Builds the chat prompt from localized enemy names under the "Enemies/" key,
			// numbering options from 1 to match the "#1" cases.
			for(int i = 0; i < wavePoll.options.Count; i++)
			{
				_optionText += "#" + (i + 1) + " for " + LocalizationManager.GetTranslation("Enemies/" + wavePoll.options[i].commandID, true, 0, true, false, null, null) + " ";
			}

			string _textLine = "vote for next wave: " + _optionText;
			TwitchChatClient.singleton.SendMessage (twitchChannelName, _textLine);

			float _countdownStart = Time.unscaledDeltaTime;

			float _countdown2 = wavePollCountdown;
			float _currentCountdown2 = _countdown2;
			float _elapsedTime2 = 0;

			while(_elapsedTime2 < wavePollCountdown)
			{
				if(gameIsPaused)
					yield return null;
				else
				{
					_elapsedTime2 += Time.unscaledDeltaTime;
					_countdown2 -= Time.unscaledDeltaTime;

					wavePoll.countdown = (int)_countdown2 % 60;
					twitchUI.SetWavePollCountdown (wavePollCountdown, wavePoll.countdown, _countdown2);
					yield return null;
				}
			}
			// Voting closes before the poll goes to WaveManager, so chat arriving afterwards
			// cannot change the tallies being spawned.
			twitchWavePollActive = false;
			twitchUI.PollEndFX();

			WaveManager.Instance.SpawnEnemiesManually(wavePoll);
			// Only the total is reset here; per-option tallies start at zero because each poll
			// builds new Options objects.
			totalWaveVotes = 0;
			twitchUI.ShowLastPollUI();

			if (twitchUI.lastWave) {
				_timerRunning = false;
				twitchUI.waveTimeProgress.SetActive(false);
			}

			yield return null;
		}
	}

	/// <summary>
	/// Resets the per-poll caps and the voter record, filters the configured options by wave
	/// progress, shuffles them, and copies up to three into fresh zero-vote options. It then
	/// advances twitchWaveCount.
	/// </summary>
	private Polls CreateWavePoll ()
	{
		currentBossCount = 0;
		currentSpecialCount = 0;
		currentNormalCount = 0;
		wavePolluserNames = new Dictionary<string, TwitchUser>();

		List<Options> _options = new List<Options> ();
		List<Options> _possibleOptions = new List<Options> ();

		for (int i = 0; i < wavePollOptions.Count; i++) {

			if (wavePollOptions [i].isSpecialEnemy) {

				// Specials wait for their threshold in every mode. Bosses are held back only in
				// skirmish mode; outside it, a boss option that is not special falls through to
				// the unconditional branch.
				if (twitchWaveCount > allowSpecialEnemyWaveCount)
					_possibleOptions.Add (wavePollOptions [i]);

			} else if (wavePollOptions [i].isBossEnemy && LevelName.Instance.skirmishMode) {

				if (twitchWaveCount > allowBossEnemyWaveCount)
					_possibleOptions.Add (wavePollOptions [i]);
			} else {
				_possibleOptions.Add (wavePollOptions [i]);
			}
		}

		// Fisher–Yates shuffle: each slot swaps with a random slot at or after it, because
		// Random.Range's integer upper bound is exclusive.
		for (int i = 0; i < _possibleOptions.Count; i++) {
			// shuffle pick a random index
			Options _tempOption = _possibleOptions [i];
			int _randomIndex = Random.Range (i, _possibleOptions.Count);
			_possibleOptions [i] = _possibleOptions [_randomIndex];
			_possibleOptions [_randomIndex] = _tempOption;
		}

		// Takes the first three shuffled candidates, or fewer if fewer are eligible, copying them
		// so votes never build up on the configured entries.
		for (int i = 0; i < 3; i++) {
			if(i < _possibleOptions.Count)
				_options.Add(new Options(_possibleOptions[i].commandID, 0, _possibleOptions[i].isBossEnemy, _possibleOptions[i].isSpecialEnemy));
		}

		twitchWaveCount++;

		return new Polls(wavePollCountdown, _options);
	}

	/// <summary>
	/// Copies the first four configured help options with zero votes, so helpPollOptions must hold
	/// at least four entries; it also clears the voter record.
	/// </summary>
	private Polls CreateHelpPoll()
	{
		helpPolluserNames = new Dictionary<string, TwitchUser>();
		List<Options> _options = new List<Options>();

		for(int i = 0; i < 4; i++)
		{
			_options.Add(new Options(helpPollOptions[i].commandID, helpPollOptions[i].commandTag, 0));
		}

		return new Polls(helpPollCountdown, _options);
	}

	public void ActivateHelpButtonTimer ()
	{
		StartCoroutine (HelpButtonTimer ());
	}

	/// <summary>
	/// Fills the help-button progress on unscaled time, pausing with the game, then unlocks the
	/// button. Each call starts an independent coroutine.
	/// </summary>
	IEnumerator HelpButtonTimer ()
	{
		float _elapsedTime = 0;

		while(_elapsedTime < helpButtonTimeCountdown)
		{
			if(gameIsPaused)
				yield return null;
			else
			{
				_elapsedTime += Time.unscaledDeltaTime;
				twitchUI.SetBtnTimeProgresss(helpButtonTimeCountdown, _elapsedTime);
				yield return null;
			}
		}

		twitchUI.UnlockHelpButton ();
	}

	/// <summary>
	/// Sends the chat prompt, with or without the nuke choice, resets the total, opens help voting
	/// and locks the button before starting the countdown.
	/// </summary>
	public void ActivateHelpPoll (bool _isNuke)
	{
		if (!_isNuke)
			TwitchChatClient.singleton.SendMessage (twitchChannelName, "type: #a for +500 BUILDING MATERIALS // #b for EXTRA CREW // #c for +1 FREE NUKE // #d for NOTHING :P");
		else
			TwitchChatClient.singleton.SendMessage (twitchChannelName, "type: #a for +500 BUILDING MATERIALS // #b for EXTRA CREW // #d for NOTHING :P");
		
		totalHelpVotes = 0;
		helpPollActive = true;
		twitchUI.LockHelpButton ();
		StartCoroutine (HelpPollTimer ());
	}

	/// <summary>
	/// This countdown has no pause check, so it advances on every frame.
	/// </summary>
	IEnumerator HelpPollTimer ()
	{
		pollType = TwitchManager.PollType.helpPoll;
		// StartCoroutine runs this coroutine up to its first yield at once, so the poll exists
		// before ActivateHelpPoll returns.
		helpPoll = CreateHelpPoll ();
		float _startTime = Time.unscaledDeltaTime;

		float _countdown = helpPoll.countdown;
		float _currentCountdown = _countdown;
		float _elapsedTime = 0;

		while(_elapsedTime < helpPollCountdown)
		{
			_elapsedTime += Time.unscaledDeltaTime;
			_countdown -= Time.unscaledDeltaTime;
			helpPoll.countdown = (int)_countdown % 60;
			twitchUI.SetHelpPollCountdown (helpPollCountdown, helpPoll.countdown);
			yield return null;
		}

		helpPollActive = false;
		int _maxVotes = 0;
		int _votedOption = 0;
		bool _draw = false;

		List<Options> _drawOptions = new List<Options> ();
		List<int> _possibleOptions = new List<int> ();

		// Finds the highest tally: a strictly higher tally restarts the candidate list, and an
		// equal nonzero tally joins it. Votes of 2, 3, 3, 0 give candidates {1, 2} with _draw true
		// and a random pick between them; votes of 3, 3, 5, 0 end with only {2} and _draw false.
		for(int i = 0; i < helpPoll.options.Count; i++)
		{
			if (helpPoll.options[i].votes > _maxVotes) {
				_maxVotes = helpPoll.options[i].votes;
				_votedOption = i;
				_possibleOptions.Clear ();
				_possibleOptions.Add (i);
				_draw = false;
			} else if (helpPoll.options[i].votes == _maxVotes && helpPoll.options[i].votes > 0) {
				_drawOptions.Add (helpPoll.options [i]);
				_possibleOptions.Add (i);
				_draw = true;
			}
		}

		if (_drawOptions.Count > 0) {
			if (_draw) {
				int _randomOption = _possibleOptions [Random.Range (0, _possibleOptions.Count)];
				_votedOption = _randomOption;
				Debug.Log ("draw results choosing: " + _votedOption);
			}
		}

		// With no votes, _votedOption stays 0 and _noVotes is passed to the UI alongside it.
		bool _noVotes = false;

		if (_maxVotes == 0)
			_noVotes = true;

		twitchUI.AnimateEndResultsOfHelpPoll (helpPoll, _noVotes, _draw, _votedOption, _possibleOptions);
	}

	/// <summary>
	/// Applies the reward for the chosen index; a negative index grants nothing. In every case the
	/// help-button timer restarts, beginning the next help cycle. Each command ID maps to a fixed
	/// reward, and IDs not listed grant nothing.
	/// </summary>
	public void ExecuteHelpPollResults (int _votedOption)
	{
		if(_votedOption > -1)
		{
			Debug.Log ("voted for: " + helpPoll.options [_votedOption].commandID + " votes: " + helpPoll.options [_votedOption].votes);

			switch (helpPoll.options [_votedOption].commandID)
			{
			case "1000MATERIAL":
				ResourcesManager.Instance.AddTwitchCredits (500);
				break;
			case "3EXTRACREW":
				SpawnCrewMembers (3);
				break;
			case "FREENUKE":
				UnlockSuperweapon ("ATOMBOMB");
				break;
			case "NOTHING":
				//Do nothing
				break;
			}
		}

		ActivateHelpButtonTimer ();
	}

	/// <summary>
	/// Raises one research speed-up event per chat message and floats "+value" text 5 units above
	/// every tech center.
	/// </summary>
	private void ExecuteResearchSpeedUp()
	{
		EventManager.instance.Raise(new SpeedUpResearchEvent(researchSpeedUpValue));
	
		for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
		{
			if (BuildManager.Instance.buildedBuildings[i].building.isTechcenter)
			{
				GameObject _centerBuilding = BuildManager.Instance.buildedBuildings[i].building.prop.centerObject;
				Transform _uiFloatText = PoolManager.Pools["UI"].Spawn (PoolManager.Pools["UI"].prefabs["UIMassText"], new Vector3(_centerBuilding.transform.position.x, _centerBuilding.transform.position.y + 5f , _centerBuilding.transform.position.z), Quaternion.identity);
				_uiFloatText.SetParent (UIManager.Instance.mainCanvasGo.transform, false);
				_uiFloatText.GetComponent<UIFloatTextAnimation>().Animate("+" + researchSpeedUpValue.ToString(), _centerBuilding);
			}
		}
	}

	/// <summary>
	/// Same pattern for armories, with the text placed at each building's center.
	/// </summary>
	private void ExecuteSuperweaponSpeedUp()
	{
		EventManager.instance.Raise(new SpeedUpSuperweaponProduceEvent(superweaponProduceSpeedUpValue));

		for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
		{
			if (BuildManager.Instance.buildedBuildings[i].building.isArmory)
			{
				GameObject _centerBuilding = BuildManager.Instance.buildedBuildings[i].building.prop.centerObject;
				Transform _uiFloatText = PoolManager.Pools["UI"].Spawn (PoolManager.Pools["UI"].prefabs["UIMassText"], _centerBuilding.transform.position, Quaternion.identity);
				_uiFloatText.SetParent (UIManager.Instance.mainCanvasGo.transform, false);
				_uiFloatText.GetComponent<UIFloatTextAnimation>().Animate("+" + superweaponProduceSpeedUpValue.ToString(), _centerBuilding);
			}
		}
	}

	/// <summary>
	/// Skipped in skirmish mode; otherwise it looks up the scene object named "Monolith" by name on
	/// every call.
	/// </summary>
	private void ExecuteAnalyzeSpeedUp()
	{
		if (LevelName.Instance.skirmishMode) return;

		EventManager.instance.Raise(new SpeedUpAnalyzeEvent(analyzeSpeedUpValue));
		
		GameObject _analyzeUI = GameObject.Find ("Monolith").GetComponent<Monolith> ().monolithGo;
		Transform _uiFloatText = PoolManager.Pools["UI"].Spawn (PoolManager.Pools["UI"].prefabs["UIMassText"], _analyzeUI.transform.position, Quaternion.identity);
		_uiFloatText.SetParent (UIManager.Instance.mainCanvasGo.transform, false);
		_uiFloatText.GetComponent<UIFloatTextAnimation>().Animate("+" + analyzeSpeedUpValue.ToString(), _analyzeUI.gameObject);
	}

	/// <summary>
	/// Floats the text at the lander's center object, taken from BuildManager.
	/// </summary>
	private void ExecuteReinforcementSpeedUp()
	{
		EventManager.instance.Raise(new SpeedUpReinforcementEvent(reinforceSpeedUpValue));

		GameObject _reinforceUI = BuildManager.Instance.landerBuildingInfo.building.prop.centerObject;
		Transform _uiFloatText = PoolManager.Pools["UI"].Spawn (PoolManager.Pools["UI"].prefabs["UIMassText"], _reinforceUI.transform.position, Quaternion.identity);
		_uiFloatText.SetParent (UIManager.Instance.mainCanvasGo.transform, false);
		_uiFloatText.GetComponent<UIFloatTextAnimation>().Animate("+" + reinforceSpeedUpValue.ToString(), _reinforceUI.gameObject);
	}

	/// <summary>
	/// Adds the crew to both the pool and the available counts and raises the arrival event, then
	/// places each member at a random point around the lander.
	/// </summary>
	private void SpawnCrewMembers (int _spawnCount)
	{
		ResourcesManager.Instance.prop.crewPool += _spawnCount;
		ResourcesManager.Instance.prop.crewAvailable += _spawnCount;
		EventManager.instance.Raise (new ReinforcementArrivedEvent (_spawnCount));

		for (int i = 0; i < _spawnCount; i++)
		{
			Transform _poolPrefab = PoolManager.Pools["CrewMembers"].prefabs["crewMember"];
			Transform _instance = PoolManager.Pools["CrewMembers"].Spawn(_poolPrefab);

			// A point on the unit sphere scaled by 10 and then flattened drops its y, so the
			// horizontal distance from the lander ranges from 0 to 10.
			Vector3 _randomPointInCircle = UnityEngine.Random.onUnitSphere * 10f;
			_randomPointInCircle = new Vector3(_randomPointInCircle.x, 0, _randomPointInCircle.z) + BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position;
			
			RaycastHit _hit;
			Vector3 _pos = _randomPointInCircle;
			// Casts 100 units straight down from the lander's height. On a terrain hit the member
			// stands 2 units above the ground; otherwise it keeps the flattened point.
			if (Physics.Raycast (_randomPointInCircle, -Vector3.up, out _hit, 100, terrainLayer))
			{
				Vector3 _hitPosition = _hit.point;
				_pos = new Vector3(_hitPosition.x, _hit.point.y + 2f, _hit.point.z);
			}
			_instance.transform.position = _pos;

			Transform _crewSpawnFX = PoolManager.Pools["Particles"].prefabs["crewSpawnFX"];
			Transform _instanceEffect = PoolManager.Pools["Particles"].Spawn(_crewSpawnFX, _instance.transform.position, _crewSpawnFX.transform.rotation);
		}
	}

	/// <summary>
	/// Marks every tech-tree entry with the given ID as researched and unlocked, raising one unlock
	/// event per match.
	/// </summary>
	private void UnlockSuperweapon (string _weaponID)
	{
		for (int i = 0; i < SuperweaponManager.Instance.techtree.Count; i++)
		{
			if (SuperweaponManager.Instance.techtree [i].id == _weaponID)
			{
				SuperweaponManager.Instance.techtree [i].isResearched = true;
				SuperweaponManager.Instance.techtree [i].isUnlocked = 1;
				EventManager.instance.Raise(new UnlockSpecialWeaponsEvent(SuperweaponManager.Instance.techtree[i].id));
			}
		}
	}
}
