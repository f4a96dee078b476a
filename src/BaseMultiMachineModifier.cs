/*
 * Holds the machine names a modifier applies to, with AllMachines set when any entry is "all" in
 * any letter case. An optional sub-machine list decides whether the modifier applies on a primary
 * machine or a free-spin one. GameEventManager checks AllMachines or Machines.Contains first, then
 * IsSubMachineValid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseMultiMachineModifier : Modifier
{
    public BaseMultiMachineModifier(List<object> machines)
    {
        this.Machines = new List<string>();
        this.AllMachines = false;
        foreach (object obj in machines)
        {
            string text = obj as string;
            this.Machines.Add(text);
            if (text.ToLower() == "all")
            {
                this.AllMachines = true;
            }
        }
    }

    public void SetSubMachines(List<object> subMachines)
    {
        this.SubMachines = new List<string>();
        foreach (object value in subMachines)
        {
            string item = value as string;
            SubMachines.Add(item);
        }
    }

    public bool IsSubMachineValid(bool isPrimaryMachine)
    {
        // Example: with no sub-machine list a primary machine qualifies and a free-spin one does
        // not; with "Freespin" listed, only non-primary machines qualify; with "Base", only
        // primary ones.
        if (this.SubMachines == null || SubMachines.Count == 0)
        {
            if (isPrimaryMachine)
            {
                return true;
            }
        }

        if (isPrimaryMachine && SubMachines != null && SubMachines.Contains("Base"))
        {
            return true;
        }

        if (!isPrimaryMachine && SubMachines != null && SubMachines.Contains("Freespin"))
        {
            return true;
        }

        return false;
    }

    public List<string> Machines;

    public List<string> SubMachines;

    public bool AllMachines;
}
