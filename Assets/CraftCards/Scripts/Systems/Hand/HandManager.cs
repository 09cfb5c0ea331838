/*
 * Each frame, lays out the registered cards as a fan or a row by writing target positions and
 * rotations into them, and manages hover so that only one card holds hover state at a time.
 * Inactive and dragging cards are skipped, so the remaining cards close the gap, and destroyed
 * cards are dropped from the list. Layout order follows registration order. IsAnyCardDragging is
 * set from outside and blocks new hover requests.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CraftCards
{
    public class HandManager : MonoBehaviour
    {
        [Header("Layout Settings")]
        [Tooltip("Defines how the cards are arranged.")]
        public HandLayoutType layoutType;

        [Header("Arc Layout")]
        [Tooltip("Total angle of the card fan.")]
        [SerializeField] private float _arcAngle = 35f;

        [Tooltip("Distance from the pivot point. Larger radius = flatter arc.")]
        [SerializeField] private float _radius = 1500f;

        [Tooltip("Offset from the center of this object.")]
        [SerializeField] private Vector3 _centerOffset = new Vector3(0, -1500f, 0);

        [Header("Linear Layout")]
        [Tooltip("Horizontal spacing between cards (in Canvas pixels).")]
        [SerializeField] private float _linearSpacing = 300f;

        [Tooltip("Offset applied to the entire group.")]
        [SerializeField] private Vector3 _linearOffset = Vector3.zero;

        // Internal State
        private List<CardInteraction> _cards = new List<CardInteraction>();
        /// <summary>
        /// The one card whose hover state is on. Unhover and ClearHand set it back to null.
        /// </summary>
        private CardInteraction _currentHoveredCard;

        // External Lock State
        public bool IsAnyCardDragging { get; set; } = false;

        private void Update()
        {
            CalculateLayout();
        }

        // --- CARD MANAGEMENT API ---

        public void RegisterCard(CardInteraction card)
        {
            if (!_cards.Contains(card))
            {
                _cards.Add(card);

                // Re-parent cleanly
                card.transform.SetParent(transform, true);
                // Scale and local z are normalized after the world-position-preserving reparent,
                // so a card spawned elsewhere fits this hand's space.
                card.transform.localScale = Vector3.one;
                var pos = card.transform.localPosition;
                pos.z = 0;
                card.transform.localPosition = pos;
            }
        }

        public void RemoveCard(CardInteraction card)
        {
            if (_cards.Contains(card))
            {
                _cards.Remove(card);
            }
        }

        public void ClearHand()
        {
            // Destroys every child of this transform, registered or not, walking backwards by
            // index. Destroy is deferred, so the list and the hover state are reset explicitly.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Transform child = transform.GetChild(i);
                if (child != null)
                {
                    Destroy(child.gameObject);
                }
            }

            _cards.Clear();
            _currentHoveredCard = null;
            IsAnyCardDragging = false;
        }

        public void RequestHover(CardInteraction card)
        {
            if (IsAnyCardDragging)
                return;

            if (_currentHoveredCard == card)
                return;

            // The previous card is reset through ResetVisualState, not SetHoverState(false),
            // before the new card takes hover.
            if (_currentHoveredCard != null)
            {
                _currentHoveredCard.ResetVisualState();
            }

            _currentHoveredCard = card;
            _currentHoveredCard.SetHoverState(true);
        }

        public void RequestUnhover(CardInteraction card)
        {
            // Unhover from a card that is not the current one is ignored, so a late exit from an
            // old card cannot clear a newer hover.
            if (_currentHoveredCard == card)
            {
                card.SetHoverState(false);
                _currentHoveredCard = null;
            }
        }

        private void CalculateLayout()
        {
            // Unity's null comparison also removes cards whose objects were destroyed.
            _cards.RemoveAll(item => item == null);

            var activeCards = new List<CardInteraction>();
            foreach (var card in _cards)
            {
                // Filter out cards that are being dragged or are inactive
                if (card.gameObject.activeSelf && !card.IsDragging)
                {
                    activeCards.Add(card);
                }
            }

            int count = activeCards.Count;
            if (count == 0)
                return;

            if (layoutType == HandLayoutType.Arc)
                CalculateArcLayout(activeCards, count);
            else
                CalculateLinearLayout(activeCards, count);
        }

        private void CalculateArcLayout(List<CardInteraction> cards, int count)
        {
            // With the default 35 degrees and three cards, the step is 17.5 and the angles run
            // -17.5, 0, 17.5. A single card sits at 0.
            float angleStep = _arcAngle / (count > 1 ? count - 1 : 1);
            float startAngle = -_arcAngle / 2;

            if (count == 1)
                startAngle = 0;

            for (int i = 0; i < count; i++)
            {
                var card = cards[i];

                // Adding 90 measures angles from the top of the circle. With the default radius
                // 1500 and offset (0, -1500, 0), angle 0 lands at this object's origin and -17.5
                // gives about (451, -69), so index 0 ends up on the right, tilted -17.5 degrees
                // around Z.
                float angleRad = (startAngle + 90) * Mathf.Deg2Rad;

                var localPosOnArc = new Vector3(
                    Mathf.Cos(angleRad) * _radius,
                    Mathf.Sin(angleRad) * _radius,
                    0
                ) + _centerOffset;

                // The local arc points go through this object's transform, so moving or rotating
                // the hand moves the whole fan.
                card.TargetHandPosition = transform.TransformPoint(localPosOnArc);
                card.TargetHandRotation = transform.rotation * Quaternion.Euler(0, 0, startAngle);

                startAngle += angleStep;
            }
        }

        private void CalculateLinearLayout(List<CardInteraction> cards, int count)
        {
            // With three cards and spacing 300, the row spans 600 and x runs -300, 0, 300 before
            // _linearOffset is added. One card lands at 0.
            float totalWidth = (count - 1) * _linearSpacing;
            float startX = -totalWidth / 2f;

            for (int i = 0; i < count; i++)
            {
                var card = cards[i];

                var localPos = new Vector3(startX + (i * _linearSpacing), 0, 0) + _linearOffset;

                card.TargetHandPosition = transform.TransformPoint(localPos);
                card.TargetHandRotation = transform.rotation;
            }
        }

        // --- DEBUG ---
        private void OnDrawGizmosSelected()
        {
            // Drawing in local space puts the gizmos at the same offsets the layout uses: the
            // arc's pivot and full radius, or a fixed box at the linear offset.
            Gizmos.matrix = transform.localToWorldMatrix;

            if (layoutType == HandLayoutType.Arc)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(_centerOffset, 20f);
                Gizmos.color = new Color(0, 1, 0, 0.1f);
                Gizmos.DrawWireSphere(_centerOffset, _radius);
            }
            else
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawWireCube(_linearOffset, new Vector3(500, 100, 0));
            }
        }
    }
}
