/*
 * One slice of a spinning wheel: its size, its label and the label's color.
 */
namespace Engine
{
    public class SpinningWheelSlice
    {
        public double SliceSize { get; set; }
        public string Text { get; set; }
        public string TextColor { get; set; }

        /// <summary>
        /// Returns Text unchanged; subclasses can override it to build the label.
        /// </summary>
        public virtual string GetText()
        {
            return Text;
        }
    }
}
