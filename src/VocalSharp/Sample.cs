using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VocalSharp
{
    /// <summary>
    /// 样本标签 at a long mark: a click opens the sample list for its transition.
    /// </summary>
    public class Sample : MonoBehaviour, IPointerClickHandler
    {
        public VSEditor VSEditor;
        public CURMove Connect;
        /// <summary>
        /// 手动输入的音符, or "-" when there is none
        /// </summary>
        public Text SymbolText;
        public void OnPointerClick(PointerEventData eventData)
        {
            PianoWindow pianoWindow = VSEditor.PianoWindow;
            pianoWindow.EditSample = this;
            List<string> samples = VSEditor.EditTrack.Singer.samples;
            pianoWindow.isSampleUser = false;
            pianoWindow.SampleChoose.options = samples.ConvertAll(sample => new Dropdown.OptionData(sample));
            pianoWindow.SampleChoose.value = Math.Max(0, samples.IndexOf(Connect.sample));
            pianoWindow.isSampleUser = true;
            pianoWindow.SampleList.gameObject.SetActive(true);
            pianoWindow.SymbolInput.text = SymbolText.text == "-" ? "" : SymbolText.text;
            pianoWindow.SymbolInput.gameObject.SetActive(true);
        }
    }
}
