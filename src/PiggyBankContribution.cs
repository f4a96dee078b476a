/*
 * One piggy bank contribution tier: a cutoff and a fractional percentage.
 */
using UnityEngine;

public class PiggyBankContribution
{
	public double Cutoff;
    public double Percentage;
    
    public PiggyBankContribution()
    {
    }
}
