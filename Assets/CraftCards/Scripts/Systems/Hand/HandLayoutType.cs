namespace CraftCards
{
    /// <summary>
    /// Tipos de layout de mão disponíveis. A lógica de posicionamento é tratada pelo layer de Layout
    /// de forma desacoplada, usando esta enum como chave de seleção.
    /// </summary>
    public enum HandLayoutType
    {
        Arc,
        /// <summary>
        /// Cards in a straight row rather than along a curve.
        /// </summary>
        Linear
    }
}
