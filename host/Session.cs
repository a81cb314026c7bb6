// A run of the app's scene: Start builds it (a fresh start of the app), Execute plays one typed
// command and answers what it printed (the logs of that command, pop-ups that opened or closed,
// Android's permission dialogs), Find resolves the paths the commands name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DRANEVIK;
using Stubs;
using Stubs.Android;
using UnityEngine;

namespace Host
{
	public class Session
	{
		public const int StartFrames = 10;
		public const string Commands = "frames N | wait SECONDS | tap PATH | press PATH | release PATH | drag PATH DX DY | type PATH TEXT | slide PATH VALUE"
			+ " | gesture drag DX DY | gesture twist DEGREES | gesture pinch DELTA X Y | key NAME | native METHOD [ARG] | pause | resume | show [PATH] | quit";
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>What the start printed while the scene loaded.</summary>
		public string StartOutput { get; private set; }
		/// <summary>True after `quit` or Application.Quit.</summary>
		public bool Ended { get { return quit || Engine.QuitRequested; } }

		bool quit, quitNoted;
		int logMark, callMark;
		readonly Dictionary<PopUp, string> popUps = new Dictionary<PopUp, string>();
		StringBuilder output = new StringBuilder();

		/// <summary>Unloads any scene, resets what a new process would, builds the app's scene and runs its first frames.</summary>
		public static Session Start()
		{
			Engine.UnloadScene();
			Statics.Reset();
			DRANEVIKActivity.ResetPermissions();
			Engine.QuitRequested = false;
			Engine.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
			Session s = new Session();
			s.logMark = Engine.Logs.Count;
			s.callMark = DRANEVIKActivity.Calls.Count;
			Scene.Build();
			s.Frames(StartFrames);
			s.StartOutput = s.Collect();
			return s;
		}

		/// <summary>The active object at PATH: a path from a root, or else the newest whose path ends with it.</summary>
		public GameObject Find(string path)
		{
			GameObject go = GameObject.Find(path.Contains("/") ? path : "/" + path);
			if (go) return go;
			Transform[] all = (Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform));
			return all.Select(t => t.gameObject).LastOrDefault(g => ("/" + PathOf(g)).EndsWith("/" + path.Trim('/')));
		}

		public static string PathOf(GameObject go)
		{
			return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
		}

