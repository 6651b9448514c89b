/*
 * An action node that finds the scene's music streamer and calls its FadeOut. It then continues to
 * output 0 with -1 as the parameter right away, without waiting on the fade.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Action", "Fade out music", false, 1)]
	public class FadeOutMusic : Node
	{
		GUISkin skin;

		public override void Init(FlowReactor _flowReactor, int _nodeIndex)
		{
			base.Init(_flowReactor, _nodeIndex);
			windowSize = new Vector2(200, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			// The base drawing runs before this node's own window is drawn.
			base.DoGUI(_id, _editorSkin);
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "fade out music", _editorSkin.GetStyle("Node"));
		}

		void DoWindow(int _id)
		{
			// Labels the node's input on the left and its output on the right.
			GUILayout.BeginHorizontal();
			GUILayout.Label("In");
			GUILayout.FlexibleSpace();
			GUILayout.Label("Out");
			GUILayout.EndHorizontal();

			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			base.DoNode<T>(param);
			// FindObjectOfType returns the first active AudioMusicStreamer it finds, or null if
			// the scene has none.
			AudioMusicStreamer a = FindObjectOfType<AudioMusicStreamer>();
			a.FadeOut();
			// The next node runs straight after the FadeOut call returns.
			flowReactor.DoNextNode(-1, 0, this);
		}

	}
}
