/*
 * Drives the game from plain-text commands: Main builds the scene once, then reads standard input
 * a line at a time, hands each line to Run and advances the engine two frames before reading the
 * next. Run splits a line into a verb, an argument and a rest, and forwards it to EngineHost. Look
 * prints the state of every active object. Lines that Run rejects are echoed back with a leading
 * question mark. Input stops at end of stream or once EngineHost reports a quit request.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using LeTai.Asset.TranslucentImage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Plays Unity's part: builds the scene, runs frames and feeds the player's commands from standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Number of engine frames stepped after each input line, whether Run accepted it, rejected
        /// it or the line was blank.
        /// </summary>
        private const int FRAMES_BETWEEN_COMMANDS = 2;

        public static void Main()
        {
            // The caller's folder is kept before the working directory moves to the program's own
            // folder. File arguments can then still be resolved against where the program was
            // started, while everything else resolves relative paths against the program's folder.
            var startFolder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Scene.Build();
            string line;
            // Reading stops at end of input, when ReadLine returns null, or once a quit has been
            // requested. The quit check comes first, so no further line is consumed after a quit.
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // A relative path after "file " is made absolute against the starting folder, and
                // Path.GetFullPath leaves a rooted path rooted. For example, if the program was
                // started in /runs, "file scene.json" becomes "file /runs/scene.json". The test
                // runs on the untrimmed line, so a line with leading spaces is passed on
                // unchanged.
                if (line.StartsWith("file ")) line = "file " + Path.GetFullPath(line.Substring(5).Trim(), startFolder);
                // Run gets the trimmed line, but the echo shows the line as read, after any path
                // rewrite.
                if (!Run(line.Trim())) Console.WriteLine($"? {line}");
                EngineHost.Step(FRAMES_BETWEEN_COMMANDS);
            }
            // Reached when input ended without a quit request, so the application is still asked
            // to quit.
            if (!EngineHost.QuitRequested) Application.Quit();
        }

        /// <summary>
        /// Returns false only for an unknown verb or for a verb whose guard fails, such as "slide"
        /// with no value or "key" with a name that isn't a KeyCode. For click, hover and type, the
        /// EngineHost result is passed through.
        /// </summary>
        public static bool Run(string line)
        {
            // The line splits into at most three parts, and the rest after the second word stays
            // whole. For example, "type nameField hello world" gives verb "type", argument
            // "nameField" and text "hello world".
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // A blank line counts as handled and is not echoed.
            if (parts.Length == 0) return true;
            var arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "click": return EngineHost.Click(arg);
                case "hover": return EngineHost.Hover(arg);
                case "type": return EngineHost.Type(arg, parts.Length > 2 ? parts[2] : "");
                case "slide" when parts.Length > 2: return EngineHost.Slide(arg, Number(parts[2]));
                // KeyCode names are matched without regard to case, so "key space" and "key Space"
                // both resolve.
                case "key" when Enum.TryParse(arg, true, out KeyCode key): EngineHost.PressKey(key); return true;
                case "hold" when Enum.TryParse(arg, true, out KeyCode key): EngineHost.HoldKey(key); return true;
                case "release" when Enum.TryParse(arg, true, out KeyCode key): EngineHost.ReleaseKey(key); return true;
                case "mouse" when parts.Length > 2: EngineHost.SetMouse(Number(arg), Number(parts[2])); return true;
                // The cast drops the fraction, so "mousebutton 1.9" presses button 1.
                case "mousebutton" when parts.Length > 1: EngineHost.PressMouseButton((int)Number(arg)); return true;
                case "scroll" when parts.Length > 1: EngineHost.Scroll(Number(arg)); return true;
                // Uses everything after "file " rather than the split argument, so a path
                // containing spaces survives intact.
                case "file" when parts.Length > 1: EngineHost.QueueFile(line.Substring(5)); return true;
                case "wait" when parts.Length > 1: EngineHost.Wait(Number(arg)); return true;
                case "look": Look(); return true;
                case "quit": Application.Quit(); return true;
                default: return false;
            }
        }

        /// <summary>
        /// Parsed with the invariant culture, so "0.5" reads the same whatever the machine's
        /// locale. Text that isn't a number makes float.Parse throw.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// Writes one line per object: its name, world position, local scale and Euler rotation.
        /// Then come whichever of these apply: text, input text, image colour and sprite, blur
        /// blending, toggle state, canvas-group alpha and the hidden flag.
        /// </summary>
        private static void Look()
        {
            // Only objects active in the hierarchy are listed, so inactive templates and
            // deactivated panels never appear.
            foreach (var obj in EngineHost.AllObjects().Where(o => o.activeInHierarchy))
            {
                var t = obj.transform;
                var text = obj.GetComponent<TextMeshProUGUI>();
                var input = obj.GetComponent<TMP_InputField>();
                var image = obj.GetComponent<Image>();
                var toggle = obj.GetComponent<Toggle>();
                var group = obj.GetComponent<CanvasGroup>();
                // A text component takes precedence: an input field's text is reported only when
                // the object has no TextMeshProUGUI.
                var extra = text != null ? $" text \"{text.text}\" colour {text.color}"
                    : input != null ? $" input \"{input.text}\""
                    : "";
                // The sprite test uses Unity's object truth check, so a destroyed sprite counts as
                // none. Blending is printed only for a TranslucentImage, to two decimals.
                if (image != null) extra += $" colour {image.color}" + (image.sprite ? $" sprite {SpriteName(image.sprite)}" : "")
                    + (image is TranslucentImage blur ? $" blending {blur.spriteBlending:F2}" : "");
                if (toggle != null) extra += toggle.isOn ? " on" : " off";
                if (group != null) extra += $" alpha {group.alpha:F2}";
                if (Hidden(obj)) extra += " hidden";
                Console.WriteLine($"{obj.name} pos {t.position} scale {t.localScale} rot {t.eulerAngles}{extra}");
            }
        }

        /// <summary>
        /// Falls back to the texture size when the sprite's name is empty. For example, an unnamed
        /// sprite on a 64 by 32 texture prints as "64x32".
        /// </summary>
        private static string SpriteName(Sprite sprite) => sprite.name != "" ? sprite.name : $"{sprite.texture.width}x{sprite.texture.height}";

        // Not drawn: its renderer or graphic is off, or a canvas above it is.
        private static bool Hidden(GameObject obj)
        {
            var renderer = obj.GetComponent<Renderer>();
            var graphic = obj.GetComponent<Graphic>();
            // && binds tighter than ||, so this reads as: a renderer that is present but disabled,
            // or a graphic that is present but disabled.
            if (renderer != null && !renderer.enabled || graphic != null && !graphic.enabled) return true;
            // Walks from the object itself up through every ancestor. Any disabled Canvas on the
            // way hides it, even when the object's own components are enabled.
            for (var t = obj.transform; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled) return true;
            return false;
        }
    }
}
