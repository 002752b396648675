/*
 * Chooses the display model for a unit: the special unit's model when its id resolves, otherwise
 * the primary job's model, otherwise null.
 */
using SYVILIO.Shared;
using UnityEngine;

namespace SYVILIO.Meta
{
    public static class UnitUtility
    {
        public static UnitDisplay GetUnitDisplayForUnit(Unit unit)
        {
            // An empty id skips the database lookup, and an unmapped id also gives no entry, so
            // both cases fall through to the next choice.
            Job job = string.IsNullOrEmpty(unit.primaryJobId)
                ? null
                : SYVILIODatabase.GetJob(unit.primaryJobId);
                
            SpecialUnit specialUnit =
                string.IsNullOrEmpty(unit.specialUnit)
                ? null
                : SYVILIODatabase.GetSpecialUnit(unit.specialUnit);

            if (specialUnit != null)
            {
                return specialUnit.model;
            }
            else if (job != null)
            {
                return job.model;
            }
            else
            {
                return null;
            }
        }
    }
}
