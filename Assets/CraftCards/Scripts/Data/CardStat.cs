using UnityEngine;

namespace CraftCards
{
    /// <summary>
    /// Struct serializável que representa um atributo de carta exposto ao Inspector.
    /// Usado inline dentro de CardData via List&lt;CardStat&gt;.
    /// </summary>
    [System.Serializable]
    public struct CardStat
    {
        [Tooltip("Nome do stat (ex: ATK).")]
        public string statName;

        [Tooltip("Valor numérico.")]
        public int value;

        /// <summary>
        /// May be null; StatDisplay then hides its icon Image instead of showing it.
        /// </summary>
        [Tooltip("Ícone representando este stat.")]
        public Sprite icon;
    }
}
