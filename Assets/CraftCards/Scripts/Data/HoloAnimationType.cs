namespace CraftCards
{
    /// <summary>
    /// Tipos de animação disponíveis para o efeito holográfico procedural.
    /// </summary>
    public enum HoloAnimationType
    {
        LinearSweep,
        DiagonalRain,
        RainbowLoop,
        GlitchJump,
        /// <summary>
        /// No automatic motion; HoloEffect moves it only through mouse parallax while hovered.
        /// </summary>
        StaticParallax,
        PulsingGlow
    }
}
