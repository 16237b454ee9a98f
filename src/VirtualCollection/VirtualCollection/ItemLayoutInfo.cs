namespace VirtualCollection.VirtualCollection
{
    /// <summary>
    /// Class that describes how the current items are laid out on the screen
    /// </summary>
    public class ItemLayoutInfo
    {     

        /// <summary>
        /// Holds the first realized item's index and screen position, plus the last realized index.
        /// </summary>
        public int FirstRealizedItemIndex;
        public double FirstRealizedLineTop;
        public double FirstRealizedItemLeft;
        public int LastRealizedItemIndex;
    }
}
