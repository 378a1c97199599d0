/*
 * Replays a text script of input events against a freshly built scene and prints a summary of the
 * editor's state. Main builds the scene and hands it to a Player. It feeds each non-blank,
 * non-comment line of standard input to Play, which splits the line into words and calls the
 * matching Player method; each of those methods runs at least one frame. Only after input ends
 * does Describe read the edit track, the wave render's mark lists and the named panels, and print
 * them once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using VocalSharp;

namespace SceneHost
{
    /// <summary>
    /// Builds the scene, plays the input events read from standard input, one a line, and prints
    /// what the screen would show.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The first argument, if any, is the path of the .srdx voicebank to sing with.
        /// </summary>
        public static void Main(string[] args)
        {
            // The Player constructor switches the root on and runs one frame, so the scene is
            // started before the first event.
            Player player = new Player(Scene.Build(args.FirstOrDefault()));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Lines are trimmed first, so an indented "#" still marks a comment.
                if (line.Length > 0 && !line.StartsWith("#")) Play(player, line);
            }
            Console.Write(Describe(player.Scene));
        }

        /// <summary>
        /// One event: move X Y | press BUTTON X Y | release BUTTON X Y | wheel DY |
        /// key NAME down|up | toggle NAME on|off | dropdown NAME INDEX | input NAME TEXT |
        /// click NAME | wait FRAMES. BUTTON is left, right or middle; NAME a key or an object.
        /// </summary>
        public static void Play(Player player, string line)
        {
            // Runs of spaces yield no empty words; a line with too few words throws
            // IndexOutOfRangeException, which nothing here catches.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Invariant culture, so "12.5" parses the same under any locale.
            float F(int i) => float.Parse(w[i], System.Globalization.CultureInfo.InvariantCulture);
            PointerEventData.InputButton B(int i) => Enum.Parse<PointerEventData.InputButton>(w[i], true);
            switch (w[0])
            {
                case "move": player.Move(F(1), F(2)); break;
                case "press": player.PressButton(B(1), F(2), F(3)); break;
                case "release": player.ReleaseButton(B(1), F(2), F(3)); break;
                case "wheel": player.Wheel(F(1)); break;
                // Any word other than "down" releases the key.
                case "key": player.Key(Enum.Parse<KeyCode>(w[1], true), w[2] == "down"); break;
                case "toggle": player.SetToggle(w[1], w[2] == "on"); break;
                case "dropdown": player.SetDropdown(w[1], int.Parse(w[2])); break;
                // The text is every word after the name, rejoined with single spaces: "input
                // LyricInput la  la" gives "la la".
                case "input": player.EndEdit(w[1], string.Join(" ", w.Skip(2))); break;
                case "click": player.Click(w[1]); break;
                case "wait": player.Frame(int.Parse(w[1])); break;
                default: throw new ArgumentException("unknown event: " + line);
            }
        }

        public static string Describe(Scene scene)
        {
            VSEditor editor = scene.Editor;
            NoteTrack track = editor.EditTrack;
            StringBuilder text = new StringBuilder();
            text.AppendLine("notes: " + track.Notes.Count);
            foreach (Note note in track.Notes)
                text.AppendLine($"  pos {note.pos} length {note.duration} pitch {note.pitch} lyric {note.lyric}{(note.isSelected ? " selected" : "")}");
            text.AppendLine("curves, cells that differ from the default:");
            // Each curve is compared with its track default; PIT is compared with zero of its own
            // element type.
            Runs(text, "DYN", track.DYN, track.DefaultDYN);
            Runs(text, "STR", track.STR, track.DefaultSTR);
            Runs(text, "BRI", track.BRI, track.DefaultBRI);
            Runs(text, "VOC", track.VOC, track.DefaultVOC);
            Runs(text, "BRE", track.BRE, track.DefaultBRE);
            Runs(text, "GEN", track.GEN, track.DefaultGEN);
            Runs(text, "GWL", track.GWL, track.DefaultGWL);
            Runs(text, "XSY", track.XSY, track.DefaultXSY);
            Runs(text, "PIT", track.PIT, (short)0);
            // Positions print with at most one decimal, so 12.0 prints as "12"; the points part
            // appears only when CURShorts is non-empty.
            text.AppendLine("marks: " + string.Join(" ", NoteTrackWaveRender.CURLongs.Select(mark => $"{mark.CURType}@{mark.pos:0.#}"))
                + (NoteTrackWaveRender.CURShorts.Count > 0 ? " points: " + string.Join(" ", NoteTrackWaveRender.CURShorts.Select(mark => $"{mark.CURType}@{mark.pos:0.#}")) : ""));
            string[] panels = { "NoteSelfMenu", "LyricInput", "SingerColor", "PianoColor", "NoteSelect", "Anchor", "SampleList", "SymbolInput", "GENEditor", "AllMenu", "DoubleMenu", "LastMenu", "NextMenu", "Panel0", "Panel1" };
            text.AppendLine("open: " + string.Join(" ", panels.Where(name => Scene.Find(name).activeInHierarchy)));
            return text.ToString();
        }

        /// <summary>
        /// Collapses a curve into runs of consecutive non-default cells, written as start-end
        /// (first value..last value). With cells 0,0,5,6,0,7 and default 0, the inner loop carries
        /// i from 2 to 3, the outer increment lands on the default at 4, and the result is "2-3
        /// (5..6), 5-5 (7..7)". A curve with no such cell prints no line.
        /// </summary>
        private static void Runs<T>(StringBuilder text, string name, List<T> cells, T value)
        {
            List<string> runs = new List<string>();
            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i].Equals(value)) continue;
                int start = i;
                while (i + 1 < cells.Count && !cells[i + 1].Equals(value)) i++;
                runs.Add($"{start}-{i} ({cells[start]}..{cells[i]})");
            }
            if (runs.Count > 0) text.AppendLine($"  {name}: {string.Join(", ", runs)}");
        }
    }
}
