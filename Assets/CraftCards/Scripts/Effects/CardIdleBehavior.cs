/*
 * Plays an endless idle loop on a visual transform: a slight scale "breath" and a small vertical
 * bob, each running as its own yoyo tween inside one sequence. Each frame it checks the
 * CardInteraction on the same object; while the card is hovered, dragged or controlled from
 * outside, the loop is paused and the target eases back to its cached rest pose; when that ends,
 * the loop is rebuilt. Enabling starts the loop and disabling kills it.
 */
using UnityEngine;
using DG.Tweening;

namespace CraftCards
{
    public class CardIdleBehavior : MonoBehaviour
    {
        [Header("Breathing")]
        [SerializeField] private bool _enableBreathing = true;
        [SerializeField, Range(0.01f, 0.05f)] private float _breathingAmount = 0.02f;
        [SerializeField, Range(1f, 4f)] private float _breathingDuration = 2.5f;

        [Header("Subtle Movement")]
        [SerializeField] private bool _enableSubtleMove = true;
        [SerializeField, Range(1f, 5f)] private float _moveAmount = 2f;
        [SerializeField, Range(2f, 6f)] private float _moveDuration = 4f;
        
        [Header("References")]
        [SerializeField] private Transform _visualTarget;
        
        private CardInteraction _interaction;
        private Vector3 _baseScale;
        private Vector3 _basePosition;
        private Sequence _idleSequence;
        private bool _isActive;
        
        private void Awake()
        {
            _interaction = GetComponent<CardInteraction>();
            if (_visualTarget == null) _visualTarget = transform;
            // The rest scale and position are taken once here; later changes to the transform only
            // count if UpdateBaseScale is called.
            _baseScale = _visualTarget.localScale;
            _basePosition = _visualTarget.localPosition;
        }
        
        private void OnEnable() => StartIdleAnimation();
        private void OnDisable() => StopIdleAnimation();
        
        private void Update()
        {
            bool canBeIdle = !IsInteracting();
            // Only a change of state triggers a start or pause, so nothing is rebuilt on frames
            // where the idle state stays the same.
            if (canBeIdle != _isActive)
            {
                if (canBeIdle) StartIdleAnimation();
                else PauseIdleAnimation();
            }
        }
        
        private void StartIdleAnimation()
        {
            // Without this guard, OnEnable and Update could both build a sequence; the old
            // sequence, including a paused one, is killed before a new one is made.
            if (_isActive) return;
            _isActive = true;
            
            _idleSequence?.Kill();
            _idleSequence = DOTween.Sequence();
            
            if (_enableBreathing)
            {
                // Each yoyo leg lasts half the duration, so a full cycle equals it. Example:
                // amount 0.02 and duration 2.5 s give 1.25 s up to 1.02x scale and 1.25 s back.
                Vector3 breath = _baseScale * (1f + _breathingAmount);
                _idleSequence.Join(
                    _visualTarget.DOScale(breath, _breathingDuration / 2f)
                        .SetEase(Ease.InOutSine)
                        .SetLoops(-1, LoopType.Yoyo)
                );
            }
            
            if (_enableSubtleMove)
            {
                _idleSequence.Join(
                    _visualTarget.DOLocalMoveY(_basePosition.y + _moveAmount, _moveDuration / 2f)
                        .SetEase(Ease.InOutSine)
                        .SetLoops(-1, LoopType.Yoyo)
                );
            }
            
            _idleSequence.SetTarget(this);
        }
        
        private void PauseIdleAnimation()
        {
            _isActive = false;
            _idleSequence?.Pause();
            
            // These 0.2 s return tweens are not part of the idle sequence, so they run while it is
            // paused.
            _visualTarget.DOScale(_baseScale, 0.2f).SetEase(Ease.OutQuad);
            _visualTarget.DOLocalMove(_basePosition, 0.2f).SetEase(Ease.OutQuad);
        }
        
        private void StopIdleAnimation()
        {
            _isActive = false;
            _idleSequence?.Kill();
            _idleSequence = null;
        }
        
        private bool IsInteracting()
        {
            // Without a CardInteraction the card is never treated as interacting and idles all the
            // time.
            if (_interaction == null) return false;
            return _interaction.IsHovering || _interaction.IsDragging || _interaction.IsExternallyControlled;
        }
        
        /// <summary>
        /// Only stores the new scale; it takes effect the next time the loop is built, for example
        /// through RestartAnimation.
        /// </summary>
        public void UpdateBaseScale(Vector3 newScale) => _baseScale = newScale;
        public void RestartAnimation()
        {
            StopIdleAnimation();
            StartIdleAnimation();
        }
    }
}
