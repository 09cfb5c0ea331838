/*
 * Drives one card in a UI hand. Pointer, drag and navigation events become flags (hover, drag,
 * external control, selection animation), and Update reads those flags each frame to ease the card
 * toward the hand pose, a raised hover pose or the pointer. Hover requests go to the parent
 * HandManager when one was found, and straight to SetHoverState otherwise. Depth is set through
 * both the sibling index and the card's own override-sorting Canvas. The original sibling index is
 * cached once so it can be restored, and every sortingOrder is capped by
 * SortingConfig.MaxAllowedOrder. While PauseState reports paused, input is ignored and Update
 * holds the card at its base order instead of moving it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using DG.Tweening;

namespace CraftCards
{
    /// <summary>
    /// CacheComponents turns on overrideSorting for the required Canvas so each card sets its own
    /// sortingOrder. Dragging turns off blocksRaycasts on the CanvasGroup so raycasts reach
    /// whatever lies under the card.
    /// </summary>
    [RequireComponent(typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasGroup))]
    public class CardInteraction : MonoBehaviour,
        IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler,
        IDragHandler, IEndDragHandler, IPointerClickHandler,
        ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
    {
        /// <summary>
        /// The speeds are multiplied by Time.deltaTime to form the Lerp and Slerp factor. At 60 fps
        /// a MoveSpeed of 15 gives 15 / 60 = 0.25 of the remaining distance per frame, and dragging
        /// uses twice that.
        /// </summary>
        [Serializable] public class MovementConfig
        {
            [Header("Hover")]
            [Range(1f, 1.5f)] public float HoverScale = 1.2f;
            /// <summary>
            /// Applied along transform.up, either to the visual child's local position or added to
            /// the hand position when there is no separate visual.
            /// </summary>
            [Range(0f, 150f)] public float HoverYOffset = 50f;

            [Header("Physics")]
            [Range(5f, 50f)] public float MoveSpeed = 15f;
            [Range(5f, 50f)] public float RotationSpeed = 15f;
            /// <summary>
            /// Scales the frame's horizontal pointer delta into a tilt in degrees: a delta of 10
            /// gives 10 * 0.05 * 20 = 10 degrees, and the result is clamped to ±45.
            /// </summary>
            [Range(0f, 45f)] public float DragTiltIntensity = 20f;
        }

        [Serializable] public class AnimationConfig
        {
            [Header("Spawn")]
            public float SpawnDuration = 0.4f;
            /// <summary>
            /// The spawn picks a random Z angle in [-SpawnRotationShake, SpawnRotationShake] and
            /// rotates back to identity over SpawnDuration.
            /// </summary>
            public float SpawnRotationShake = 15f;
            public AnimationCurve SpawnCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

            [Header("Selection")]
            public float SelectDuration = 0.25f;
        }

        /// <summary>
        /// Centraliza os valores de ordenação do canvas.
        /// Para alterar profundidades relativas, modifique apenas esta classe.
        /// </summary>
        [Serializable] public class SortingConfig
        {
            [Tooltip("Ordem base. Cards normais usam este valor.")]
            public int BaseOrder = 10;
            [Tooltip("Offset adicional quando em hover.")]
            public int HoverOffset = 10;
            [Tooltip("Offset adicional quando em drag.")]
            public int DragOffset = 30;
            [Tooltip("Offset adicional durante seleção/clique.")]
            public int SelectOffset = 20;
            /// <summary>
            /// With the defaults, hover gives 10 + 10 = 20, selection 30 and drag 40, all under the
            /// cap. If SetBaseSortingOrder raises the base to 20, drag asks for 50 and ClampedOrder
            /// returns 45.
            /// </summary>
            [Tooltip("Teto de sortingOrder. Nunca ultrapasse o PauseMenuCanvas (Sort 100).")]
            public int MaxAllowedOrder = 45;
        }

        [Header("Architecture")]
        [SerializeField] private Transform _visualTarget;

        [Header("Visual Controllers")]
        [SerializeField] private CardHoverEffect _hoverEffect;
        [SerializeField] private CardDragVisualController _dragVisual;

        [Header("Permissions")]
        [SerializeField] private bool _isDraggable = true;
        [SerializeField] private bool _isClickable = true;

        [Header("Configuration")]
        [SerializeField] private MovementConfig _movement = new MovementConfig();
        [SerializeField] private AnimationConfig _animation = new AnimationConfig();
        [SerializeField] private SortingConfig _sorting = new SortingConfig();

        [Header("Anti-Flicker")]
        [Range(0.05f, 0.25f)]
        [SerializeField] private float _exitDelay = 0.12f;

        [Header("Events")]
        public UnityEngine.Events.UnityEvent<CardInteraction> OnCardClicked;
        public UnityEngine.Events.UnityEvent<CardInteraction> OnCardDragEnded;
        public UnityEngine.Events.UnityEvent<CardInteraction> OnCardDragging;

        /// <summary>
        /// The topmost canvas. Its render mode decides whether pointer pixels can be used directly
        /// as positions.
        /// </summary>
        private Canvas _rootCanvas;
        private Canvas _myCanvas;
        private CanvasGroup _canvasGroup;
        private HandManager _handManager;
        private RectTransform _rootRect;
        private Transform _moveTarget;

        /// <summary>
        /// Captured in Awake, before the spawn animation sets the scale to zero. Every scale ease
        /// and reset returns to it.
        /// </summary>
        private Vector3 _baseScale;
        /// <summary>
        /// While true, Update does nothing, so the selection sequence alone controls the scale.
        /// </summary>
        private bool _isAnimatingSelection = false;
        private Sequence _activeSequence;
        private Tween _exitDelayTween;

        /// <summary>
        /// World offset between the card and the pointer at drag start, so the card keeps its grab
        /// point instead of jumping under the pointer.
        /// </summary>
        private Vector3 _dragOffset;
        private Plane _dragPlane;

        /// <summary>
        /// While this is not None during a drag, ProcessRotation and ProcessScale leave the
        /// transform to _dragVisual.
        /// </summary>
        private CardDragContext _currentDragContext = CardDragContext.None;

        /// <summary>
        /// True from pointer enter until pointer exit. The delayed exit callback checks it, so a
        /// re-entry during the delay keeps the hover.
        /// </summary>
        private bool _hoverIntentActive = false;
        /// <summary>
        /// Set when an exit event arrives while the pointer is still inside the cached rect, for
        /// example after the card has risen or grown. Update then polls until the pointer really
        /// leaves.
        /// </summary>
        private bool _needsManualHoverExitCheck = false;
        /// <summary>
        /// Screen bounds of the card taken when hover starts, before the hover offset and scale
        /// move it.
        /// </summary>
        private Rect _hoverZoneScreenRect;

        /// <summary>
        /// Meaningful only while _siblingCached is true.
        /// </summary>
        private int _originalSiblingIndex;
        private bool _siblingCached = false;

        public bool IsDragging { get; private set; }
        public bool IsHovering { get; private set; }
        /// <summary>
        /// Set by BeginExternalControl. While it is true, Update and most input handlers return
        /// early.
        /// </summary>
        public bool IsExternallyControlled { get; private set; } = false;

        /// <summary>
        /// World-space pose that the card eases toward whenever it is not being dragged. It is
        /// written by other code.
        /// </summary>
        public Vector3 TargetHandPosition { get; set; }
        public Quaternion TargetHandRotation { get; set; }

        /// <summary>
        /// Raised only from SetHoverState, and only when the value actually changes.
        /// </summary>
        public event Action<bool> OnHoverStateChanged;

        public MovementConfig Movement => _movement;
        public Transform VisualTarget => _moveTarget;
        public Vector3 BaseScale => _baseScale;
        public RectTransform RootRect => _rootRect;

        static bool GameIsPaused => PauseState.IsPaused;

        /// <summary>
        /// Caps only the upper side: 55 becomes 45, while low or negative values pass unchanged.
        /// </summary>
        private int ClampedOrder(int desiredOrder) =>
            Mathf.Min(desiredOrder, _sorting.MaxAllowedOrder);

        /// <summary>
        /// Components are cached and the base sorting applied before the card registers with
        /// CardSortingManager.
        /// </summary>
        private void Awake()
        {
            CacheComponents();
            CardSortingManager.Register(this);
        }

        /// <summary>
        /// Runs after Awake, so _baseScale already holds the real scale the spawn grows toward.
        /// </summary>
        private void Start() => PlaySpawnAnimation();

        private void Update()
        {
            // External control or a running selection animation freezes all per-frame movement.
            // While paused, the base order is enforced instead.
            if (IsExternallyControlled || _isAnimatingSelection) return;

            if (GameIsPaused)
            {
                EnforcePauseSortingOrder();
                return;
            }

            ProcessMovement();
            ProcessRotation();
            ProcessScale();
            // Runs after movement so the hover exit check uses this frame's state.
            ProcessManualHoverExit();
        }

        /// <summary>
        /// Ends hover at once, with no exit delay, once the pointer leaves the rect cached when
        /// hover began.
        /// </summary>
        private void ProcessManualHoverExit()
        {
            if (!_needsManualHoverExitCheck || !IsHovering || IsDragging || IsExternallyControlled)
                return;

            if (!IsPointerInsideHoverZone())
            {
                _needsManualHoverExitCheck = false;
                _hoverIntentActive = false;
                CancelExitDelay();
                RequestHover(false);
            }
        }

        /// <summary>
        /// Converts the four world corners to screen space. For an overlay canvas, world
        /// coordinates are already pixels, so the corners are cast directly. Taking the min and max
        /// of all four gives an axis-aligned box even for a rotated card: corners spanning x 100 to
        /// 300 and y 50 to 400 give Rect(100, 50, 200, 350).
        /// </summary>
        private void CacheHoverZone()
        {
            Camera cam = (_rootCanvas != null && _rootCanvas.renderMode != RenderMode.ScreenSpaceOverlay)
                ? _rootCanvas.worldCamera : null;

            Vector3[] corners = new Vector3[4];
            _rootRect.GetWorldCorners(corners);

            float minX = float.MaxValue, minY = float.MaxValue;
            float maxX = float.MinValue, maxY = float.MinValue;

            for (int i = 0; i < 4; i++)
            {
                Vector2 sp = cam != null
                    ? RectTransformUtility.WorldToScreenPoint(cam, corners[i])
                    : (Vector2)corners[i];

                if (sp.x < minX) minX = sp.x;
                if (sp.y < minY) minY = sp.y;
                if (sp.x > maxX) maxX = sp.x;
                if (sp.y > maxY) maxY = sp.y;
            }

            _hoverZoneScreenRect = new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// With no pointer device, (0, 0) is tested.
        /// </summary>
        private bool IsPointerInsideHoverZone() =>
            _hoverZoneScreenRect.Contains(Pointer.current?.position.ReadValue() ?? Vector2.zero);

        private void OnDestroy()
        {
            CardSortingManager.Unregister(this);
            KillAllTweens();
        }

        /// <summary>
        /// Tweens are killed and the pending-hover flags cleared, so re-enabling does not resume a
        /// half-finished exit or selection.
        /// </summary>
        private void OnDisable()
        {
            KillAllTweens();
            _isAnimatingSelection = false;
            _hoverIntentActive = false;
            _needsManualHoverExitCheck = false;
        }

        // ===================================================================
        // PAUSE INTEGRATION
        // ===================================================================

        public void ForceBaseOrderImmediate()
        {
            // Drops hover and drag at once, with no tweens, then restores the sibling index, base
            // order and base scale.
            if (IsHovering)
            {
                IsHovering = false;
                if (_handManager != null) _handManager.RequestUnhover(this);
                _hoverIntentActive = false;
                _needsManualHoverExitCheck = false;
                _hoverEffect?.ResetImmediate();
                CancelExitDelay();
            }

            if (IsDragging)
            {
                IsDragging = false;
                if (_handManager != null) _handManager.IsAnyCardDragging = false;
                if (_canvasGroup != null) _canvasGroup.blocksRaycasts = true;
                _dragVisual?.ResetImmediate();
                _currentDragContext = CardDragContext.None;
            }

            if (_siblingCached && transform.parent != null)
            {
                // Siblings may have been added or removed since the index was cached. A cached
                // index of 7 with 5 children clamps to 4.
                int maxIndex = transform.parent.childCount - 1;
                int clampedIndex = Mathf.Clamp(_originalSiblingIndex, 0, maxIndex);
                transform.SetSiblingIndex(clampedIndex);
                _siblingCached = false;
            }

            if (_myCanvas != null)
                _myCanvas.sortingOrder = ClampedOrder(_sorting.BaseOrder);

            if (_moveTarget != null)
                _moveTarget.localScale = _baseScale;
        }

        /// <summary>
        /// Resets only the canvas order and leaves hover, drag and sibling state as they are.
        /// </summary>
        public void RestoreSortingAfterPause()
        {
            if (_myCanvas != null)
                _myCanvas.sortingOrder = ClampedOrder(_sorting.BaseOrder);
        }

        /// <summary>
        /// Runs every paused frame and writes sortingOrder only when it differs. Any hover or drag
        /// is cleared on the card itself, and the visuals are reset.
        /// </summary>
        private void EnforcePauseSortingOrder()
        {
            if (_myCanvas == null) return;

            int desired = ClampedOrder(_sorting.BaseOrder);
            if (_myCanvas.sortingOrder != desired)
                _myCanvas.sortingOrder = desired;

            if (IsHovering || IsDragging)
            {
                IsHovering = false;
                _hoverIntentActive = false;
                _needsManualHoverExitCheck = false;
                _hoverEffect?.ResetImmediate();

                if (IsDragging)
                {
                    IsDragging = false;
                    if (_handManager != null) _handManager.IsAnyCardDragging = false;
                    if (_canvasGroup != null) _canvasGroup.blocksRaycasts = true;
                    _dragVisual?.ResetImmediate();
                }

                RestoreNormalOrder();
            }
        }

        private void CacheComponents()
        {
            // The HandManager and the root canvas are looked up in the parents. overrideSorting
            // lets this card's sortingOrder apply regardless of its parent canvas.
            _rootRect = GetComponent<RectTransform>();
            _myCanvas = GetComponent<Canvas>();
            _canvasGroup = GetComponent<CanvasGroup>();
            _handManager = GetComponentInParent<HandManager>();

            Canvas parentCanvas = GetComponentInParent<Canvas>();
            if (parentCanvas != null) _rootCanvas = parentCanvas.rootCanvas;

            _moveTarget = _visualTarget != null ? _visualTarget : transform;
            _baseScale = _moveTarget.localScale;

            if (_myCanvas != null)
            {
                _myCanvas.overrideSorting = true;
                _myCanvas.sortingOrder = ClampedOrder(_sorting.BaseOrder);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (GameIsPaused) return;
            if (IsDragging || IsExternallyControlled) return;
            // While any card is being dragged, passing over other cards does not hover them.
            if (_handManager != null && _handManager.IsAnyCardDragging) return;

            _hoverIntentActive = true;
            _needsManualHoverExitCheck = false;
            CancelExitDelay();

            // The zone is cached only on the first enter, so re-entering while still hovered keeps
            // the unraised rect.
            if (!IsHovering) CacheHoverZone();

            RequestHover(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (GameIsPaused) return;
            if (IsDragging || IsExternallyControlled) return;

            // If the pointer is still inside the original bounds, the exit is deferred to the
            // per-frame check.
            if (IsHovering && IsPointerInsideHoverZone())
            {
                _needsManualHoverExitCheck = true;
                return;
            }

            _hoverIntentActive = false;
            _needsManualHoverExitCheck = false;

            CancelExitDelay();

            // The callback checks the state again when it fires. SetTarget(this) lets
            // DOTween.Kill(this) in KillAllTweens remove it.
            _exitDelayTween = DOVirtual.DelayedCall(_exitDelay, () =>
            {
                if (!_hoverIntentActive && !IsDragging && !IsExternallyControlled)
                    RequestHover(false);
            }).SetTarget(this);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (GameIsPaused) return;
            if (!_isDraggable || IsExternallyControlled) return;
            BeginDrag();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (GameIsPaused) return;
            if (!_isDraggable || IsExternallyControlled) return;
            OnCardDragging?.Invoke(this);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // When paused, a drag in progress is fully reset instead of ended, and OnCardDragEnded
            // is not raised. A drag that began before dragging was disabled still ends normally.
            if (GameIsPaused) { if (IsDragging) ForceReturnToHand(); return; }
            if (!_isDraggable && !IsDragging) return;
            EndDrag();
            OnCardDragEnded?.Invoke(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (GameIsPaused) return;
            // Only the left button selects.
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!_isClickable || IsDragging || IsExternallyControlled) return;
            PlaySelectionAnimation();
        }

        /// <summary>
        /// Without a HandManager, the card changes its own hover state directly.
        /// </summary>
        private void RequestHover(bool active)
        {
            if (_handManager != null)
            {
                if (active) _handManager.RequestHover(this);
                else _handManager.RequestUnhover(this);
            }
            else
            {
                SetHoverState(active);
            }
        }

        /// <summary>
        /// Does nothing if the state is unchanged. It refuses to turn hover on while paused but
        /// always allows turning it off. During a drag the order is left to the drag, and the hover
        /// effect pops out.
        /// </summary>
        public void SetHoverState(bool active)
        {
            if (IsHovering == active) return;
            if (GameIsPaused && active) return;

            IsHovering = active;

            if (!IsDragging)
            {
                if (active) BringToFrontForHover();
                else RestoreNormalOrder();
            }

            if (_hoverEffect != null)
            {
                if (active && !IsDragging) _hoverEffect.PopIn();
                else _hoverEffect.PopOut();
            }

            OnHoverStateChanged?.Invoke(active);
        }

        private void BringToFrontForHover()
        {
            // The index is cached only once, so a hover followed by a drag still restores the true
            // original position.
            if (!_siblingCached && transform.parent != null)
            { _originalSiblingIndex = transform.GetSiblingIndex(); _siblingCached = true; }

            if (transform.parent != null) transform.SetAsLastSibling();

            if (_myCanvas != null)
                _myCanvas.sortingOrder = ClampedOrder(_sorting.BaseOrder + _sorting.HoverOffset);
        }

        private void BringToFrontForDrag()
        {
            if (!_siblingCached && transform.parent != null)
            { _originalSiblingIndex = transform.GetSiblingIndex(); _siblingCached = true; }

            if (transform.parent != null) transform.SetAsLastSibling();

            if (_myCanvas != null)
                _myCanvas.sortingOrder = ClampedOrder(_sorting.BaseOrder + _sorting.DragOffset);
        }

        /// <summary>
        /// Puts the card back at its cached index, clamped to the current child count, and at the
        /// base order.
        /// </summary>
        private void RestoreNormalOrder()
        {
            if (_siblingCached && transform.parent != null)
            {
                int maxIndex = transform.parent.childCount - 1;
                int clampedIndex = Mathf.Clamp(_originalSiblingIndex, 0, maxIndex);
                transform.SetSiblingIndex(clampedIndex);
                _siblingCached = false;
            }

            if (_myCanvas != null)
                _myCanvas.sortingOrder = ClampedOrder(_sorting.BaseOrder);
        }

        private void BeginDrag()
        {
            // Hover is cleared locally before the unhover request, and the offset is taken from
            // the card's current position.
            IsDragging = true;
            IsHovering = false;
            _hoverIntentActive = false;
            _needsManualHoverExitCheck = false;
            CancelExitDelay();
            _hoverEffect?.ResetImmediate();

            if (_handManager != null)
            {
                _handManager.IsAnyCardDragging = true;
                _handManager.RequestUnhover(this);
            }

            BringToFrontForDrag();
            if (_canvasGroup != null) _canvasGroup.blocksRaycasts = false;

            _dragOffset = transform.position - GetWorldPointerPosition();
            _currentDragContext = CardDragContext.None;
            _dragVisual?.CacheBaseState();
        }

        private void EndDrag()
        {
            IsDragging = false;
            if (_handManager != null) _handManager.IsAnyCardDragging = false;

            RestoreNormalOrder();

            // Raycasts stay blocked if external control began during the drag.
            if (_canvasGroup != null && !IsExternallyControlled)
                _canvasGroup.blocksRaycasts = true;

            _dragVisual?.ResetImmediate();
            _currentDragContext = CardDragContext.None;
        }

        public void SetDragContext(CardDragContext context)
        {
            // Acts only during a drag, and a repeat of the current context is ignored.
            if (!IsDragging || _currentDragContext == context) return;
            _currentDragContext = context;
            _dragVisual?.SetContext(context);
        }

        public void PlayAbsorbAnimation(Vector3 targetPosition, Action onComplete = null)
        {
            _hoverEffect?.ForceStopAndReset();
            KillAllTweens();

            if (_dragVisual != null) _dragVisual.PlayAbsorbAnimation(targetPosition, onComplete);
            else onComplete?.Invoke();
        }

        private void ProcessMovement()
        {
            // During a drag, the root chases the pointer at twice MoveSpeed while the visual child
            // eases back to its local origin with a fixed factor of 10 * deltaTime.
            if (IsDragging)
            {
                Vector3 worldPos = GetWorldPointerPosition() + _dragOffset;
                transform.position = Vector3.Lerp(transform.position, worldPos, Time.deltaTime * _movement.MoveSpeed * 2f);
                if (_visualTarget != null)
                    _moveTarget.localPosition = Vector3.Lerp(
                        _moveTarget.localPosition, Vector3.zero, Time.deltaTime * 10f);
            }
            else
            {
                // While another card is dragged, the visual child's hover offset is frozen and
                // only the root slides to its new hand position.
                bool manualSlide = _handManager != null && _handManager.IsAnyCardDragging;
                // Along the root's up axis, so the rise follows the card's fan rotation.
                Vector3 hoverOffset = IsHovering ? transform.up * _movement.HoverYOffset : Vector3.zero;

                if (_visualTarget != null)
                {
                    transform.position = Vector3.Lerp(
                        transform.position, TargetHandPosition, Time.deltaTime * _movement.MoveSpeed);
                    if (!manualSlide)
                        _moveTarget.localPosition = Vector3.Lerp(
                            _moveTarget.localPosition, hoverOffset, Time.deltaTime * _movement.MoveSpeed);
                }
                else
                {
                    Vector3 finalPos = TargetHandPosition + hoverOffset;
                    transform.position = Vector3.Lerp(
                        transform.position, finalPos, Time.deltaTime * _movement.MoveSpeed);
                }
            }
        }

        private void ProcessRotation()
        {
            // A drag context hands rotation over to the drag visual.
            if (IsDragging && _currentDragContext != CardDragContext.None) return;

            Quaternion targetRot = TargetHandRotation;

            if (IsDragging)
            {
                float deltaX = Pointer.current?.delta.x.ReadValue() ?? 0f;
                float tilt = Mathf.Clamp(deltaX * 0.05f * _movement.DragTiltIntensity, -45f, 45f);
                targetRot *= Quaternion.AngleAxis(-tilt, Vector3.forward);
            }
            else if (IsHovering)
            {
                // A hovered card stands upright whatever its hand rotation.
                targetRot = Quaternion.identity;
            }

            _moveTarget.rotation = Quaternion.Slerp(
                _moveTarget.rotation, targetRot, Time.deltaTime * _movement.RotationSpeed);

            // At rest with a visual child, the root carries the hand rotation and the child's
            // local rotation is zeroed.
            if (_visualTarget != null && !IsDragging && !IsHovering)
            {
                transform.rotation = Quaternion.Slerp(
                    transform.rotation, targetRot, Time.deltaTime * _movement.RotationSpeed);
                _moveTarget.localRotation = Quaternion.identity;
            }
        }

        private void ProcessScale()
        {
            if (IsDragging && _currentDragContext != CardDragContext.None) return;
            // Scale is left alone for any drag. Otherwise it eases with a fixed factor of 10 *
            // deltaTime rather than MoveSpeed.
            if (IsDragging) return;

            Vector3 targetScale = _baseScale;
            if (IsHovering) targetScale = _baseScale * _movement.HoverScale;
            _moveTarget.localScale = Vector3.Lerp(
                _moveTarget.localScale, targetScale, Time.deltaTime * 10f);
        }

        private void PlaySpawnAnimation()
        {
            KillAllTweens();
            // Scale grows from zero and the random tilt unwinds in parallel, since Join runs both
            // over SpawnDuration.
            _moveTarget.localScale = Vector3.zero;
            float shake = UnityEngine.Random.Range(-_animation.SpawnRotationShake, _animation.SpawnRotationShake);
            _moveTarget.localRotation = Quaternion.Euler(0, 0, shake);

            _activeSequence = DOTween.Sequence();
            _activeSequence.Append(
                _moveTarget.DOScale(_baseScale, _animation.SpawnDuration).SetEase(_animation.SpawnCurve));
            _activeSequence.Join(
                _moveTarget.DOLocalRotateQuaternion(Quaternion.identity, _animation.SpawnDuration).SetEase(Ease.OutCubic));
            _activeSequence.SetTarget(this);
        }

        private void PlaySelectionAnimation()
        {
            if (_isAnimatingSelection) return;
            // The event is raised before the flags change, and a repeated click during the
            // animation is ignored.
            OnCardClicked?.Invoke(this);

            _isAnimatingSelection = true;
            _hoverEffect?.ResetImmediate();

            if (_myCanvas != null)
                _myCanvas.sortingOrder = ClampedOrder(_sorting.BaseOrder + _sorting.SelectOffset);
            if (transform.parent != null) transform.SetAsLastSibling();

            KillAllTweens();
            _activeSequence = DOTween.Sequence();
            // The card punches up to 1.15 times its base scale in 0.08 s and settles back in 0.15
            // s, 0.23 s in all.
            _activeSequence.Append(
                _moveTarget.DOScale(_baseScale * 1.15f, 0.08f).SetEase(Ease.OutBack));
            _activeSequence.Append(
                _moveTarget.DOScale(_baseScale, 0.15f).SetEase(Ease.OutElastic));

            // Completion restores the normal order. A kill only clears the flag, leaving the
            // raised order as it is.
            _activeSequence.OnComplete(() => { _isAnimatingSelection = false; RestoreNormalOrder(); });
            _activeSequence.OnKill(() => { _isAnimatingSelection = false; });
            _activeSequence.SetTarget(this);
        }

        public void SetDraggable(bool state) => _isDraggable = state;
        public void SetClickable(bool state) => _isClickable = state;

        /// <summary>
        /// Clears every interaction flag and visual, notifies the HandManager and restores order
        /// and scale. The position is left for Update to ease back to the hand.
        /// </summary>
        public void ForceReturnToHand()
        {
            KillAllTweens();
            _hoverEffect?.ResetImmediate();
            _dragVisual?.ResetImmediate();

            IsExternallyControlled = false;
            IsDragging = false;
            IsHovering = false;
            _isAnimatingSelection = false;
            _hoverIntentActive = false;
            _needsManualHoverExitCheck = false;
            _currentDragContext = CardDragContext.None;

            if (_handManager != null)
            {
                _handManager.IsAnyCardDragging = false;
                _handManager.RequestUnhover(this);
            }

            RestoreNormalOrder();
            if (_canvasGroup != null) _canvasGroup.blocksRaycasts = true;
            _moveTarget.localScale = _baseScale;
        }

        /// <summary>
        /// Like ForceReturnToHand but without the HandManager calls, and it also recentres the
        /// visual child.
        /// </summary>
        public void ResetVisualState()
        {
            KillAllTweens();
            IsHovering = false; IsDragging = false; IsExternallyControlled = false;
            _isAnimatingSelection = false;
            _hoverIntentActive = false; _needsManualHoverExitCheck = false;
            _currentDragContext = CardDragContext.None;

            _hoverEffect?.ResetImmediate();
            _dragVisual?.ResetImmediate();
            RestoreNormalOrder();

            if (_canvasGroup != null) _canvasGroup.blocksRaycasts = true;

            if (_moveTarget != transform) _moveTarget.localPosition = Vector3.zero;
            _moveTarget.localScale = _baseScale;
        }

        public void BeginExternalControl() => IsExternallyControlled = true;
        public void EndExternalControl() => IsExternallyControlled = false;
        public CanvasGroup GetCanvasGroup() => _canvasGroup;
        /// <summary>
        /// Uses the hover depth offset.
        /// </summary>
        public void BringToFront() => BringToFrontForHover();
        public void RestoreSortingOrder() => RestoreNormalOrder();

        public void ApplyElementColors(Color primary, Color secondary) =>
            _hoverEffect?.ApplyElementColors(primary, secondary);

        /// <summary>
        /// Altera a profundidade base deste card. Usado pelo CardSortingManager
        /// para reordenar o leque em tempo real.
        /// </summary>
        public void SetBaseSortingOrder(int order)
        {
            // The new base is stored even while the card is raised. RestoreNormalOrder applies it
            // later.
            _sorting.BaseOrder = order;
            if (_myCanvas != null && !IsDragging && !IsHovering && !_isAnimatingSelection)
                _myCanvas.sortingOrder = ClampedOrder(order);
        }

        /// <summary>Retorna a sortingOrder atual do canvas deste card.</summary>
        public int GetCurrentSortingOrder() =>
            _myCanvas != null ? _myCanvas.sortingOrder : _sorting.BaseOrder;

        /// <summary>
        /// For an overlay canvas, or with no root canvas, pointer pixels are returned as the world
        /// position. Otherwise a ray from the camera, or Camera.main when the canvas has none, hits
        /// a plane through the card that faces the canvas forward. A ray that misses the plane
        /// returns the card's current position.
        /// </summary>
        private Vector3 GetWorldPointerPosition()
        {
            Vector2 screenPos = Pointer.current?.position.ReadValue() ?? Vector2.zero;
            if (_rootCanvas == null || _rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
                return screenPos;

            Camera cam = _rootCanvas.worldCamera;
            if (cam == null) cam = Camera.main;

            _dragPlane.SetNormalAndPosition(_rootCanvas.transform.forward, transform.position);
            Ray ray = cam.ScreenPointToRay(screenPos);
            return _dragPlane.Raycast(ray, out float enter) ? ray.GetPoint(enter) : transform.position;
        }

        private void CancelExitDelay() { _exitDelayTween?.Kill(); _exitDelayTween = null; }

        /// <summary>
        /// DOTween.Kill(this) removes every tween targeted at this component, and the stored
        /// references are killed and cleared as well.
        /// </summary>
        private void KillAllTweens()
        {
            DOTween.Kill(this);
            _activeSequence?.Kill();
            _activeSequence = null;
            _exitDelayTween?.Kill();
            _exitDelayTween = null;
        }

        /// <summary>
        /// Static, so one check is shared by all cards. When set, it replaces the check on the
        /// current gamepad.
        /// </summary>
        public static Func<bool> ExternalGamepadCheck;

        private bool IsGamepadActive()
        {
            if (ExternalGamepadCheck != null)
                return ExternalGamepadCheck();
            return UnityEngine.InputSystem.Gamepad.current != null;
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (PauseState.IsPaused || IsExternallyControlled || IsDragging) return;
            // Navigation selection hovers the card only when a gamepad counts as active.
            if (IsGamepadActive()) SetHoverState(true);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (PauseState.IsPaused || IsExternallyControlled) return;
            // Hover is kept if the pointer is still over the card's cached bounds.
            if (!IsPointerInsideHoverZone()) SetHoverState(false);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (PauseState.IsPaused || !_isClickable || IsDragging || IsExternallyControlled) return;
            PlaySelectionAnimation();
        }

        public void OnCancel(BaseEventData eventData)
        {
            // Cancel aborts a drag only when a gamepad counts as active.
            if (IsDragging && IsGamepadActive()) ForceReturnToHand();
        }
    }
}
