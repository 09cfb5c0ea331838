/*
 * Binds one card data asset to its UI parts: names, description, cost, gem, illustration, frame,
 * background, holographic overlay and a list of stat rows. Initialize stores the asset in Data and
 * then runs three overridable steps in a fixed order (text and gem, then layers, then stats), and
 * each step reads only from Data. Every serialized reference is optional: a step skips any part
 * whose field is left empty. Awake separately links the holo controller to hover events from a
 * CardInteraction on the same object, so hover feedback works before any data is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CraftCards
{

    /// <summary>
    /// Handles the visual representation of a card. Displays data on UI elements.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class CardRenderer : MonoBehaviour
    {
        [Header("Text Components")]
        [Tooltip("Text component for the Card Name.")]
        [SerializeField] private TMP_Text _nameText;

        [Tooltip("Text component for the Card Description.")]
        [SerializeField] private TMP_Text _descriptionText;

        [Tooltip("Card cost text (displayed on gem or corner).")]
        [SerializeField] private TMP_Text _costText;

        [Tooltip("Special ability text.")]
        [SerializeField] private TMP_Text _abilityText;

        [Header("Visual Layers (Order Matters)")]
        [Tooltip("Background layer. Can be tinted or swapped by Rarity.")]
        [SerializeField] private Image _backgroundImage;
        
        [Tooltip("The main artwork layer.")]
        [SerializeField] private Image _illustrationImage;
        
        [Tooltip("The border frame layer.")]
        [SerializeField] private Image _frameImage;

        [Header("Gem Components")]
        [Tooltip("The rarity/cost gem background.")]
        [SerializeField] private Image _gemImage;

        [Tooltip("The icon inside the gem (optional).")]
        [SerializeField] private Image _gemIconImage;
        
        [Header("Special Effects")]
        [Tooltip("The overlay image for holographic effects.")]
        [SerializeField] private Image _holoOverlayImage;

        [Tooltip("The controller script for the holographic effect.")]
        [SerializeField] private HoloEffect _holoController;

        [Header("Stats System")]
        [Tooltip("The parent container for stat icons.")]
        [SerializeField] private Transform _statsContainer;
        
        [Tooltip("The prefab used to instantiate stats.")]
        [SerializeField] private GameObject _statPrefab;

        [Header("Art Layout Settings")]
        [Tooltip("Size for Regular Art cards.")]
        [SerializeField] private Vector2 _regularArtSize = new Vector2(72f, 56f);
        [Tooltip("Position Offset for Regular Art (X, Y).")]
        [SerializeField] private Vector2 _regularArtPosition = new Vector2(0f, 15f);

        [Space(5)]
        [Tooltip("Size for Full Art cards.")]
        [SerializeField] private Vector2 _fullArtSize = new Vector2(74f, 108f);
        [Tooltip("Position Offset for Full Art (X, Y).")]
        [SerializeField] private Vector2 _fullArtPosition = Vector2.zero;

        public Image IllustrationImage => _illustrationImage;

        /// <summary>
        /// The current data this renderer is displaying.
        /// </summary>
        public CardData Data { get; private set; }

        public float DynamicYOffset { get; set; } = 0f;

        /// <summary>
        /// Subscribes only when both the holo controller and a CardInteraction on this GameObject
        /// exist; otherwise hover changes never reach the overlay.
        /// </summary>
        private void Awake()
        {
            // The holo overlay reacts to the card's hover.
            if (_holoController && TryGetComponent<CardInteraction>(out var interaction))
                interaction.OnHoverStateChanged += _holoController.SetHoverState;
        }

        /// <summary>
        /// Fits the card data to the visual components.
        /// </summary>
        /// <param name="data">The data asset to display.</param>
        public void Initialize(CardData data)
        {
            // A null asset logs and returns before Data is assigned, so any earlier data and
            // visuals stay on screen unchanged.
            if (data == null)
            {
                Debug.LogError($"[CardRenderer] Initialize called with null data on {gameObject.name}");
                return;
            }

            // Data must be set before the three apply calls because each of them dereferences Data
            // without checking it.
            Data = data;

            ApplyCoreData();
            ApplyVisuals();
            ApplyStats();
        }

        /// <summary>
        /// Main routine for updating text and colors.
        /// </summary>
        protected virtual void ApplyCoreData()
        {
            if (_nameText) _nameText.text = Data.cardName;
            
            if (_descriptionText) _descriptionText.text = TextFormatter.Format(Data.description);
            
            // A cost of zero or less shows an empty string rather than "0", so free cards have a
            // blank cost slot.
            if (_costText) _costText.text = Data.cost > 0 ? Data.cost.ToString() : "";
            
            if (_gemImage) _gemImage.color = Data.gemColor;
            // The icon object is hidden when the asset has no gem icon, so the previous card's
            // sprite is never left visible.
            if (_gemIconImage)
            {
                bool hasIcon = Data.gemIcon != null;
                _gemIconImage.gameObject.SetActive(hasIcon);
                if (hasIcon) _gemIconImage.sprite = Data.gemIcon;
            }
        }

        /// <summary>
        /// Resolves layers (Frame, Back) merging Rarity with local Overrides.
        /// </summary>
        protected virtual void ApplyVisuals()
        {
            // 1. ILLUSTRATION (Regular vs Full Art logic)
            if (_illustrationImage)
            {
                Sprite illu = Data.illustration;
                _illustrationImage.sprite = illu;
                _illustrationImage.preserveAspect = false; 

                RectTransform rect = _illustrationImage.rectTransform;

                // Full art ignores the sprite's own size and DynamicYOffset: the image is centred
                // and stretched to the fixed full-art size and offset.
                if (Data.isFullArt)
                {
                    // Full Art: Anchored center, pivot center
                    rect.anchorMin = new Vector2(0.5f, 0.5f);
                    rect.anchorMax = new Vector2(0.5f, 0.5f);
                    rect.pivot = new Vector2(0.5f, 0.5f);
                    
                    rect.sizeDelta = _fullArtSize;
                    rect.anchoredPosition = _fullArtPosition;
                }
                else if (illu != null)
                {
                    // Regular Art: 
                    // 1. Calculate Scale (Fit inside)
                    
                    float width = illu.rect.width;
                    float height = illu.rect.height;

                    // Converts the sprite's bounds from world units back to pixels so that only
                    // the mesh's visible content is measured; if that gives zero or less, the full
                    // sprite rect is used instead.
                    float ppu = illu.pixelsPerUnit;
                    float contentAreaWidth = illu.bounds.size.x * ppu;
                    float contentAreaHeight = illu.bounds.size.y * ppu;

                    if (contentAreaWidth <= 0) contentAreaWidth = width;
                    if (contentAreaHeight <= 0) contentAreaHeight = height;

                    // Picks the smaller ratio so that the whole content fits the regular art box.
                    // Example: content 144x112 px in a 72x56 box gives min(0.5, 0.5) = 0.5, and
                    // the rect becomes 72x56. Content 36x28 would give 2, which the clamp below
                    // cuts to 1, so small art keeps its native pixel size and is never enlarged.
                    float scaleFactor = Mathf.Min(_regularArtSize.x / contentAreaWidth, _regularArtSize.y / contentAreaHeight);
                    
                    if (scaleFactor > 1f) scaleFactor = 1f; 

                    // The whole sprite rect is scaled, not only the content area, so transparent
                    // margins shrink by the same factor.
                    rect.sizeDelta = new Vector2(width * scaleFactor, height * scaleFactor);

                    // 2. Calculate Alignment (Center based on visible content)
                    rect.anchorMin = new Vector2(0.5f, 0.5f);
                    rect.anchorMax = new Vector2(0.5f, 0.5f);
                    rect.pivot = new Vector2(0.5f, 0.5f);

                    // Sprite.pivot is in pixels from the rect's bottom-left corner and
                    // bounds.center is measured from that pivot, so contentCenter is where the
                    // visible content sits in rect pixels. Its difference from the rect's
                    // geometric centre tells how far off-centre the content is.
                    Vector2 spriteCenter = new Vector2(width / 2f, height / 2f);
                    Vector2 contentCenter = illu.pivot + new Vector2(illu.bounds.center.x, illu.bounds.center.y) * ppu;
                    Vector2 offsetInPixels = contentCenter - spriteCenter;

                    // Subtracting the scaled offset moves the visible content, not the rect, onto
                    // the target point. Example: content 10 px right of centre at scale 0.5 shifts
                    // the image 5 px left of (0, 15 + DynamicYOffset).
                    rect.anchoredPosition = _regularArtPosition + new Vector2(0f, DynamicYOffset) - (offsetInPixels * scaleFactor);
                }
            }

            // 2. RESOLVE LAYERS (Base / Rarity / Override)
            
            Sprite finalFrame = Data.baseFrame;
            // With no rarity override the background sprite stays null, and the sprite assignment
            // below is skipped, so the image keeps whatever sprite it already had.
            Sprite finalBack = null; 
            
            Color finalTint = Color.white;
            Color finalBackColor = Data.backgroundColor;
            bool isHolo = false;

            if (Data.rarity != null)
            {
                if (Data.rarity.frameOverride != null)
                    finalFrame = Data.rarity.frameOverride;

                // The same flag controls both the frame tint and the background colour, so either
                // both come from the rarity or neither does; without a rarity the frame stays
                // white and the data's background colour is used.
                if (Data.useRarityTintColor)
                    finalTint = Data.rarity.frameTint;

                if (Data.rarity.backgroundOverride != null)
                    finalBack = Data.rarity.backgroundOverride;
                
                if (Data.useRarityTintColor)
                    finalBackColor = Data.rarity.backgroundTint;

                isHolo = Data.rarity.isHolographic;
            }

            if (_frameImage)
            {
                _frameImage.sprite = finalFrame;
                _frameImage.color = finalTint;
            }

            if (_backgroundImage)
            {
                if (finalBack != null) _backgroundImage.sprite = finalBack;
                _backgroundImage.color = finalBackColor;
            }
            
            // The overlay is only switched when both the image and its controller are assigned;
            // Setup receives the rarity so it can read the holographic settings from it.
            if (_holoOverlayImage && _holoController)
            {
                if (isHolo && Data.rarity != null)
                {
                    _holoOverlayImage.gameObject.SetActive(true);
                    _holoController.Setup(Data.rarity);
                }
                else
                {
                    _holoOverlayImage.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Dynamically populates the stats container.
        /// </summary>
        protected virtual void ApplyStats()
        {
            if (_statsContainer == null) return;

            // Clear existing stats
            // Using a loop backwards is safer for removal
            for (int i = _statsContainer.childCount - 1; i >= 0; i--)
            {
                // Children are destroyed from the last index down because DestroyImmediate removes
                // each one at once, and counting upward would shift the next child into the index
                // already visited.
                DestroyImmediate(_statsContainer.GetChild(i).gameObject);
            }

            // If no stats, hide container and exit
            if (Data.stats == null || Data.stats.Count == 0)
            {
                // The container is hidden only after its old children are cleared, so a card with
                // no stats shows no leftover rows.
                _statsContainer.gameObject.SetActive(false);
                return;
            }

            _statsContainer.gameObject.SetActive(true);

            // With no prefab the container stays active but empty.
            if (_statPrefab == null) return;

            foreach (var stat in Data.stats)
            {
                GameObject go = Instantiate(_statPrefab, _statsContainer);
                // A prefab without StatDisplay still leaves its instance in the container; the
                // warning is logged once for each stat.
                var display = go.GetComponent<StatDisplay>();
                if (display != null)
                {
                    display.Setup(stat);
                }
                else
                {
                    Debug.LogWarning("[CardRenderer] Stat prefab is missing StatDisplay component.");
                }
            }
        }
    }
}
