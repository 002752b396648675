using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Combat
{
    /// <summary>
    /// Moves and turns a combat unit. Facing is a unit vector on the ground plane, with grid x as
    /// world x and grid y as world z; turning rotates the unit's display model.
    /// </summary>
    public class CombatUnitMotor : MonoBehaviour
    {
        [Tooltip("World units per second while walking a path.")]
        [SerializeField] private float moveSpeed = 3;

        private CombatUnit combatUnit;
        private CombatEncounterModel combatEncounterModel;

        public Vector2 facing { get; private set; }

        private void Awake()
        {
            combatUnit = GetComponent<CombatUnit>();
            // Starts out as the way the unit was placed facing.
            facing = new Vector2(transform.forward.x, transform.forward.z).normalized;
        }

        /// <summary>
        /// Any length works and diagonals are kept; a zero direction leaves the facing as it is.
        /// </summary>
        public void SetFacing(Vector2Int direction)
        {
            if (direction == Vector2Int.zero)
            {
                return;
            }

            facing = ((Vector2)direction).normalized;
            combatUnit.display.transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(facing.x, facing.y) * Mathf.Rad2Deg, Vector3.up);
        }

        /// <summary>
        /// Snaps to the nearest of the four grid directions. A direction with no ground-plane
        /// length (zero or NaN) is ignored.
        /// </summary>
        public void SetFacingBasedOnWorldDirection(Vector3 worldDirection)
        {
            if (!(worldDirection.x * worldDirection.x + worldDirection.z * worldDirection.z > 0))
            {
                return;
            }

            if (Mathf.Abs(worldDirection.x) >= Mathf.Abs(worldDirection.z))
            {
                SetFacing(new Vector2Int(worldDirection.x > 0 ? 1 : -1, 0));
            }
            else
            {
                SetFacing(new Vector2Int(0, worldDirection.z > 0 ? 1 : -1));
            }
        }

        /// <summary>
        /// Walks the path point by point in the unit's own time, facing each step, then calls
        /// onFinished.
        /// </summary>
        public void Move(List<Vector3> worldPath, Action onFinished)
        {
            StartCoroutine(MoveCoroutine(worldPath, onFinished));
        }

        private IEnumerator MoveCoroutine(List<Vector3> worldPath, Action onFinished)
        {
            combatUnit.combatDisplay.SetMoving(moveSpeed);
            foreach (Vector3 point in worldPath)
            {
                SetFacingBasedOnWorldDirection(point - transform.position);
                while (transform.position != point)
                {
                    transform.position = Vector3.MoveTowards(transform.position, point, moveSpeed * combatUnit.actor.deltaTime);
                    yield return null;
                }
            }
            combatUnit.combatDisplay.SetIdle();
            onFinished?.Invoke();
        }

        /// <summary>
        /// Puts the unit on the centre of the cell at once. The map comes from the scene's
        /// encounter model.
        /// </summary>
        public void MoveImmediate(Vector2Int cell)
        {
            this.Autofill(ref combatEncounterModel);
            transform.position = combatEncounterModel.map.GetCellWorldBounds(cell).center;
        }
    }
}
