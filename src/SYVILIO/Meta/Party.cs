/*
 * Serializable holder for a party's units and its inventory stacks, both starting as empty lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Meta
{
    [System.Serializable]
    public class Party
    {
        public List<Unit> units = new List<Unit>();
        public List<ItemStack> inventory = new List<ItemStack>();
    }
}
