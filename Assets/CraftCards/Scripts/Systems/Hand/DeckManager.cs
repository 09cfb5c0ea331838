/*
 * Keeps a shuffled queue of CardData built from the inspector list. On each draw it spawns a card
 * prefab under the hand, fills the card's renderer with the dequeued data and registers the card
 * with the HandManager. Start builds the queue, and calling InitializeDeck again refills it from
 * the full starting list, dropping whatever was left.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CraftCards
{
    public class DeckManager : MonoBehaviour
    {
        [Header("Scene References")]
        [Tooltip("Reference to the HandManager where drawn cards will appear.")]
        [SerializeField] private HandManager _handManager;

        [Tooltip("The transform position where cards physically spawn (e.g., a 3D deck model).")]
        [SerializeField] private Transform _drawOriginPoint;

        [Header("Configuration")]
        [Tooltip("The Prefab used to instantiate new cards.")]
        [SerializeField] private GameObject _cardPrefab;

        [Header("Deck Data")]
        [Tooltip("The initial list of cards in the deck.")]
        [SerializeField] private List<CardData> _startingDeck = new();

        // Runtime Queue for drawing logic
        private Queue<CardData> _runtimeDeck = new();

        public int RemainingCards => _runtimeDeck.Count;

        private void Start()
        {
            InitializeDeck();
        }

        public void InitializeDeck()
        {
            _runtimeDeck.Clear();

            // Shuffle
            var shuffledList = new List<CardData>(_startingDeck);
            // Fisher–Yates shuffle on a copy, so the serialized starting list keeps its order.
            // Random.Range with ints excludes the max, so each swap partner lies in [i, Count-1].
            // For three cards, i=0 picks from 0–2, i=1 from 1–2, and i=2 only itself.
            for (int i = 0; i < shuffledList.Count; i++)
            {
                var temp = shuffledList[i];
                int randomIndex = Random.Range(i, shuffledList.Count);
                shuffledList[i] = shuffledList[randomIndex];
                shuffledList[randomIndex] = temp;
            }

            foreach (var data in shuffledList)
            {
                _runtimeDeck.Enqueue(data);
            }
        }

        // Method to trigger the draw action
        [ContextMenu("Draw Card")]
        public void DrawCard()
        {
            if (_runtimeDeck.Count == 0)
            {
                Debug.LogWarning("[DeckManager] Cannot draw: The Deck is empty.");
                return;
            }

            // References are checked after the empty check but before dequeuing, so a draw that
            // fails here does not use up a card.
            if (!_handManager || !_cardPrefab)
            {
                Debug.LogError("[DeckManager] Missing references in Inspector.");
                return;
            }

            // 1. Logic: Get Data
            CardData cardData = _runtimeDeck.Dequeue();

            // 2. Spawning: Determine position
            Vector3 spawnPos = _drawOriginPoint ? _drawOriginPoint.position : transform.position;

            // Instantiate parented to the HandManager (safest to avoid canvas errors)
            var newCardObj = Instantiate(_cardPrefab, spawnPos, Quaternion.identity, _handManager.transform);

            // 3. Initialization
            if (newCardObj.TryGetComponent<CardRenderer>(out var renderer))
            {
                renderer.Initialize(cardData);
            }

            // A spawned object without CardInteraction stays in the scene but is never registered,
            // so the hand never lays it out.
            if (newCardObj.TryGetComponent<CardInteraction>(out var interaction))
            {
                // This is where the card "enters" the logic system
                _handManager.RegisterCard(interaction);
            }
        }
    }
}
