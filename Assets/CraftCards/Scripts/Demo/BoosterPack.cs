/*
 * Turns a UI booster pack into a tear-to-open control. Dragging moves the top part along the drag
 * direction and shakes the body in proportion to the drag distance. Once the pointer is
 * _ripThreshold pixels from where the drag began, the pack opens: it fires OnPackOpened, plays
 * particles, and runs a flash and a fade that end by deactivating the object. Releasing earlier
 * snaps both parts back. _isOpened is never cleared, so the event fires at most once per component
 * instance, and after that the drag and hover handlers do nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace CraftCards.Demo
{
    /// <summary>
    /// Representação visual interativa de um Booster Pack de cartas. 
    /// O jogador arrasta claramente para rasgar a embalagem antes da abertura revelar as novas cartas.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class BoosterPack : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Visual Parts")]
        [Tooltip("The top part of the pack that the user drags.")]
        [SerializeField] private RectTransform _topPart;
        
        [Tooltip("The main body of the pack that shakes.")]
        [SerializeField] private RectTransform _bodyPart;
        
        [Tooltip("Full-screen white overlay for flash effect (Raycast Target must be OFF).")]
        [SerializeField] private UnityEngine.UI.Image _flashOverlay;
        
        [Header("Physics Settings")]
        [Tooltip("Distance (in pixels) the user must drag to rip the pack.")]
        [SerializeField] private float _ripThreshold = 100f;
        
        [Tooltip("Intensity of the shaking effect while dragging.")]
        [SerializeField] private float _shakeIntensity = 5f;
        
        /// <summary>
        /// Evaluated over normalized time 0–1 of a 0.5 s flash. With these keys the overlay reaches
        /// full alpha at 0.05 s and is back to zero by 0.25 s.
        /// </summary>
        [SerializeField] private AnimationCurve _flashCurve = new AnimationCurve(
            new Keyframe(0f, 0f), new Keyframe(0.1f, 1f), new Keyframe(0.5f, 0f)
        );

        [Header("Effects")]
        [SerializeField] private ParticleSystem _ripParticles;

        [Header("Events")]
        public UnityEvent OnPackOpened;

        /// <summary>
        /// Screen-space pointer position at drag start; the distance is measured from here, not
        /// from the previous frame.
        /// </summary>
        private Vector2 _startDragPos;
        private Vector2 _topPartStartPos;
        private bool _isDragging = false;
        private bool _isOpened = false;
        private CanvasGroup _canvasGroup;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            // The rest position is captured once here and is used both as the origin for
            // displacement and as the reset target.
            if (_topPart) _topPartStartPos = _topPart.anchoredPosition;
        }

        /// <summary>
        /// A drag begun after opening leaves _isDragging false, so OnDrag ignores it.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_isOpened) return;
            _isDragging = true;
            _startDragPos = eventData.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_isOpened || !_isDragging) return;

            Vector2 currentPos = eventData.position;
            float distance = Vector2.Distance(currentPos, _startDragPos);

            // Move top part upwards/away to simulate tearing
            if (_topPart)
            {
                // Clamp movement to threshold
                float moveDist = Mathf.Clamp(distance, 0f, _ripThreshold + 20f);
                // The direction follows the pointer, so the top part can move any way, not only
                // up. Example: with _ripThreshold 100, a jump to 150 px moves it 120 px along dir
                // in the same frame that it rips.
                Vector2 dir = (currentPos - _startDragPos).normalized;
                _topPart.anchoredPosition = _topPartStartPos + (dir * moveDist);
            }

            // Shake body based on drag distance (shake intensity ramps up)
            if (_bodyPart)
            {
                // The amplitude grows linearly with distance. At 50 of 100 px with intensity 5,
                // each axis gets a random offset in ±2.5. The body's rest position is assumed to
                // be zero, matching ResetParts.
                float shakeStrength = (distance / _ripThreshold) * _shakeIntensity;
                _bodyPart.anchoredPosition = new Vector2(
                    Random.Range(-shakeStrength, shakeStrength),
                    Random.Range(-shakeStrength, shakeStrength)
                );
            }

            // The check runs after the parts are moved, so on the ripping frame the body is left
            // at its last shaken offset.
            if (distance >= _ripThreshold)
            {
                RipPack();
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Releasing before the threshold restores both parts. After a rip, the parts stay
            // where they were.
            _isDragging = false;
            if (!_isOpened)
            {
                ResetParts();
            }
        }

        private void RipPack()
        {
            // The flags are set before the event fires, so any drag callback during or after the
            // listeners sees the pack as opened.
            _isOpened = true;
            _isDragging = false;

            // Fire event
            OnPackOpened?.Invoke();

            // Spawn particles
            if (_ripParticles) _ripParticles.Play();

            // Start flash & fade routine
            StartCoroutine(FlashRoutine());
            // Both coroutines start together and each lasts about 0.5 s.
            StartCoroutine(FadeOutPack());
        }

        private void ResetParts()
        {
            if (_topPart) _topPart.anchoredPosition = _topPartStartPos;
            if (_bodyPart) _bodyPart.anchoredPosition = Vector2.zero;
        }

        private IEnumerator FlashRoutine()
        {
            // Without an overlay there is no flash, but the fade still runs.
            if (!_flashOverlay) yield break;

            float duration = 0.5f;
            float elapsed = 0f;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // On the last frame t can land slightly above 1.
                float t = elapsed / duration;
                float alpha = _flashCurve.Evaluate(t);

                var color = _flashOverlay.color;
                color.a = alpha;
                _flashOverlay.color = color;
                
                yield return null;
            }
        }

        private IEnumerator FadeOutPack()
        {
            float fadeDuration = 0.5f;
            // The fade starts from the group's current alpha, not from an assumed 1.
            float startAlpha = _canvasGroup.alpha;
            float t = 0f;

            while (t < 1f)
            {
                // t advances by deltaTime / 0.5; at 60 fps that is about 0.033 per frame, or
                // roughly 30 frames.
                t += Time.deltaTime * (1f / fadeDuration);
                _canvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, t);
                yield return null;
            }

            // Deactivating the object also stops any coroutine still running on it.
            gameObject.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The hover enlargement applies only before opening, so the fading pack is not
            // rescaled.
            if (!_isOpened) transform.localScale = Vector3.one * 1.05f;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_isOpened) transform.localScale = Vector3.one;
        }
    }
}
