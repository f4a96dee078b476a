using System.Collections.Generic;

namespace Engine
{
    // The way that the promos work is they have different modifiers that interact with the user.
    public class Promotion
    {
        public Promotion(Dictionary<string, object> promoConfig, Dictionary<string, object> parentConfig)
        {
            // A config without "Modifiers" gives an empty list, so Modifiers is not null after
            // either constructor.
            List<Modifier> modifiers = promoConfig.ContainsKey("Modifiers") ? Modifier.ParseModifiers(promoConfig["Modifiers"] as List<object>, parentConfig) : new List<Modifier>();
            this.Modifiers = modifiers;
        }

        public Promotion()
        {
            this.Modifiers = new List<Modifier>();
        }
        
        public List<Modifier> Modifiers { get; set; }
    }
}
