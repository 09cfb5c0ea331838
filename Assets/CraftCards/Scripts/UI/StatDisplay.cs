using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CraftCards
{
    /// <summary>
    /// Responsável por gerir o display individual de um atributo (stat) dentro do Frame da carta.
    /// Normalmente fica residente dentro do Prefab <c>StatDisplay</c> injetado pelo CardRenderer.
    /// </summary>
    public class StatDisplay : MonoBehaviour
    {
        [Tooltip("Image filha do root — ícone do stat.")]
        [SerializeField] private Image _icon;
        
        [Tooltip("TMP_Text neto do root — valor numérico.")]
        [SerializeField] private TMP_Text _valueText;

        /// <summary>
        /// Configura visualmente os valores deste elemento a partir de uma <c>CardStat</c>.
        /// </summary>
        public void Setup(CardStat stat)
        {
            if (_icon != null)
            {
                _icon.sprite = stat.icon;
                // A null icon hides the Image instead of drawing an empty one.
                _icon.enabled = (stat.icon != null);
            }

            if (_valueText != null)
            {
                // Only the number is shown; statName is not displayed here.
                _valueText.text = stat.value.ToString();
            }
        }
    }
}
