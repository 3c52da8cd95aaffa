// The start: does Unity's part for the game's scripts. It loads the menu scene, runs frames at a fixed
// step and takes typed commands, one a line, printing what the screen shows after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class Player
{
	/// <summary>
	/// Rows from the last listing, keyed by object path; Changes diffs against it and then replaces
	/// it.
	/// </summary>
	Dictionary<string, string> shown = new Dictionary<string, string>();

	public Player(string scene)
	{
		Engine.LoadScene(scene);
		Engine.Frame();
	}

	public static void Main()
	{
		Player player = new Player("menu");
		Console.WriteLine("commands: click PATH, tap X Z, drag X1 Z1 X2 Z2, scroll AMOUNT, wait SECONDS, key escape, show [PATH], load SCENE, quit");
		Console.Write(player.Changes());
		string line;
		// Ends on a quit command or at end of input, where ReadLine gives null.
		while(!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			Console.Write(player.Do(line));
		}
		Engine.Quit();
	}

	// runs one typed command and gives what changed on the screen (or what `show` lists)
	public string Do(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0) {
			return "";
		}
		// The rest of the line keeps its inner spaces, so paths and scene names may contain
		// spaces.
		string rest = line.Trim().Substring(words[0].Length).Trim();
		try {
			switch(words[0]) {
			case "click": Click(rest); break;
			case "tap": Tap(Ground(words[1], words[2])); break;
			case "drag": Drag(Ground(words[1], words[2]), Ground(words[3], words[4])); break;
			case "scroll": Engine.Scroll(Number(words[1])); Engine.Frame(); break;
			case "wait": Engine.Run(Number(words[1])); break;
			// Key names match case-insensitively; an unknown one throws ArgumentException.
			case "key": Engine.KeyDown((KeyCode) Enum.Parse(typeof(KeyCode), words[1], true)); Engine.Frame(); break;
			case "show": return Show(rest);
			case "load": Engine.LoadScene(rest); Engine.Frame(); break;
			case "quit": Engine.QuitRequested = true; return "";
			default: return "unknown command: " + words[0] + "\n";
			}
		} catch(Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is System.IO.IOException) {
			return "bad command: " + line + "\n";
		}
		// The early returns above skip this, so show and failed commands leave the diff baseline
		// alone.
		return Changes();
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	static Vector3 Ground(string x, string z)
	{
		return (Camera.main ?? throw new ArgumentException("no camera")).WorldToScreenPoint(new Vector3(Number(x), 0, Number(z)));
	}

	void Click(string path)
	{
		GameObject obj = Find(path);
		if(obj == null) {
			throw new ArgumentException(path);
		}
		// Objects with a collider outside the UI are tapped at their bounds centre on screen; UI
		// objects and objects without a collider get OnClick sent directly, silently if nothing
		// handles it.
		if(obj.collider != null && !InUI(obj.transform)) {
			Tap((Camera.main ?? throw new ArgumentException("no camera")).WorldToScreenPoint(obj.collider.bounds.center));
		} else {
			obj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Engine.Frame();
		}
	}

	static void Tap(Vector3 screen)
	{
		Engine.MouseDown(screen);
		Engine.Frame();
		Engine.MouseUp();
		Engine.Frame();
	}

	static void Drag(Vector3 from, Vector3 to)
	{
		Engine.MouseDown(from);
		Engine.Frame();
		// Ten steps, one frame each, end exactly on the target because i / 10f reaches 1.
		for(int i = 1; i <= 10; i++) {
			Engine.MouseMove(Vector3.Lerp(from, to, i / 10f));
			Engine.Frame();
		}
		Engine.MouseUp();
		Engine.Frame();
	}

	// an object by its path from a root; a name with #N is the Nth of the siblings so named
	public static GameObject Find(string path)
	{
		Transform found = null;
		foreach(string part in path.Split('/')) {
			string name = part;
			int nth = 1;
			// mark > 0 keeps a leading # as part of the name, and a suffix that is not an integer
			// stays literal: "Slot#2" is the second Slot, while "A#b" is an object named A#b.
			int mark = part.LastIndexOf('#');
			if(mark > 0 && int.TryParse(part.Substring(mark + 1), out int n)) {
				name = part.Substring(0, mark);
				nth = n;
			}
			found = Child(found, name, nth);
			if(found == null) {
				return null;
			}
		}
		return found == null ? null : found.gameObject;
	}

	static Transform Child(Transform parent, string name, int nth)
	{
		foreach(Transform child in Children(parent)) {
			// Only siblings with the matching name are counted; an nth of 0 or below never reaches
			// zero and gives null.
			if(child.name == name && --nth == 0) {
				return child;
			}
		}
		return null;
	}

	static List<Transform> Children(Transform parent)
	{
		List<Transform> children = new List<Transform>();
		if(parent == null) {
			foreach(GameObject root in Engine.Roots()) {
				children.Add(root.transform);
			}
		} else {
			for(int i = 0; i < parent.childCount; i++) {
				children.Add(parent.GetChild(i));
			}
		}
		return children;
	}

	// the active objects under path (all when empty), with label texts, sprite names and world positions
	string Show(string path)
	{
		StringBuilder text = new StringBuilder();
		if(path != "") {
			GameObject obj = Find(path);
			if(obj == null) {
				return "no object " + path + "\n";
			}
			// The named object is listed even if it is inactive; Walk filters only its
			// descendants.
			Describe(obj.transform, path, true, text);
		} else {
			Walk(null, "", true, text);
		}
		return text.ToString();
	}

	void Walk(Transform parent, string path, bool all, StringBuilder text)
	{
		Dictionary<string, int> seen = new Dictionary<string, int>();
		foreach(Transform child in Children(parent)) {
			// Numbers same-named siblings the way Child does, inactive ones included, so a printed
			// Button#2 path can be given back to click or show.
			int n = seen.ContainsKey(child.name) ? seen[child.name] + 1 : 1;
			seen[child.name] = n;
			if(child.gameObject.activeSelf) {
				Describe(child, path + child.name + (n > 1 ? "#" + n : ""), all, text);
			}
		}
	}

	void Describe(Transform obj, string path, bool all, StringBuilder text)
	{
		string what = What(obj, all);
		if(what != null) {
			text.Append(path).Append(what).Append('\n');
		}
		Walk(obj, path + "/", all, text);
	}

	static bool InUI(Transform obj)
	{
		return obj != null && (obj.GetComponent<UIRoot>() != null || InUI(obj.parent));
	}

	/// <summary>
	/// Changes passes all as false, so only labels and named sprites give rows; show adds GUIText,
	/// empty rows for other UI objects, and world positions for everything else.
	/// </summary>
	static string What(Transform obj, bool all)
	{
		UILabel label = obj.GetComponent<UILabel>();
		if(label != null) {
			return ": \"" + label.text.Replace("\n", "\\n") + "\"" + Tint(label.color);
		}
		UISprite sprite = obj.GetComponent<UISprite>();
		if(sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) {
			// A fill of 0.5 on a sprite named bar gives " [bar 0.50]".
			return " [" + sprite.spriteName + (sprite.fillAmount < 1 ? " " + sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + "]" + Tint(sprite.color);
		}
		if(!all) {
			return null;
		}
		GUIText gui = obj.GetComponent<GUIText>();
		if(gui != null) {
			return ": \"" + (gui.text ?? "").Replace("\n", "\\n") + "\"";
		}
		if(InUI(obj)) {
			return "";
		}
		Vector3 p = obj.position;
		return string.Format(CultureInfo.InvariantCulture, " ({0:0.#}, {1:0.#}, {2:0.#})", p.x, p.y, p.z);
	}

	// a widget's colour when it is not white: #RRGGBB, and AA when not opaque
	static string Tint(Color c)
	{
		float[] v = { c.r, c.g, c.b, c.a };
		string hex = "";
		// Alpha is written only when below 1: (1, 0.5, 0, 1) gives FF8000, since 127.5 rounds to
		// 128, and white at half alpha gives FFFFFF80, which still prints.
		for(int i = 0; i < (c.a < 1 ? 4 : 3); i++) {
			hex += ((int) Math.Round(Mathf.Clamp01(v[i]) * 255)).ToString("X2");
		}
		return hex == "FFFFFF" ? "" : " #" + hex;
	}

	// what changed on the screen (the UI's labels and sprites) since the last command
	public string Changes()
	{
		StringBuilder all = new StringBuilder();
		Walk(null, "", false, all);
		Dictionary<string, string> now = new Dictionary<string, string>();
		StringBuilder changes = new StringBuilder();
		foreach(string row in all.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries)) {
			// The key is the path, cut at a label's ': "' or at a sprite's last ' [', so a new
			// text or tint counts as a changed row.
			int cut = row.IndexOf(": \"") >= 0 ? row.IndexOf(": \"") : row.LastIndexOf(" [");
			string key = row.Substring(0, cut);
			now[key] = row;
			if(!shown.TryGetValue(key, out string before) || before != row) {
				changes.Append(row).Append('\n');
			}
		}
		foreach(string key in shown.Keys) {
			// Paths that are gone since last time, whether removed, deactivated or no longer
			// shown, print with a leading "- ".
			if(!now.ContainsKey(key)) {
				changes.Append("- ").Append(key).Append('\n');
			}
		}
		shown = now;
		return changes.ToString();
	}
}
