using System.Collections.Generic;
using UnityEngine;

namespace CraftCards
{
    /// <summary>
    /// Asset com os dados de uma carta: textos, custo, gema, ilustração, moldura, raridade e stats.
    /// Lido pelo CardRenderer para montar a face da carta.
    /// </summary>
    public class CardData : ScriptableObject
    {
        [Tooltip("Nome exibido na carta.")]
        public string cardName;

        [Tooltip("Descrição; aceita **negrito** e *itálico* (ver TextFormatter).")]
        public string description;

        [Tooltip("Custo exibido na gema (0 deixa o texto vazio).")]
        public int cost;

        [Tooltip("Cor da gema de custo.")]
        public Color gemColor = Color.white;

        [Tooltip("Ícone dentro da gema (opcional).")]
        public Sprite gemIcon;

        [Tooltip("Arte principal da carta.")]
        public Sprite illustration;

        [Tooltip("Se ativo, a arte ocupa a carta inteira (Full Art).")]
        public bool isFullArt;

        [Tooltip("Moldura base, substituída pela da raridade quando houver.")]
        public Sprite baseFrame;

        [Tooltip("Cor do fundo da carta.")]
        public Color backgroundColor = Color.white;

        [Tooltip("Perfil de raridade (moldura, fundo e efeito holográfico).")]
        public RarityProfile rarity;

        [Tooltip("Usa as cores de tint da raridade na moldura e no fundo.")]
        public bool useRarityTintColor;

        [Tooltip("Atributos exibidos pelo StatDisplay.")]
        public List<CardStat> stats = new List<CardStat>();
    }
}
