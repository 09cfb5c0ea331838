using UnityEngine;
using UnityEngine.UI;

namespace CraftCards
{
    /// <summary>
    /// Componente de efeito holográfico procedural para o sistema de cartas.
    /// Projetado para aplicações em UI (Canvas), este componente gerencia a lógica de animação
    /// e interatividade (hover) de um shader de overlay holográfico sem alterar a arte original da carta.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class HoloEffect : MonoBehaviour
    {
        // ---------------------------------------------------------
        // REFERÊNCIAS
        // ---------------------------------------------------------
        [Header("Components")]
        [Tooltip("The Image component that will render the holographic overlay.")]
        [SerializeField] private Image _targetImage;
        
        // ---------------------------------------------------------
        // ESTADO INTERNO
        // ---------------------------------------------------------
        private Material _instancedMaterial;
        /// <summary>
        /// Null until Setup succeeds; Update and SetHoverState do nothing while it is null.
        /// </summary>
        private RarityProfile _profile;
        private bool _isHovering = false;
        
        // Propriedades calculadas
        private Vector2 _currentOffset = Vector2.zero;
        private Vector2 _currentTiling = Vector2.one;
        
        // Timers de animação
        private float _timeAccumulator = 0f;
        private float _glitchTimer = 0f;
        private Vector2 _glitchOffset = Vector2.zero;
        /// <summary>
        /// Advances with profile speed only, unlike _timeAccumulator, which also applies the
        /// per-animation multiplier.
        /// </summary>
        private float _hueShiftTimer = 0f;

        // Cache de IDs de propriedades do Shader (Zero Garbage)
        private static readonly int HoloTexID = Shader.PropertyToID("_HoloTex");
        private static readonly int HoloOffsetID = Shader.PropertyToID("_HoloOffset");
        private static readonly int HoloTilingID = Shader.PropertyToID("_HoloTiling");
        private static readonly int BrightnessID = Shader.PropertyToID("_Brightness");
        private static readonly int ScanlinesID = Shader.PropertyToID("_Scanlines");
        private static readonly int RimStrengthID = Shader.PropertyToID("_RimStrength");

        private void Awake()
        {
            if (_targetImage == null)
            {
                _targetImage = GetComponent<Image>();
            }
        }

        private void OnDestroy()
        {
            // Materials created at runtime are not freed with the object, so the instance made in
            // Setup is destroyed here.
            CleanUpMaterial();
        }

        // ---------------------------------------------------------
        // SETUP E CONFIGURAÇÃO
        // ---------------------------------------------------------

        /// <summary>
        /// Configura o efeito holográfico baseado no perfil de raridade fornecido.
        /// Cria um material instanciado para evitar alterações no asset original.
        /// </summary>
        public void Setup(RarityProfile profile)
        {
            // A null profile leaves the current state untouched, including any earlier profile.
            if (profile == null)
            {
                return;
            }

            _profile = profile;

            if (_targetImage == null)
            {
                _targetImage = GetComponent<Image>();
            }

            if (_targetImage == null)
            {
                Debug.LogWarning($"[HoloEffect] Falta componente Image no objeto {gameObject.name}");
                return;
            }

            // Se o perfil não for holográfico, desativa o efeito
            if (!profile.isHolographic)
            {
                // Deactivates the whole GameObject, not just this component; a later holographic
                // Setup call reactivates it.
                gameObject.SetActive(false);
                _targetImage.enabled = false;
                this.enabled = false;
                return;
            }

            // Garante que o objeto e componentes estejam ativos
            gameObject.SetActive(true);
            this.enabled = true;
            _targetImage.enabled = true;

            // Prepara o material se ainda não tiver ou se o shader estiver errado
            if (_targetImage.material == null || _targetImage.material.shader.name != "CraftCards/UI/HoloOverlay")
            {
                // Shader.Find only finds shaders that are included in the build.
                var shader = Shader.Find("CraftCards/UI/HoloOverlay");
                if (shader != null)
                {
                    _instancedMaterial = new Material(shader);
                    // The Image gets its own instance, so the shared material asset is never
                    // modified.
                    _targetImage.material = _instancedMaterial;
                }
                else
                {
                    Debug.LogError($"Shader 'CraftCards/UI/HoloOverlay' não encontrado! Verifique se ele está incluído na build.");
                    // Leaves _instancedMaterial null, so Update stays idle for this card.
                    return;
                }
            }
            else if (_instancedMaterial == null)
            {
                // The Image already uses the holo shader but with a shared material, so it is
                // copied once and per-card values do not leak to other cards. Later Setup calls
                // reuse the copy.
                _instancedMaterial = new Material(_targetImage.material);
                _targetImage.material = _instancedMaterial;
            }

            if (_instancedMaterial != null)
            {
                // Textura e tiling inicial
                if (_profile.holoTexture != null)
                {
                    _instancedMaterial.SetTexture(HoloTexID, _profile.holoTexture);
                }
                // Only a starting value; CalculateAnimation resets tiling from the profile every
                // frame.
                _currentTiling = _profile.tiling;

                // Parâmetros Feeds
                _instancedMaterial.SetFloat(ScanlinesID, _profile.enableScanlines ? _profile.scanlineDensity : 0f);
                _instancedMaterial.SetFloat(RimStrengthID, _profile.enableRimLight ? _profile.rimStrength : 0f);
                _instancedMaterial.SetFloat(BrightnessID, _profile.brightness);

                // Reset inicializadores
                _timeAccumulator = 0f;
                _glitchTimer = 0f;
                _hueShiftTimer = 0f;

                // Adiciona cor e alpha iniciais base
                UpdateColorAndAlpha();
            }
        }

        /// <summary>
        /// Define se o cursor está sobre o elemento (gatilho do efeito).
        /// </summary>
        public void SetHoverState(bool isHovering)
        {
            // Ignored while disabled or before Setup; a hover that arrives then is not remembered.
            if (!isActiveAndEnabled || _profile == null)
            {
                return;
            }

            _isHovering = isHovering;
            UpdateColorAndAlpha();
        }

        // ---------------------------------------------------------
        // CONTROLE DE COR E ALPHA
        // ---------------------------------------------------------

        private void UpdateColorAndAlpha()
        {
            if (_profile == null)
            {
                return;
            }

            // Hover changes only alpha here; Update keeps this alpha while rewriting RGB every
            // frame.
            float targetAlpha = _isHovering ? _profile.maxAlpha : _profile.minAlpha;
            
            Color currentColor = _targetImage.color;
            currentColor.a = targetAlpha;
            _targetImage.color = currentColor;
        }

        // ---------------------------------------------------------
        // ANIMAÇÃO FRAME-BY-FRAME
        // ---------------------------------------------------------
        private void Update()
        {
            if (_profile == null || _instancedMaterial == null)
            {
                return;
            }

            float deltaTime = Time.deltaTime;
            float speedMultiplier = GetAnimationSpeedMultiplier();
            // Example: speed 1 with LinearSweep (×0.8) adds 0.8 per second, so the sweep offset
            // (×0.5) wraps every 2.5 s.
            _timeAccumulator += deltaTime * (_profile.speed * speedMultiplier);

            // Rainbow Hue Shifting on Base Color
            if (_profile.rainbowMode)
            {
                _hueShiftTimer += deltaTime * 0.8f * _profile.speed;
                // At speed 1 the hue advances 0.8 per second, one full cycle every 1.25 s.
                float hue = Mathf.Repeat(_hueShiftTimer, 1.0f);
                Color rainbowColor = Color.HSVToRGB(hue, 0.8f, 1.0f);
                
                // Keep dynamic alpha
                rainbowColor.a = _targetImage.color.a;
                _targetImage.color = rainbowColor;
            }
            else
            {
                // Keep base white color if not rainbow
                Color baseColor = Color.white;
                // RGB is reset to white every frame, so any tint set elsewhere on this Image is
                // overwritten; only alpha survives.
                baseColor.a = _targetImage.color.a;
                _targetImage.color = baseColor;
            }

            // Calcula modificações variáveis por tipo de animação
            CalculateAnimation(deltaTime);

            // Aplicar vetores ao Material
            _instancedMaterial.SetVector(HoloOffsetID, new Vector4(_currentOffset.x, _currentOffset.y, 0f, 0f));
            _instancedMaterial.SetVector(HoloTilingID, new Vector4(_currentTiling.x, _currentTiling.y, 0f, 0f));
        }

        private void CalculateAnimation(float dt)
        {
            // Base layout inicial
            _currentTiling = _profile.tiling;

            switch (_profile.animationType)
            {
                case HoloAnimationType.LinearSweep:
                    // Horizontal Movement left to right
                    _currentOffset.x = Mathf.Repeat(_timeAccumulator * 0.5f, 1.0f);
                    _currentOffset.y = 0f;
                    break;

                case HoloAnimationType.DiagonalRain:
                    // Diagonal sweep (Down Right)
                    _currentOffset.x = _timeAccumulator * 0.2f;
                    _currentOffset.y = _timeAccumulator * 0.5f;
                    break;

                case HoloAnimationType.RainbowLoop:
                    // Looping cyclic wave on UV offsets
                    _currentOffset.x = Mathf.Sin(_timeAccumulator * 0.8f) * 0.1f;
                    _currentOffset.y = Mathf.Cos(_timeAccumulator * 0.8f) * 0.1f;
                    break;

                case HoloAnimationType.GlitchJump:
                    // Snaps offset randomly on discreet interval frames
                    HandleGlitchAnimation(dt);
                    break;

                case HoloAnimationType.PulsingGlow:
                    // Zoom in / Zoom out pulses
                    float pulseMod = Mathf.Sin(_timeAccumulator * 1.5f) * 0.1f;
                    _currentTiling = _profile.tiling + new Vector2(pulseMod, pulseMod);
                    _currentOffset = Vector2.zero; // Keep static offset center
                    break;

                case HoloAnimationType.StaticParallax:
                    // Apenas controlado por hover/mouse (Parallax handling applies below)
                    _currentOffset = Vector2.zero;
                    break;
            }

            // Se estiver em hover, adicionar Parallax/interatividade de Mouse sutil pro efeito 3D
            if (_isHovering && _profile.animationType != HoloAnimationType.GlitchJump)
            {
                // Skipped for GlitchJump, whose offset stays exactly at the last jump.
                ApplyMouseParallax();
            }
        }

        private void HandleGlitchAnimation(float dt)
        {
            _glitchTimer += dt;
            
            // Intervalo entre saltos do glitch, menor quanto maior o speed
            float interval = 0.2f / Mathf.Max(_profile.speed, 0.1f);
            
            // Example: speed 1 jumps every 0.2 s and speed 2 every 0.1 s; speed at or below 0.1 is
            // capped at one jump every 2 s.
            if (_glitchTimer > interval)
            {
                _glitchOffset = new Vector2(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f));
                
                // Tiling variation ocasional na pulsação glitch
                if (Random.value > 0.8f)
                {
                    // Lasts one frame, because CalculateAnimation resets tiling at the start of
                    // the next one.
                    _currentTiling = _profile.tiling * Random.Range(0.9f, 1.1f);
                }
                
                // Reset to zero instead of subtracting the interval, so leftover time is dropped
                // and jumps land on frame boundaries.
                _glitchTimer = 0f;
            }
            
            _currentOffset = _glitchOffset;
        }

