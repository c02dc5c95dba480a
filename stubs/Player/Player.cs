// Stand-in for the phone's screen and touch: the player console that drives the engine stand-in (for the start and the tests).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Player
{
	static System.Diagnostics.Stopwatch clock;	// set while Run paces the frames in real time
	static long frames;

	public static void Run(Action buildScene)
	{
		Load(buildScene);
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string l;
			while ((l = Console.ReadLine()) != null) lines.Add(l);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();
		clock = System.Diagnostics.Stopwatch.StartNew();
		frames = 0;
		while (true)
		{
			while (frames < clock.Elapsed.TotalSeconds * 60) Frame();
			int due = Math.Max(0, (int)(frames * 1000 / 60 - clock.ElapsedMilliseconds));
			string line;
			if (!lines.TryTake(out line, due))
			{
				if (lines.IsCompleted) break;
				continue;
			}
			if (line.Trim() == "quit") break;
			string answer = Execute(line);
			if (answer.Length > 0) Console.WriteLine(answer);
		}
		clock = null;
	}

	public static void Load(Action buildScene)
	{
		Engine.Load(buildScene);
	}

	public static void Step(int frames = 1)
	{
		for (int i = 0; i < frames; i++) Frame();
	}

	public static bool RunUntil(Func<bool> done, float maxSeconds = 60f)
	{
		int max = ToFrames(maxSeconds);
		for (int i = 0; !done(); i++)
		{
			if (i >= max) return false;
			Frame();
		}
		return true;
	}

	public static void Wait(float seconds)
	{
		Step(ToFrames(seconds));
	}

	static int ToFrames(float seconds)
	{
		return (int)Math.Round(seconds * 60f);
	}

	// One frame: in the console it waits for the frame's time; elsewhere only while a request is in flight, so
	// a request has the real time a phone would give it.
	static void Frame()
	{
		if (clock != null)
		{
			int ms = (int)(frames * 1000 / 60 - clock.ElapsedMilliseconds);
			if (ms > 0) Thread.Sleep(ms);
		}
		else if (Engine.Busy) Thread.Sleep(1000 / 60);
		Engine.Step();
		frames++;
	}

	public static string Execute(string commandLine)
	{
		string[] parts = commandLine.Trim().Split(' ', 2);
		string rest = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "": case "quit": return "";
			case "show": return Screen();
			case "click": return Click(rest);
			case "submit": return Submit(rest);
			case "drag": return Drag(rest);
			case "type":
				string[] nameText = rest.Split(' ', 2);
				return Type(nameText[0], nameText.Length > 1 ? nameText[1] : "");
			case "wait":
				float seconds;
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "wait needs a number of seconds";
				Wait(seconds);
				return "";
			case "notify":
				Phone.OpenFromNotification(rest);
				return "";
			case "pause": case "resume":
				Engine.Broadcast("OnApplicationPause", parts[0] == "pause");
				return "";
			default: return "unknown command: " + parts[0];
		}
	}

	// The screen: every visible widget, control and input, in hierarchy order, one line each.
	public static string Screen()
	{
		List<string> lines = new List<string>();
		foreach (GameObject root in Engine.Roots()) Show(root.transform, 1f, lines);
		return string.Join("\n", lines);
	}

	static void Show(Transform t, float above, List<string> lines)
	{
		GameObject go = t.gameObject;
		if (!go.activeSelf) return;
		float alpha = above;
		foreach (UIRect r in go.GetComponents<UIRect>()) alpha *= r.alpha;
		if (alpha <= 0f) return;
		foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
		{
			if (!c.enabled) continue;
			if (c is UILabel) lines.Add(go.name + ": " + ((UILabel)c).text.Replace("\n", "\\n"));
			else if (c is UISprite) lines.Add(go.name + " [" + ((UISprite)c).spriteName + "]");
			else if (c is UIProgressBar) lines.Add(go.name + " = " + ((UIProgressBar)c).value.ToString("0.##", CultureInfo.InvariantCulture));
			else if (c is UIButton) lines.Add(go.name + (Refusal(go, go.name) == null ? " [button]" : " [button off]"));
			else if (c is UIInput) lines.Add(go.name + " <" + ((UIInput)c).value + ">");
		}
		for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), alpha, lines);
	}

	// The first object of that name active in the hierarchy, in hierarchy order.
	static GameObject Find(string name)
	{
		foreach (GameObject root in Engine.Roots())
		{
			GameObject found = Find(root.transform, name);
			if (found != null) return found;
		}
		return null;
	}

	static GameObject Find(Transform t, string name)
	{
		if (!t.gameObject.activeSelf) return null;
		if (t.gameObject.name == name) return t.gameObject;
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject found = Find(t.GetChild(i), name);
			if (found != null) return found;
		}
		return null;
	}

	// Why a touch does not reach the object, or null when it does (NGUI touches reach enabled colliders only).
	static string Refusal(GameObject go, string name)
	{
		if (go == null) return "no active object named " + name;
		Collider collider = go.GetComponent<Collider>();
		if (collider == null) return name + " has no collider";
		if (!collider.enabled) return name + " is switched off (its collider is off)";
		return null;
	}

	static UIInput FindInput(string name, out string refusal)
	{
		GameObject go = Find(name);
		refusal = Refusal(go, name);
		if (refusal != null) return null;
		UIInput input = go.GetComponent<UIInput>();
		if (input == null) refusal = name + " is no input";
		return input;
	}

	public static string Click(string name)
	{
		return Touch(name, "OnClick");
	}

	// The pull-down gesture: what the start hangs on UIEventTrigger.onDragEnd runs.
	public static string Drag(string name)
	{
		return Touch(name, "OnDragEnd");
	}

	static string Touch(string name, string message)
	{
		GameObject go = Find(name);
		string refusal = Refusal(go, name);
		if (refusal != null) return refusal;
		go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
		return "";
	}

	public static string Type(string name, string text)
	{
		string refusal;
		UIInput input = FindInput(name, out refusal);
		if (input == null) return refusal;
		input.isSelected = true;
		input.value = text;
		EventDelegate.Execute(input.onChange);
		return "";
	}

	public static string Submit(string name)
	{
		string refusal;
		UIInput input = FindInput(name, out refusal);
		if (input == null) return refusal;
		EventDelegate.Execute(input.onSubmit);
		return "";
	}
}
