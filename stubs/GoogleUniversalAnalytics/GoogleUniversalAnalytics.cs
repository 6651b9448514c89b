// Stand-in for Strobotnik's Google Universal Analytics (Strobotnik.GUA): hits are built and recorded in sentHits; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace Strobotnik.GUA
{
	public class GoogleUniversalAnalytics
	{
		/// <summary>
		/// Only three hit types are defined here. The Measurement Protocol that GUA builds hits for
		/// also has pageview, transaction, item, social and exception hits.
		/// </summary>
		public enum HitType { Event, Timing, Screenview }

		public readonly List<Dictionary<string, object>> sentHits = new List<Dictionary<string, object>>();
		Dictionary<string, object> hit;

		public void beginHit(HitType type) { this.hit = new Dictionary<string, object> { ["type"] = type }; }
		void Add(string key, object value) { if (this.hit != null) this.hit[key] = value; }
		public void addEventCategory(string category) { this.Add("eventCategory", category); }
		public void addEventAction(string action) { this.Add("eventAction", action); }
		public void addEventLabel(string label) { this.Add("eventLabel", label); }
		public void addEventValue(int value) { this.Add("eventValue", value); }
		public void addUserTimingCategory(string category) { this.Add("timingCategory", category); }
		public void addUserTimingLabel(string label) { this.Add("timingLabel", label); }
		public void addUserTimingVariableName(string name) { this.Add("timingVariable", name); }
		public void addUserTimingTime(int milliseconds) { this.Add("timingTime", milliseconds); }
		public void addScreenName(string name) { this.Add("screenName", name); }
		public void addSessionControl(bool start) { this.Add("sessionControl", start ? "start" : "end"); }

		public void sendHit()
		{
			if (this.hit != null) this.sentHits.Add(this.hit);
			this.hit = null;
		}

		public void sendEventHit(string category, string action, string label, int value)
		{
			this.beginHit(HitType.Event);
			this.addEventCategory(category);
			this.addEventAction(action);
			this.addEventLabel(label);
			if (value >= 0) this.addEventValue(value);
			this.sendHit();
		}
	}

	public static class Analytics
	{
		static Analytics() { Engine.OnReset += () => gua = new GoogleUniversalAnalytics(); }
		public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
	}
}
