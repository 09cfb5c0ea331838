/*
 * Drives a dragged card's visual transform and optional glow image with DOTween, reacting to drag
 * contexts pushed in through SetContext and to a one-shot absorb animation. Every tween carries a
 * per-instance id, so each context change kills the running tweens before it starts new ones, and
 * a counter keeps late completion handlers from acting. While an absorb runs, context changes are
 * ignored until FinishAbsorb or ResetImmediate clears the flag. The absorb can move the object
 * under an isolation parent, and only ResetImmediate puts it back under its original parent and
 * sibling slot.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CraftCards
{
    public class CardDragVisualController : MonoBehaviour
    {
        [Header("Target")]
        [SerializeField] private Transform _visualTarget;

        [Header("Drag Settings")]
        [SerializeField, Range(0.5f, 1.2f)] private float _dragScaleFactor = 0.85f;

        [Header("Over Slot")]
        [SerializeField, Range(0f, 75f)] private float _slotRotationX = 45f;
        [SerializeField, Range(0f, 0.5f)] private float _slotTransitionDuration = 0.2f;

        [Header("Over Merge")]
        [SerializeField, Range(1f, 1.3f)] private float _mergeScaleMax = 1.15f;
        [SerializeField, Range(0.2f, 1f)] private float _mergePulseDuration = 0.4f;
        [SerializeField] private Color _mergeGlowColor = new Color(1f, 0.9f, 0.3f, 0.6f);

        [Header("Glow")]
        [SerializeField] private Image _glowImage;

        [Header("Absorbing")]
        [SerializeField, Range(0.1f, 0.5f)] private float _absorbDuration = 0.3f;

        [Header("Layout Isolation")]
        [SerializeField] private Transform _isolationParent;

        [Header("Easing")]
        [SerializeField] private Ease _transitionEase = Ease.OutQuad;

        private CardDragContext _currentContext = CardDragContext.None;
        private Vector3 _initialScale;
        private Quaternion _baseRotation;
        private bool _initialized;
        /// <summary>
        /// Incremented by every accepted context change and every absorb. The absorb completion
        /// handler compares it with the value it captured, so a handler from an older animation
        /// does nothing.
        /// </summary>
        private int _animationId;
        private Transform _originalParent;
        private int _originalSiblingIndex;
        private bool _isAbsorbing;

        public CardDragContext CurrentContext => _currentContext;
        public bool IsAbsorbing => _isAbsorbing;

        /// <summary>
        /// Size used while dragging. With an initial scale of 1 and the default factor 0.85 this is
        /// 0.85, and the other states scale from it: 0.85 × 1.05 ≈ 0.89 over a slot, and up to 0.85
        /// × 1.15 ≈ 0.98 over a merge target.
        /// </summary>
        private Vector3 DragScale => _initialScale * _dragScaleFactor;
        /// <summary>
        /// Shared id on all tweens of this instance, so DOTween.Kill(TweenId) stops the endlessly
        /// looping merge tweens as well as the one-shot ones.
        /// </summary>
        private string TweenId => $"CardVisual_{GetInstanceID()}";

        private void Awake()
        {
            if (_visualTarget == null)
                _visualTarget = transform;

            // The scale and rotation present at Awake become the rest pose that absorb and
            // ResetImmediate restore. CaptureBaseScale can re-read them later.
            _initialScale = _visualTarget.localScale;
            _baseRotation = _visualTarget.localRotation;

            if (_glowImage != null)
            {
                _glowImage.gameObject.SetActive(false);
                _glowImage.color = _mergeGlowColor;
            }

            _initialized = true;
        }

        private void OnDisable()
        {
            // Pending tweens stop where they are. Clearing the absorbing flag lets SetContext be
            // accepted again after the object is re-enabled.
            DOTween.Kill(TweenId);

            if (_isAbsorbing)
            {
                _isAbsorbing = false;
            }
        }

        private void OnDestroy()
        {
            DOTween.Kill(TweenId);
        }

        public void SetContext(CardDragContext context)
        {
            // Repeating the current context does nothing, so calling this every frame does not
            // restart the tweens. During an absorb, every request is dropped.
            if (_currentContext == context || _isAbsorbing)
                return;

            _currentContext = context;
            _animationId++;
            DOTween.Kill(TweenId);

            switch (context)
            {
                case CardDragContext.None: AnimateToNone(); break;
                case CardDragContext.OverSlot:
                // OverSlot and OverUnit share the same tilted look.
                case CardDragContext.OverUnit: AnimateToSlot(); break;
                case CardDragContext.OverMergeTarget: AnimateToMerge(); break;
            }
        }

        public void PlayAbsorbAnimation(Vector3 targetWorldPosition, Action onComplete = null)
        {
            // A call during a running absorb, or with no target, still invokes the callback at
            // once so the caller's flow goes on.
            if (_isAbsorbing || _visualTarget == null)
            {
                onComplete?.Invoke();
                return;
            }

            _isAbsorbing = true;
            _currentContext = CardDragContext.Absorbing;
            _animationId++;
            int currentAnimId = _animationId;

            DOTween.Kill(TweenId);
            // The object is reparented before the tween starts, and its world pose is kept while
            // it leaves its original parent.
            IsolateFromLayout();

            // Starting from the rest pose rather than the drag scale gives the punch and the
            // shrink a fixed starting size.
            _visualTarget.localScale = _initialScale;
            _visualTarget.localRotation = _baseRotation;

            if (_glowImage != null)
            {
                _glowImage.gameObject.SetActive(true);
                SetGlowAlpha(0.8f);
            }

            var sequence = DOTween.Sequence();
            // A quick 0.15 punch over 0.1 s with one vibration and no elasticity, followed by an
            // InBack shrink to zero.
            sequence.Append(_visualTarget.DOPunchScale(Vector3.one * 0.15f, 0.1f, 1, 0));
            sequence.Append(_visualTarget.DOScale(Vector3.zero, _absorbDuration).SetEase(Ease.InBack));

            if (_glowImage != null)
            {
                // Join attaches the glow fade to the shrink appended just before it, so both start
                // after the punch and both last _absorbDuration.
                sequence.Join(DOTween.To(() => _glowImage.color.a, x =>
                {
                    var c = _glowImage.color;
                    c.a = x;
                    _glowImage.color = c;
                }, 0f, _absorbDuration));
            }

            sequence.SetId(TweenId);
            // Independent update runs the sequence on unscaled time, so it still plays when
            // Time.timeScale is 0.
            sequence.SetUpdate(true);
            sequence.OnComplete(() =>
            {
                // If a reset or a newer absorb has bumped the counter in between, this stale
                // sequence does not finish the card or call back.
                if (currentAnimId == _animationId)
                {
                    FinishAbsorb();
                    onComplete?.Invoke();
                }
            });
        }

        /// <summary>
        /// Hard stop from any state. It kills the tweens, clears the flags, restores the parent and
        /// applies the rest pose with no animation.
        /// </summary>
        public void ResetImmediate()
        {
            DOTween.Kill(TweenId);
            _currentContext = CardDragContext.None;
            _isAbsorbing = false;
            RestoreParent();

            if (_visualTarget != null)
            {
                _visualTarget.localScale = _initialScale;
                _visualTarget.localRotation = _baseRotation;
            }

            if (_glowImage != null)
                _glowImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Takes the target's current scale and rotation as the new rest pose, which DragScale,
        /// absorb and ResetImmediate then use.
        /// </summary>
        public void CaptureBaseScale()
        {
            if (_visualTarget != null)
            {
                _initialScale = _visualTarget.localScale;
                _baseRotation = _visualTarget.localRotation;
            }
        }

        /// <summary>
        /// Forces the rest rotation to identity and requests the None context. If the context
        /// already is None, SetContext returns early and nothing is re-animated.
        /// </summary>
        public void CacheBaseState()
        {
            _baseRotation = Quaternion.identity;
            SetContext(CardDragContext.None);
        }

        private void AnimateToNone()
        {
            // Returns to the rest rotation but at drag scale, not the initial scale, so the card
            // stays drag-sized while it is held.
            _visualTarget.DOLocalRotateQuaternion(_baseRotation, _slotTransitionDuration)
                .SetEase(_transitionEase).SetId(TweenId);
            _visualTarget.DOScale(DragScale, _slotTransitionDuration)
                .SetEase(_transitionEase).SetId(TweenId);

            // The glow fades out in half the transition time and is hidden only once that fade
            // completes.
            if (_glowImage != null && _glowImage.gameObject.activeSelf)
            {
                DOTween.To(() => _glowImage.color.a, x =>
                {
                    var c = _glowImage.color;
                    c.a = x;
                    _glowImage.color = c;
                }, 0f, _slotTransitionDuration * 0.5f)
                .SetId(TweenId)
                .OnComplete(() => _glowImage.gameObject.SetActive(false));
            }
        }

        private void AnimateToSlot()
        {
            // Tilts the card around its local X axis, 45 degrees by default, and grows it slightly
            // above drag scale.
            var targetRotation = Quaternion.Euler(_slotRotationX, 0, 0);

            _visualTarget.DOLocalRotateQuaternion(targetRotation, _slotTransitionDuration)
                .SetEase(_transitionEase).SetId(TweenId);
            _visualTarget.DOScale(DragScale * 1.05f, _slotTransitionDuration)
                .SetEase(_transitionEase).SetId(TweenId);
        }

        private void AnimateToMerge()
        {
            _visualTarget.DOLocalRotateQuaternion(_baseRotation, _slotTransitionDuration)
                .SetEase(_transitionEase).SetId(TweenId);
            // Yoyo with -1 loops pulses endlessly between the current scale and the enlarged one
            // until the next Kill by TweenId.
            _visualTarget.DOScale(DragScale * _mergeScaleMax, _mergePulseDuration)
                .SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetId(TweenId);

            if (_glowImage != null)
            {
                _glowImage.gameObject.SetActive(true);
                // Alpha is zeroed first so the looping fade always pulses between 0 and 0.8.
                SetGlowAlpha(0f);

                DOTween.To(() => _glowImage.color.a, x =>
                {
                    var c = _glowImage.color;
                    c.a = x;
                    _glowImage.color = c;
                }, 0.8f, _mergePulseDuration)
                .SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetId(TweenId);
            }
        }

        private void IsolateFromLayout()
        {
            if (_isolationParent == null)
                return;

            // Parent and sibling index are stored so RestoreParent can put the object back at the
            // same place in its old parent's child order.
            _originalParent = transform.parent;
            _originalSiblingIndex = transform.GetSiblingIndex();

            var currentPosition = transform.position;
            var currentRotation = transform.rotation;

            transform.SetParent(_isolationParent, true);

            // Position and rotation are set again after the reparent to pin the world pose.
            transform.position = currentPosition;
            transform.rotation = currentRotation;
        }

        private void RestoreParent()
        {
            // Acts only after an isolation. Clearing the stored parent makes a second call do
            // nothing.
            if (_originalParent == null)
                return;

            transform.SetParent(_originalParent, true);
            transform.SetSiblingIndex(_originalSiblingIndex);
            _originalParent = null;
        }

        private void FinishAbsorb()
        {
            _isAbsorbing = false;
            _currentContext = CardDragContext.None;

            if (_glowImage != null)
                _glowImage.gameObject.SetActive(false);

            // The card is left at zero scale and, if isolated, under the isolation parent.
            // ResetImmediate brings both back.
            if (_visualTarget != null)
                _visualTarget.localScale = Vector3.zero;
        }

        private void SetGlowAlpha(float alpha)
        {
            if (_glowImage == null)
                return;

            var c = _glowImage.color;
            c.a = alpha;
            _glowImage.color = c;
        }
    }
}
