/*
 * Receives UI drops, and when the dragged object carries a CardInteraction, it announces the card,
 * detaches it from any HandManager above it, and then either destroys it or parks it at the zone's
 * position. Here the zone type appears only in the log message and through Type.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CraftCards
{
    public class DropZone : MonoBehaviour, IDropHandler
    {
        public enum ZoneType { Board, Graveyard, Hand, Void }

        [Header("Zone Settings")]
        [Tooltip("Identifier for game logic. Accessible via the .Type property.")]
        [SerializeField] private ZoneType _type;

        [Tooltip("If true, the card object is destroyed upon dropping.")]
        [SerializeField] private bool _destroyOnDrop;

        [Header("Events")]
        [Tooltip("Triggered when a valid card is dropped.")]
        public UnityEvent<CardInteraction> OnCardDropped;

        // --- PUBLIC ACCESSORS ---
        public ZoneType Type => _type;

        // --- EVENT HANDLING ---

        public void OnDrop(PointerEventData eventData)
        {
            var draggedObject = eventData.pointerDrag;
            if (draggedObject == null) return;

            // Dropped objects without a CardInteraction are ignored.
            if (draggedObject.TryGetComponent<CardInteraction>(out var card))
            {
                HandleDrop(card);
            }
        }

        private void HandleDrop(CardInteraction card)
        {
            Debug.Log($"[DropZone] Card '{card.name}' dropped on zone '{_type}'");

            // 1. Notify Listeners
            OnCardDropped?.Invoke(card);

            // 2. Hand Management Cleanup
            var manager = card.GetComponentInParent<HandManager>();
            // The hand is looked up before the card is reparented below, because afterwards the
            // card would no longer sit under that HandManager.
            if (manager)
            {
                manager.RemoveCard(card);
            }

            // 3. Logic based on Zone Type
            if (_destroyOnDrop)
            {
                // Unity destroys the object at the end of the frame, after the listeners above
                // have already run.
                Destroy(card.gameObject);
            }
            else
            {
                // Reparent to this zone so it's logically contained here
                card.transform.SetParent(transform);

                // Position Logic: keep the card at the zone's position
                card.TargetHandPosition = transform.position;
                card.TargetHandRotation = Quaternion.identity;
            }
        }
    }
}
