using UnityEngine;

namespace CraftCards
{
    /// <summary>
    /// Perfil de raridade: substituições de moldura e fundo, cores de tint e os parâmetros
    /// do efeito holográfico lidos pelo HoloEffect.
    /// </summary>
    public class RarityProfile : ScriptableObject
    {
        [Tooltip("Moldura que substitui a base da carta (opcional).")]
        public Sprite frameOverride;

        [Tooltip("Tint da moldura.")]
        public Color frameTint = Color.white;

        [Tooltip("Fundo que substitui o da carta (opcional).")]
        public Sprite backgroundOverride;

        [Tooltip("Tint do fundo.")]
        public Color backgroundTint = Color.white;

        [Tooltip("Ativa o overlay holográfico.")]
        public bool isHolographic;

        [Tooltip("Textura do overlay holográfico.")]
        public Texture2D holoTexture;

        [Tooltip("Tiling da textura holográfica.")]
        public Vector2 tiling = Vector2.one;

        [Tooltip("Ativa as scanlines.")]
        public bool enableScanlines = true;

        [Tooltip("Densidade das scanlines.")]
        public float scanlineDensity = 120f;

        [Tooltip("Ativa a luz de borda.")]
        public bool enableRimLight = true;

        [Tooltip("Intensidade da luz de borda.")]
        [Range(0f, 2f)] public float rimStrength = 0.6f;

        [Tooltip("Brilho do overlay.")]
        [Range(0f, 3f)] public float brightness = 1.2f;

        [Tooltip("Alpha em repouso.")]
        [Range(0f, 1f)] public float minAlpha = 0.3f;

        [Tooltip("Alpha em hover.")]
        [Range(0f, 1f)] public float maxAlpha = 0.8f;

        [Tooltip("Velocidade da animação.")]
        public float speed = 1f;

        [Tooltip("Faz o hue da cor base girar pelo arco-íris.")]
        public bool rainbowMode;

        [Tooltip("Tipo de animação do overlay.")]
        public HoloAnimationType animationType = HoloAnimationType.LinearSweep;
    }
}
