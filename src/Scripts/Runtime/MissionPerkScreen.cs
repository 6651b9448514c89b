/*
 * Runs the perk selection screen as a flow node. Entering it clears the new-perk flag, has
 * PerksManager check unlocks, and starts a coroutine. On first use that coroutine builds one
 * button per perk database key, then zooms and fades the screen in and refreshes each button's
 * locked, active and toggled state. perkButtons is filled once by BuildPerkButtons and then read
 * by SetPerkButtonState and ResetToggles; sprites are looked up by ID in perkSprites. "BACK"
 * reverses the zoom and fade, restores the mission panel, and advances through output 0.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
    [NodeData("MissionScene", "perk screen", true, 1)]
    public class MissionPerkScreen : Node
    {
        public RectTransform perksScreenRect;
        public CanvasGroup perksScreen;
        public CanvasGroup missionPanelChildGroup;

        public GameObject perkButton;
        public RectTransform perksLayoutPanel;
        public Text txtPerkCount;
        public Text btnApplyText;
        public UIButton btnSelectedPerkDifficulty01;
        public UIButton btnSelectedPerkDifficulty02;
        public UIButton btnSelectedPerkDifficulty03;

        public Sprite choosePerkNormal;
        public Sprite choosePerkActive;
        public Sprite perkLockedSprite;
        public float blendSpeed = 0.2f;
        public List<PerkButtonSprite> perkSprites = new List<PerkButtonSprite>();
        public List<PerkButtonData> perkButtons = new List<PerkButtonData>();

        public bool perkWindowOpen;
        /// <summary>
        /// Set when building starts, so the buttons are instantiated only once per node instance.
        /// </summary>
        private bool buttonsInstantiated;

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(100, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, // ID
                windowRect, // Window rect
                DoWindow, // Function that's called to draw window contents
                "perk screen", // Window title
                _editorSkin.GetStyle("Node")); // Window style
        }

        public void DoWindow(int _id)
        {
            GUILayout.FlexibleSpace();

            DefaultGUI(_id, windowRect, flowReactor);

            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            ShowPerksWindow();
        }

        public void ShowPerksWindow()
        {
            perkWindowOpen = true;
            LevelName.Instance.newPerkAvailable = false;
            PerksManager.Instance.CheckUnlocks();
            StartCoroutine(ShowPerksWindowIE());
        }

        private IEnumerator ShowPerksWindowIE()
        {
            if (!buttonsInstantiated)
            {
                // Waits for every button to be built, one per frame, before the screen is shown.
                yield return StartCoroutine(BuildPerkButtons());
            }

            // The screen starts at 1.5x scale and shrinks to 1x while fading in over 0.2s.
            perksScreenRect.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            perksScreen.gameObject.SetActive(true);
            var _seq = DOTween.Sequence();
            _seq.Append(
                perksScreen.DOFade(1f, 0.2f));
            _seq.Insert(0,
                perksScreenRect.DOScale(new Vector3(1f, 1f, 1f), 0.2f));
            _seq.Play();
            // Runs right away, without waiting for the tween, so the states are set while the
            // screen is appearing.
            SetPerkButtonState();
            yield return null;
        }

        private IEnumerator BuildPerkButtons()
        {
            buttonsInstantiated = true;
            var _perks = DBSystemManager.Instance.ReturnRootDictionaryFromDB(PerksManager.Instance.dbSystemID);
            // One button per key in the perk database's root dictionary, and that includes a
            // "DISABLEPERK" entry handled specially below.
            foreach (var _key in _perks.Keys)
            {
                var _button = Instantiate(perkButton);
                var _txt = _button.GetComponentsInChildren<Text>();
                // Passing false keeps the prefab's local layout values when it is attached to the
                // layout panel.
                _button.transform.SetParent(perksLayoutPanel, false);

                if (_txt.Length > 0)
                    for (var i = 0; i < _txt.Length; i++)
                    {
                        // Child Text components are matched by name. For key K the title uses
                        // "Perks/" + K + "TITLE" and the description uses "Perks/" + K, so for
                        // DISABLEPERK both branches resolve to the same keys.
                        if (_txt[i].name == "txtTitle" && _key != "DISABLEPERK")
                            _txt[i].text = LocalizationManager.GetTranslation("Perks/" + _key + "TITLE");
                        else if (_txt[i].name == "txtTitle")
                            _txt[i].text = LocalizationManager.GetTranslation("Perks/DISABLEPERKTITLE");
                        if (_txt[i].name == "txtDesc" && _key != "DISABLEPERK")
                            _txt[i].text = LocalizationManager.GetTranslation("Perks/" + _key);
                        else if (_txt[i].name == "txtDesc")
                            _txt[i].text = LocalizationManager.GetTranslation("Perks/DISABLEPERK");
                    }

                var _perkButton = _button.GetComponent<UIPerkButton>();
                if (_perkButton != null)
                {
                    if (_key != "DISABLEPERK")
                        _perkButton.ID = _key;
                    else
                        _perkButton.ID = "DISABLEPERK";
                    // Each button gets a reference back to this node so it can reach its methods,
                    // such as ResetToggles.
                    _perkButton.perkScreen = this;

                    if (btnApplyText != null) _perkButton.btnApplyText = btnApplyText;
                }

                var _uibutton = _button.GetComponent<UIButton>();
                _perkButton.button = _uibutton;

                // Recorded so SetPerkButtonState and ResetToggles can later change the button by
                // its perk ID.
                perkButtons.Add(new PerkButtonData(_perkButton.ID, _uibutton,
                    _perkButton.button.GetComponent<RectTransform>()));

                _uibutton.setNormalSprite = GetNormalSpriteFromID(_perkButton.ID);
                _uibutton.setOverSprite = GetOverSpriteFromID(_perkButton.ID);

                // Spreads the instantiation over frames, one button each.
                yield return null;
            }
        }

        private void SetPerkButtonState()
        {
            var _count = 0;
            for (var i = 0; i < perkButtons.Count; i++)
                if (!PerksManager.Instance.IsUnlocked(perkButtons[i].ID) && perkButtons[i].ID != "DISABLEPERK")
                {
                    perkButtons[i].button.SetDeactive();
                }
                else
                {
                    _count++;
                    perkButtons[i].button.SetActive();
                    // Reads the perk selected for the current level.
                    var _selectedPerk = ProfileManager.Instance.GetSelectedPerkFromLevelID(LevelName.Instance.levelID);
                    if (perkButtons[i].ID == _selectedPerk)
                        perkButtons[i].button.SetToggle(true);
                    else if (_selectedPerk == string.Empty &&
                             perkButtons[i].ID == "DISABLEPERK")
                        perkButtons[i].button.SetToggle(true);
                    else
                        perkButtons[i].button.SetToggle(false);
                }

            // The count includes DISABLEPERK, hence the minus one. For example, 4 unlocked perks
            // plus DISABLEPERK gives _count 5, shown as "4 / " followed by the database key count.
            txtPerkCount.text = _count - 1 + " / " + DBSystemManager.Instance
                                    .ReturnRootDictionaryFromDB(PerksManager.Instance.dbSystemID).Count;
        }

        public void SetSelectedPerks()
        {
            // Shows the first difficulty slot with the selected perk's sprites, or the "choose
            // perk" sprites when nothing is selected. A perk ID with no entry in perkSprites gives
            // null sprites.
            var _selectedPerk = ProfileManager.Instance.GetSelectedPerkFromLevelID(LevelName.Instance.levelID);
            btnSelectedPerkDifficulty01.gameObject.SetActive(true);
            if (_selectedPerk != string.Empty)
            {
                btnSelectedPerkDifficulty01.setNormalSprite = GetNormalSpriteFromID(_selectedPerk);
                btnSelectedPerkDifficulty01.setOverSprite = GetOverSpriteFromID(_selectedPerk);
            }
            else
            {
                btnSelectedPerkDifficulty01.setNormalSprite = choosePerkNormal;
                btnSelectedPerkDifficulty01.setOverSprite = choosePerkActive;
            }
        }

        /// <summary>
        /// Turns off every toggle except the one whose ID matches _exceptID, so at most that one
        /// can stay on.
        /// </summary>
        public void ResetToggles(string _exceptID)
        {
            for (var i = 0; i < perkButtons.Count; i++)
                if (perkButtons[i].ID != _exceptID)
                    perkButtons[i].button.SetToggle(false);
        }

        /// <summary>
        /// Linear search that returns the first matching entry, or null if the ID has no sprite
        /// entry.
        /// </summary>
        public Sprite GetNormalSpriteFromID(string _ID)
        {
            for (var i = 0; i < perkSprites.Count; i++)
                if (perkSprites[i].ID == _ID)
                    return perkSprites[i].spriteNormal;
            return null;
        }

        public Sprite GetOverSpriteFromID(string _ID)
        {
            for (var i = 0; i < perkSprites.Count; i++)
                if (perkSprites[i].ID == _ID)
                    return perkSprites[i].spriteOver;
            return null;
        }

        public override void OnEvent(string _value)
        {
            var _seq = DOTween.Sequence();

            switch (_value)
            {
                // The mission panel returns to full alpha and scale 1 while the perk screen fades
                // over blendSpeed and zooms back to 1.5x.
                case "BACK":
                    _seq.Append(missionPanelChildGroup.DOFade(1, 0.2f));
                    _seq.Insert(0, missionPanelChildGroup.GetComponent<RectTransform>()
                        .DOScale(new Vector3(1, 1, 1), 0.2f));
                    _seq.Insert(0, perksScreen.DOFade(0, blendSpeed));
                    _seq.Insert(0,
                        perksScreenRect.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.2f));
                    // Added after the 0.2s tweens. If blendSpeed is longer, the screen is
                    // deactivated before its fade finishes.
                    _seq.AppendCallback(() => { perksScreen.gameObject.SetActive(false); });
                    // Advances with "BACKPERK" on output 0 once the whole sequence finishes. Any
                    // other value plays an empty sequence and stays on this node.
                    _seq.OnComplete(() => { flowReactor.DoNextNode("BACKPERK", 0, this); });
                    break;
            }
            
            _seq.SetEase(Ease.OutQuad);
            _seq.Play();
        }

        /// <summary>
        /// Inspector-set mapping from a perk ID to its normal and hover sprites.
        /// </summary>
        [System.Serializable]
        public class PerkButtonSprite
        {
            public string ID;
            public Sprite spriteNormal;
            public Sprite spriteOver;
        }

        /// <summary>
        /// Runtime record that links a perk ID to its instantiated button and that button's
        /// RectTransform.
        /// </summary>
        [System.Serializable]
        public class PerkButtonData
        {
            public string ID;
            public UIButton button;
            public RectTransform rect;

            public PerkButtonData(string _ID, UIButton _button, RectTransform _rect)
            {
                ID = _ID;
                button = _button;
                rect = _rect;
            }
        }
    }
}
