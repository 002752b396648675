/*
 * Builds the end-turn action, which is always usable, takes no arguments and creates an instance
 * with no target.
 */
using System;
using System.Collections.Generic;
using SYVILIO.Meta;

namespace SYVILIO.Combat.Actions
{
	[Serializable]
	public class UnitEndTurnActionObject : UnitActionObject
	{
		public override UnitAction Create(Ability ability, CombatUnit executor)
		{
			return new UnitEndTurnAction(ability, executor);
		}
	}
	public class UnitEndTurnAction : UnitAction
	{
		public override int speed => 0;
		public override bool canBeUsed => true;
		public override List<UnitActionArgument> arguments { get => _arguments; }
		public List<UnitActionArgument> _arguments = new();

		public UnitEndTurnAction(Ability ability, CombatUnit executor) : base(ability, executor)
		{

		}

		public override UnitActionInstance Create(CombatEncounterModel combatEncounterModel, List<UnitActionParameter> parameters)
		{
			// The argument list is empty, so validation passes for any parameters, even null,
			// because the loop never reads them.
			_ = UnitActionUtility.ValidateParameters(arguments, parameters);
			return new UnitEndTurnActionInstance(this, executor, combatEncounterModel);
		}
	}

	
}
