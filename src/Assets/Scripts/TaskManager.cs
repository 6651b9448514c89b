/*
 * Shows a single on-screen task prompt that points at a building, a crew member, a screen position
 * or a world position, and manages ground markers for target spots. ShowNewTask picks the target
 * and stores it in shared fields (nearestCol, nearestPos, disableArrow), then starts
 * ShowNewTaskIE. After a short delay, ShowNewTaskIE reads those fields, hands the target to
 * TaskFollow and plays the intro tweens. HideTask reverses the intro and calls Reset when it
 * finishes. Pause, resume and game-over events hide or restore the panel, and after game over no
 * new tasks are shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MovementEffects;
using UnityEngine.UI;
using PathologicalGames;
using TMPro;
using I2.Loc;
using DarkTonic.MasterAudio;

public class TaskManager : MonoBehaviour
{

    public CanvasGroup taskGroup;
    public TextMeshProUGUI taskText;
    public HelpbookInstantiate helpbook;
    public TaskFollow taskFollow;
    public RectTransform arrowDown, arrowUp;
    public RectTransform line;
    public Image gradientFX;
    public string helpBookID;
    public GameObject targetIndicator;
    /// <summary>
    /// True from ShowNewTask until Reset runs at the end of HideTask; GameResume only makes the
    /// panel visible again while this is set.
    /// </summary>
    bool taskEnabled;
    bool isGameOver;
    public RectTransform lineIndicator;
    public GameObject startPoint;
    public float lineOffset;
    public Canvas mainCanvas;
    List<GameObject> targetIndicators = new List<GameObject>();
    /// <summary>
    /// Set only for CREW tasks, so TaskFollow tracks the moving collider itself instead of a fixed
    /// point.
    /// </summary>
    Collider nearestCol;
    Vector3 nearestPos;
    /// <summary>
    /// Hides both arrows; this is set when the target falls back to the lander, and cleared again
    /// for 2D and world-position targets.
    /// </summary>
    bool disableArrow;
    /// <summary>
    /// Only the very first task uses the short 0.2 s lead-in; later tasks wait 1 s.
    /// </summary>
    bool firstTime = true;

    void OnEnable()
    {
        EventManager.instance.AddListener<OnGamePause>(GamePaused);
        EventManager.instance.AddListener<OnGameResume>(GameResume);
        EventManager.instance.AddListener<GameOverEvent>(GameOver);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGamePause>(GamePaused);
        EventManager.instance.RemoveListener<OnGameResume>(GameResume);
        EventManager.instance.RemoveListener<GameOverEvent>(GameOver);
    }
     void GameOver(GameOverEvent _event)
    {
        isGameOver = true;
    }
    void GamePaused(OnGamePause _event)
    {
        // Only alpha is changed, so interactable and blocksRaycasts keep their values through a
        // pause.
        taskGroup.alpha = 0f;
    }
    void GameResume(OnGameResume _event)
    {
        if (taskEnabled)
        {
            taskGroup.alpha = 1f;
        }
    }

    //------------------------------------------------------------ Task Manager
    
    public void ShowNewTask(string _titleID, string _helpBookID, string _buildingID, Vector3 _followBuildingNearPos, bool _use2D, bool _followWorldPosition, Vector3 _worldPosition)
    {
        // Once the game is over, new tasks are ignored.
        if (isGameOver) return;

        taskEnabled = true;

        disableArrow = false;

        List<Collider> cols = new List<Collider>();
        Collider col = null;

       

        // An empty id skips the scan, leaving col null unless the CREW branch below finds one, so
        // the lander fallback is used.
        if(_buildingID != string.Empty)
        {
            for(int i =0;i< BuildManager.Instance.buildedBuildings.Count;i++)
            {
                // Matches any built building whose first dataID contains the id as a substring,
                // not only exact matches.
                if(BuildManager.Instance.buildedBuildings[i].building.dataID[0].Contains(_buildingID))
                {
                    if(_buildingID == "HUB")
                    {
                        // Only hubs with fewer than 4 attached buildings count as targets, and
                        // these always use the level-0 object.
                        if (BuildManager.Instance.buildedBuildings[i].go.transform.parent.GetComponent<Hub>().buildingList.Count < 4)
                        {
                            cols.Add(BuildManager.Instance.buildedBuildings[i].building.levels[0].go[0].GetComponent<Collider>());
                        }
                    }
                    else
                    {
                        // For other buildings, the first level whose object exists supplies the
                        // collider.
                        for (int j = 0; j < BuildManager.Instance.buildedBuildings[i].building.levels.Count; j++)
                        {
                            if (BuildManager.Instance.buildedBuildings[i].building.levels[j].go[0] != null)
                            {
                                cols.Add(BuildManager.Instance.buildedBuildings[i].building.levels[j].go[0].GetComponent<Collider>());
                                break;
                            }
                        }
                    }
                }
            }            
        }

        // Picks the candidate nearest to _followBuildingNearPos; with no candidates col stays
        // null.
        float dist = Mathf.Infinity;
        for (int i = 0; i < cols.Count; i++)
        {
            float localdist = Vector3.Distance(cols[i].transform.position, _followBuildingNearPos);
            if (localdist < dist)
            {
                dist = localdist;
                col = cols[i];


            }

            
        }
               
        //--- last minute check anomalie...

        if (_buildingID == "CREW")
        {
            var lookatCols = GameObject.FindGameObjectsWithTag("crew");
            dist = Mathf.Infinity;
            GameObject thelook = null;
            for (int i = 0; i < lookatCols.Length; i++)
            {
                float localdist = Vector3.Distance(lookatCols[i].transform.position, _followBuildingNearPos);
                if (localdist < dist)
                {
                    dist = localdist;
                    thelook = lookatCols[i];
                }         
            }
            if(thelook != null)
            {
                col = thelook.GetComponentInChildren<Collider>();
            }
        }

       

        // Fallback: point at the lander with no arrow, so the text still has an anchor.
        if (col == null){
            Debug.Log("show task on lander");
            col = BuildManager.Instance.landerBuildingInfo.building.levels[0].go[0].GetComponent<Collider>();
            disableArrow = true;

        }

        // In 2D mode the supplied position is used as-is. Otherwise the point is 3 units above the
        // top centre of the collider's bounds, so it needs a collider, which the fallback above
        // always provides.
        if (_use2D)
        {
            disableArrow = false;
            taskFollow.use2D = _use2D;
            nearestPos = _followBuildingNearPos;
        }
        else
        {
            taskFollow.use2D = _use2D;
            nearestPos = new Vector3(col.bounds.center.x, col.bounds.max.y + 3f, col.bounds.center.z);
        }

        if (_buildingID == "CREW")
        {
            nearestCol = col;
        }
        else
        {
            nearestCol = null;
        }

        // A world position overrides every earlier choice and is raised by 3 units, as for
        // colliders.
        if(_followWorldPosition)
        {
            disableArrow = false;
            nearestPos = new Vector3(_worldPosition.x, _worldPosition.y + 3f, _worldPosition.z);
        }


        Timing.RunCoroutine(ShowNewTaskIE(_titleID, _helpBookID, _use2D));
    }

    IEnumerator<float> ShowNewTaskIE( string _titleID, string _helpbookID, bool _use2D)
    {

        // The target fields are read only after this wait, so a second ShowNewTask call during the
        // wait changes what this run shows.
        if (!firstTime)
        {
            yield return Timing.WaitForSeconds(1f);
        }
        else
        {
            yield return Timing.WaitForSeconds(0.2f);
        }

        firstTime = false;

        line.localScale = new Vector3(0f, 1f, 1f);
        taskGroup.interactable = true;
        taskGroup.blocksRaycasts = true;        
        // The title is translated from the "Helpbook/" key and upper-cased; OpenHelpbook later
        // opens the stored helpbook id.
        taskText.text = LocalizationManager.GetTranslation("Helpbook/" + _titleID,true).ToUpper();
        helpBookID = _helpbookID;

        yield return Timing.WaitForSeconds(0.1f);
        MasterAudio.PlaySoundAndForget("task");
        gradientFX.color = Color.white;
        // A collider target takes priority; otherwise TaskFollow gets the fixed point.
        if(nearestCol != null)
        {
            taskFollow.followCollider = nearestCol;
        }
        else
        {
            taskFollow.followPos = nearestPos;
        }

        // The panel fades in over 0.2 s, then the gradient grows to the text width plus 40 over 1
        // s. The gradient fade starts at 0.8 s, overlapping the growth. SetUpdate(true) lets this
        // run on unscaled time while the game is paused.
        Sequence _seq2 = DOTween.Sequence();
        _seq2.Append(taskGroup.DOFade(1f, 0.2f));
        _seq2.Append(gradientFX.rectTransform.DOSizeDelta(new Vector2(taskText.rectTransform.sizeDelta.x + 40f, 60f), 1f));
        _seq2.Insert(0.8f, gradientFX.DOFade(0f, 0.3f));
        _seq2.SetUpdate(true);
        _seq2.Play();

        taskEnabled = true;

        // The arrow bobs forever between its start and end Y. The shared "TaskArrowTween" id is
        // what HideTask kills.
        if(!disableArrow)
        {
            if (!_use2D)
            {
                arrowUp.gameObject.SetActive(false);
                arrowDown.gameObject.SetActive(true);
                // A 3D target gets the down arrow, moving between -42 and -52.
                arrowDown.localPosition = new Vector3(0f, -42f, 0f);
                arrowDown.DOLocalMoveY(-52f, 0.5f).SetId("TaskArrowTween").SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutExpo).SetUpdate(true);
            }
            else
            {
                arrowDown.gameObject.SetActive(false);
                arrowUp.gameObject.SetActive(true);
                // A 2D target gets the up arrow, moving between 72 and 62.
                arrowUp.localPosition = new Vector3(0f, 72f, 0f);
                arrowUp.DOLocalMoveY(62f, 0.5f).SetId("TaskArrowTween").SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutExpo).SetUpdate(true);
            }
        }
        else
        {
            arrowUp.gameObject.SetActive(false);
            arrowDown.gameObject.SetActive(false);
        }
    }

   

    /// <summary>
    /// Replaces the tracked list, so HideTargetIndicators despawns only markers from the latest
    /// call. Each marker is spawned from the "UI" pool with Y scale 0 and grows to 1 over 0.3 s.
    /// </summary>
    public void EnableTargetIndicators(List<Vector3> _positions, Vector3 _scale, bool _gridOverride, string _gridOverrideID)
    {
        targetIndicators = new List<GameObject>();

        for (int i = 0; i < _positions.Count; i++)
        {
            Transform _indicator = PoolManager.Pools["UI"].Spawn(targetIndicator, _positions[i], Quaternion.identity);
            targetIndicators.Add(_indicator.gameObject);
            _indicator.transform.localScale = new Vector3(_scale.x, 0f, _scale.z);
            _indicator.GetComponentInChildren<ParticleSystem>().startSize = _scale.x;

            // Grid override moves the marker and all of its children to the GridOverride layer,
            // and switches BuildManager into override mode with the given id.
            if (_gridOverride)
            {
                Transform[] _trans = _indicator.GetComponentsInChildren<Transform>();

                foreach(Transform _t in _trans)
                {
                    _t.gameObject.layer = LayerMask.NameToLayer("GridOverride");
                }

                BuildManager.Instance.gridOverride = true;
                BuildManager.Instance.gridOverrideID = _gridOverrideID;
            }

            _indicator.transform.DOScaleY(1f, 0.3f).SetUpdate(true);            
        }
    }

    public void HideTargetIndicators()
    {
        for (int i = 0; i < targetIndicators.Count; i++)
        {
            PoolManager.Pools["UI"].Despawn(targetIndicators[i].transform);
        }

        // Only the flag is cleared; gridOverrideID keeps its last value.
        BuildManager.Instance.gridOverride = false;
    }


        /// <summary>
        /// The line scales out over 0.2 s and the panel fades from 0.5 s on, and Reset runs when
        /// the sequence ends. Input is blocked at once, not after the fade.
        /// </summary>
        public void HideTask()
    {
        Sequence _seq = DOTween.Sequence();
        _seq.Append(line.DOScale(new Vector3(1f, 1f, 1f), 0.2f));

        _seq.Insert(0.5f, taskGroup.DOFade(0f, 0.2f));
        _seq.OnComplete(()=>Reset());
        _seq.SetUpdate(true);
        _seq.Play();

        taskGroup.interactable = false;
        taskGroup.blocksRaycasts = false;

        DOTween.Kill("TaskArrowTween");

    }

    /// <summary>
    /// Puts the line and gradient back to zero width for the next ShowNewTaskIE, and clears
    /// taskEnabled so a later resume leaves the panel hidden.
    /// </summary>
    void Reset()
    {
        line.localScale = new Vector3(0f, 1f, 1f);
        gradientFX.rectTransform.sizeDelta = new Vector3(0f, 60f);
        taskEnabled = false;
    }

    /// <summary>
    /// Pauses the game and swaps the main canvas for a blurred camera while the helpbook is open.
    /// </summary>
    public void OpenHelpbook()
    {
        helpbook.Open(helpBookID);
        UIManager.Instance.PauseGame();
        UIManager.Instance.mainCanvas.enabled = false;
        UIManager.Instance.cameraBlur.enabled = true;
    }

}
