/*
 * One run of the game under the host: the commands of README (wait, down, up, tap, click,
 * connect, disconnect, show, quit) applied to the Unity stand-in's player loop.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using LorreNex.FinalSpike;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class Session
    {
        public const float FrameTime = 1f / 60f;

        public static bool Ended { get { return Host.QuitRequested; } }

        /// Starts as `dotnet run --project example -- [SCENE] [--exhibition]` does: --exhibition is the exhibition build's
        /// switch, with which Start on the title goes straight to the select screen.
        public static void Start(params string[] args)
        {
            TitleScreenManager.ExhibitionMode = args.Contains("--exhibition");
            string scene = args.FirstOrDefault(a => a != "--exhibition") ?? "Title";
            Scenes.Register();
            Host.Reset(1);
            // Only the title writes the match settings that a match reads: open it first when they are missing.
            if (scene != "Title" && !File.Exists(Path.Combine(Application.streamingAssetsPath, "MatchSettings.json"))) Host.LoadScene("Title");
            Host.LoadScene(scene);
        }

        /// Runs one command line; returns what it prints ("" for most commands).
        public static string Do(string line)
        {
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "": break;
                case "wait": Wait(int.Parse(arg)); break;
                case "down": Host.HeldKeys.Add(Key(arg)); break;
                case "up": Host.HeldKeys.Remove(Key(arg)); break;
                case "tap": Host.HeldKeys.Add(Key(arg)); Wait(1); Host.HeldKeys.Remove(Key(arg)); break;
                case "click": Click(arg); break;
                case "connect": Host.ConnectGamepad(); break;
                case "disconnect": Host.DisconnectGamepad(); break;
                case "show": return Show();
                case "quit": Host.Quit(); break;
                default: return "unknown command: " + words[0] + "\n";
            }
            return "";
        }

        public static void Wait(int frames)
        {
            for (int i = 0; i < frames && !Host.QuitRequested; i++) Host.RunFrame(FrameTime);
        }

        private static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

        // What a click on the object does: select it, then fire its wiring. A value after the name
        // is where a slider is clicked (0..1 of its range) or which dropdown option is picked.
        private static void Click(string arg)
        {
            string[] parts = arg.Split(' ');
            bool hasValue = parts.Length > 1 && float.TryParse(parts[parts.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
            string name = hasValue ? string.Join(" ", parts.Take(parts.Length - 1)) : arg;
            float value = hasValue ? float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture) : 0;
            GameObject target = GameObject.Find(name);
            if (target == null) { Console.WriteLine("click: no active object named " + name); return; }
            if (target.GetComponent<Selectable>() is Selectable s && !s.IsInteractable()) { Console.WriteLine("click: " + name + " is not interactable"); return; }
            // Clicks go through the event system: none while the scene's is off (input stopped).
            if (EventSystem.current == null) { Console.WriteLine("click: input is off"); return; }
            var pointer = new PointerEventData(EventSystem.current);
            foreach (IPointerEnterHandler h in target.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(pointer);
            foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(pointer);
            EventSystem.current.SetSelectedGameObject(target);
            if (target.GetComponent<Button>() is Button button) button.onClick.Invoke();
            if (target.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = !toggle.isOn;
            if (target.GetComponent<Slider>() is Slider slider && hasValue) slider.value = slider.minValue + value * (slider.maxValue - slider.minValue);
            if (target.GetComponent<Dropdown>() is Dropdown dropdown && hasValue) dropdown.value = (int)value;
            Wait(1);
        }

        public static string Show()
        {
            var sb = new StringBuilder();
            sb.Append("scene: ").Append(Host.ActiveScene).Append('\n');
            foreach (GameObject g in Host.SceneObjects().Where(g => g.activeInHierarchy))
            {
                string text = g.GetComponent<Text>() is Text t && t.enabled && t.color.a > 0 ? t.text
                    : g.GetComponent<TMP_Text>() is TMP_Text tmp && tmp.enabled && tmp.color.a > 0 ? tmp.text : null;
                if (string.IsNullOrEmpty(text) || !Visible(g.transform)) continue;
                sb.Append(g.name).Append(": ").Append(text.Replace("\n", " / ")).Append('\n');
            }
            foreach (PlayerState p in UnityEngine.Object.FindObjectsOfType<PlayerState>().OrderBy(p => p.playerID))
                sb.Append("P").Append(p.playerID + 1).Append(": ").Append(Pos(p.transform)).Append(' ').Append(p.currentState).Append('\n');
            foreach (BallScript ball in UnityEngine.Object.FindObjectsOfType<BallScript>())
                sb.Append("Ball: ").Append(Pos(ball.transform)).Append(' ').Append(ball.currentState).Append('\n');
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
                sb.Append("selected: ").Append(EventSystem.current.currentSelectedGameObject.name).Append('\n');
            sb.Append("music: ").Append(IntroloopPlayer.Instance.Status).Append('\n');
            if (Host.SoundsStarted.Count > 0) sb.Append("sounds: ").Append(string.Join(", ", Host.SoundsStarted)).Append('\n');
            Host.SoundsStarted.Clear();
            return sb.ToString();
        }

        private static bool Visible(Transform t)
        {
            for (; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha <= 0) return false;
            return true;
        }

        private static string Pos(Transform t)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", t.position.x, t.position.y);
        }
    }
}
