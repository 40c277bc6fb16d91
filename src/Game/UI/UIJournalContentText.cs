/*
 * Wraps a TextMeshPro label so journal content can set or clear its text, and gives subclasses
 * rename hooks that do nothing here.
 */
namespace Game.UI
{
    using Onyx;
    using TMPro;

    public class UIJournalContentText : OnyxBehavior
    {
        public TextMeshPro Label;

        public virtual bool CanBeRenamed
        {
            get { return false; }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // A Label assigned in the inspector is kept; otherwise the TextMeshPro on this object
            // is used.
            if (Label == null)
            {
                Label = this.GetComponent<TextMeshPro>();
            }
        }

        public void SetText(string text)
        {
            Label.text = text;
        }

        public virtual void NotifyNameChanged(string newName)
        {
        }

        public void Clear()
        {
            Label.text = string.Empty;
        }
    }
}
