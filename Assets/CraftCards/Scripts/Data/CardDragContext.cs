namespace CraftCards
{
    /// <summary>
    /// Contexto de drag emitido em cada frame de um drag de carta.
    /// Indica sobre o que a carta está durante o arraste (slot, alvo de merge, absorção ou unidade).
    /// </summary>
    public enum CardDragContext
    {
        /// <summary>
        /// Default when the dragged card is over nothing that reacts to it.
        /// </summary>
        None,
        OverSlot,
        OverMergeTarget,
        Absorbing,
        OverUnit
    }
}
