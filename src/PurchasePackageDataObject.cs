/*
 * Turns one package entry from a string-keyed config dictionary into a name, platform id, price,
 * modifier and a list of module data objects, which PurchasePackageFactory later converts into
 * package modules. The constructor reads the common fields, then branches on the entry's type. A
 * "module" entry is handed to ParseModularConfig, which builds one data object per listed module.
 * Every other type takes the fixed path, which adds a single "Credits" currency object plus
 * optional piggy bank and resource objects. All properties are set only while the constructor
 * runs.
 */
using System;
using System.Collections.Generic;
using Engine;

public class PurchasePackageDataObject
{
    public PurchasePackageDataObject(IDictionary<string, object> config)
    {
        Name = config["Name"] as string;
        // A platform id without the app prefix gets it joined with an underscore, so "gems_small"
        // becomes APP_PREFIX + "_gems_small". An id that already starts with the prefix is kept as
        // is, even without an underscore after it.
        var platformId = config["PlatformId"] as string;
        if (!platformId.StartsWith(PlatformConstants.APP_PREFIX))
        {
            PlatformId = PlatformConstants.APP_PREFIX + "_" + platformId;
        }
        else
        {
            PlatformId = platformId;
        }
        
        // Price is an integer that PurchaseUtils treats as hundredths of a dollar, so 499 means
        // 4.99.
        Price = Convert.ToInt32(config["Price"]);
        // The list is created before the type switch so that the modular path, which returns
        // early, can add to it.
        Modules = new List<IModuleDataObject>();

        var typeString = config["Type"] as string;
        if (typeString != null)
        {
            // Matching is case-insensitive here, so "Credit" and "CREDIT" both hit the first case.
            // "credit" and "resource" both give no modifier and take the same path afterwards.
            switch (typeString.ToLower())
            {
                case "credit":
                    Modifier = PurchasePackage.PackageModifier.None;
                    break;
                case "sale":
                    Modifier = PurchasePackage.PackageModifier.Sale;
                    break;
                case "specialoffer":
                    Modifier = PurchasePackage.PackageModifier.SpecialOffer;
                    break;
                case "resource":
                    Modifier = PurchasePackage.PackageModifier.None;
                    break;
                case "module":
                    ParseModularConfig(config);
                    return; //Don't execute rest of constructor.
                // An unrecognized type here, or a missing one in the else branch below, is only
                // logged. Construction then continues on the fixed path with whatever value
                // Modifier already holds.
                default:
                    UnityEngine.Debug.LogError("Unrecognized purchase package type: " + typeString);
                    break;
            }
        }
        else
        {
            UnityEngine.Debug.LogError("Package " + Name + " does not contain a type specifier!");
        }



        // The fixed path grants "Credits" only. A plain package scales with the buyer's VIP tier.
        // Sale and special-offer objects are created with IncludeVIP false, so VIP only enters a
        // sale grant when the active sale adds to VIP.
        ICurrencyDataObject currencyData;
        switch (Modifier)
        {
                case PurchasePackage.PackageModifier.None:
                    currencyData = new ScalingCurrencyDataObject() { Currency = "Credits", IncludeVIP = true };
                break;
                case PurchasePackage.PackageModifier.Sale:
                    currencyData = new SaleCurrencyDataObject() { Currency = "Credits", IncludeVIP = false };
                break;
                case PurchasePackage.PackageModifier.SpecialOffer:
                    currencyData = new SpecialOfferCurrencyDataObject() { Currency = "Credits", IncludeVIP = false };
                break;
                // Any other modifier value has no currency object and throws.
                default:
                    throw new ArgumentOutOfRangeException();
        }

        // A missing scale factor means 0, which is the unscaled credits-per-dollar rate.
        currencyData.BaseScaleFactor = config.ContainsKey("BaseScaleFactor") ? Convert.ToSingle(config["BaseScaleFactor"]) : 0f;
        Modules.Add(currencyData);

        // The piggy bank is added only when the key exists and its value converts to true.
        if (config.ContainsKey("IncludePiggyBank") && Convert.ToBoolean(config["IncludePiggyBank"]))
        {
            Modules.Add(new PiggyBankDataObject());
        }

        // Each ResourceGrant entry must be a dictionary with Name and Count, and entries of any
        // other type are skipped. The resource object is added only when at least one entry
        // survives, so an empty list adds nothing.
        if(config.ContainsKey("ResourceGrant"))
        {
            List<Resource> resources = new List<Resource>();
            var resourceList = config["ResourceGrant"] as List<object>;
            foreach (var r in resourceList)
            {
                var resourceValues = r as Dictionary<string, object>;
                if (resourceValues == null)
                {
                    continue;
                }

                Resource resource = new Resource()
                {
                    Name = resourceValues["Name"] as string,
                    Count = Convert.ToInt64(resourceValues["Count"])
                };
                resources.Add(resource);
            }
            if (resources.Count > 0)
            {
                Modules.Add(new ResourceDataObject() { Resources = resources });
            }
        }
    }


    /// <summary>
    /// The factory uses Modifier to decide how the original price is derived. On the modular path,
    /// the last Sale or SpecialOffer entry read sets it.
    /// </summary>
    public PurchasePackage.PackageModifier Modifier { get; private set; }
    public string Name { get; private set; }
    public string PlatformId { get; private set; }
    public int Price { get; private set; }
    public List<IModuleDataObject> Modules { get; private set; }

