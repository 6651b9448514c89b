/*
 * Fills and shows a small info card for a ring-menu button. A public ShowCard overload stores
 * optional polling state and hands off to ShowCardIntern. ShowCardIntern moves the card under the
 * ring, reads the item's stats from DBSystemManager, picks a layout from the item id and the
 * selected object, writes localized labels, values and upgrade deltas into the wired texts and
 * images, then makes the card visible. SetActive and SetDeactive recolor the whole card, and
 * LateUpdate keeps calling one of them every tenth of a second while a watched UIButton is set, so
 * the tint follows that button. HideCard stops the polling and makes the card invisible.
 * ShowCardIntern sets showUpgrade, ID and the perk-override pair, which SetActive later reads,
 * before its first recolor.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// RingCardManager.cs
/// shows the little infoboxes for the ringmenu buttons
/// </summary>
public class RingCardManager : MonoBehaviour {
    /// <summary>
    /// Root CanvasGroup of the card. ShowCardIntern moves it under the requesting ring and sets
    /// alpha to 1, and HideCard sets alpha to 0, so visibility is driven by alpha rather than by
    /// activating the object.
    /// </summary>
    public CanvasGroup card;
    /// <summary>
    /// Preview texture of the item, fetched from the DBGameObjects pool. It is hidden only by the
    /// lander crew layout, which shows crewLanderInfo instead. SetActive tints it white and
    /// SetDeactive fades it with colDeactiveImage.
    /// </summary>
    public RawImage thumb;
    /// <summary>
    /// Background that changes only by sprite swap between spBGActive and spBGDeactive; its color
    /// is never set here.
    /// </summary>
    public Image bg;

    // texts
    public Text txtTitle;
    /// <summary>
    /// Descriptions are upper-cased after translation. Titles are shown as translated, except the
    /// crew title, which is also upper-cased.
    /// </summary>
    public Text txtDescription;
    /// <summary>
    /// Header above the value rows, holding either a level label or an abilities or team label,
    /// depending on the layout.
    /// </summary>
    public Text txtTitleValues;
    /// <summary>
    /// Row labels. The fourth label is written only by the non-lander crew layout, so other layouts
    /// leave its last text in place.
    /// </summary>
    public Text txtValueTitle1;
    public Text txtValueTitle2;
    public Text txtValueTitle3;
    public Text txtValueTitle4;
    /// <summary>
    /// Left-hand value column. In upgrade mode it holds the current value and SetActive greys it.
    /// In show mode most layouts blank it, so the number sits in the txtUpdateValue column instead.
    /// </summary>
    public Text txtValue1;
    public Text txtValue2;
    public Text txtValue3;
    public Text txtValue4;
    /// <summary>
    /// Right-hand column: the stat itself in show mode, or a "+" delta to the next level in upgrade
    /// mode. The first and third of these can also be the perk-highlighted text tracked by
    /// overwriteValueText.
    /// </summary>
    public Text txtUpdateValue1;
    public Text txtUpdateValue2;
    public Text txtUpdateValue3;
    public Text txtUpdateValue4;
    /// <summary>
    /// Set to MAX by the layouts that check showMaxed and cleared only by HideCard, so it stays
    /// across cards until the card is hidden.
    /// </summary>
    public Text txtUpgradeMax;
    /// <summary>
    /// Two-column crew breakdown used only by the lander CREW card. Every ShowCardIntern call first
    /// turns it off and turns thumb on, so other layouts start from the thumbnail view.
    /// </summary>
    public GameObject crewLanderInfo;
    /// <summary>
    /// Normal and ranked crew counts. The lander crew layout dims a column whose count is zero, but
    /// SetActive recolors all of these, so the next poll lifts that dimming.
    /// </summary>
    public Text txtCrewNormal;
    public Text txtCrewSpecial;
    public Image imgCrewIconNormal;
    public Image imgCrewIconSpecial;

    // images
    public RawImage thumbCrewNormal;
    public RawImage thumbCrewSpecial;
    /// <summary>
    /// Icons beside the four value rows. Each layout enables only the rows it fills and disables
    /// the rest, so stale rows are hidden rather than cleared.
    /// </summary>
    public Image imgValue1;
    public Image imgValue2;
    public Image imgValue3;
    public Image imgValue4;
    /// <summary>
    /// Divider lines tinted with the active or inactive color together with the rest of the card.
    /// </summary>
    public Image gfxLine1;
    public Image gfxLine2;
    /// <summary>
    /// Badge that holds a level sprite, a crew sprite, or null after showMaxed. SetActive compares
    /// its current sprite against spCrew and spCrewSpecial to pick a tint, so the tint follows
    /// whatever sprite is on it when SetActive runs.
    /// </summary>
    public Image gfxUpgradeLevel;

    // sprites
    public Sprite spBGActive;
    public Sprite spBGDeactive;
    /// <summary>
    /// Row icons assigned per layout. spTech marks the blueprint row of the tech center, armory and
    /// uplink cards.
    /// </summary>
    public Sprite spDamage;
    public Sprite spRange;
    public Sprite spSpeed;
    public Sprite spHealth;
    public Sprite spEnergy;
    public Sprite spMass;
    public Sprite spTech;
    public Sprite spArmory;
    /// <summary>
    /// Used as the row icon of the support card and as the crew badge. It is also the marker
    /// SetActive checks to give the badge the active tint.
    /// </summary>
    public Sprite spCrew;
    public Sprite spCrewSpecial;
    public Sprite spTime;
    /// <summary>
    /// Level badges chosen by currentLevel. Show mode uses spLevel1 for level 0, upgrade mode uses
    /// the sprite one step higher, and levels outside the switch cases keep the sprite already on
    /// the badge.
    /// </summary>
    public Sprite spLevel1;
    public Sprite spLevel2;
    public Sprite spLevel3;
    public Sprite spRepair;

    // colors
    public Color colActive = new Color(160f / 255f, 1f, 235f / 255f, 1f);
    public Color colSpecial = new Color(180f / 255f, 80f / 255f, 20f / 255f);
    public Color colDeactive = new Color(60f / 255f, 70f / 255f, 70f / 255f, 1f);
    /// <summary>
    /// White with a small alpha. It fades thumbnails rather than tinting them, so pictures keep
    /// their own colors but become mostly transparent.
    /// </summary>
    public Color colDeactiveImage = new Color(255f / 255f, 255f / 255f, 255f / 255f, 20f / 255f);

    // auto update stuff
    private float nextTick = 0.1f;
    /// <summary>
    /// Copy of the last _showUpgrade. SetActive reads it to grey the current-value column while a
    /// delta is on screen.
    /// </summary>
    private bool showUpgrade;
    /// <summary>
    /// Polling switch set only by the ShowCard overloads that take a UIButton, and cleared by
    /// HideCard. The other overloads leave it and buttonCheck as the previous call set them.
    /// </summary>
    private bool checkForUpdate;
    private UIButton buttonCheck;
    /// <summary>
    /// Written only by the first ShowCard overload and reset by HideCard, so any other overload
    /// keeps whatever value was there before.
    /// </summary>
    private bool showMaxed;
    /// <summary>
    /// When true, SetActive ends by painting overwriteValueText with colSpecial, so a perk-boosted
    /// value keeps its highlight after the general recolor. ShowCardIntern clears the flag at the
    /// start of every card, and layouts with a perk lookup set both fields together.
    /// </summary>
    private bool overwritePerkColorValue;
    private Text overwriteValueText;
    private float currentTick;
    /// <summary>
    /// Id of the card on screen. SetActive passes it to isDefence to decide whether the first delta
    /// gets the ranked color.
    /// </summary>
    private string ID;

    /// <summary>
    /// Polls the watched button. When more than nextTick seconds have passed since currentTick, it
    /// records the time and repaints the card to match. Example: currentTick 4.90 and Time.time
    /// 5.03 give 5.03 &gt; 5.00, so it repaints, and the next repaint waits until after 5.13.
    /// </summary>
    void LateUpdate() {
        if (checkForUpdate) {
            if (Time.time > currentTick + nextTick) {
                currentTick = Time.time;
                // The time is recorded before this check, so a missing button still waits a full
                // interval before the next try.
                if (buttonCheck == null) {
                    return;
                }

                // Any button state other than Active is painted as inactive.
                if (buttonCheck.buttonState == UIButton.ButtonStates.Active) {
                    SetActive();
                } else {
                    SetDeactive();
                }
            }
        }
    }

    // ##############################  EXTRA INFO CARDS ################################ //

    /// <summary>
    /// show a detail card for the ring radial buttons
    /// </summary>
    /// <param name="_ID"></param>
    /// <param name="_isActive"></param>
    /// <param name="_showUpgrade"></param>
    /// <param name="_parentRing"></param>
    public void ShowCard(string _ID, string _dbID, bool _isActive, bool _showUpgrade, bool _showMaxed, RectTransform _parentRing) {
        // This is the only overload that writes showMaxed. Level -1 is forwarded.
        showMaxed = _showMaxed;

        ShowCardIntern(_ID, _dbID, _isActive, _showUpgrade, _parentRing, -1);
    }

    /// <summary>
    /// show a detail card for the ring radial buttons
    /// </summary>
    /// <param name="_ID"></param>
    /// <param name="_isActive"></param>
    /// <param name="_showUpgrade"></param>
    /// <param name="_parentRing"></param>
    public void ShowCard(string _ID, string _dbID, bool _isActive, bool _showUpgrade, bool _checkForUpdate, UIButton _button, RectTransform _parentRing, int _level) {
        // Stores the button to mirror and whether LateUpdate should poll it. The level is
        // forwarded for the support-card countdown lookup.
        buttonCheck = _button;
        checkForUpdate = _checkForUpdate;

        ShowCardIntern(_ID, _dbID, _isActive, _showUpgrade, _parentRing, _level);
    }

    /// <summary>
    /// show a detail card for the ring radial buttons
    /// </summary>
    /// <param name="_ID"></param>
    /// <param name="_isActive"></param>
    /// <param name="_showUpgrade"></param>
    /// <param name="_parentRing"></param>
    public void ShowCard(string _ID, string _dbID, bool _isActive, bool _showUpgrade, bool _checkForUpdate, UIButton _button, RectTransform _parentRing) {
        // Same as the level overload but forwards level -1, which the support card turns into the
        // _ReinforcementCountdown_0 key.
        buttonCheck = _button;
        checkForUpdate = _checkForUpdate;

        ShowCardIntern(_ID, _dbID, _isActive, _showUpgrade, _parentRing, -1);
    }

    /// <summary>
    /// show a detail card for the ring radial buttons
    /// </summary>
    /// <param name="_ID"></param>
    /// <param name="_isActive"></param>
    /// <param name="_showUpgrade"></param>
    /// <param name="_parentRing"></param>
    public void ShowCard(string _ID, string _dbID, bool _isActive, bool _showUpgrade, RectTransform _parentRing) {
        // Leaves buttonCheck, checkForUpdate and showMaxed as an earlier call set them, so polling
        // started by a previous card continues until HideCard.
        ShowCardIntern(_ID, _dbID, _isActive, _showUpgrade, _parentRing, -1);
    }

    /// <summary>
    /// show a detail card for the ring radial buttons
    /// </summary>
    /// <param name="_ID"></param>
    /// <param name="_isActive"></param>
    /// <param name="_showUpgrade"></param>
    /// <param name="_parentRing"></param>
    public void ShowCard(string _ID, string _dbID, bool _isActive, bool _showUpgrade, RectTransform _parentRing, int _level) {
        // The only overload without a button that forwards a real level.
        ShowCardIntern(_ID, _dbID, _isActive, _showUpgrade, _parentRing, _level);
    }

    /// <summary>
    /// show a detail card for the ring radial buttons
    /// </summary>
    /// <param name="_ID"></param>
    /// <param name="_isActive"></param>
    /// <param name="_showUpgrade"></param>
    /// <param name="_parentRing"></param>
    private void ShowCardIntern(string _ID, string _dbID, bool _isActive, bool _showUpgrade, RectTransform _parentRing, int _level) {
        // With infoboxes off in the options nothing is touched, including alpha, so a card hidden
        // earlier stays hidden.
        if (!OptionsManager.Instance.options.infoboxes) {
            return;
        }

        // A null ring also exits before any shared field or text is changed.
        if (_parentRing == null) {
            return;
        }

        // reset
        overwritePerkColorValue = false;

        // get card
        card.transform.SetParent(_parentRing.transform, false);
        // SetParent with worldPositionStays false keeps the card's local layout relative to the
        // new ring. Sibling index 1 places it right after the ring's first child, and in uGUI
        // later siblings draw over earlier ones.
        card.transform.SetSiblingIndex(1);

        // default values
        showUpgrade = _showUpgrade;

        // Name of the table the stats are read from. It starts as _dbID for every stat read, and
        // the hub layout repoints it to a hub row.
        string field = string.Empty;

        // set ID for update function
        ID = _ID;
        // dbID is a copy of _ID and only builds the Buildings/ localization keys, while the _dbID
        // argument becomes field, the table the stats come from.
        string dbID = _ID;
        // All stats start at 0, so any stat not read for this id prints as 0. The *up variants are
        // filled only in upgrade layouts, from the next level's data id.
        float massProduction = 0;
        float health = 0;
        float fireRate = 0;
        float fireStregth = 0;
        float maxRange = 0;
        float attackRange = 0;
        float moveSpeed = 0;
        float ammunition = 0;
        float loadTime = 0;
        float activeTime = 0;
        float energyProduction = 0;
        float massProductionup = 0;
        float healthup = 0;
        float fireRateup = 0;
        float fireStregthup = 0;
        float maxRangeup = 0;
        float ammunitionup = 0;
        float loadTimeup = 0;

        // get stats
        field = _dbID;

        // CREW reads only combat and movement stats. LANDERSHIELD reads one shield value from the
        // LANDER row into health. Every other id reads the full set, and only that branch fills
        // mass and energy production, max range, ammunition, load time and active time.
        if (_ID == "CREW") {
            health = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_Health");
            fireRate = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_FireRate");
            fireStregth = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_FireStrength");
            attackRange = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_AttackRange");
            moveSpeed = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_MoveSpeed");
        } else if (_ID == "LANDERSHIELD") {
            health = DBSystemManager.Instance.ReturnFloatValue(field, "LANDER", "_ShieldHealth");
        } else {
            massProduction = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_MassProduction");
            health = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_Health");
            fireRate = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_FireRate");
            fireStregth = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_FireStrength");
            maxRange = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_MaxRange");
            attackRange = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_AttackRange");
            moveSpeed = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_MoveSpeed");
            ammunition = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_Ammunition");
            loadTime = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_LoadTime");
            activeTime = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_ActiveTime");
            energyProduction = DBSystemManager.Instance.ReturnFloatValue(field, _ID, "_EnergyProduction");
        }

        // The recolor runs before any text is written but after showUpgrade, ID and the perk flag
        // reset are in place. The flag is false at this point, so perk highlights come from the
        // layouts below and are reapplied by later SetActive polls.
        if (_isActive) {
            SetActive();
        } else {
            SetDeactive();
        }

        // Every card starts from the thumbnail view; only the lander crew layout swaps it for
        // crewLanderInfo.
        crewLanderInfo.SetActive(false);
        thumb.gameObject.SetActive(true);

        // There are three outer routes: ordinary objects (not LANDER, no HUB in the id, selection
        // not a lander), lander selections, and hub selections. Inside the first route, the
        // id-based extractor, tech center and armory tests come before the selection-based soldier
        // test and the fixed-id cases. If no route matches, the texts keep the previous card's
        // content but the card is still shown.
        if (_ID != "LANDER" && !_ID.Contains("HUB") && !UIManager.Instance.selectedScript.isLander) {
            if (DBSystemManager.Instance.isExtractor(_ID)) {
                // extractor //////////////////////////////////////////////////////////////////////////////
                txtTitle.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "TITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "DESCRIPTION").ToUpper();

                // Show mode puts currentLevel + 1 in the header, so level 0 reads as 1.
                if (!_showUpgrade) {
                    // show
                    txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMLEVEL") + " " + (UIManager.Instance.selectedScript.currentLevel + 1);
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMMASS");
                    txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                    txtValueTitle3.text = string.Empty;
                    txtValue1.text = string.Empty;
                    txtValue2.text = string.Empty;
                    txtValue3.text = string.Empty;

                    int addMass = 0;
                    // A perk value above -1 counts as active. It is truncated to int and added to
                    // mass production, and the mass text is marked for the special color. Example:
                    // production 3 with perk 2.7 gives addMass 2 and the text 5/s.
                    float addMassPerk = PerksManager.Instance.GetValue("TURBO", "_Mass");
                    if (addMassPerk > -1) {
                        addMass = (int)addMassPerk;
                        overwriteValueText = txtUpdateValue1;
                        overwritePerkColorValue = true;
                        overwriteValueText.color = colSpecial;
                    } else {
                        overwriteValueText = null;
                        overwritePerkColorValue = false;
                    }

                    txtUpdateValue1.text = (massProduction + addMass).ToString() + "/s";
                    txtUpdateValue2.text = health.ToString();
                    txtUpdateValue3.text = string.Empty;

                    imgValue1.sprite = spMass;
                    imgValue2.sprite = spHealth;
                    imgValue3.sprite = null;

                    imgValue1.gameObject.SetActive(true);
                    imgValue2.gameObject.SetActive(true);
                    imgValue3.gameObject.SetActive(false);
                    imgValue4.gameObject.SetActive(false);
                    gfxUpgradeLevel.gameObject.SetActive(false);

                    thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);

                    // showMaxed writes MAX and clears the badge sprite; the badge is already
                    // hidden in this mode.
                    if (showMaxed) {
                        txtUpgradeMax.text = "MAX";
                        gfxUpgradeLevel.sprite = null;
                    }
                } else {
                    // update
                    massProductionup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_MassProduction");
                    healthup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_Health");
                    fireRateup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_FireRate");
                    fireStregthup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_FireStrength");
                    maxRangeup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_MaxRange");
                    ammunitionup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_Ammunition");
                    loadTimeup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_LoadTime");

                    // Upgrade mode labels the header with the level after the upgrade,
                    // currentLevel + 2.
                    txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMLEVEL") + " " + (UIManager.Instance.selectedScript.currentLevel + 2);

                    int addMass = 0;
                    float addMassPerk = PerksManager.Instance.GetValue("TURBO", "_Mass");
                    if (addMassPerk > -1) {
                        addMass = (int)addMassPerk;
                        overwriteValueText = txtUpdateValue1;
                        overwritePerkColorValue = true;
                        overwriteValueText.color = colSpecial;
                    } else {
                        overwriteValueText = null;
                        overwritePerkColorValue = false;
                    }

                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMMASS");
                    txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                    txtValueTitle3.text = string.Empty;
                    txtValue1.text = (massProduction + addMass).ToString() + "/s";
                    txtValue2.text = health.ToString();
                    txtValue3.text = string.Empty;

                    // The perk bonus is added on both sides, so it cancels in the delta. Example:
                    // 3/s now, 5/s next, perk 2: the current value shows 5/s and the delta is
                    // (5+2)−(3+2) = +2/s. Health works the same way: 100 to 150 shows +50.
                    txtUpdateValue1.text = "+" + (massProductionup + addMass - (massProduction + addMass)).ToString() + "/s";
                    txtUpdateValue2.text = "+" + (healthup - health).ToString();
                    txtUpdateValue3.text = string.Empty;

                    imgValue1.sprite = spMass;
                    imgValue2.sprite = spHealth;
                    imgValue3.sprite = null;

                    imgValue1.gameObject.SetActive(true);
                    imgValue2.gameObject.SetActive(true);
                    imgValue3.gameObject.SetActive(false);
                    imgValue4.gameObject.SetActive(false);
                    gfxUpgradeLevel.gameObject.SetActive(true);

                    thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);

                    // The badge shows the current level, with one sprite for each of levels 0–2.
                    // Any other level keeps the sprite already on the badge.
                    switch (UIManager.Instance.selectedScript.currentLevel) {
                        case 0:
                            gfxUpgradeLevel.sprite = spLevel1;
                            break;
                        case 1:
                            gfxUpgradeLevel.sprite = spLevel2;
                            break;
                        case 2:
                            gfxUpgradeLevel.sprite = spLevel3;
                            break;
                        default:
                            break;
                    }

                    if (showMaxed) {
                        txtUpgradeMax.text = "MAX";
                        gfxUpgradeLevel.sprite = null;
                    }
                }
            } else if (DBSystemManager.Instance.isTechcenter(_ID)) {
                // tech center //////////////////////////////////////////////////////////////////////////////
                txtTitle.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "TITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "DESCRIPTION").ToUpper();

                // The tech center, armory and soldier layouts fill values only in show mode. With
                // _showUpgrade true they set the title and description and leave every value row
                // from the previous card.
                if (!_showUpgrade) {
                    // show
                    txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMBLUEPRINTS");
                    txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                    txtValueTitle3.text = string.Empty;
                    txtValue1.text = string.Empty;
                    txtValue2.text = string.Empty;
                    txtValue3.text = string.Empty;
                    // The first row here is a fixed literal rather than a database read. The
                    // armory and uplink layouts use their own literals in the same slot.
                    txtUpdateValue1.text = "5";
                    txtUpdateValue2.text = health.ToString();
                    txtUpdateValue3.text = string.Empty;

                    imgValue1.sprite = spTech;
                    imgValue2.sprite = spHealth;
                    imgValue3.sprite = null;

                    imgValue1.gameObject.SetActive(true);
                    imgValue2.gameObject.SetActive(true);
                    imgValue3.gameObject.SetActive(false);
                    imgValue4.gameObject.SetActive(false);
                    gfxUpgradeLevel.gameObject.SetActive(false);

                    thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
                }
            } else if (DBSystemManager.Instance.isArmory(_ID)) {
                // armory //////////////////////////////////////////////////////////////////////////////
                txtTitle.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "TITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "DESCRIPTION").ToUpper();

                if (!_showUpgrade) {
                    // show
                    txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMBLUEPRINTS");
                    txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                    txtValueTitle3.text = string.Empty;
                    txtValue1.text = string.Empty;
                    txtValue2.text = string.Empty;
                    txtValue3.text = string.Empty;
                    txtUpdateValue1.text = "4";
                    txtUpdateValue2.text = health.ToString();
                    txtUpdateValue3.text = string.Empty;

                    imgValue1.sprite = spTech;
                    imgValue2.sprite = spHealth;
                    imgValue3.sprite = null;

                    imgValue1.gameObject.SetActive(true);
                    imgValue2.gameObject.SetActive(true);
                    imgValue3.gameObject.SetActive(false);
                    imgValue4.gameObject.SetActive(false);
                    gfxUpgradeLevel.gameObject.SetActive(false);

                    thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
                }
            } else if (UIManager.Instance.selectedScript.isArmory && _ID != "CREW") {
                // soldiers //////////////////////////////////////////////////////////////////////////////
                txtTitle.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "TITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "DESCRIPTION").ToUpper();

                if (!_showUpgrade) {
                    // show
                    txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMDPS");
                    txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMRANGE");
                    txtValueTitle3.text = LocalizationManager.GetTranslation("Ringmenu/RMTIME");
                    txtValue1.text = string.Empty;
                    txtValue2.text = string.Empty;
                    txtValue3.text = string.Empty;
                    // Only ORBITLASER divides strength by fire rate, so strength 50 at rate 2
                    // shows 25.0. Other soldiers show raw strength with one decimal. Range and
                    // active time are printed unformatted.
                    if (_ID == "ORBITLASER") {
                        txtUpdateValue1.text = (fireStregth / fireRate).ToString("0.0");
                    } else {
                        txtUpdateValue1.text = fireStregth.ToString("0.0");
                    }
                    txtUpdateValue2.text = maxRange.ToString();
                    txtUpdateValue3.text = activeTime.ToString();

                    imgValue1.sprite = spDamage;
                    imgValue2.sprite = spRange;
                    imgValue3.sprite = spTime;

                    imgValue1.gameObject.SetActive(true);
                    imgValue2.gameObject.SetActive(true);
                    imgValue3.gameObject.SetActive(true);
                    imgValue4.gameObject.SetActive(false);
                    gfxUpgradeLevel.gameObject.SetActive(false);

                    thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
                }
            } else if (DBSystemManager.Instance.isUplink(_ID)) {
                // uplink //////////////////////////////////////////////////////////////////////////////
                txtTitle.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "TITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "DESCRIPTION").ToUpper();

                // show
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMBLUEPRINTS");
                txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                txtValueTitle3.text = string.Empty;
                txtValue1.text = string.Empty;
                txtValue2.text = string.Empty;
                txtValue3.text = string.Empty;
                txtUpdateValue1.text = "2";
                txtUpdateValue2.text = health.ToString();
                txtUpdateValue3.text = string.Empty;
                txtUpdateValue4.text = string.Empty;

                imgValue1.sprite = spTech;
                imgValue2.sprite = spHealth;
                imgValue3.sprite = null;

                imgValue1.gameObject.SetActive(true);
                imgValue2.gameObject.SetActive(true);
                imgValue3.gameObject.SetActive(false);
                imgValue4.gameObject.SetActive(false);
                gfxUpgradeLevel.gameObject.SetActive(false);

                thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
            } else if (_ID == "CREW") {
                int crewSpecial = 0;
                float specialMultiplier = 1;
                // Only the first ranking entry decides the ranked look. A rank above 0 switches
                // the badge and thumbnail to the special crew art and scales every stat by
                // valueMultiplier. An empty list keeps the plain art and multiplier 1. This layout
                // does not change the badge's active state.
                if (UIManager.Instance.selectedScript.rankingSystem.rankingData.Count > 0) {
                    if (UIManager.Instance.selectedScript.rankingSystem.rankingData[0].currentRank > 0) {
                        gfxUpgradeLevel.sprite = spCrewSpecial;
                        crewSpecial = 1;
                        specialMultiplier = UIManager.Instance.selectedScript.rankingSystem.valueMultiplier;
                    } else {
                        gfxUpgradeLevel.sprite = spCrew;
                    }
                } else {
                    gfxUpgradeLevel.sprite = spCrew;
                }

                // soldiers //////////////////////////////////////////////////////////////////////////////
                txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMCREW").ToUpper();
                txtDescription.text = LocalizationManager.GetTranslation("Ringmenu/RMCREWDESCRIPTION").ToUpper();

                // show
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMDPS");
                txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMRANGE");
                txtValueTitle3.text = LocalizationManager.GetTranslation("Ringmenu/RMSPEED");
                txtValueTitle4.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH2");
                txtValue1.text = string.Empty;
                txtValue2.text = string.Empty;
                txtValue3.text = string.Empty;
                txtValue4.text = string.Empty;
                // Damage per second is strength over fire rate, scaled, and made non-negative by
                // Mathf.Abs. Example: strength 10, rate 0.5 and multiplier 1.5 give |20 × 1.5| =
                // 30.0. Range 8 shows 12, and speed and health scale the same way without
                // rounding.
                txtUpdateValue1.text = Mathf.Abs((fireStregth / fireRate) * specialMultiplier).ToString("0.0");
                txtUpdateValue2.text = (attackRange * specialMultiplier).ToString();
                txtUpdateValue3.text = (moveSpeed * specialMultiplier).ToString();
                txtUpdateValue4.text = (health * specialMultiplier).ToString();

                imgValue1.sprite = spDamage;
                imgValue2.sprite = spRange;
                imgValue3.sprite = spSpeed;
                imgValue4.sprite = spHealth;

                imgValue1.gameObject.SetActive(true);
                imgValue2.gameObject.SetActive(true);
                imgValue3.gameObject.SetActive(true);
                imgValue4.gameObject.SetActive(true);

                string textureID = "CREW";
                if (crewSpecial > 0) {
                    textureID = "CREWSPECIAL";
                }
                thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", textureID);
            } else if (_ID == "MINIGUN" || _ID == "MORTAR" || _ID == "PRISMA" || _ID == "TELEPORT" || _ID == "MINES") {
                // special //////////////////////////////////////////////////////////////////////////////

                txtTitle.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "TITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "DESCRIPTION").ToUpper();

                // show
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                if (_ID == "TELEPORT") {
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Buildings/TELEPORTTITLE");
                } else {
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMDPS");
                }
                txtValueTitle2.text = string.Empty;
                txtValueTitle3.text = string.Empty;
                txtValue1.text = string.Empty;
                txtValue2.text = string.Empty;
                txtValue3.text = string.Empty;
                // Each id computes its single value differently: MINES shows raw strength,
                // TELEPORT shows a distance read from DBDefence, and MINIGUN and MORTAR show
                // strength over rate.
                if (_ID == "MINES") {
                    txtUpdateValue1.text = (fireStregth).ToString("0.0");
                } else if (_ID == "TELEPORT") {
                    txtUpdateValue1.text = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "TELEPORT", "_TeleportDistance").ToString();
                } else if (_ID == "PRISMA") {
                    // PRISMA combines its own sub-target damage with fire strength and rate taken
                    // from the LASER_3 row, overwriting the stat locals. Example: 3 targets × 4 +
                    // 10 strength = 22, over rate 0.5, shows 44.0.
                    float enemySubHealth = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_FireSubStrength");
                    float maxSubTargets = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_MaxTargets");
                    fireRate = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "LASER_3", "_FireRate");
                    fireStregth = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "LASER_3", "_FireStrength");
                    txtUpdateValue1.text = Mathf.Abs((maxSubTargets * enemySubHealth + fireStregth) / fireRate).ToString("0.0");
                } else if (_ID == "MINIGUN" || _ID == "MORTAR") {
                    txtUpdateValue1.text = Mathf.Abs((fireStregth / fireRate)).ToString("0.0");
                }
                txtUpdateValue2.text = string.Empty;
                txtUpdateValue3.text = string.Empty;

                imgValue1.sprite = spDamage;

                imgValue1.gameObject.SetActive(true);
                imgValue2.gameObject.SetActive(false);
                imgValue3.gameObject.SetActive(false);
                imgValue4.gameObject.SetActive(false);
                gfxUpgradeLevel.gameObject.SetActive(false);

                thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
            } else if (_ID == "REPAIRDRONE") {
                // special //////////////////////////////////////////////////////////////////////////////

                txtTitle.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "TITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "DESCRIPTION").ToUpper();

                // show
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMREPAIR");
                txtValueTitle2.text = string.Empty;
                txtValueTitle3.text = string.Empty;
                txtValue1.text = string.Empty;
                txtValue2.text = string.Empty;
                txtValue3.text = string.Empty;
                // The repair value is steps times interval, printed with a /s suffix. Example: 5
                // and 2 give 10 /s.
                float _repairHealthSteps = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "REPAIRDRONE", "_RepairHealthSteps");
                float _repairInterval = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "REPAIRDRONE", "_RepairInterval");
                txtUpdateValue1.text = (_repairHealthSteps * _repairInterval).ToString() + " /s";
                txtUpdateValue2.text = string.Empty;
                txtUpdateValue3.text = string.Empty;

                imgValue1.sprite = spHealth;

                imgValue1.gameObject.SetActive(true);
                imgValue2.gameObject.SetActive(false);
                imgValue3.gameObject.SetActive(false);
                imgValue4.gameObject.SetActive(false);
                gfxUpgradeLevel.gameObject.SetActive(false);

                thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
            } else {
                // defence unit //////////////////////////////////////////////////////////////////////////////

                float specialMultiplierValues = 1f;
                if (UIManager.Instance.selectedScript.rankingSystem != null) {
                    if (UIManager.Instance.selectedScript.rankingSystem.rankingData.Count > 0) {
                        if (UIManager.Instance.selectedScript.rankingSystem.rankingData[0].currentRank > 0) {
                            specialMultiplierValues = UIManager.Instance.selectedScript.rankingSystem.valueMultiplier;
                        }
                    }
                }

                txtTitle.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "TITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "DESCRIPTION").ToUpper();

                if (!_showUpgrade) {
                    // show
                    if (UIManager.Instance.selectedScript.currentLevel + 1 <= 3) {
                        txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMLEVEL") + " " + (UIManager.Instance.selectedScript.currentLevel + 1).ToString();
                    } else {
                        txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMLEVEL") + "3";
                    }
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMDPS");
                    txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMRANGE");
                    txtValueTitle3.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                    // Damage per second depends on the id family, with strength scaled by the
                    // multiplier m and the result made non-negative. ROCKET uses
                    // (s·m/r)·((r·a)/l), which reduces to s·m·a/l: s 20, r 0.5, a 4, l 2 give
                    // 40.0. LASER and TESLA use s·m/r. DRONES uses s·m/r times the drone count.
                    // All others use (s·m/r)·(r·a), that is s·m·a: 5 × 30 = 150.0.
                    if (_ID.Contains("ROCKET")) {
                        txtUpdateValue1.text = Mathf.Abs((fireStregth * specialMultiplierValues / fireRate) * ((fireRate * ammunition) / loadTime)).ToString("0.0");
                    } else if (_ID.Contains("LASER") || _ID.Contains("TESLA")) {
                        txtUpdateValue1.text = Mathf.Abs((fireStregth * specialMultiplierValues / fireRate)).ToString("0.0");
                    } else if (_ID.Contains("DRONES")) {
                        float maxDrones = DBSystemManager.Instance.ReturnFloatValue("DBDefence", _ID, "_MaxDrones");
                        txtUpdateValue1.text = Mathf.Abs((fireStregth * specialMultiplierValues / fireRate) * maxDrones).ToString("0.0");
                        // At level 3 the drone health shown comes from the DRONES_4 row of
                        // DBDefence instead of the value read earlier.
                        if (UIManager.Instance.selectedScript.currentLevel == 3) {
                            health = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "DRONES_4", "_Health");
                        }
                    } else {
                        txtUpdateValue1.text = Mathf.Abs((fireStregth * specialMultiplierValues / fireRate) * (fireRate * ammunition)).ToString("0.0");
                    }

                    txtValue1.text = string.Empty;
                    txtValue2.text = string.Empty;
                    txtValue3.text = string.Empty;

                    // Range and health are printed unformatted and without the multiplier; only
                    // damage is scaled.
                    txtUpdateValue2.text = maxRange.ToString();
                    txtUpdateValue3.text = health.ToString();

                    imgValue1.sprite = spDamage;
                    imgValue2.sprite = spRange;
                    imgValue3.sprite = spHealth;

                    imgValue1.gameObject.SetActive(true);
                    imgValue2.gameObject.SetActive(true);
                    imgValue3.gameObject.SetActive(true);
                    imgValue4.gameObject.SetActive(false);
                    gfxUpgradeLevel.gameObject.SetActive(true);

                    thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);

                    switch (UIManager.Instance.selectedScript.currentLevel) {
                        case 0:
                            gfxUpgradeLevel.sprite = spLevel1;
                            break;
                        case 1:
                            gfxUpgradeLevel.sprite = spLevel2;
                            break;
                        case 2:
                            gfxUpgradeLevel.sprite = spLevel3;
                            break;
                        default:
                            break;
                    }
                } else {
                    // update
                    massProductionup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_MassProduction");
                    healthup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_Health");
                    fireRateup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_FireRate");
                    fireStregthup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_FireStrength") * specialMultiplierValues;
                    maxRangeup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_MaxRange");
                    ammunitionup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_Ammunition");
                    loadTimeup = DBSystemManager.Instance.ReturnFloatValue(field, UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1], "_LoadTime");

                    // show
                    txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMLEVEL") + " " + (UIManager.Instance.selectedScript.currentLevel + 2);
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMDPS");
                    txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMRANGE");
                    txtValueTitle3.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                    // Each delta is next-level damage minus current damage, with Mathf.Abs around
                    // the whole difference, so the number after + is non-negative whichever way
                    // the value moves. Example for the default family: s 5 and a 30 give 150.0
                    // now, and s 6 and a 30 give 180 next, shown as +30.0.
                    if (_ID.Contains("ROCKET")) {
                        txtValue1.text = Mathf.Abs((fireStregth * specialMultiplierValues / fireRate) * ((fireRate * ammunition) / loadTime)).ToString("0.0");
                        txtUpdateValue1.text = "+" + Mathf.Abs((fireStregthup / fireRateup) * ((fireRateup * ammunitionup) / loadTimeup) - (fireStregth * specialMultiplierValues / fireRate) * ((fireRate * ammunition) / loadTime)).ToString("0.0");
                    } else if (_ID.Contains("LASER") || _ID.Contains("TESLA")) {
                        txtValue1.text = Mathf.Abs((fireStregth * specialMultiplierValues / fireRate)).ToString("0.0");
                        txtUpdateValue1.text = "+" + Mathf.Abs((fireStregthup / fireRateup) - (fireStregth * specialMultiplierValues / fireRate)).ToString("0.0");
                    } else if (_ID.Contains("DRONES")) {
                        // The drone delta compares the current damage with one more drone at the
                        // next level. It applies no Abs to the difference and no multiplier to the
                        // current side. Example: s 10, r 1 and 2 drones give 20.0; next s 12, r 1
                        // with 3 drones give 36, shown as +16.0.
                        float maxDrones = DBSystemManager.Instance.ReturnFloatValue("DBDefence", _ID, "_MaxDrones");
                        float valueTextBefore = Mathf.Abs((fireStregth / fireRate) * maxDrones);
                        float valueTextAfter = Mathf.Abs((fireStregthup / fireRateup) * (maxDrones + 1f));
                        txtValue1.text = valueTextBefore.ToString("0.0");
                        txtUpdateValue1.text = "+" + (valueTextAfter - valueTextBefore).ToString("0.0");
                    } else {
                        txtValue1.text = Mathf.Abs((fireStregth * specialMultiplierValues / fireRate) * (fireRate * ammunition)).ToString("0.0");
                        txtUpdateValue1.text = "+" + Mathf.Abs((fireStregthup / fireRateup) * (fireRateup * ammunitionup) - (fireStregth * specialMultiplierValues / fireRate) * (fireRate * ammunition)).ToString("0.0");
                    }

                    txtValue2.text = maxRange.ToString();
                    txtValue3.text = health.ToString();

                    // Range and health deltas are plain subtractions, for example range 10 to 12
                    // shows +2.
                    txtUpdateValue2.text = "+" + (maxRangeup - maxRange).ToString();
                    txtUpdateValue3.text = "+" + (healthup - health).ToString();

                    imgValue1.sprite = spDamage;
                    imgValue2.sprite = spRange;
                    imgValue3.sprite = spHealth;

                    imgValue1.gameObject.SetActive(true);
                    imgValue2.gameObject.SetActive(true);
                    imgValue3.gameObject.SetActive(true);
                    imgValue4.gameObject.SetActive(false);
                    gfxUpgradeLevel.gameObject.SetActive(true);

                    // The upgrade thumbnail shows the next level's object, keyed by its data id.
                    thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", UIManager.Instance.selectedScript.dataID[UIManager.Instance.selectedScript.currentLevel + 1]);

                    // The badge shows the level being upgraded to: level 0 gets spLevel2 and level
                    // 1 gets spLevel3. Other levels keep the prior sprite, and showMaxed then
                    // clears it.
                    switch (UIManager.Instance.selectedScript.currentLevel) {
                        case 0:
                            gfxUpgradeLevel.sprite = spLevel2;
                            break;
                        case 1:
                            gfxUpgradeLevel.sprite = spLevel3;
                            break;
                        default:
                            break;
                    }

                    if (showMaxed) {
                        txtUpgradeMax.text = "MAX";
                        gfxUpgradeLevel.sprite = null;
                    }
                }
            }
        } else if (UIManager.Instance.selectedScript.isLander) {
            // special buildings, landership buildings
            if (_ID == "LANDERSHIELD") {
                // //////////////////////////////////////////////////////////////////////////////
                txtTitle.text = LocalizationManager.GetTranslation("Buildings/SHIELDLOCALTITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/SHIELDLOCALDESCRIPTION").ToUpper();

                // show
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                txtValueTitle2.text = string.Empty;
                txtValueTitle3.text = string.Empty;
                txtValue1.text = string.Empty;
                txtValue2.text = string.Empty;
                txtValue3.text = string.Empty;
                txtUpdateValue1.text = health.ToString();
                txtUpdateValue2.text = string.Empty;
                txtUpdateValue3.text = string.Empty;

                imgValue1.sprite = spHealth;

                imgValue1.gameObject.SetActive(true);
                imgValue2.gameObject.SetActive(false);
                imgValue3.gameObject.SetActive(false);
                imgValue4.gameObject.SetActive(false);
                gfxUpgradeLevel.gameObject.SetActive(false);

                thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
            } else if (_ID == "CREW") {
                // //////////////////////////////////////////////////////////////////////////////
                txtTitle.text = LocalizationManager.GetTranslation("Ringmenu/RMCREW").ToUpper();
                // show
                txtDescription.text = LocalizationManager.GetTranslation("Ringmenu/RMCREWDESCRIPTION").ToUpper();
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMTEAM");
                imgValue1.gameObject.SetActive(false);
                imgValue2.gameObject.SetActive(false);
                imgValue3.gameObject.SetActive(false);
                imgValue4.gameObject.SetActive(false);
                gfxUpgradeLevel.gameObject.SetActive(false);
                gfxUpgradeLevel.sprite = spCrew;

                // special
                crewLanderInfo.SetActive(true);
                thumb.gameObject.SetActive(false);
                // Ranked soldiers are counted over every ranking entry and subtracted from the
                // crew count. Example: 6 crew with 2 entries ranked above 0 shows 4 normal and 2
                // special. A side with a count of zero gets the inactive colors.
                int normalSoldier = UIManager.Instance.selectedScript.currentCrewCount;
                int specialSoldier = 0;
                for (int i = 0; i < UIManager.Instance.selectedScript.rankingSystem.rankingData.Count; i++) {
                    if (UIManager.Instance.selectedScript.rankingSystem.rankingData[i].currentRank > 0) {
                        specialSoldier++;
                    }
                }

                if (specialSoldier > 0) {
                    thumbCrewSpecial.color = Color.white;
                    txtCrewSpecial.color = colSpecial;
                    imgCrewIconSpecial.color = colSpecial;
                } else {
                    thumbCrewSpecial.color = colDeactiveImage;
                    txtCrewSpecial.color = colDeactive;
                    imgCrewIconSpecial.color = colDeactive;
                }

                if ((normalSoldier - specialSoldier) == 0) {
                    thumbCrewNormal.color = colDeactiveImage;
                    txtCrewNormal.color = colDeactive;
                    imgCrewIconNormal.color = colDeactive;
                } else {
                    thumbCrewNormal.color = Color.white;
                    txtCrewNormal.color = colActive;
                    imgCrewIconNormal.color = colActive;
                }

                txtCrewNormal.text = (normalSoldier - specialSoldier).ToString();
                txtCrewSpecial.text = (specialSoldier).ToString();
            } else if (_ID.Contains("HUB")) {
                // //////////////////////////////////////////////////////////////////////////////

                txtTitle.text = LocalizationManager.GetTranslation("Buildings/HUBTITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/HUBDESCRIPTION").ToUpper();

                // With _showUpgrade true this layout only sets the title and description.
                if (!_showUpgrade) {
                    // show
                    txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMENERGYSLOTS");
                    txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                    txtValueTitle3.text = string.Empty;
                    txtValue1.text = string.Empty;
                    txtValue2.text = string.Empty;
                    txtValue3.text = string.Empty;

                    // Energy slots are the hub's energy production divided by one MACHINEGUN_1's
                    // consumption, so 30 over 10 prints 3. Health shows the localized max label
                    // instead of a number.
                    float neededEnergy = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MACHINEGUN_1", "_EnergyConsumption");
                    txtUpdateValue1.text = (energyProduction / neededEnergy).ToString();
                    txtUpdateValue2.text = LocalizationManager.GetTranslation("Ringmenu/RMMAX");
                    txtUpdateValue3.text = string.Empty;

                    imgValue1.sprite = spEnergy;
                    imgValue2.sprite = spHealth;

                    imgValue1.gameObject.SetActive(true);
                    imgValue2.gameObject.SetActive(true);
                    imgValue3.gameObject.SetActive(false);
                    imgValue4.gameObject.SetActive(false);
                    gfxUpgradeLevel.gameObject.SetActive(false);

                    thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
                }
            } else if (_ID == "INFIRMARY") {
                // //////////////////////////////////////////////////////////////////////////////
                txtTitle.text = LocalizationManager.GetTranslation("Buildings/INFIRMARYTITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/INFIRMARYDESCRIPTION").ToUpper();

                // show
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                txtValueTitle2.text = string.Empty;
                txtValueTitle3.text = string.Empty;
                txtValue1.text = string.Empty;
                txtValue2.text = string.Empty;
                txtValue3.text = string.Empty;
                // The infirmary's single row shows the localized max label rather than a stat.
                txtUpdateValue1.text = LocalizationManager.GetTranslation("Ringmenu/RMMAX");
                txtUpdateValue2.text = string.Empty;
                txtUpdateValue3.text = string.Empty;

                imgValue1.sprite = spHealth;

                imgValue1.gameObject.SetActive(true);
                imgValue2.gameObject.SetActive(false);
                imgValue3.gameObject.SetActive(false);
                imgValue4.gameObject.SetActive(false);
                gfxUpgradeLevel.gameObject.SetActive(false);

                thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
            } else if (_ID == "WALL") {
                // //////////////////////////////////////////////////////////////////////////////

                txtTitle.text = LocalizationManager.GetTranslation("Buildings/WALLTITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/WALLDESCRIPTION").ToUpper();

                // show
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                txtValueTitle2.text = string.Empty;
                txtValueTitle3.text = string.Empty;
                txtValue1.text = string.Empty;
                txtValue2.text = string.Empty;
                txtValue3.text = string.Empty;
                txtUpdateValue1.text = health.ToString();
                txtUpdateValue2.text = string.Empty;
                txtUpdateValue3.text = string.Empty;

                imgValue1.sprite = spHealth;

                imgValue1.gameObject.SetActive(true);
                imgValue2.gameObject.SetActive(false);
                imgValue3.gameObject.SetActive(false);
                imgValue4.gameObject.SetActive(false);
                gfxUpgradeLevel.gameObject.SetActive(false);

                thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
            } else {
                // //////////////////////////////////////////////////////////////////////////////
                // CAS SUPPORT + PERK
                // //////////////////////////////////////////////////////////////////////////////
                float casSupFinalTime = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "LANDER", "_ReinforcementCountdown_" + (_level + 1));
                // An active CHEAPSUPPORT perk only recolors the time text; its value is never
                // added to the countdown shown.
                float casSupCrewAdd = PerksManager.Instance.GetValue("CHEAPSUPPORT", "_ReinforcementCountdown");
                if (casSupCrewAdd > -1) {
                    overwriteValueText = txtUpdateValue3;
                    overwritePerkColorValue = true;
                    overwriteValueText.color = colSpecial;
                } else {
                    overwriteValueText = null;
                    overwritePerkColorValue = false;
                }

                txtTitle.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "TITLE");
                txtDescription.text = LocalizationManager.GetTranslation("Buildings/" + dbID + "DESCRIPTION").ToUpper();

                if (!_showUpgrade) {
                    txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMABILITIES");
                    txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMREQUEST");
                    txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
                    txtValueTitle3.text = LocalizationManager.GetTranslation("Ringmenu/RMTIME");
                    txtValue1.text = string.Empty;
                    txtValue2.text = string.Empty;
                    txtValue3.text = string.Empty;

                    string crewSupport;
                    crewSupport = (_level + 1).ToString();
                    // A REINFORCEMENT perk adds to the crew count (level 0 with perk 2 shows 3)
                    // and takes over overwriteValueText. Without it the tracked text is cleared,
                    // so a CHEAPSUPPORT highlight painted above lasts only until the next
                    // SetActive repaint.
                    float casSupCrewAddValue = PerksManager.Instance.GetValue("REINFORCEMENT", "_StartCrew");
                    if (casSupCrewAddValue > -1) {
                        float crewSupFinal = (_level + 1) + casSupCrewAddValue;
                        crewSupport = crewSupFinal.ToString();
                        overwriteValueText = txtUpdateValue1;
                        overwritePerkColorValue = true;
                        overwriteValueText.color = colSpecial;
                    } else {
                        overwriteValueText = null;
                        overwritePerkColorValue = false;
                    }

                    txtUpdateValue1.text = crewSupport;
                    txtUpdateValue2.text = health.ToString();
                    txtUpdateValue3.text = casSupFinalTime.ToString() + " /s";

                    imgValue1.sprite = spCrew;
                    imgValue2.sprite = spHealth;
                    imgValue3.sprite = spTime;

                    imgValue1.gameObject.SetActive(true);
                    imgValue2.gameObject.SetActive(true);
                    imgValue3.gameObject.SetActive(true);
                    imgValue4.gameObject.SetActive(false);
                    gfxUpgradeLevel.gameObject.SetActive(false);

                    thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", _ID);
                }
            }
        } else if (UIManager.Instance.selectedScript.isHub) { // HUB ONLY //////////////////////////////////////////////////////////////////////////////
            // energy, health

            txtTitle.text = LocalizationManager.GetTranslation("Buildings/HUBTITLE");
            txtDescription.text = LocalizationManager.GetTranslation("Buildings/HUBDESCRIPTION").ToUpper();

            if (UIManager.Instance.selectedScript.currentLevel != 2) { // UPDATE
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMLEVEL") + " " + (UIManager.Instance.selectedScript.currentLevel + 2);
            } else {
                txtTitleValues.text = LocalizationManager.GetTranslation("Ringmenu/RMLEVEL") + " " + (UIManager.Instance.selectedScript.currentLevel + 1);
            }

            txtValueTitle1.text = LocalizationManager.GetTranslation("Ringmenu/RMENERGYSLOTS");
            txtValueTitle2.text = LocalizationManager.GetTranslation("Ringmenu/RMHEALTH");
            txtValueTitle3.text = string.Empty;

            float hubNeededEnergy = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MACHINEGUN_1", "_EnergyConsumption");
            float hubCurrentEnergy = (energyProduction / hubNeededEnergy);
            // field is repointed to the next hub row, for example HUB_2 at level 0. At level 2 it
            // names HUB_4, whose result is read but not displayed.
            field = "HUB_" + (UIManager.Instance.selectedScript.currentLevel + 2);
            int hubAfterEnergy = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", field, "_EnergyProduction");

            if (UIManager.Instance.selectedScript.currentLevel != 2) {
                txtValue1.text = (hubCurrentEnergy).ToString();
                txtValue2.text = LocalizationManager.GetTranslation("Ringmenu/RMMAX");
                txtValue3.text = string.Empty;

                // The delta in slots is the next row's production, truncated to int, over the
                // machine-gun consumption, minus the current slots. Example: 20/10 = 2 now and 40
                // next gives +2.
                txtUpdateValue1.text = "+" + ((hubAfterEnergy / hubNeededEnergy) - (hubCurrentEnergy)).ToString();
                txtUpdateValue2.text = LocalizationManager.GetTranslation("Ringmenu/RMMAX");
                txtUpdateValue3.text = string.Empty;
            } else {
                txtValue1.text = string.Empty;
                txtValue2.text = string.Empty;
                txtValue3.text = string.Empty;

                txtUpdateValue1.text = hubCurrentEnergy.ToString();
                txtUpdateValue2.text = LocalizationManager.GetTranslation("Ringmenu/RMMAX");
                txtUpdateValue3.text = string.Empty;
            }

            imgValue1.sprite = spEnergy;
            imgValue2.sprite = spHealth;

            imgValue1.gameObject.SetActive(true);
            imgValue2.gameObject.SetActive(true);
            imgValue3.gameObject.SetActive(false);
            imgValue4.gameObject.SetActive(false);
            gfxUpgradeLevel.gameObject.SetActive(true);
            // The badge shows the next level while one exists; at level 2 it keeps its previous
            // sprite.
            switch (UIManager.Instance.selectedScript.currentLevel) {
                case 0:
                    gfxUpgradeLevel.sprite = spLevel2;
                    break;
                case 1:
                    gfxUpgradeLevel.sprite = spLevel3;
                    break;
                default:
                    break;
            }

            // The thumbnail follows the header: HUB_ plus the next level, or HUB_3 at level 2.
            int indexThumb = 0;
            if (UIManager.Instance.selectedScript.currentLevel != 2) {
                indexThumb = UIManager.Instance.selectedScript.currentLevel + 2;
            } else {
                indexThumb = UIManager.Instance.selectedScript.currentLevel + 1;
            }

            thumb.texture = DBSystemManager.Instance.ReturnTexture2DFromPool("DBGameObjects", "HUB_" + indexThumb);
        }

        // The card becomes visible only after every text is written. Early returns leave alpha as
        // it was.
        card.alpha = 1f;
    }

    /// <summary>
    /// Applies the full-strength tint. LateUpdate also calls it on every poll, so any per-layout
    /// color it does not reapply, such as the lander crew dimming, is replaced here.
    /// </summary>
    public void SetActive() {
        // general
        thumb.color = Color.white;
        txtTitle.color = colActive;
        txtDescription.color = colActive;
        txtTitleValues.color = colActive;
        txtValueTitle1.color = colActive;
        txtValueTitle2.color = colActive;
        txtValueTitle3.color = colActive;
        txtValueTitle4.color = colActive;

        // special, crew
        txtCrewNormal.color = colActive;
        // Crew colors are set regardless of counts, with the ranked column always in colSpecial,
        // even when no ranked soldier exists.
        txtCrewSpecial.color = colSpecial;
        imgCrewIconNormal.color = colActive;
        imgCrewIconSpecial.color = colSpecial;
        thumbCrewNormal.color = Color.white;
        thumbCrewSpecial.color = Color.white;

        // deactivate for updates
        if (!showUpgrade) {
            // Current values stay bright in show mode and are greyed in upgrade mode so the +
            // deltas stand out.
            txtValue1.color = colActive;
            txtValue2.color = colActive;
            txtValue3.color = colActive;
            txtValue4.color = colActive;
        } else {
            txtValue1.color = colDeactive;
            txtValue2.color = colDeactive;
            txtValue3.color = colDeactive;
            txtValue4.color = colDeactive;
        }

        // special value, color, update
        float specialMultiplierValues = 1f;
        // Uses the same first-entry rank rule as the defence card. Only a multiplier above 1 on a
        // defence id highlights the first update value.
        if (UIManager.Instance.selectedScript.rankingSystem != null) {
            if (UIManager.Instance.selectedScript.rankingSystem.rankingData.Count > 0) {
                if (UIManager.Instance.selectedScript.rankingSystem.rankingData[0].currentRank > 0) {
                    specialMultiplierValues = UIManager.Instance.selectedScript.rankingSystem.valueMultiplier;
                }
            }
        }

        if (specialMultiplierValues > 1f && DBSystemManager.Instance.isDefence(ID)) {
            txtUpdateValue1.color = colSpecial;
            txtUpdateValue2.color = colActive;
            txtUpdateValue3.color = colActive;
            txtUpdateValue4.color = colActive;
        } else {
            txtUpdateValue1.color = colActive;
            txtUpdateValue2.color = colActive;
            txtUpdateValue3.color = colActive;
            txtUpdateValue4.color = colActive;
        }

        // images
        imgValue1.color = colActive;
        imgValue2.color = colActive;
        imgValue3.color = colActive;
        imgValue4.color = colActive;

        // line
        gfxLine1.color = colActive;
        gfxLine2.color = colActive;

        // gfx upgrade
        if (gfxUpgradeLevel.sprite == spCrew) {
            // The plain crew badge takes the active tint. The special crew badge, level badges and
            // a null sprite stay white so their own art colors show.
            gfxUpgradeLevel.color = colActive;
        } else if (gfxUpgradeLevel.sprite == spCrewSpecial) {
            gfxUpgradeLevel.color = Color.white;
        } else {
            gfxUpgradeLevel.color = Color.white;
        }

        bg.sprite = spBGActive;

        // colors
        if (overwritePerkColorValue) {
            // Runs last so the perk highlight overrides the general update-value colors set above.
            overwriteValueText.color = colSpecial;
        }
    }

    /// <summary>
    /// Dims every element. Unlike SetActive it ignores showUpgrade and the perk flag, so highlights
    /// return only on the next SetActive.
    /// </summary>
    public void SetDeactive() {
        // general
        thumb.color = colDeactiveImage;
        txtTitle.color = colDeactive;
        txtDescription.color = colDeactive;
        txtTitleValues.color = colDeactive;
        txtValueTitle1.color = colDeactive;
        txtValueTitle2.color = colDeactive;
        txtValueTitle3.color = colDeactive;
        txtValueTitle4.color = colDeactive;
        txtValue1.color = colDeactive;
        txtValue2.color = colDeactive;
        txtValue3.color = colDeactive;
        txtValue4.color = colDeactive;

        // special, crew
        txtCrewNormal.color = colDeactive;
        txtCrewSpecial.color = colDeactive;
        imgCrewIconNormal.color = colDeactive;
        imgCrewIconSpecial.color = colDeactive;
        thumbCrewNormal.color = colDeactiveImage;
        thumbCrewSpecial.color = colDeactiveImage;

        // update value
        txtUpdateValue1.color = colDeactive;
        txtUpdateValue2.color = colDeactive;
        txtUpdateValue3.color = colDeactive;
        txtUpdateValue4.color = colDeactive;

        // images
        imgValue1.color = colDeactive;
        imgValue2.color = colDeactive;
        imgValue3.color = colDeactive;
        imgValue4.color = colDeactive;

        // line
        gfxLine1.color = colDeactive;
        gfxLine2.color = colDeactive;

        // upgrade gfx
        gfxUpgradeLevel.color = colDeactive;

        bg.sprite = spBGDeactive;
    }

    /// <summary>
    /// Stops polling, forgets showMaxed and clears MAX, then hides the card through alpha. The
    /// parent, texts and buttonCheck reference stay as they were until the next ShowCard.
    /// </summary>
    public void HideCard() {
        checkForUpdate = false;
        showMaxed = false;

        txtUpgradeMax.text = string.Empty;

        card.alpha = 0f;
    }
}