        private void ApplyMouseParallax()
        {
            // Uses the legacy Input class, so the old Input Manager must be enabled. At a screen
            // edge the parallax adds up to ±0.05 UV (0.5 × 0.1).
            Vector2 mousePos = Input.mousePosition;
            
            // Normalize to [-0.5, 0.5] center coordinates
            Vector2 center = new Vector2(mousePos.x / Screen.width - 0.5f, mousePos.y / Screen.height - 0.5f);
            
            // Reduz intensidade de mouse parallax para não atrapalhar a legibilidade do stat
            _currentOffset += center * 0.1f; 
        }

        /// <summary>
        /// Fator para equalizar a velocidade do speed geral, com base na escolha da animação.
        /// </summary>
        private float GetAnimationSpeedMultiplier()
        {
            // StaticParallax falls to the default 0.5, though its offset does not depend on time.
            switch (_profile.animationType)
            {
                case HoloAnimationType.LinearSweep:
                    return 0.8f;
                case HoloAnimationType.DiagonalRain:
                    return 0.6f;
                case HoloAnimationType.RainbowLoop:
                    return 0.4f;
                case HoloAnimationType.GlitchJump:
                    return 0.3f;
                case HoloAnimationType.PulsingGlow:
                    return 0.5f;
                default:
                    return 0.5f;
            }
        }

        private void CleanUpMaterial()
        {
            // Destroy is only valid in Play Mode, so outside it the material is left alone.
            if (_instancedMaterial != null && Application.isPlaying)
            {
                Destroy(_instancedMaterial);
                _instancedMaterial = null;
            }
        }
    }
}
