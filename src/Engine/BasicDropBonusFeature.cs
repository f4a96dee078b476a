namespace Engine
{
    // A bonus feature item dropped or won on a spin, named by its key (its effects are "<Key>_drop_vfx", "<Key>_hit_vfx").
    public class BasicDropBonusFeature
    {
        /// <summary>
        /// Effects are found by this key, so it has to match their names.
        /// </summary>
        public string Key { get; set; }
    }
}
