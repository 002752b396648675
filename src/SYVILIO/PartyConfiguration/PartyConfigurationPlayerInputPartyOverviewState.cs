/*
 * Tracks which party member the mouse is over on a ground grid while the party overview is shown,
 * and a left click on a valid cell selects that member and moves to the unit overview. Each frame,
 * Update casts a camera ray through the cursor, finds where it meets the y = 0 plane, and projects
 * that point onto the grid's row and column vectors to get cell coordinates. These become a flat
 * index into the units, and the hover and selection are written to the view model.
 */
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationPlayerInputPartyOverviewState : PartyConfigurationPlayerInputState
    {
        public PartyConfigurationPlayerInputPartyOverviewState(
            PartyConfigurationPlayerInput playerInput,
            PartyConfigurationViewModel viewModel
        )
            : base(playerInput, viewModel) { }

        public override void OnEnterState(bool pushed)
        {
            viewModel.state.value = PartyConfigurationViewModel.State.PartyOverview;
        }

        public override void Update()
        {
            Ray ray = playerInput.mainCamera.ScreenPointToRay(Input.mousePosition);
            // Dotting with Vector3.up takes the y parts, so t solves origin.y + t * direction.y =
            // 0; for example, origin y 10 and direction y -0.5 give t = 20.
            float t =
                -Vector3.Dot(ray.origin, Vector3.up)
                / Vector3.Dot(ray.direction, Vector3.up);
            Vector3 mapPosition = ray.origin + t * ray.direction;

            PartyConfigurationOverviewGrid grid = viewModel.grid;
            // Moves from the grid transform to the corner of cell (0,0), so the transform marks
            // the middle of a row and of row 0's depth; with 4 per row and columnInterval (2,0,0)
            // the shift is 4 units in -x.
            Vector3 gridOrigin =
                grid.transform.position
                - (grid.unitsPerRow * grid.columnInterval) / 2f
                - grid.rowInterval / 2f;

            Vector3 offsetFromGridOrigin = mapPosition - gridOrigin;

            // Dividing the dot product by sqrMagnitude measures the offset in whole intervals, so
            // intervals need not be unit length; points before the origin floor to -1.
            int row = Mathf.FloorToInt(
                Vector3.Dot(offsetFromGridOrigin, grid.rowInterval)
                / grid.rowInterval.sqrMagnitude
            );
            int col = Mathf.FloorToInt(
                Vector3.Dot(offsetFromGridOrigin, grid.columnInterval)
                / grid.columnInterval.sqrMagnitude
            );

            // Row 1, column 2 with 4 units per row gives index 6.
            int partyMemberIndex = row * grid.unitsPerRow + col;

            // Out of range clears the hover and returns, so a click there selects nothing. The
            // column is checked too, or ground right of a row's end would hover the next row.
            if (
                col < 0
                || col >= grid.unitsPerRow
                || partyMemberIndex < 0
                || partyMemberIndex >= viewModel.unitQuerier.unitCount
            )
            {
                viewModel.overview.hoveredPartyMemberIndex.value = null;
                return;
            }
            else
            {
                viewModel.overview.hoveredPartyMemberIndex.value = partyMemberIndex;
            }

            if (Input.GetMouseButtonDown(0))
            {
                viewModel.selectedPartyMemberIndex.value = partyMemberIndex;
                playerInput.GoToUnitOverview();
            }
        }

        public override void OnExitState(bool popped) { }
    }
}