    /// <summary>
    /// Builds Modules from the "Modules" list of a "module" package. A missing key, or a value that
    /// is not a List&lt;object&gt;, leaves Modules empty. Entries that are not dictionaries or lack
    /// "Type" are skipped. Type strings are compared case-sensitively, so "currency" or any
    /// unlisted name is ignored without a log.
    /// </summary>
    private void ParseModularConfig(IDictionary<string, object> config)
    {
        var moduleList = config.ContainsKey("Modules") ? config["Modules"] as List<object> : null;

        if (moduleList == null)
        {
            return;
        }

        foreach (var m in moduleList)
        {
            var moduleEntry = m as Dictionary<string, object>;
            if (moduleEntry == null || !moduleEntry.ContainsKey("Type"))
            {
                continue;
            }

            // The cases share these locals but assign them afresh in each case, so no value
            // carries over from one module entry to the next.
            string currencyType;
            bool addVIP;
            float scaleFactor, discountOverride, amount;
            switch (moduleEntry["Type"] as string)
            {
                case "Currency":
                    currencyType = moduleEntry["Currency"] as string;
                    scaleFactor = moduleEntry.ContainsKey("BaseScaleFactor")
                        ? Convert.ToSingle(moduleEntry["BaseScaleFactor"])
                        : 0f;
                    // Plain currency modules include VIP scaling unless IncludeVIP is present and
                    // false. The other currency kinds below default to no VIP.
                    addVIP = !moduleEntry.ContainsKey("IncludeVIP") ||
                             Convert.ToBoolean(moduleEntry["IncludeVIP"]);

                    Modules.Add(new ScalingCurrencyDataObject
                    {
                        Currency = currencyType,
                        BaseScaleFactor = scaleFactor,
                        IncludeVIP = addVIP
                    });
                    break;

                case "Sale":
                    // Setting the package modifier here makes the factory derive an original price
                    // from the active sale. With several Sale or SpecialOffer entries, the last
                    // one wins.
                    Modifier = PurchasePackage.PackageModifier.Sale;
                    currencyType = moduleEntry["Currency"] as string;
                    scaleFactor = moduleEntry.ContainsKey("BaseScaleFactor")
                        ? Convert.ToSingle(moduleEntry["BaseScaleFactor"])
                        : 0f;
                    addVIP = moduleEntry.ContainsKey("IncludeVIP") &&
                             Convert.ToBoolean(moduleEntry["IncludeVIP"]);
                    discountOverride = moduleEntry.ContainsKey("DiscountOverride")
                        ? Convert.ToSingle(moduleEntry["DiscountOverride"])
                        : 0f;

                    Modules.Add(new SaleCurrencyDataObject
                    {
                        Currency = currencyType,
                        BaseScaleFactor = scaleFactor,
                        IncludeVIP = addVIP,
                        DiscountOverride = discountOverride
                    });
                    break;

                case "SpecialOffer":
                    Modifier = PurchasePackage.PackageModifier.SpecialOffer;
                    currencyType = moduleEntry["Currency"] as string;
                    scaleFactor = moduleEntry.ContainsKey("BaseScaleFactor")
                        ? Convert.ToSingle(moduleEntry["BaseScaleFactor"])
                        : 0f;
                    addVIP = moduleEntry.ContainsKey("IncludeVIP") &&
                             Convert.ToBoolean(moduleEntry["IncludeVIP"]);
                    discountOverride = moduleEntry.ContainsKey("DiscountOverride")
                        ? Convert.ToSingle(moduleEntry["DiscountOverride"])
                        : 0f;

                    Modules.Add(new SpecialOfferCurrencyDataObject
                    {
                        Currency = currencyType,
                        BaseScaleFactor = scaleFactor,
                        IncludeVIP = addVIP,
                        DiscountOverride = discountOverride
                    });
                    break;

                case "FixedCurrency":
                    currencyType = moduleEntry["Currency"] as string;
                    // A fixed grant gives Amount as is, with no price scaling, and 0 when the key
                    // is absent.
                    amount = moduleEntry.ContainsKey("Amount")
                        ? Convert.ToSingle(moduleEntry["Amount"])
                        : 0f;
                    addVIP = moduleEntry.ContainsKey("IncludeVIP") &&
                             Convert.ToBoolean(moduleEntry["IncludeVIP"]);

                    Modules.Add(new FixedCurrencyDataObject
                    {
                        Currency = currencyType,
                        Amount = amount,
                        IncludeVIP = addVIP
                    });
                    break;

                // Parsed the same way as the fixed path's ResourceGrant, but the list comes from
                // the entry's "Resources" key.
                case "Resource":
                    List<Resource> resources = new List<Resource>();
                    var resourceList = moduleEntry["Resources"] as List<object>;
                    foreach (var r in resourceList)
                    {
                        var resourceValues = r as Dictionary<string, object>;
                        if (resourceValues == null)
                        {
                            continue;
                        }

                        Resource resource = new Resource()
                        {
                            Name = resourceValues["Name"] as string,
                            Count = Convert.ToInt64(resourceValues["Count"])
                        };
                        resources.Add(resource);
                    }
                    if (resources.Count > 0)
                    {
                        Modules.Add(new ResourceDataObject() { Resources = resources });
                    }
                    break;

                case "PiggyBank":
                    Modules.Add(new PiggyBankDataObject());
                    break;

                case "Scratcher":
                    // Quantity has no default here, so the entry must carry it.
                    Modules.Add(new ScratcherDataObject {Quantity = Convert.ToInt32(moduleEntry["Quantity"])});
                    break;

                case "VIPPoints":
                    amount = moduleEntry.ContainsKey("Amount")
                        ? Convert.ToSingle(moduleEntry["Amount"])
                        : 0f;
                    Modules.Add(new VIPPointDataObject {Amount = amount});
                    break;
            }
        }
    }
}
