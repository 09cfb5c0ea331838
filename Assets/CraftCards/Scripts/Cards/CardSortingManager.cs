/*
 * Keeps a static list of registered CardInteraction instances and forwards two global sorting
 * commands to all of them. Null and duplicate entries are refused on Register, and destroyed cards
 * are pruned before each broadcast.
 */
using System.Collections.Generic;

namespace CraftCards
{    
    /// <summary>
    /// Global manager for card sorting order.
    /// </summary>
    public static class CardSortingManager
    {
        private static readonly List<CardInteraction> _activeCards = new List<CardInteraction>();
        
        public static void Register(CardInteraction card)
        {
            if (card != null && !_activeCards.Contains(card))
                _activeCards.Add(card);
        }
        
        public static void Unregister(CardInteraction card)
        {
            _activeCards.Remove(card);
        }
        
        public static void ForceAllCardsToBaseOrder()
        {
            // RemoveAll with == null also drops destroyed Unity objects, so the loop never calls
            // into a dead card.
            _activeCards.RemoveAll(c => c == null);
            foreach (var card in _activeCards)
                card.ForceBaseOrderImmediate();
        }
        
        public static void RestoreAllCards()
        {
            _activeCards.RemoveAll(c => c == null);
            foreach (var card in _activeCards)
                card.RestoreSortingAfterPause();
        }
    }
}
