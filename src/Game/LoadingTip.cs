/*
 * Holds one loading-screen tip as an entry in the loading-tips string table; Text returns its
 * resolved string.
 */
namespace Game
{
    using System;

    [Serializable]
    public class LoadingTip
    {
        public DatabaseString Tip = new DatabaseString(StringTableType.LoadingTips);

        public string Text =>
            this.Tip.ToString();
    }
}
