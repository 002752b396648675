using System.Collections.Generic;
using SYVILIO.Combat;
using UnityEngine;

namespace SYVILIO.Console
{
    public class WinDevCmd : IDevCmd
    {
        public string name { get { return "win"; } }
        public void Execute(List<string> args)
        {
            CombatEncounterModel combat = Object.FindObjectOfType<CombatEncounterModel>();
            if (combat == null)
            {
                DevConsole.Instance.OutputError("Not in combat!");
                return;
            }

            // Anything whose faction is not exactly "player" dies, neutrals included.
            foreach (var unit in combat.map.units)
            {
                if (unit.unit.faction != "player")
                {
                    // 9999 is meant to exceed any unit's health in one hit.
                    unit.unit.actor.health.DealDebugDamage(9999f, null);
                }
            }

            DevConsole.Instance.Output("Killed all non-player enemies");
        }
    }
}
