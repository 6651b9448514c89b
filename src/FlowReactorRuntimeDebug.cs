/*
 * Shows an IMGUI overlay, toggled with F12, listing every FlowReactor found in the scene with its
 * sequence index, running node and connected outputs. Setup runs on each F12 press, so the list is
 * rebuilt and the per-entry toggles are reset each time. Each entry can be collapsed with its
 * header button. Once a reactor is drawn with no current node it is marked finished and shows only
 * a finished label from then on.
 */
using calnelio.FlowReactor;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is simple debug UI that shows some info about all FlowReactor objects that are setup on this sequence.
/// Toggle it on/of with F12
/// </summary>
public class FlowReactorRuntimeDebug : MonoBehaviour
{
	/// <summary>
    /// FlowReactor object consits of active and disabled toggle and FlowReactor it self
    /// </summary>
    [System.Serializable]
    public class FlowReactors
    {
        public calnelio.FlowReactor.FlowReactor flowReactor;
        /// <summary>
        /// Latched true by ShowUI the first time the reactor has no current node, and never cleared
        /// in this class.
        /// </summary>
        public bool disabled;
        /// <summary>
        /// Toggled by the header button; false collapses the entry to its header.
        /// </summary>
        public bool active = true;

        public FlowReactors(calnelio.FlowReactor.FlowReactor _fr)
        {
            flowReactor = _fr;
        }
    }
    public List<FlowReactors> flowReactors;

    bool active;
    /// <summary>
    /// Width of the centred panel; its height is derived from the screen size.
    /// </summary>
    int w = 600;
    int h = 250;
    bool firstTimeSetup = true;

    // Update is called once per frame
    void Update ()
	{
		if(Input.GetKeyUp(KeyCode.F12))
        {
            // firstTimeSetup is never set false here, so this branch runs on every press.
            if(firstTimeSetup)
            {
                Setup();
            }

            active = !active;
        }
	}

    

    void Setup()
    { 
        // Collects only the reactors that exist when the key is pressed, including any parallel
        // clones already created.
        var fr = FindObjectsOfType(typeof(calnelio.FlowReactor.FlowReactor)) as calnelio.FlowReactor.FlowReactor[];
        flowReactors = new List<FlowReactors>();

        for (int i = 0; i < fr.Length; i++)
        {
            flowReactors.Add(new FlowReactors(fr[i]));
        }
    }

    void OnGUI()
    {
        if (!active) { return; }
        // Centres the panel horizontally. For example, on a 1920-pixel-wide screen x = 960 - 300 =
        // 660. The panel leaves 50 pixels at the top and bottom.
        GUILayout.BeginArea(new Rect(Screen.width/2 - w/2, 50, w, Screen.height-100));

        for (int i = 0; i < flowReactors.Count; i++)
        {
            ShowUI(flowReactors[i]);
        }

        GUILayout.EndArea();
    }

    void ShowUI(FlowReactors _reactor)
    {
        GUILayout.BeginVertical("Box");
        if (GUILayout.Button(_reactor.flowReactor.gameObject.name))
        {
            _reactor.active = !_reactor.active;
        }
        if (_reactor.active && !_reactor.disabled)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(_reactor.flowReactor.gameObject.name);
            GUILayout.Label("Sequence Index: " + _reactor.flowReactor.currentSequenceIndex);
            GUILayout.EndHorizontal();

            GUILayout.Label("current node");
            GUI.color = Color.green;
            GUILayout.BeginVertical("Box");
            if (_reactor.flowReactor.currentNode != null)
            {
                GUILayout.Label(_reactor.flowReactor.currentNode.GetType().Name.ToString());

                // show extra infoabout nodes internat data

                // dialog
                if (_reactor.flowReactor.currentNode.GetType().Name == "Dialog")
                {
                    Dialog currentNode = _reactor.flowReactor.currentNode as Dialog;

                    for (int i = 0; i < currentNode.dialogKeys.Count; i++)
                    {
                        GUILayout.Label("dialog key: " + currentNode.dialogKeys[i].key);
                    }
                }

                // show task
                if (_reactor.flowReactor.currentNode.GetType().Name == "ShowTask")
                {
                    ShowTask currentNode = _reactor.flowReactor.currentNode as ShowTask;
                    GUILayout.Label("task id: " + currentNode.taskTitleID);
                }

            }
            else
            {
                // From this frame on the entry shows only the finished label.
                _reactor.disabled = true;
            }
            GUILayout.EndVertical();
            GUI.color = Color.white;

            GUILayout.Label("possible next nodes");
            GUI.color = Color.yellow;
            GUILayout.BeginHorizontal("Box");
            // Null outputs still get an empty box, so each box position matches its output slot
            // index.
            for (int i = 0; _reactor.flowReactor.currentNode != null && i < _reactor.flowReactor.currentNode.nextNode.Count; i++)
            {                
                GUILayout.BeginHorizontal("Box");
                if (_reactor.flowReactor.currentNode.nextNode[i] != null)
                {
                    GUILayout.Label(_reactor.flowReactor.currentNode.nextNode[i].GetType().Name.ToString());                                        
                    // Each branch closes the box it opened, so the layout groups stay balanced.
                    GUILayout.EndHorizontal();
                } else
                {
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                }
            }
            GUILayout.EndHorizontal();
            GUI.color = Color.white;
        }

        if (_reactor.disabled)
        {
            GUILayout.Label("SEQUENCE FINISHED");
        }

        GUILayout.EndVertical();
    }
}
