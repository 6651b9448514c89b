/*
 * TwitchManager drives the side bar through these public calls, and the bar calls back into it
 * twice: the help button starts the help poll, and the help poll's result coroutine hands the
 * chosen option back for execution. ActivateTwitchUI resets the bar for a mission. Wave polls then
 * alternate between SetupWait and SetupPoll, with countdown and vote updates in between. All
 * timing here uses unscaled time or realtime waits, and the tweens run with SetUpdate(true), so
 * the bar keeps animating while the game's time scale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

// The Twitch mode's side bar: the wave poll (the enemies chat votes to send next, their votes and the countdowns), the help
// button (unlocked after its timer, it starts the help poll) with the help poll's votes and result, and the hint for the
// chat's speed-up tags.
public class TwitchUI : MonoBehaviour
{
	public TwitchManager twitchManager;
	public GameObject sideBar;
	public List<TwitchOption> waveOptions = new List<TwitchOption>();
	public List<TwitchOption> helpOptions = new List<TwitchOption>();
	public Text txtWaveCountdown;
	public RectTransform waveTimeBar;
	public GameObject waveTimeProgress;
	public Button btnHelp;
	public RectTransform helpTimeBar;
	public GameObject helpPoll;
	public Text txtHelpCountdown;
	public GameObject tagInfo;
	public Text txtTagInfo;
	public float tagInfoTime = 5f;
	public float barWidth = 200f;
	public float resultTime = 2f;

	public bool twitchTagInfoActive;
	public bool lastWave;
	/// <summary>
	/// Unscaled end time of the tag hint, compared in Update, so the hint hides after tagInfoTime
	/// seconds even while the game is paused.
	/// </summary>
	private float tagInfoEnd;

	void OnEnable()
	{
		// Registered only while enabled; lastWave is reset by ActivateTwitchUI.
		EventManager.instance.AddListener<TwitchLastWaveEvent>(LastWave);
	}

	void OnDisable()
	{
		EventManager.instance.RemoveListener<TwitchLastWaveEvent>(LastWave);
	}

	void LastWave(TwitchLastWaveEvent _event)
	{
		lastWave = true;
	}

	void Update()
	{
		if (twitchTagInfoActive && Time.unscaledTime > tagInfoEnd)
		{
			twitchTagInfoActive = false;
			tagInfo.SetActive(false);
		}
	}

	public void ActivateTwitchUI()
	{
		lastWave = false;
		sideBar.SetActive(true);
		waveTimeProgress.SetActive(true);
		helpPoll.SetActive(false);
		// The help button stays disabled until UnlockHelpButton is called.
		LockHelpButton();
	}

	public void HideTwitchSideBarUI()
	{
		sideBar.SetActive(false);
	}

	public void ShowTwitchTagInfo(string _tag, int _value)
	{
		txtTagInfo.text = _tag + " +" + _value;
		tagInfo.SetActive(true);
		twitchTagInfoActive = true;
		tagInfoEnd = Time.unscaledTime + tagInfoTime;
	}

	// waiting for the next wave poll: no options shown
	public void SetupWait(int _countdown)
	{
		for (int i = 0; i < waveOptions.Count; i++)
		{
			waveOptions[i].gameObject.SetActive(false);
		}
		// Passing the same value as total and countdown fills the bar, because countdown / total =
		// 1 gives the full barWidth.
		SetWavePollCountdown(_countdown, _countdown, _countdown);
	}

	public void SetWavePollCountdown(int _total, int _current, float _countdown)
	{
		txtWaveCountdown.text = _current.ToString();
		// Float division, clamped, e.g. total 30 with 12.5 left gives 200 * 0.4167 ≈ 83.3 wide.
		waveTimeBar.sizeDelta = new Vector2(barWidth * Mathf.Clamp01(_countdown / _total), waveTimeBar.sizeDelta.y);
	}

	public void SetupPoll(TwitchManager.Polls _poll)
	{
		for (int i = 0; i < waveOptions.Count; i++)
		{
			// Slots beyond the poll's option count are hidden, e.g. a two-option poll hides the
			// third slot.
			waveOptions[i].gameObject.SetActive(i < _poll.options.Count);
			if (i < _poll.options.Count)
			{
				waveOptions[i].progressObjects.SetActive(true);
				// The title uses the 1-based slot number, e.g. "#1 " followed by the translated
				// "Enemies/" term.
				waveOptions[i].txtTitle.text = "#" + (i + 1) + " " + LocalizationManager.GetTranslation("Enemies/" + _poll.options[i].commandID);
				SetVotes(waveOptions[i], 0, 0);
			}
		}
	}

	public void SetWaveVoteUI(int _option, int _votes, int _totalVotes)
	{
		SetVotes(waveOptions[_option], _votes, _totalVotes);
	}

	public void SetHelpVoteUI(int _option, int _votes, int _totalVotes)
	{
		SetVotes(helpOptions[_option], _votes, _totalVotes);
	}

	void SetVotes(TwitchOption _option, int _votes, int _totalVotes)
	{
		_option.txtVotes.text = _votes.ToString();
		// Votes are drawn as a share of barWidth, e.g. 3 of 12 votes gives 200 * 3 / 12 = 50; zero
		// total votes give zero width instead of dividing by zero.
		_option.progressImage.sizeDelta = new Vector2(_totalVotes > 0 ? barWidth * _votes / _totalVotes : 0, _option.progressImage.sizeDelta.y);
	}

	public void PollEndFX()
	{
		for (int i = 0; i < waveOptions.Count; i++)
		{
			// Two yoyo loops scale each option up to 1.1 and back.
			waveOptions[i].transform.DOScale(1.1f, 0.1f).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
		}
	}

	// the closed poll stays up, its options no longer counting, until the next wait starts
	public void ShowLastPollUI()
	{
		for (int i = 0; i < waveOptions.Count; i++)
		{
			waveOptions[i].progressObjects.SetActive(false);
		}
	}

	public void SetBtnTimeProgresss(int _total, float _elapsed)
	{
		// Elapsed time as a share of the total, e.g. 15 of 60 gives a width of 50.
		helpTimeBar.sizeDelta = new Vector2(barWidth * Mathf.Clamp01(_elapsed / _total), helpTimeBar.sizeDelta.y);
	}

	public void UnlockHelpButton()
	{
		btnHelp.interactable = true;
	}

	public void LockHelpButton()
	{
		btnHelp.interactable = false;
	}

	// the help button: chat votes for a help (no free nuke once the nuke is researched)
	public void HelpButton()
	{
		twitchManager.ActivateHelpPoll(SuperweaponManager.Instance.isResearched("ATOMBOMB"));
	}

	public void SetHelpPollCountdown(int _total, int _countdown)
	{
		// Only the first countdown tick after the poll opens shows it and fills titles and zeroed
		// votes; later ticks just update the number. The poll is hidden again by the result
		// coroutine.
		if (!helpPoll.activeSelf)
		{
			helpPoll.SetActive(true);
			for (int i = 0; i < helpOptions.Count && i < twitchManager.helpPollOptions.Count; i++)
			{
				// The tag is shown before the command, e.g. "#a 1000MATERIAL".
				helpOptions[i].txtTitle.text = twitchManager.helpPollOptions[i].commandTag + " " + twitchManager.helpPollOptions[i].commandID;
				SetVotes(helpOptions[i], 0, 0);
			}
		}
		txtHelpCountdown.text = _countdown.ToString();
	}

	public void AnimateEndResultsOfHelpPoll(TwitchManager.Polls _poll, bool _noVotes, bool _draw, int _votedOption, List<int> _possibleOptions)
	{
		StartCoroutine(EndResultsOfHelpPoll(_noVotes, _draw, _votedOption, _possibleOptions));
	}

	IEnumerator EndResultsOfHelpPoll(bool _noVotes, bool _draw, int _votedOption, List<int> _possibleOptions)
	{
		if (_draw)
		{
			// On a draw, each tied option pulses in turn, 0.3 realtime seconds apart.
			for (int i = 0; i < _possibleOptions.Count; i++)
			{
				helpOptions[_possibleOptions[i]].transform.DOScale(1.1f, 0.1f).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
				yield return new WaitForSecondsRealtime(0.3f);
			}
		}
		if (!_noVotes)
		{
			helpOptions[_votedOption].transform.DOScale(1.2f, 0.2f).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
		}
		yield return new WaitForSecondsRealtime(resultTime);
		helpPoll.SetActive(false);
		// -1 means nobody voted. The result is applied only after resultTime real seconds and
		// after the poll is hidden.
		twitchManager.ExecuteHelpPollResults(_noVotes ? -1 : _votedOption);
	}
}