		/// <summary>Runs one command line and answers what it printed.</summary>
		public string Execute(string commandLine)
		{
			string[] w = (commandLine ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return "";
			try
			{
				Run(w, commandLine.Trim());
			}
			catch (HostError e) { output.AppendLine(e.Message); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
			{
				output.AppendLine("bad command: " + commandLine.Trim() + " (" + Commands + ")");
			}
			catch (Exception e) { output.AppendLine("Exception: " + e); }
			return Collect();
		}

		void Run(string[] w, string line)
		{
			switch (w[0])
			{
			case "frames": Frames(int.Parse(w[1], Inv)); break;
			case "wait": Seconds(float.Parse(w[1], Inv)); break;
			case "tap":
				GameObject target = Touchable(w[1]);
				UICamera.Press(target, true);
				Frames(1);
				UICamera.Press(target, false);
				Frames(1);
				break;
			case "press": UICamera.Press(Touchable(w[1]), true); Frames(1); break;
			// The finger lifts from what it pressed, whatever opened over it meanwhile.
			case "release": UICamera.Press(Find(w[1]) ?? Fail<GameObject>("no object at " + w[1]), false); Frames(1); break;
			case "drag":
				GameObject dragged = Touchable(w[1]);
				Vector2 delta = new Vector2(float.Parse(w[2], Inv), float.Parse(w[3], Inv));
				Engine.SetMousePosition(Input.mousePosition + (Vector3)delta);
				UICamera.Drag(dragged, delta);
				Frames(1);
				break;
			case "type":
				UIInput input = Touchable(w[1]).GetComponent<UIInput>() ?? Fail<UIInput>("no text field at " + w[1]);
				UICamera.Press(input.gameObject, true);
				UICamera.Press(input.gameObject, false);
				Frames(1);
				int at = line.IndexOf(w[1], line.IndexOf(' ')) + w[1].Length;
				input.value = line.Substring(at).Trim();
				UICamera.Press(null, true);
				Frames(1);
				break;
			case "slide":
				UISlider slider = Touchable(w[1]).GetComponent<UISlider>() ?? Fail<UISlider>("no slider at " + w[1]);
				slider.value = float.Parse(w[2], Inv);
				Frames(1);
				break;
			case "gesture": Gesture(w); break;
			case "key":
				Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
				Frames(1);
				break;
			case "native":
				GameObject messaging = GameObject.Find("Messaging") ?? Fail<GameObject>("no Messaging object");
				string arg = w.Length > 2 ? line.Substring(line.IndexOf(w[1], line.IndexOf(' ')) + w[1].Length).Trim() : null;
				if (w[1] == "PermissionRequestGranted") DRANEVIKActivity.Grant(int.Parse(arg, Inv));
				messaging.SendMessage(w[1], arg);
				Frames(1);
				break;
			case "pause": Engine.ApplicationPause(true); Frames(1); break;
			case "resume": Engine.ApplicationPause(false); Frames(1); break;
			case "show": output.Append(Show.Screen(w.Length > 1 ? Find(w[1]) ?? Fail<GameObject>("no object at " + w[1]) : null)); break;
			case "quit": quit = true; break;
			default: throw new HostError("unknown command: " + w[0] + " (" + Commands + ")");
			}
		}

		/// <summary>FingerGestures' recognizers report to the Animation screen; drags begin on its drag surface.</summary>
		void Gesture(string[] w)
		{
			AnimationScreen screen = UnityEngine.Object.FindObjectsOfType(typeof(AnimationScreen)).FirstOrDefault() as AnimationScreen ?? Fail<AnimationScreen>("no Animation screen");
			GameObject surface = screen.dragSurface;
			Vector2 at = Input.mousePosition;
			switch (w[1])
			{
			case "drag":
				Vector2 move = new Vector2(float.Parse(w[2], Inv), float.Parse(w[3], Inv));
				UICamera.Press(surface, true);
				UICamera.Drag(surface, move);
				foreach (ContinuousGesturePhase phase in new[] { ContinuousGesturePhase.Started, ContinuousGesturePhase.Updated, ContinuousGesturePhase.Ended })
				{
					DragGesture drag = new DragGesture { Phase = phase, Position = at, StartSelection = surface, DeltaMove = phase == ContinuousGesturePhase.Updated ? move : Vector2.zero };
					screen.SendMessage("OnDragged", drag, SendMessageOptions.DontRequireReceiver);
					at += drag.DeltaMove;
				}
				UICamera.Press(surface, false);
				Engine.SetMousePosition(at);
				break;
			case "twist":
				TwistGesture twist = new TwistGesture { Phase = ContinuousGesturePhase.Updated, Position = at, StartSelection = surface, DeltaRotation = float.Parse(w[2], Inv) };
				screen.SendMessage("OnTwist", twist, SendMessageOptions.DontRequireReceiver);
				break;
			case "pinch":
				Vector2 focus = new Vector2(float.Parse(w[3], Inv), float.Parse(w[4], Inv));
				PinchGesture pinch = new PinchGesture { Phase = ContinuousGesturePhase.Updated, Position = focus, StartSelection = surface, Delta = float.Parse(w[2], Inv) };
				screen.SendMessage("OnPinch", pinch, SendMessageOptions.DontRequireReceiver);
				break;
			default: throw new HostError("unknown gesture: " + w[1] + " (drag DX DY, twist DEGREES, pinch DELTA X Y)");
			}
			Frames(1);
		}

		/// <summary>An object a finger can reach: active, shown, and on the newest pop-up while one is open.</summary>
		GameObject Touchable(string path)
		{
			GameObject go = Find(path) ?? Fail<GameObject>("no object at " + path);
			if (Show.Hidden(go) != null) throw new HostError(path + " is not shown (" + Show.Hidden(go) + ")");
			PopUp top = OpenPopUps().LastOrDefault();
			if (top != null && !Show.Under(go.transform, top.transform.parent))
				throw new HostError("the pop-up \"" + Show.Text(top.transform, "Title") + "\" covers " + path);
			return go;
		}

		static List<PopUp> OpenPopUps()
		{
			return ((PopUp[])UnityEngine.Object.FindObjectsOfType(typeof(PopUp))).Where(p => p.Active).ToList();
		}

		void Frames(int n)
		{
			for (int i = 0; i < n && !Ended; i++)
			{
				Engine.RunFrame();
				Android();
			}
		}

		void Seconds(float s) { Frames((int)Math.Ceiling(s * 60f - 1e-3f)); }

		/// <summary>
		/// Android answers a permission request at once when the permission is held (all are below API 23);
		/// otherwise its dialog waits for the player's `native PermissionRequestGranted|Denied ID`.
		/// </summary>
		void Android()
		{
			if (callMark > DRANEVIKActivity.Calls.Count) callMark = 0;
			while (callMark < DRANEVIKActivity.Calls.Count)
			{
				string call = DRANEVIKActivity.Calls[callMark++];
				if (!call.StartsWith("RequestPermission(")) continue;
				string id = call.Substring(18).TrimEnd(')');
				if (Settings.SdkInt <= 22 || DRANEVIKActivity.HasPermission(int.Parse(id)))
				{
					GameObject messaging = GameObject.Find("Messaging");
					if (messaging) messaging.SendMessage("PermissionRequestGranted", id);
				}
				else Note("[android] permission dialog " + id + ": answer `native PermissionRequestGranted " + id + "` or `native PermissionRequestDenied " + id + "`");
			}
		}

		void Note(string line) { output.AppendLine(line); }

		/// <summary>The logs since the last call, then pop-ups that opened or closed, then the notes.</summary>
		string Collect()
		{
			StringBuilder sb = new StringBuilder();
			for (; logMark < Engine.Logs.Count; logMark++) sb.AppendLine(Engine.Logs[logMark]);
			List<PopUp> open = OpenPopUps();
			foreach (PopUp p in popUps.Keys.Where(p => !open.Contains(p)).ToList())
			{
				sb.AppendLine("[pop-up closed] " + popUps[p]);
				popUps.Remove(p);
			}
			foreach (PopUp p in open.Where(p => !popUps.ContainsKey(p)))
			{
				popUps[p] = Show.Text(p.transform, "Title");
				sb.AppendLine("[pop-up] " + Show.PopUpLine(p));
			}
			sb.Append(output);
			output = new StringBuilder();
			if (Ended && !quitNoted)
			{
				quitNoted = true;
				sb.AppendLine("[app quit]");
			}
			return sb.ToString();
		}

		static T Fail<T>(string message) { throw new HostError(message); }

		class HostError : Exception { public HostError(string m) : base(m) { } }
	}
}
