// Stand-in for the TwitchChatter asset: a chat client that never connects to Twitch. Messages sent to a channel are only recorded; the chat
// messages it delivers to its listeners are those fed to it on this machine with Receive (by a test).
using System.Collections.Generic;
using TwitchChatter;
using UnityEngine;

namespace TwitchChatter
{
	public struct TwitchChatMessage
	{
		public string userName, userNameColor, chatMessagePlainText;
	}

	public delegate void ChatMessageNotificationDelegate(ref TwitchChatMessage msg);
}

public class TwitchChatClient : MonoBehaviour
{
	public static TwitchChatClient singleton;
	public string userName, oAuthPassword;
	public readonly List<string> joinedChannels = new List<string>();
	public readonly List<KeyValuePair<string, string>> sentMessages = new List<KeyValuePair<string, string>>();
	ChatMessageNotificationDelegate listeners;

	void Awake() { if (singleton == null) singleton = this; }
	void OnDestroy() { if (singleton == this) singleton = null; }

	public void AddChatListener(ChatMessageNotificationDelegate listener) { this.listeners += listener; }
	public void RemoveChatListener(ChatMessageNotificationDelegate listener) { this.listeners -= listener; }
	public void JoinChannel(string channel) { if (!this.joinedChannels.Contains(channel)) this.joinedChannels.Add(channel); }
	public void SendMessage(string channel, string message) { this.sentMessages.Add(new KeyValuePair<string, string>(channel, message)); }

	// an extra of the stand-in: a chat message from userName arrives once a channel is joined
	public void Receive(string userName, string text, string userNameColor = "#FFFFFF")
	{
		if (this.joinedChannels.Count == 0) return;
		var msg = new TwitchChatMessage { userName = userName, userNameColor = userNameColor, chatMessagePlainText = text };
		if (this.listeners != null) this.listeners(ref msg);
	}
}
