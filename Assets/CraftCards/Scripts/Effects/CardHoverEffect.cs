/*
 * Runs a staggered "pop" on up to three info containers (top, middle, bottom): each one scales by
 * its own factor and moves up or down by its own offset, and can be raised in sibling order so it
 * draws above the others. Awake records each container's resting position, scale and sibling
 * index, and every animation runs from or back to those cached values. PopIn starts the pop at
 * once, and PopOut waits a short cooldown that a new PopIn can cancel. All tweens are targeted at
 * this component and run on unscaled time, so killing by target stops them and they keep running
 * while time is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace CraftCards
{
    /// <summary>
    /// Hover and selection effect.
    /// Each container has its own scale and movement depending on the position.
    /// </summary>
    public class CardHoverEffect : MonoBehaviour
    {
        [Header("Pop Animation - Scale")]
        [SerializeField, Range(1f, 1.5f)] private float _topPopScale = 1.15f;
        [SerializeField, Range(1f, 1.5f)] private float _middlePopScale = 1.12f;
        [SerializeField, Range(1f, 1.3f)] private float _bottomPopScale = 1.08f;
        
        [Header("Pop Animation - Offset")]
        [SerializeField, Range(0f, 30f)] private float _topPopOffset = 10f;
        [SerializeField, Range(-30f, 0f)] private float _bottomPopOffset = -8f;
        
        [Header("Info Containers")]
        [SerializeField] private RectTransform _topContainer;
        [SerializeField] private RectTransform _middleContainer;
        [SerializeField] private RectTransform _bottomContainer;
        
        [Header("Container Backgrounds")]
        [SerializeField] private Image _topBackground;
        [SerializeField] private Image _middleBackground;
        [SerializeField, Range(-10f, 10f)] private float _middlePopOffset = 0f;
        
        [Header("Timing")]
        [SerializeField, Range(0.1f, 0.5f)] private float _popInDuration = 0.22f;
        [SerializeField, Range(0.05f, 0.3f)] private float _popOutDuration = 0.12f;
        [SerializeField, Range(0f, 0.08f)] private float _staggerDelay = 0.03f;
        
        [Header("Anti-Flicker")]
        [SerializeField, Range(0.1f, 0.3f)] private float _exitCooldown = 0.15f;
        
        [Header("Z-Order")]
        [SerializeField] private bool _adjustSiblingOrder = true;
        
        [Header("Easing")]
        [SerializeField] private Ease _easeIn = Ease.OutBack;
        [SerializeField] private Ease _easeOut = Ease.InQuad;
        
        /// <summary>
        /// _sequence holds the running pop animation, and _exitDelayTween holds the pending delayed
        /// pop-out. _exitScheduled stops a second PopOut from queuing while one is waiting.
        /// </summary>
        private Sequence _sequence;
        private Tween _exitDelayTween;
        private bool _isPopped;
        private bool _isAnimating;
        private bool _exitScheduled;
        private ContainerData[] _containers;
        private bool _initialized;
        
        /// <summary>
        /// Resting state and pop settings for one container, recorded once in Awake; the animation
        /// targets are always computed from these values.
        /// </summary>
        private struct ContainerData
        {
            public RectTransform Rect;
            public Vector2 OriginalPosition;
            public Vector3 OriginalScale;
            public int OriginalSiblingIndex;
            public float PopScale;
            public float PopOffset;
        }
        
        private void Awake() => CacheContainers();
        
        /// <summary>
        /// On disable the tweens are killed and the flags cleared, but positions, scales and
        /// sibling order are not restored here.
        /// </summary>
        private void OnDisable() => ForceReset();
        
        private void OnDestroy() => KillAllTweens();
        
        /// <summary>Activate hover effect.</summary>
        public void PopIn()
        {
            if (!_initialized) return;
            
            // Cancels any pending exit first, even if already popped; this is what keeps a quick
            // leave-and-return within the cooldown from triggering a pop-out.
            CancelScheduledExit();
            
            if (_isPopped) return;
            
            _isPopped = true;
            AnimatePop(true);
        }
        
        /// <summary>Deactivate hover effect with delay.</summary>
        public void PopOut()
        {
            if (!_initialized || !_isPopped) return;
            // Repeated PopOut calls during the cooldown are ignored, so only the first one sets
            // the exit timing.
            if (_exitScheduled) return;
            
            _exitScheduled = true;
            
            // After the cooldown (0.15 s by default, unscaled time) the card pops out only if it
            // is still marked popped; ResetImmediate and PopIn both clear the scheduled state or
            // the popped state first.
            _exitDelayTween = DOVirtual.DelayedCall(_exitCooldown, () =>
            {
                _exitScheduled = false;
                
                if (_isPopped)
                {
                    _isPopped = false;
                    AnimatePop(false);
                }
            }).SetUpdate(true).SetTarget(this);
        }
        
        /// <summary>Force immediate reset without animation.</summary>
        public void ResetImmediate()
        {
            // Snaps every cached container back to rest, including its original sibling index when
            // sibling adjustment is on. ForceStopAndReset below does the same but leaves sibling
            // order untouched.
            KillAllTweens();
            
            _isPopped = false;
            _isAnimating = false;
            _exitScheduled = false;
            
            if (!_initialized) return;
            
            for (int i = 0; i < _containers.Length; i++)
            {
                ref var c = ref _containers[i];
                if (c.Rect == null) continue;
                
                c.Rect.anchoredPosition = c.OriginalPosition;
                c.Rect.localScale = c.OriginalScale;
                
                if (_adjustSiblingOrder)
                {
                    c.Rect.SetSiblingIndex(c.OriginalSiblingIndex);
                }
            }
        }
        
        /// <summary>Apply element color to background images.</summary>
        public void ApplyElementColors(Color primaryColor, Color secondaryColor)
        {
            if (_topBackground != null)
            {
                // Only the RGB channels change; each background keeps its current alpha.
                Color bgTop = primaryColor;
                bgTop.a = _topBackground.color.a;
                _topBackground.color = bgTop;
            }
            
            if (_middleBackground != null)
            {
                Color bgMiddle = secondaryColor;
                bgMiddle.a = _middleBackground.color.a;
                _middleBackground.color = bgMiddle;
            }
        }
        
        /// <summary>Reset colors to white.</summary>
        public void ResetElementColors()
        {
            if (_topBackground != null)
            {
                Color white = Color.white;
                white.a = _topBackground.color.a;
                _topBackground.color = white;
            }
            
            if (_middleBackground != null)
            {
                Color white = Color.white;
                white.a = _middleBackground.color.a;
                _middleBackground.color = white;
            }
        }
        
        /// <summary>Force stop and reset without animation.</summary>
        public void ForceStopAndReset()
        {
            // Same as ResetImmediate, except that sibling indices are left where the last pop
            // placed them.
            KillAllTweens();
            
            _isPopped = false;
            _isAnimating = false;
            _exitScheduled = false;
            
            if (_initialized)
            {
                for (int i = 0; i < _containers.Length; i++)
                {
                    ref var c = ref _containers[i];
                    if (c.Rect == null) continue;
                    
                    c.Rect.anchoredPosition = c.OriginalPosition;
                    c.Rect.localScale = c.OriginalScale;
                }
            }
        }
        
        private void CancelScheduledExit()
        {
            _exitScheduled = false;
            _exitDelayTween?.Kill();
            _exitDelayTween = null;
        }
        
        private void AnimatePop(bool popIn)
        {
            // Killing the previous sequence does not run its OnComplete, so a pop-in that
            // interrupts a pop-out skips that sibling restore and sets its own order instead.
            _sequence?.Kill();
            _isAnimating = true;
            
            _sequence = DOTween.Sequence();
            
            float duration = popIn ? _popInDuration : _popOutDuration;
            Ease ease = popIn ? _easeIn : _easeOut;
            
            // Animate each container on its own: TOP → BOTTOM
            for (int i = 0; i < _containers.Length; i++)
            {
                ref var c = ref _containers[i];
                if (c.Rect == null) continue;
                
                // Pop-in staggers by slot index: with 0.03 s the top starts at 0, the middle at
                // 0.03 and the bottom at 0.06. Pop-out starts all of them together. An empty slot
                // still takes its index in this timing.
                float delay = popIn ? i * _staggerDelay : 0f;
                
                Vector2 targetPos = popIn
                    ? c.OriginalPosition + Vector2.up * c.PopOffset
                    : c.OriginalPosition;
                
                Vector3 targetScale = popIn
                    ? c.OriginalScale * c.PopScale
                    : c.OriginalScale;
                
                if (_adjustSiblingOrder && popIn)
                {
                    // The top asks for its original index plus 3, the middle plus 2 and the bottom
                    // plus 1, which moves them later among their siblings; UI draws later siblings
                    // on top of earlier ones.
                    int targetIndex = c.OriginalSiblingIndex + (_containers.Length - i);
                    c.Rect.SetSiblingIndex(targetIndex);
                }
                
                // Copied to a local so that the getter and setter lambdas capture this container's
                // transform rather than the struct reference.
                var rect = c.Rect;

                _sequence.Insert(delay, DOTween.To(
                    () => rect.anchoredPosition,
                    x => rect.anchoredPosition = x,
                    targetPos,
                    duration
                ).SetEase(ease));
                
                _sequence.Insert(delay, rect.DOScale(targetScale, duration)
                    .SetEase(ease));
            }
            
            if (_adjustSiblingOrder && !popIn)
            {
                // After pop-out the original sibling order is restored only when the sequence
                // finishes, so the containers stay on top while they shrink back.
                _sequence.OnComplete(() =>
                {
                    for (int i = 0; i < _containers.Length; i++)
                    {
                        if (_containers[i].Rect != null)
                            _containers[i].Rect.SetSiblingIndex(_containers[i].OriginalSiblingIndex);
                    }
                    _isAnimating = false;
                });
            }
            else
            {
                _sequence.OnComplete(() => _isAnimating = false);
            }
            
            _sequence.SetTarget(this);
            // Runs on unscaled time, so the pop still plays when Time.timeScale is zero.
            _sequence.SetUpdate(true);
        }
        
        private void CacheContainers()
        {
            // The array always has three slots; a missing container leaves a default entry with a
            // null Rect, which every loop skips. _initialized is set either way.
            _containers = new ContainerData[3];
            CacheContainer(0, _topContainer, _topPopScale, _topPopOffset);
            CacheContainer(1, _middleContainer, _middlePopScale, _middlePopOffset);
            CacheContainer(2, _bottomContainer, _bottomPopScale, _bottomPopOffset);
            _initialized = true;
        }
        
        private void CacheContainer(int index, RectTransform rect, float scale, float offset)
        {
            if (rect == null) return;
            
            _containers[index] = new ContainerData
            {
                Rect = rect,
                OriginalPosition = rect.anchoredPosition,
                OriginalScale = rect.localScale,
                OriginalSiblingIndex = rect.GetSiblingIndex(),
                PopScale = scale,
                PopOffset = offset
            };
        }
        
        private void ForceReset()
        {
            KillAllTweens();
            _isPopped = false;
            _isAnimating = false;
            _exitScheduled = false;
        }
        
        private void KillAllTweens()
        {
            // Kills every tween targeted at this component without completing it, which includes
            // the sequence and the delayed exit, and then clears both references.
            DOTween.Kill(this, false);
            _sequence?.Kill();
            _sequence = null;
            _exitDelayTween?.Kill();
            _exitDelayTween = null;
        }
    }
}
