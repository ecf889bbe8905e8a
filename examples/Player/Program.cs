/*
 * Registers the scenes and prefabs, loads the start scene, and then reads standard input line by
 * line. Each command becomes EngineLoop input calls followed by Step calls, so its effect is
 * applied before the next line is read. An exception thrown by a command is caught for that line
 * and printed, so a bad command does not end the run. "show" prints the object tree through
 * Describe, using PointOf and Require to turn object paths into points and objects.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using ValnoNor.Utils;

namespace Player
{
    /// <summary>
    /// Starts the game at a scene (default Splash) and plays it from typed commands, one a line, until the input
    /// ends or "quit". Positions are world units: the screen is 1024 x 768 with (0, 0) at its centre.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed for any first word that is not a known command.
        /// </summary>
        const string HELP =
            "commands: tap <path> | press <x> <y> | move <x> <y> | release | type <text> (\\b deletes) | wait <seconds>\n" +
            "          send <path> <method> [arg] | show [path] | quit";

        public static void Main(string[] args)
        {
            // Registration has to come before LoadScene. Scenes.RegisterAll also registers the
            // prefabs.
            Scenes.RegisterAll();
            EngineLoop.LoadScene(args.Length > 0 ? args[0] : "Splash");
            // Steps once after loading, before the first command is read.
            EngineLoop.Step();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // The check runs on the trimmed line, so blank lines and indented lines starting
                // with "#" are skipped and are not echoed.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                // The "quit" command and the end of input (ReadLine returning null) both leave the
                // loop and reach EngineLoop.Quit.
                if (line == "quit") break;
                // For example, "press 5" with no y throws IndexOutOfRangeException, and "wait x"
                // throws FormatException. Only the message is printed and the loop goes on.
                try { Run(line); }
                catch (Exception e) { Console.WriteLine("[player] " + e.Message); }
            }
            EngineLoop.Quit();
        }

        static void Run(string line)
        {
            // Empty entries are dropped, so "tap   a/b" gives ["tap", "a/b"]. A path therefore
            // cannot contain a space.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "tap":
                    // Presses at the centre of the object's collider and releases there, with a
                    // Step after each, so the press and the release fall in separate steps.
                    Vector3 at = PointOf(Require(words[1]));
                    EngineLoop.Press(at.x, at.y);
                    EngineLoop.Step();
                    EngineLoop.Release();
                    EngineLoop.Step();
                    break;
                case "press":
                    EngineLoop.Press(Number(words[1]), Number(words[2]));
                    EngineLoop.Step();
                    break;
                case "move":
                    EngineLoop.Move(Number(words[1]), Number(words[2]));
                    EngineLoop.Step();
                    break;
                case "release":
                    EngineLoop.Release();
                    EngineLoop.Step();
                    break;
                case "type":
                    // Takes the text from the trimmed line, not from the split words, so runs of
                    // spaces survive: "type a  b" types "a  b". A typed backslash followed by b
                    // becomes a backspace character. A bare "type" throws in Substring, and the
                    // loop in Main catches it.
                    EngineLoop.Type(line.Substring(5).Replace("\\b", "\b"));
                    EngineLoop.Step();
                    EngineLoop.Step();
                    break;
                case "wait":
                    // Unlike the other input commands, wait makes no extra Step call.
                    EngineLoop.Run(Number(words[1]));
                    break;
                case "send":
                    GameObject target = Require(words[1]);
                    // A fourth word is passed as the single string argument and asks for a
                    // one-argument receiver; otherwise the message is sent with null and a
                    // zero-argument receiver is checked. If no public receiver is found, an error
                    // is logged and nothing is sent. Step runs in both cases.
                    if (EngineLoop.ReceivesPublicly(target, words[2], words.Length > 3 ? 1 : 0)) target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                    else Debug.LogError("SendMessage " + words[2] + " has no public receiver on " + target.name);
                    EngineLoop.Step();
                    break;
                case "show":
                    // With no path, every root object is described.
                    Console.Write(words.Length > 1 ? Describe(Require(words[1]), 0) : Describe(null, 0));
                    break;
                default:
                    Console.WriteLine(HELP);
                    break;
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so "1.5" works in any locale while "1,5" throws.
        /// </summary>
        static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        /// <summary>
        /// GameObject.Find only finds active objects, so inactive ones such as the hidden footer
        /// buttons fail here with an ArgumentException naming the path.
        /// </summary>
        static GameObject Require(string path) =>
            GameObject.Find(path) ?? throw new ArgumentException("no active object at " + path);

        /// <summary>The middle of the object's collider, or its position.</summary>
        public static Vector3 PointOf(GameObject go)
        {
            // The box bounds are in world space and include the offset. A tree collider with
            // offset (0, 50) at world (0, 2000) gives a point of (0, 2050).
            BoxCollider2D box = go.GetComponent<BoxCollider2D>();
            return box != null ? box.bounds.center : go.transform.position;
        }

        /// <summary>The object tree from go (or every root): active, position, sprite, text, animation.</summary>
        public static string Describe(GameObject go, int depth)
        {
            StringBuilder text = new StringBuilder();
            // A null object means the whole scene: each root is described at depth 0.
            if (go == null)
            {
                foreach (GameObject root in EngineLoop.Roots()) text.Append(Describe(root, 0));
                return text.ToString();
            }
            // Indents by two spaces for each level of depth.
            text.Append(new string(' ', depth * 2)).Append(go.name);
            // For an inactive object only its name and "(inactive)" are printed, and none of its
            // children are listed.
            if (!go.activeSelf) return text.Append(" (inactive)\n").ToString();
            text.Append(" ").Append(go.transform.position);
            tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
            if (sprite != null)
                text.Append(" sprite=").Append(sprite.CurrentSprite.name).Append(sprite.color.a < 1 ? " alpha=" + sprite.color.a.ToString("0.##") : "")
                    .Append(sprite.renderer.enabled ? "" : " hidden");
            SB_TextField field = go.GetComponent<SB_TextField>();
            if (field != null) text.Append(" text=\"").Append(field.text).Append("\"");
            Animator animator = go.GetComponent<Animator>();
            if (animator != null && animator.stateName != null) text.Append(" anim=").Append(animator.stateName);
            tk2dSpriteAnimator clips = go.GetComponent<tk2dSpriteAnimator>();
            // The clip is listed only while it is actually playing, not just when it is set as
            // current.
            if (clips != null && clips.CurrentClip != null && clips.IsPlaying(clips.CurrentClip.name)) text.Append(" clip=").Append(clips.CurrentClip.name);
            text.Append("\n");
            // Children follow their parent, one level deeper.
            for (int i = 0; i < go.transform.childCount; i++) text.Append(Describe(go.transform.GetChild(i).gameObject, depth + 1));
            return text.ToString();
        }
    }
}
