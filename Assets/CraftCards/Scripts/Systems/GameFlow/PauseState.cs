using UnityEngine;

namespace CraftCards
{
    /// <summary>
    /// Global pause state manager.
    /// Other systems check PauseState.IsPaused instead of Time.timeScale.
    /// </summary>
    public static class PauseState
    {
        private static bool _isPaused;

        public static bool IsPaused => _isPaused;

        /// <summary>
        /// Systems read IsPaused rather than Time.timeScale. Changing the state also moves card
        /// sorting into or out of base order.
        /// </summary>
        public static void SetPaused(bool paused)
        {
            // A repeated call does nothing, so sorting is never forced or restored twice.
            if (_isPaused == paused)
                return;

            _isPaused = paused;

            if (paused)
            {
                CardSortingManager.ForceAllCardsToBaseOrder();
            }
            else
            {
                CardSortingManager.RestoreAllCards();
            }
        }
    }
}
