/*
 * Makes one UI list entry expose the text of its own Text component as a string. When the entry is
 * selected, it forwards that text to the shared AssetLoaderWindow instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TriLib.Samples
{
    /// <summary>
    /// Animation text item.
    /// </summary>
    public class AnimationText : MonoBehaviour, ISelectHandler
    {
        /// <summary>
        /// Gets or sets the animation Text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            // Looks up the Text component on every get and set, so the GameObject must carry one.
            get => GetComponent<Text>().text;
            set => GetComponent<Text>().text = value;
        }

        /// <summary>
        /// Handles the Select event.
        /// </summary>
        /// <param name="eventData">Pointer data for Select event.</param>
        public void OnSelect(BaseEventData eventData)
        {
           // Passes the label currently shown, read through Text at selection time.
           AssetLoaderWindow.Instance.HandleEvent(Text);
        }
    }
}
