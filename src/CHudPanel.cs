/*
 * Runs the in-match HUD: a floating damage readout per player, kill and countdown banners, and
 * icons for the active extra rules. Awake sets up the single instance, and APIInit then builds the
 * HUD pieces and subscribes OnKill and OnCountdown to the game manager. Kill banners wait in a
 * queue where only the head is shown. APIUpdate removes the head once it is done and sends the
 * next one, while countdown banners skip the queue and show at once.
 */
using GartaLio.ObmeLio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single-instance panel, reached through Inst. A second copy destroys its own GameObject in Awake.
/// </summary>
public class CHudPanel : CMenu {

	#region Inspector settings

	[SerializeField]
	GameObject _damageTextPref;

	[SerializeField]
	private Color _lowDamageColor = Color.green, _highgDamageColor = Color.red;
	[SerializeField]
	private float _textSpeed = 5, _textTime = .5f;

	[SerializeField]
	private Sprite[] _killSprites;
	[SerializeField]
	private Sprite[] _suicideSprites;

	[SerializeField]
	private Transform _messageTransform;

	[SerializeField]
	private RectTransform _messageStartPoint;

	[SerializeField]
	private RectTransform _extraRulesContainer;
	[SerializeField]
	private GameObject _extrRulePrefab;

	#endregion

	#region Hidden

	/// <summary>
	/// One damage text per possible player slot, indexed by player number minus one.
	/// </summary>
	private CDamageText[] _texts;

	/// <summary>
	/// Kill banners waiting to be shown. Only the element at index 0 is on screen.
	/// </summary>
	private List<CKillMessage> _messages;

	private static CHudPanel _inst;
	#endregion

	#region API

	public static CHudPanel Inst { get { return _inst; } }
	public override void Awake() {
		base.Awake();
		if (_inst != null && _inst != this) {
			Destroy(gameObject);
		} else {
			_inst = this;
			_messages = new List<CKillMessage>();
		}
	}

	public override void APIInit() {
		base.APIInit();
		CreateHUDs();
		// Leftover banners from an earlier match are dropped before new kills can arrive.
		if (_messages != null) _messages.Clear();
		CGameManager.Inst.RegisterCompDeathEvent(OnKill);
		CGameManager.Inst.RegisterOnCountdownEvent(OnCountdown);
    }

	public void Restart() {
		// Hides every slot, including slots that were never configured for this match.
		for (int i = 0; i < _texts.Length; i++) {
			_texts[i].Hide();
		}
	}

	public void CreateHUDs() {
		// The pool is built only once, at full size, so later calls just reconfigure it for the
		// current player count.
		if (_texts == null) {
			Transform hudT = CGameCanvas.Inst.GetHudTransform();
			_texts = new CDamageText[CGlobalValues.MaxPlayers];
			for (int i = 0; i < CGlobalValues.MaxPlayers; i++) {
				CDamageText damageText = Instantiate(_damageTextPref).GetComponent<CDamageText>();
				_texts[i] = damageText;
				damageText.SetParent(hudT);
			}
		}
		int players = CGameManager.Inst.GetAmountOfPlayers();
		// Only the first GetAmountOfPlayers slots are bound to a player. The rest stay
		// unconfigured.
		for (int i = 0; i < players; i++) _texts[i].Configure(CGameManager.Inst.GetMainCamera(), _textTime, _textSpeed, CGameManager.Inst.GetPlayer(i));

		// Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
		// runs.
		for (int i = 0; i < _extraRulesContainer.childCount; i++) {
			Destroy(_extraRulesContainer.GetChild(i).gameObject);
		}

		for (int i = 0; i < CGlobalValues.extrarulesData.Count; i++) {
			CExtraRuleDescription ruleData = CGlobalValues.extrarulesData[i];
			if (CGameManager.Inst.GetRule(ruleData.rule)) {
				Image img = Instantiate(_extrRulePrefab).GetComponent<Image>();
				img.sprite = ruleData.icon;
				img.transform.SetParent(_extraRulesContainer);
				img.transform.localScale = Vector3.one;
			}
		}
	}

	public override void APIUpdate() {
		// Only slots bound to a current player are updated.
		for (int i = 0; i < CGameManager.Inst.GetAmountOfPlayers(); i++) _texts[i].APIUpdate();
		base.APIUpdate();
		CMessagePool.Inst.APIUpdate();
		if (_messages.Count > 0) {
			CKillMessage message = _messages[0];
			// When the head banner finishes, it is released and the next queued banner is sent
			// from the start point.
			if (message.IsDone()) {
				message.SetDead(true);
				_messages.RemoveAt(0);
				if (_messages.Count > 0) {
					_messages[0].Send(_messageStartPoint.position, CGameCanvas.Inst.GetCamera());
				}
			}
		}
	}

	public void ShowDamage(CPlayer aPlayer) {
		float damage = aPlayer.GetDamage();
		// Damage is scaled by 5 and truncated. For example, 0.5 gives 2.5, which becomes "x2".
		// Color.Lerp clamps its factor, so damage of 1 or more shows the full high color.
		string str = "x" + ((int)(damage*5)).ToString();
		_texts[aPlayer.GetNumber() - 1].SetDamage(str, Color.Lerp(_lowDamageColor, _highgDamageColor, damage));
	}

	private void OnKill(int aKiller, int aKilled) {
		// A player killing themself counts as having no killer. Such kills use a suicide banner
		// with no killer portrait.
		if (aKiller == aKilled) aKiller = -1;
		Sprite killerSprite = null, deathSprite = CGameManager.Inst.GetPlayer(aKilled).GetCharacter().hitPortrait;
		Sprite messageSprite;
		if (aKiller != -1) {
			killerSprite = CGameManager.Inst.GetPlayer(aKiller).GetCharacter().portrait;
			messageSprite = _killSprites[Random.Range(0, _killSprites.Length)];
		} else {
			messageSprite = _suicideSprites[Random.Range(0, _suicideSprites.Length)];
		}
		CKillMessage messageObj = CMessagePool.Inst.Get();
		messageObj.SetKill(killerSprite, deathSprite, messageSprite);
		messageObj.SetParent(_messageTransform);
		_messages.Add(messageObj);
		// Only a banner that lands in an empty queue starts at once. Later ones wait for APIUpdate
		// to dequeue them.
		if (_messages.Count == 1) {
			messageObj.Send(_messageStartPoint.position, CGameCanvas.Inst.GetCamera());
		}
	}

	void OnCountdown(int aCountdown) {
		// Countdown banners do not enter the queue, so they can appear on top of a kill banner.
		CKillMessage messageObj = CMessagePool.Inst.Get();
		messageObj.SetText(aCountdown.ToString());
		messageObj.SetParent(_messageTransform);
		messageObj.Send(_messageStartPoint.position, CGameCanvas.Inst.GetCamera());
	}
	#endregion

}
