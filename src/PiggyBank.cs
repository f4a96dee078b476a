/*
 * Builds piggy bank definitions from admin-provided dictionaries. ParsePiggyBanks walks a list of
 * entries and hands each one to the constructor, which reads the name, image name, purchase limit
 * and a list of contribution tiers.
 */
using System.Collections.Generic;
using System.Linq;

public class PiggyBank
{
    public string Name { get; private set; }
    public string ImgName { get; private set; }
    public int PurchaseLimit { get; private set; }
    public List<PiggyBankContribution> PiggyBankContributions { get; private set; }

    public PiggyBank(Dictionary<string, object> value)
    {
        Name = value["Name"] as string;
        ImgName = value["ImgName"] as string;
        PurchaseLimit = System.Convert.ToInt32(value["PurchaseLimit"]);

        PiggyBankContributions = new List<PiggyBankContribution>();
        var contribution = value["Contribution"] as List<object>;

        // Each element is cast to a dictionary, so an element of another type throws
        // InvalidCastException.
        foreach (Dictionary<string, object> obj in contribution)
        {
            // Percentage arrives as a whole percent and is stored as a fraction, so 5 becomes
            // 0.05; Cutoff is kept as given.
            PiggyBankContribution piggyBankDDNAObject = new PiggyBankContribution
            {
                Cutoff = System.Convert.ToDouble(obj["Cutoff"]),
                Percentage = System.Convert.ToDouble(obj["Percentage"]) / 100.0f
            };
            
            this.PiggyBankContributions.Add(piggyBankDDNAObject);
        }
    }

    /// <summary>
    /// Parses the list of Piggy Banks from the admin
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    public static List<PiggyBank> ParsePiggyBanks(List<object> config)
    {
        List<PiggyBank> piggyBanks = new List<PiggyBank>();
        foreach (object obj in config)
        {
            // A non-dictionary entry becomes null here and then fails at the constructor's first
            // key lookup.
            var dict = obj as Dictionary<string, object>;
            piggyBanks.Add(new PiggyBank(dict));
        }
        return piggyBanks;
    }
}
