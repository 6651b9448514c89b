/*
 * Two-way branch node: DoNode continues through output 0 when the level's monolith counts as
 * handled and through output 1 otherwise. The monolith counts as handled if the profile's level
 * information says so, if LevelManager reports it, or if a Monolith in the scene is analyzing or
 * its monolithHit health is at or below zero. With no Monolith object in the scene and neither
 * flag set, output 1 is taken.
 */
using System;
using UnityEngine;
using calnelio.FlowReactor;

namespace calnelio.FlowReactor
{
	[NodeData("Flow","Check if monolith is collected",false, 2)]
	public class IsMonolithCollected : Node
	{

        public IsMonolithCollected()
		{
		}

		public override void Init(FlowReactor _flowReactor, int _nodeIndex)
		{
			base.Init(_flowReactor, _nodeIndex);
            windowSize = new Vector2(200, 70);
        }

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Is Monolith collected", _editorSkin.GetStyle("Node"));
		}

		void DoWindow (int _id)
		{		
			GUILayout.Label("yes", GUILayout.Width(40));			
			GUILayout.Label("no", GUILayout.Width(40));		
			
			DefaultGUI(_id,windowRect,flowReactor);
			GUI.DragWindow();
		}
		
        public override void DoNode<T> (T param)
        {        
            // The profile record for the current levelID is checked first, before any scene state.
            var levelInfo = ProfileManager.Instance.GetLevelInformation(LevelName.Instance.levelID);
            Monolith monolith = UnityEngine.Object.FindObjectOfType<Monolith>();
            if(levelInfo.monolithOK)
            {            
                flowReactor.DoNextNode<string>(string.Empty, 0, this);
            }            
            else if(LevelManager.Instance.monolithOK)
            {                
                flowReactor.DoNextNode<string>(string.Empty, 0, this);                           
            }
            else if(monolith!=null)
            {
                if(monolith.isAnalyzing)
                {                    
                    flowReactor.DoNextNode<string>(string.Empty, 0, this);
                }
                else if(LevelManager.Instance.monolithOK)
                {                
                    flowReactor.DoNextNode<string>(string.Empty, 0, this);                            
                }
                else if(monolith.monolithHit.health <= 0)
                {
                    flowReactor.DoNextNode<string>(string.Empty, 0, this);                        
                }
                else
                {
                    // A monolith that is present, not analyzing and still has health leads to
                    // output 1.
                    flowReactor.DoNextNode<string>(string.Empty, 1, this);
                }
            }
            else
            {
                flowReactor.DoNextNode<string>(string.Empty, 1, this);
            }
        }
    }
}
