/*
 * Draws an actor's health as a row of cells, one per point of max health, centred on this object
 * and filled up to current health. Start adopts existing cell children and subscribes to the
 * health events. It then runs both handlers once so the bar matches the current values straight
 * away.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Combat.UI {
    public class HealthBar : MonoBehaviour {
        [SerializeField]
        private Actor actor;

        [SerializeField]
        private float cellWidth = 0.125f;

        [SerializeField]
        private SingleHealthCell prefab;

        List<SingleHealthCell> cells = new List<SingleHealthCell>();


        private void OnValidate() {
            this.Autofill<Actor>(ref actor, true, AutofillMode.LookInParents);
        }

        void Start() {
            // Clear out any old children (from old versions of this)
            foreach (Transform child in transform) {
                // Children that are cells are kept and reused, and any other child is destroyed.
                var cell = child.GetComponent<SingleHealthCell>();
                if (cell != null) {
                    cells.Add(cell);
                }
                else {
                    Destroy(child.gameObject);
                }
            }

            var health = actor.health;
            health.OnMaxHealthChanged += OnMaxHealthChanged;
            health.OnHealthChanged += OnHealthChanged;
            OnMaxHealthChanged(health, health.maxHealth, health.maxHealth);
            // Passing a default Change works because the handler reads only health.
            OnHealthChanged(health, default);
        }

        private void OnMaxHealthChanged(Health health, float oldMaxHealth, float newMaxHealth) {
            // The float max is compared with the int count. A value like 3.5 first grows the list
            // to 4 cells, then trims it to 3.
            if (cells.Count == newMaxHealth) {
                return;
            }

            while (cells.Count < newMaxHealth) {
                var newCell = Instantiate(prefab, transform);
                cells.Add(newCell);
            }

            while (cells.Count > newMaxHealth) {
                Destroy(cells[^1].gameObject);
                cells.RemoveAt(cells.Count - 1);
            }

            for (int i = 0; i < cells.Count; i++) {
                // Positions are centred: with 4 cells of width 0.125 the offset is 1.5, giving x =
                // -0.1875, -0.0625, 0.0625 and 0.1875. Only the first cell gets the full outline.
                cells[i].transform.localPosition = new Vector3((i - (cells.Count / 2.0f - 0.5f)) * cellWidth, 0, 0);
                cells[i].SetFullOutline(i == 0);
            }
        }

        private void OnHealthChanged(Health health, Health.Change change) {
            for (int i = 0; i < cells.Count; i++) {
                // Cell i is filled when current health is above i, so zero health fills none.
                cells[i].SetFilled(health.currentHealth > i);
            }
        }
    }
}
