/*
 * Deals a random set of cards into a hand once a booster pack reports that it was opened. Start
 * clears the hand and subscribes to the pack's OnPackOpened event. When the event fires, a
 * coroutine waits briefly and then spawns _cardsToSpawn cards, one every _spawnInterval seconds.
 * Each card is picked at random from _possibleCards (repeats allowed), placed at the spawn point
 * under the hand's transform, tilted and scaled to zero, and then registered with the HandManager.
 * ResetScene reloads the active scene by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CraftCards.Demo
{
    /// <summary>
    /// Orquestra a abertura de um BoosterPack (que emite OnPackOpened) para instanciar e 
    /// dealar/empurrar uma sequência de CardRenderers artificiais em um HandManager configurado em linha reta.
    /// </summary>
    public class BoosterController : MonoBehaviour
    {
        [Header("Scene References")]
        [SerializeField] private BoosterPack _boosterPack;
        [SerializeField] private HandManager _handManager;

        [Tooltip("Where the cards should instantiate from (usually center screen).")]
        [SerializeField] private Transform _spawnPoint;
        
        [Header("Generation Settings")]
        [SerializeField] private GameObject _cardPrefab;
        [SerializeField] private List<CardData> _possibleCards;
        
        [SerializeField] private int _cardsToSpawn = 5;
        [SerializeField] private float _spawnInterval = 0.2f;

        private void Start()
        {
            // Requires _handManager to be assigned; unlike _boosterPack it has no null check.
            _handManager.ClearHand();

            if (_boosterPack != null)
            {
                // Without a pack there is no listener, so SpawnRoutine never starts.
                _boosterPack.OnPackOpened.AddListener(StartSpawningCards);
            }
        }

        private void StartSpawningCards()
        {
            StartCoroutine(SpawnRoutine());
        }

        private IEnumerator SpawnRoutine()
        {
            yield return new WaitForSeconds(0.2f); // Wait for flash

            for (int i = 0; i < _cardsToSpawn; i++)
            {
                // The int overload of Random.Range excludes the max, so the index runs from 0 to
                // Count-1. The same CardData can be drawn more than once, and _possibleCards must
                // not be empty.
                var data = _possibleCards[Random.Range(0, _possibleCards.Count)];
                // The card keeps the spawn point's world position but becomes a child of the
                // hand's transform.
                var cardObj = Instantiate(_cardPrefab, _spawnPoint.position, Quaternion.identity, _handManager.transform);
                
                var renderer = cardObj.GetComponent<CardRenderer>();
                if (renderer) renderer.Initialize(data);

                // Pre-rotate slightly wildly so it settles
                cardObj.transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(-45f, 45f));
                cardObj.transform.localScale = Vector3.zero; // Pop in

                // Register in Manager
                var interaction = cardObj.GetComponent<CardInteraction>();
                // A prefab without CardInteraction still appears but is never registered with the
                // hand.
                if (interaction)
                {
                    _handManager.RegisterCard(interaction);
                }
                
                // With the defaults (5 cards, 0.2 s), cards appear at 0.2, 0.4, 0.6, 0.8 and 1.0 s
                // after the event, and the coroutine ends at 1.2 s.
                yield return new WaitForSeconds(_spawnInterval);
            }
        }

        public void ResetScene()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
