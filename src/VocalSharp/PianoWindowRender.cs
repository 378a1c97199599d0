using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 钢琴窗音符绘制: one rect a note of the edit track, children of PianoInterface, kept and
    /// hidden when not needed.
    /// </summary>
    public class PianoWindowRender : MonoBehaviour
    {
        public VSEditor VSEditor;
        /// <summary>
        /// 音符界面, each with a NoteSelf; the hidden ones are spare
        /// </summary>
        public List<RectTransform> Notes = new List<RectTransform>();
        private readonly List<RectTransform> previews = new List<RectTransform>();
        /// <summary>
        /// 绘制音符, and sizes the piano to the curves' ticks and the 128 pitches.
        /// </summary>
        public void DrawNotes()
        {
            VSEditor.PianoInterface.sizeDelta = new Vector2(VSEditor.Pos2PianoX(VSEditor.Duration), 128 * VSEditor.PianoKeyHeight);
            List<Note> notes = VSEditor.EditTrack.Notes;
            for (int i = 0; i < Math.Max(notes.Count, Notes.Count); i++)
            {
                if (i == Notes.Count)
                {
                    RectTransform rect = NewRect("Note");
                    rect.gameObject.AddComponent<NoteSelf>().Back = rect.gameObject.AddComponent<Image>();
                    Notes.Add(rect);
                }
                Notes[i].gameObject.SetActive(i < notes.Count);
                if (i >= notes.Count) continue;
                Place(Notes[i], notes[i].pos, notes[i].duration, notes[i].pitch);
                NoteSelf noteSelf = Notes[i].GetComponent<NoteSelf>();
                noteSelf.Note = notes[i];
                noteSelf.Back.color = notes[i].isSelected ? VSEditor.EditTrack.Singer.SelectedColor : VSEditor.EditTrack.Singer.Color;
            }
        }
        /// <summary>
        /// 绘制移动中的音符 from PianoWindow.PreviewNotes; nothing when it is empty.
        /// </summary>
        public void DrawPreviewNotes()
        {
            List<NoteView> notes = VSEditor.PianoWindow.PreviewNotes;
            for (int i = 0; i < Math.Max(notes.Count, previews.Count); i++)
            {
                if (i == previews.Count)
                {
                    RectTransform rect = NewRect("PreviewNote");
                    rect.gameObject.AddComponent<Image>().color = VSEditor.EditTrack.Singer.SelectedColor;
                    previews.Add(rect);
                }
                previews[i].gameObject.SetActive(i < notes.Count);
                if (i < notes.Count) Place(previews[i], notes[i].pos, notes[i].duration, notes[i].pitch);
            }
        }
        private void Place(RectTransform rect, int pos, int duration, Pitch pitch)
        {
            rect.anchoredPosition = new Vector2(VSEditor.Pos2PianoX(pos), (int)pitch * VSEditor.PianoKeyHeight);
            rect.sizeDelta = new Vector2(VSEditor.Pos2PianoX(duration), VSEditor.PianoKeyHeight);
        }
        private RectTransform NewRect(string name)
        {
            RectTransform rect = (RectTransform)new GameObject(name).transform;
            rect.SetParent(VSEditor.PianoInterface);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = Vector2.zero;
            return rect;
        }
    }
}
