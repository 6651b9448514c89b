/*
 * Campaign menu node. On entry it shows or hides the continue and load buttons depending on
 * whether any saved profile exists, sizes the divider lines to the screen, and cross-fades from
 * the main screen to the campaign screen with DOTween. A later event whose value names a menu item
 * fades the campaign screen out and continues through the output whose index is that item's
 * position in menuItems. Raycast blocking is switched after the fades so the screen being shown is
 * the one that takes clicks.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using calnelio.FlowReactor;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
    [NodeData("CampaignScreen","campaign screen",true, 4)]
    public class CampaignScreen : Node
    {
        public CanvasScaler scaler;
        public CanvasGroup campaignScreen,mainScreen;
        public RectTransform btnRectcontinueGame,btnRectLoadGame,btnRectNewGame;
        public RectTransform lines,lineL,lineR;
        public CanvasGroup logo;
        /// <summary>
        /// The order sets the outputs: CONTINUE leaves through output 0, NEWGAME through 1,
        /// LOADGAME through 2 and BACK through 3. DoWindow lists them in the same order.
        /// </summary>
        List<string> menuItems = new List<string>()
        {
            "CONTINUE",
            "NEWGAME",
            "LOADGAME",
            "BACK"
        };
        public CampaignScreen()
        {
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(100,70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "CampaignScreen", _editorSkin.GetStyle("Node"));
        }

        public void DoWindow (int _id)
        {
            for (int i = 0; i < menuItems.Count; i++)
            {       
                GUILayout.Label(menuItems[i],GUILayout.Height(20));                
            }
            DefaultGUI(_id,windowRect,flowReactor);
            GUI.DragWindow();
        }
        public override void DoNode<T> (T param)
        {
            List<ProfileManager.ProfileInformation> _profileList = ProfileManager.Instance.GetAllProfiles();
            int _profileCount = _profileList.Count;
            // With no profiles only New Game is shown, at full scale. Otherwise Continue and Load
            // are shown, Continue at scale 1 and New Game reduced to 0.7.
            if(_profileCount==0 )
            {
                btnRectcontinueGame.gameObject.SetActive(false);
                btnRectNewGame.localScale = new Vector3(1f,1f,1f);
                btnRectLoadGame.gameObject.SetActive(false);
            }
            else
            {
                btnRectcontinueGame.gameObject.SetActive(true);
                btnRectNewGame.localScale = new Vector3(0.7f,0.7f,0.7f);
                btnRectcontinueGame.localScale = new Vector3(1f,1f,1f);
                btnRectLoadGame.gameObject.SetActive(true);
            }
            var _referenceResolution = scaler.referenceResolution;
            // Line height in reference units equal to one screen pixel when the scaler scales by
            // height. For example, a 1080 reference height on a 2160-pixel screen gives 0.5.
            float _divider = _referenceResolution.y/Screen.height;
            lines.anchoredPosition = new Vector3(-910,-540,0);
            lineL.sizeDelta = new Vector2(745,_divider);
            lineR.sizeDelta = new Vector2(745,_divider);
            DG.Tweening.Sequence _finalSequence;
            _finalSequence = DOTween.Sequence();
            _finalSequence.Append(campaignScreen.DOFade(1, .2f));
            _finalSequence.Insert(0,logo.DOFade(0, .2f));
            // Insert returns the sequence, so this OnComplete belongs to the whole sequence, and
            // mainScreen stops blocking raycasts only when everything has finished.
            _finalSequence.Insert(0,mainScreen.DOFade(0, .2f)).OnComplete(()=>{
                mainScreen.blocksRaycasts = false;
            });
            _finalSequence.AppendCallback(()=>{
                campaignScreen.blocksRaycasts = true;
            });
            _finalSequence.Play();
        }
        public override void OnEvent(string _value)
        {
            for (int i = 0; i < menuItems.Count; i++)
            {
                if(menuItems[i]==_value)
                {
                    campaignScreen.DOFade(0, .2f).OnComplete(()=>{
                        campaignScreen.blocksRaycasts = false;
                    });
                    // BACK also gives input back to the main screen right away, before the
                    // fade-out ends.
                    if(_value == "BACK")
                    {
                        mainScreen.blocksRaycasts = true;
                    }
                    flowReactor.DoNextNode<string>(_value, i, this);
                }
            }
        }
    }
}
