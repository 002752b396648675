/*
 * Defines the shared shape of combat unit actions in three layers. A serializable object takes an
 * ability and an executor and builds a UnitAction. The UnitAction reports whether it can be used
 * and which arguments it needs. A UnitActionInstance is then built from that action with concrete
 * parameters; it runs and can be undone. Arguments tell a caller what to choose and supply range
 * callbacks, parameters carry the chosen values, and UnitActionUtility.ValidateParameters matches
 * the two lists by position and type.
 */
using System;
using System.Collections.Generic;
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace SYVILIO.Combat.Actions
{
	public class UnitActionArgument
	{
		public enum Type
		{
			TargetRadius
		}

		/// <summary>
		/// Each action fills these in. The first callback writes the tiles the executor may pick,
		/// and the second writes the tiles affected around a chosen target; both write into a set
		/// the caller supplies.
		/// </summary>
		public class TargetRadius
		{
			public Action<Map, HashSet<Vector2Int>> GetRangeAroundUnit;
			public Action<Map, Vector2Int, HashSet<Vector2Int>> GetRangeAroundTarget;
		}

		public Type type;
		public TargetRadius targetRadius;
	}

	public class UnitActionParameter
	{
		public UnitActionArgument.Type type;

		public class TargetRadius
		{
			public Vector2Int target;
		}

		public TargetRadius targetRadius;
	}

	[Serializable]
	public abstract class UnitActionObject
	{
		public abstract UnitAction Create(Ability ability, CombatUnit executor);
	}

	[Serializable]
	public abstract class UnitActionObject<ActionType, DataType> : UnitActionObject where ActionType : UnitAction<DataType> where DataType : new()
	{
		/// <summary>
		/// The DataType : new() constraint lets this field start with a default instance, which
		/// concrete objects hand to the action they create.
		/// </summary>
		[SerializeField] protected DataType data = new();
	}

	public abstract class UnitAction
	{
		public abstract int speed { get; }
		public abstract bool canBeUsed { get; }
		public Ability ability { get; protected set; }
		public CombatUnit executor { get; protected set; }

		public abstract List<UnitActionArgument> arguments { get; }

		public UnitAction(Ability ability, CombatUnit executor)
		{
			this.ability = ability;
			this.executor = executor;
		}

		public abstract UnitActionInstance Create(CombatEncounterModel combatEncounterModel, List<UnitActionParameter> parameters = null);
	}

	public abstract class UnitAction<DataType> : UnitAction
	{
		public DataType data { get; protected set; }

		public UnitAction(Ability ability, DataType data, CombatUnit executor)
			: base(ability, executor)
        {
			this.data = data;
        }
	}

	public static class UnitActionUtility
	{
		/// <summary>
		/// Parameters are matched to arguments by index, and any parameters past the argument count
		/// go unchecked. Example: one TargetRadius argument with an empty parameter list logs
		/// "Missing parameter 0" and returns false.
		/// </summary>
		public static bool ValidateParameters(List<UnitActionArgument> arguments, List<UnitActionParameter> parameters)
		{
			if (arguments == null)
			{
				return parameters == null || parameters.Count == 0;
			}

			for (int i = 0; i < arguments.Count; i++)
			{
				if (parameters.Count <= i)
				{
					Debug.LogWarning($"Missing parameter {i}");
					return false;
				}

				if (parameters[i].type != arguments[i].type)
				{
					Debug.LogWarning($"Type of parameter {i} is {parameters[i].type} but should be {arguments[i].type}");
					return false;
				}
			}

			return true;
		}
	}

	public abstract class UnitActionInstance
	{
		public enum State
		{
			None,
			Executing,
			Finished,
			Canceled
		}

		/// <summary>
		/// Starts at None. The actions set it to Executing in Execute, to Finished when their
		/// effects end, and back to None in Undo.
		/// </summary>
		public Reactable<State> state { get; private set; } = new(State.None);
		public UnitActionInstance(UnitAction unitAction, CombatUnit executor, CombatEncounterModel combatEncounterModel)
		{
			this.executor = executor;
			this.combatEncounterModel = combatEncounterModel;
			this.unitAction = unitAction;
		}

		public CombatUnit executor { get; protected set; }
		public CombatEncounterModel combatEncounterModel { get; protected set; }
		public UnitAction unitAction { get; protected set; }

		/// <summary>
		/// Empty by default. An override can do setup ahead of Execute, as the inferno instance
		/// does with its casting pose and facing.
		/// </summary>
		public virtual void ExecutePreDelay() { }
		public abstract void Execute();
		public abstract void Undo();
	}

	public abstract class UnitActionInstance<DataType> : UnitActionInstance
	{
		/// <summary>
		/// Hides the base unitAction with a typed view of the same object, so data can be read
		/// without casting.
		/// </summary>
		public UnitAction<DataType> unitAction { get; protected set; }
		protected DataType data => unitAction.data;

		public UnitActionInstance(UnitAction<DataType> action, CombatUnit executor, CombatEncounterModel combatEncounterModel)
			: base(action, executor, combatEncounterModel) 
		{
			this.unitAction = action;
		}
	}
}
