namespace CraftCards
{
    /// <summary>
    /// Modos de mistura de cores para o efeito holográfico.
    /// </summary>
    public enum HoloBlendMode
    {
        /// <summary>
        /// Unity stores these as integers, so reordering or inserting entries changes saved
        /// selections.
        /// </summary>
        Additive,
        Multiply,
        Screen,
        Overlay
    }
}
