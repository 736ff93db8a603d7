// Stand-in for the Unity editor (a host, not rebuilt): only the members that ExcelUtil calls.
// A console plays the editor's screen: the caller sets Event.current as the editor's event loop
// would, and the file panel, the popup and the text field read their answers from standard input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Debug {
		/// <summary>
		/// Messages go to standard error here, unlike Unity, which writes them to the editor
		/// console and log.
		/// </summary>
		public static void LogWarning(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public enum EventType { MouseDown, MouseUp, KeyDown, DragUpdated, DragPerform, Used }

	public class Event {
		public static Event current;
		public EventType type;
		public Vector2 mousePosition;

		public void Use() {
			type = EventType.Used;
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector2 point) {
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	public class GUILayoutOption {}

	public class GUIStyle {}

	public class GUISkin {
		public GUIStyle box = new GUIStyle();
	}

	public static class GUILayoutUtility {
		// No layout engine: every box stands at the origin, as wide as the window.
		private const float windowWidth = 400f;

		public static Rect GetRect(float width, float height, params GUILayoutOption[] options) {
			return new Rect(0f, 0f, windowWidth, height);
		}
	}

	public static class GUILayout {
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static void BeginHorizontal() {}
		public static void EndHorizontal() {}
	}

	public static class GUI {
		public static GUISkin skin = new GUISkin();

		public static bool Button(Rect position, string text, GUIStyle style) {
			Event evt = Event.current;
			return evt != null && evt.type == EventType.MouseUp && position.Contains(evt.mousePosition);
		}
	}

	public static class GUIUtility {
		/// <summary>
		/// Does nothing here, unlike Unity, which throws ExitGUIException to leave the current GUI
		/// pass.
		/// </summary>
		public static void ExitGUI() {}
	}

	public static class Application {
		public static string dataPath {
			// The path is built from the working directory here, unlike Unity, which gives the
			// project's Assets folder.
			get { return Directory.GetCurrentDirectory().Replace("\\", "/") + "/Assets"; }
		}
	}
}

namespace UnityEditor
{
	using UnityEngine;

	public static class EditorPrefs {
		/// <summary>
		/// Values live only in memory for the process, unlike Unity, which stores them on disk
		/// between editor sessions.
		/// </summary>
		private static Dictionary<string, string> values = new Dictionary<string, string>();

		public static string GetString(string key) {
			string value;
			return values.TryGetValue(key, out value) ? value : "";
		}

		public static void SetString(string key, string value) {
			values[key] = value;
		}
	}

	public static class EditorUtility {
		// A console file panel: the chosen path is one line of standard input, "" when cancelled.
		public static string OpenFilePanel(string title, string directory, string extension) {
			Console.WriteLine(title + " [" + directory + "] (*." + extension + ")");
			return Console.ReadLine() ?? "";
		}
	}

	public enum DragAndDropVisualMode { Copy }

	public static class DragAndDrop {
		public static DragAndDropVisualMode visualMode;
		public static string[] paths = new string[0];
		public static int activeControlID;

		public static void AcceptDrag() {}
	}

	public static class EditorGUI {
		internal static bool changed;

		public static void BeginChangeCheck() {
			changed = false;
		}

		public static bool EndChangeCheck() {
			return changed;
		}
	}

	public static class EditorGUILayout {
		public static void LabelField(string label, params GUILayoutOption[] options) {}

		public static string TextField(string text, params GUILayoutOption[] options) {
			if (!IsCurrent(EventType.KeyDown)) return text;

			string line = Console.ReadLine();
			if (line == null || line == text) return text;
			EditorGUI.changed = true;
			return line;
		}

		public static int Popup(int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) {
			if (!IsCurrent(EventType.MouseDown)) return selectedIndex;

			for (int i = 0; i < displayedOptions.Length; i++) {
				Console.WriteLine(i + ": " + displayedOptions[i]);
			}
			int index;
			if (!int.TryParse(Console.ReadLine(), out index) || index < 0 || index >= displayedOptions.Length || index == selectedIndex) return selectedIndex;
			EditorGUI.changed = true;
			return index;
		}

		private static bool IsCurrent(EventType type) {
			return Event.current != null && Event.current.type == type;
		}
	}
}
