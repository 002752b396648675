/*
 * Shows one health cell. The fill renderer is toggled on or off, and the outline sprite switches
 * between a full and a right-side variant.
 */
using UnityEngine;

public class SingleHealthCell : MonoBehaviour
{
    [SerializeField] private SpriteRenderer fill;
    [SerializeField] private SpriteRenderer outline;
    [SerializeField] private Sprite fullOutline;
    [SerializeField] private Sprite rightOutline;

    private void Start()
    {
    }

    public void SetFullOutline(bool full)
    {
        if (full)
        {
            outline.sprite = fullOutline;
            return;
        }

        // Any false value selects the right-side outline.
        outline.sprite = rightOutline;
    }

    public void SetFilled(bool filled)
    {
        fill.enabled = filled;
    }
}
