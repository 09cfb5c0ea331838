/*
 * Shows a row of distinct upgrade cards picked at random and replaces them after the player clicks
 * one. RerollOptions clears the hand and spawns up to _optionsCount cards from _availableUpgrades,
 * routing each card's click event to OnUpgradeSelected. A selection dims the other cards and
 * disables their raycasts, waits 0.6 s and rerolls. _isSelecting blocks both new selections and
 * outside rerolls during that wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CraftCards.Demo
{
    public class UpgradeScreenController : MonoBehaviour
    {
        [Header("Configuration")]
        [Tooltip("The HandManager configured in 'Linear' mode.")]
        [SerializeField] private HandManager _handContainer;
        [SerializeField] private GameObject _cardPrefab;

        [Header("Data Source")]
        [Tooltip("Pool of possible upgrades to choose from.")]
        [SerializeField] private List<CardData> _availableUpgrades;

        [SerializeField] private int _optionsCount = 3;

        private bool _isSelecting;

        private void Start()
        {
            RerollOptions();
        }

        public void RerollOptions()
        {
            // SelectionRoutine clears the flag before calling this, so its own reroll still goes
            // through.
            if (_isSelecting) return;

            // An empty pool returns before ClearHand, leaving the current cards in place.
            if (_handContainer == null || _availableUpgrades.Count == 0)
            {
                return;
            }

            _handContainer.ClearHand();

            // If the pool is smaller than _optionsCount, fewer cards are spawned.
            var options = GetRandomCards(_optionsCount);
            
            foreach (var optionData in options)
            {
                SpawnUpgradeCard(optionData);
            }
        }
        
        private void SpawnUpgradeCard(CardData data)
        {
            var cardObj = Instantiate(_cardPrefab, _handContainer.transform);
            var renderer = cardObj.GetComponent<CardRenderer>();
            
            if (renderer) renderer.Initialize(data);

            var interaction = cardObj.GetComponent<CardInteraction>();
            if (interaction)
            {
                // Each instance gets its own listener, which receives the clicked CardInteraction.
                _handContainer.RegisterCard(interaction);
                // Listen to clicks isolated to this specific card instanced
                interaction.OnCardClicked.AddListener(OnUpgradeSelected);
            }
        }

        private void OnUpgradeSelected(CardInteraction selectedCard)
        {
            if (_isSelecting) return;
            StartCoroutine(SelectionRoutine(selectedCard));
        }

        private IEnumerator SelectionRoutine(CardInteraction selectedCard)
        {
            _isSelecting = true;
            
            // Fade out others and grey out
            foreach (var card in _handContainer.GetComponentsInChildren<CardInteraction>())
            {
                // The search covers every CardInteraction under the container; the chosen card
                // keeps its look.
                if (card != selectedCard)
                {
                    var cg = card.GetComponent<CanvasGroup>();
                    if (cg)
                    {
                        cg.alpha = 0.3f;
                        // Turning off raycasts stops the dimmed cards from being clicked during
                        // the wait. Cards without a CanvasGroup stay clickable, but _isSelecting
                        // ignores their clicks.
                        cg.blocksRaycasts = false;
                    }
                }
            }

            yield return new WaitForSeconds(0.6f); // Moment to appreciate the choice

            // The flag must be cleared first, or RerollOptions would return immediately.
            _isSelecting = false;
            RerollOptions();
        }

        private List<CardData> GetRandomCards(int count)
        {
            // Works on a copy so that removing picks leaves the pool intact. Picking without
            // replacement gives distinct entries; for example, a pool of 5 with count 3 yields 3
            // different cards.
            var list = new List<CardData>(_availableUpgrades);
            var result = new List<CardData>();

            for (int i = 0; i < count; i++)
            {
                // Stops early once the copy is exhausted.
                if (list.Count == 0) break;
                int idx = Random.Range(0, list.Count);
                result.Add(list[idx]);
                list.RemoveAt(idx);
            }

            return result;
        }
    }
}
