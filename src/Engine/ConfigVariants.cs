using System.Collections.Generic;

namespace Engine
{
    // The variants of one part of a machine config (one per machine experiment variant); SetVariant picks the one in use.
    public class ConfigVariants<T> : List<T>
    {
        public int Variant { get; private set; }

        public T Current
        {
            get { return Count == 0 ? default(T) : this[Variant % Count]; }
        }

        public void SetVariant(int variant)
        {
            Variant = variant < 0 ? 0 : variant;
        }
    }
}
