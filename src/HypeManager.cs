/*
 * Decides after a spin whether to attach a randomly chosen hype effect, and builds that effect.
 * Both CreateHypeForSpinResults overloads first check CanHype. RollForHype then picks a type from
 * the spin's chance map using one random draw. A type-to-class table turns the chosen type into an
 * instance by reflection. The ISlotMachine overload uses HypeMap and throws on an unmapped type,
 * while the SimpleMachineView overload uses SimpleHypeMap and returns null instead. The random
 * generator is static, so all instances share it.
 */
using System;
using System.Collections.Generic;
using Engine;

public class HypeManager
{
  /// <summary>
  /// Maps each hype type to its effect class for full machines. CreateInstance is called with no
  /// arguments and the result is cast to HypeEffect, so every class listed here needs a
  /// parameterless constructor and must derive from HypeEffect.
  /// </summary>
  private static Dictionary<HypeType, Type> HypeMap = new Dictionary<HypeType, Type>()   {
    { 
      HypeType.RESPIN_PICK,
      typeof(RespinSingleHype) 
    }
    ,
    { 
      HypeType.RESPIN_ALL,
      typeof(RespinAllHype) 
    }
    ,
    { 
      HypeType.SUPER_SPIN,
      typeof(SuperSpinHype) 
    }
    ,
    { 
      HypeType.SLOW_TEASE,
      typeof(SlowTeaseHype) 
    }
  }
  ;
  /// <summary>
  /// Maps hype types to the lighter effects used with SimpleMachineView. ANTICIPATION appears only
  /// in this table and the RESPIN types appear only in HypeMap, so the same roll can succeed on one
  /// kind of machine and give nothing on the other.
  /// </summary>
  private static Dictionary<HypeType, Type> SimpleHypeMap = new Dictionary<HypeType, Type>()   {
    { 
      HypeType.SLOW_TEASE,
      typeof(SimpleSlowTeaseHype) 
    }
    ,
    { 
      HypeType.SUPER_SPIN,
      typeof(SimpleSuperSpin) 
    }
    ,
    { 
      HypeType.ANTICIPATION,
      typeof(SimpleSuperAnticipation) 
    }
  }
  ;
  private static Random Rand = new Random();

  public HypeManager()
	{
		return;
	}

	public HypeEffect CreateHypeForSpinResults(SpinResult spinResult, ISlotMachine slotMachine)
  {
    if (!this.CanHype(spinResult))
    {
      return null;
    }
    HypeType? hypeType = this.RollForHype(spinResult);
    if (hypeType != (HypeType?)null)
    {
      // isHit is true when the spin produced any winnings at all.
      return this.CreateHypeInstance(hypeType.Value, slotMachine, spinResult.Winnings.Count > 0, spinResult);
    }
    return null;
  }

	public SimpleHypeEffect CreateHypeForSpinResults(SpinResult spinResult, SimpleMachineView machineView)
  {
    if (!this.CanHype(spinResult))
    {
      return null;
    }
    HypeType? hypeType = this.RollForHype(spinResult);
    // A rolled type that has no entry in SimpleHypeMap gives null rather than an error.
    if (hypeType != (HypeType?)null && SimpleHypeMap.ContainsKey(hypeType.Value))
    {
      SimpleHypeEffect simpleHypeEffect = (SimpleHypeEffect)Activator.CreateInstance(SimpleHypeMap[hypeType.Value]);
      simpleHypeEffect.View = machineView;
      simpleHypeEffect.Type = hypeType.Value;
      simpleHypeEffect.Result = spinResult;
      return simpleHypeEffect;
    }
    return null;
	}

	private bool CanHype(SpinResult spinResult)
	{
		HypeHint hypeHint = spinResult.HypeHint;
		if (hypeHint == null || hypeHint.ChanceMap == null)
		{
			return false;
		}
		// An experiment value of 0 turns hype off for this user, even when the spin carries a
		// chance map.
		if (UserManager.Instance.GetExperiment("Hype") == 0)
		{
			return false;
		}
		return true;
	}

  private HypeType? RollForHype(SpinResult spinResult)
  {
    HypeHint hypeHint = spinResult.HypeHint;
    double randomNum = Rand.NextDouble();
    double currentProbability = 0.0;
    // Makes a single draw in [0,1) and walks the types in AllTypes order, adding each chance
    // present in the map to a running total; the first type whose total exceeds the draw wins. For
    // example, with SLOW_TEASE 0.1 listed before SUPER_SPIN 0.2, a draw of 0.25 misses 0.1 and
    // hits 0.3, so SUPER_SPIN is chosen. When the chances add up to less than 1, the leftover
    // range returns null.
    foreach (HypeType singleType in HypeTypeHelper.AllTypes())
    {
      if (hypeHint.ChanceMap.ContainsKey(singleType))
      {
        double probability = hypeHint.ChanceMap[singleType];
        if (randomNum < probability + currentProbability)
        {
          return singleType;
        }
        currentProbability += probability;
      }
    }
    return null;
  }

  private HypeEffect CreateHypeInstance(HypeType hypeType, ISlotMachine slotMachine, bool isHit, SpinResult spinResult)
  {
    if (!HypeMap.ContainsKey(hypeType))
    {
      // Any type the chance map can produce for a full machine must have an entry in HypeMap, or
      // the spin throws here.
      throw new Exception(string.Format("Could not find hype type {0} inside HypeManager's HypeMap. This makes sure the hype behavior is defined", hypeType));
    }
    HypeEffect hypeEffectInstance = (HypeEffect)Activator.CreateInstance(HypeMap[hypeType]);
    hypeEffectInstance.Type = hypeType;
    hypeEffectInstance.Machine = slotMachine;
    hypeEffectInstance.SlotConfig = slotMachine.Config;
    hypeEffectInstance.IsHit = isHit;
    hypeEffectInstance.Result = spinResult;
    return hypeEffectInstance;
  }

}
