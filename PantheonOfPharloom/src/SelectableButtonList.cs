/*
 * Moves a selection through a list of button GameObjects on Down and Up input, skipping buttons
 * that are inactive in the hierarchy and wrapping at both ends. Each successful selection points
 * InventoryCursor at the chosen button and then raises ButtonSelected. SelectedIndex stays -1
 * until the first selection, and InventoryCursor must be assigned before then, or Select throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PantheonOfPharloom
{
    // small helper class to add as a behaviour to permit selecting from a selection of buttons and employing actions
    public class SelectableButtonList : MonoBehaviour
    {
        public List<GameObject> Buttons = new();
        public int SelectedIndex { get; private set; } = -1;
        public InventoryCursor InventoryCursor;
        public int ButtonCount => Buttons.Count;
        public GameObject SelectedButton => (SelectedIndex >= 0 && SelectedIndex < Buttons.Count) ? Buttons[SelectedIndex] : null;
        public event Action ButtonSelected;

        void Update()
        {
            // If both keys are pressed in one frame, Next runs and then Previous.
            if(GameManager.instance.inputHandler.inputActions.Down.WasPressed)
            {
                Next();
            }
            if(GameManager.instance.inputHandler.inputActions.Up.WasPressed)
            {
                Previous();
            }
        }

        /// <summary>
        /// Selects the first button that is active in the hierarchy; if none is active, nothing
        /// changes.
        /// </summary>
        public void Select()
        {
            for (int i = 0; i < Buttons.Count; i++)
            {
                if (Buttons[i].activeInHierarchy)
                {
                    Select(i);
                    break;
                }
            }
        }
        public void Select(int index)
        {
            // Out-of-range indexes, -1 included, are ignored and raise no event.
            if (index >= 0 && index < Buttons.Count)
            {
                SelectedIndex = index;
                InventoryCursor.ResetClampedPos();
                InventoryCursor.SetTarget(Buttons[SelectedIndex].transform);
                ButtonSelected?.Invoke();
            }
        }

        public void Next()
        {
            if (Buttons.Count == 0) return;

            // With nothing selected, the search starts from the last index so that index 0 is
            // tried first: with 3 buttons, start is 2 and next is 0.
            int start = SelectedIndex < 0 ? Buttons.Count - 1 : SelectedIndex;
            int next = (start + 1) % Buttons.Count;

            while (next != start && !Buttons[next].activeInHierarchy)
            {
                next = (next + 1) % Buttons.Count;
            }

            // After a full loop, the start button is picked only if it is active and not already
            // selected.
            if (next != SelectedIndex && Buttons[next].activeInHierarchy)
                Select(next);
        }

        public void Previous()
        {
            if (Buttons.Count == 0) return;

            // With nothing selected, the search starts from 0 so that the last index is tried
            // first: with 3 buttons, (0 - 1 + 3) % 3 is 2. Adding Count keeps the modulo from
            // going negative.
            int start = SelectedIndex < 0 ? 0 : SelectedIndex;
            int previous = (start - 1 + Buttons.Count) % Buttons.Count;

            while (previous != start && !Buttons[previous].activeInHierarchy)
            {
                previous = (previous - 1 + Buttons.Count) % Buttons.Count;
            }

            if (previous != SelectedIndex && Buttons[previous].activeInHierarchy)
                Select(previous);
        }
    }
}
