using CraftCards.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CraftCards.Tests
{
    public class CardFaceTests : SceneTest
    {
        public CardFaceTests() : base("hand") => Run("draw", "draw", "draw", "draw", "draw", "wait 0.1");

        private static Image Holo(Component card) => Part(card, "Holo").GetComponent<Image>();
        private static Vector4 Offset(Image holo) => holo.material.GetVector(Shader.PropertyToID("_HoloOffset"));

        [Fact]
        public void Show_prints_the_face_that_the_card_data_gives()
        {
            Run("show PrismDragon");

            Assert.Contains("Prism Dragon: \"<b>Flying</b>. When played, <i>shimmer</i>.\" cost \"7\"", Output);
            Assert.Contains("gem RGBA(0.50, 0.30, 0.90, 1.00) icon False frame RGBA(1.00, 0.85, 0.30, 1.00) background RGBA(0.20, 0.10, 0.30, 1.00)", Output);
            Assert.Contains("art full size (74.0, 108.0) at (0.0, 0.0)", Output);
            Assert.Contains("holo on", Output);
            Assert.Contains("stats 6 6", Output);
        }

        [Fact]
        public void Cost_zero_is_blank_regular_art_is_fitted_tint_needs_the_flag_and_no_stats_hides_them()
        {
            var coin = Card("Coin");
            Assert.Equal("", Part(coin, "Cost").GetComponent<TMP_Text>().text);
            var art = coin.GetComponent<CardRenderer>().IllustrationImage.rectTransform;
            Assert.Equal(56f, art.sizeDelta.x, 2);
            Assert.Equal(15f, art.anchoredPosition.y, 2);
            Assert.False(Part(coin, "Stats").gameObject.activeSelf);
            Assert.False(Part(coin, "Holo").gameObject.activeSelf);
            Assert.Equal(0.85f, Part(coin, "Background").GetComponent<Image>().color.g, 2);

            var imp = Card("EmberImp");
            Assert.Equal(1f, Part(imp, "Frame").GetComponent<Image>().color.r, 2);
            Assert.Equal(2, Part(imp, "Stats").childCount);
        }

        [Fact]
        public void Initialize_with_null_data_logs_an_error()
        {
            Cards[0].GetComponent<CardRenderer>().Initialize(null);
            Assert.Contains("Error: [CardRenderer] Initialize called with null data on Card(Clone)", Output);
        }

        [Fact]
        public void TextFormatter_turns_stars_into_bold_and_italic_and_leaves_the_rest()
        {
            Assert.Equal("<b>Taunt</b> and <i>Rush</i>, 2 * 3", TextFormatter.Format("**Taunt** and *Rush*, 2 * 3"));
            Assert.Equal("", TextFormatter.Format(null));
        }

        [Fact]
        public void A_holo_overlay_animates_each_frame_and_reaches_its_max_alpha_on_hover()
        {
            var dragon = Card("PrismDragon");
            var holo = Holo(dragon);
            Assert.Equal("CraftCards/UI/HoloOverlay", holo.material.shader.name);
            Assert.Equal(2f, holo.material.GetVector(Shader.PropertyToID("_HoloTiling")).x);
            var before = Offset(holo);
            var colour = holo.color;

            Run("wait 0.1");
            Assert.NotEqual(before.y, Offset(holo).y);
            Assert.NotEqual(colour, holo.color);
            Assert.Equal(0.3f, holo.color.a, 2);

            Run("enter PrismDragon");
            Assert.Equal(0.8f, holo.color.a, 2);
            Run("exit PrismDragon", "wait 0.5");
            Assert.Equal(0.3f, holo.color.a, 2);
        }

        [Fact]
        public void Each_animation_type_moves_the_overlay_its_own_way_and_a_plain_profile_switches_it_off()
        {
            var holo = Holo(Cards[0]);
            var effect = holo.GetComponent<HoloEffect>();
            Vector4 Animate(HoloAnimationType type, out Vector4 tiling)
            {
                var profile = ScriptableObject.CreateInstance<RarityProfile>();
                profile.isHolographic = true;
                profile.animationType = type;
                effect.Setup(profile);
                Run("wait 0.5");
                tiling = holo.material.GetVector(Shader.PropertyToID("_HoloTiling"));
                return Offset(holo);
            }

            var sweep = Animate(HoloAnimationType.LinearSweep, out _);
            Assert.True(sweep.x > 0f && sweep.x < 1f && sweep.y == 0f);
            var rain = Animate(HoloAnimationType.DiagonalRain, out _);
            Assert.Equal(2.5f, rain.y / rain.x, 3);
            var loop = Animate(HoloAnimationType.RainbowLoop, out _);
            Assert.Equal(0.01f, loop.x * loop.x + loop.y * loop.y, 4);
            var glitch = Animate(HoloAnimationType.GlitchJump, out _);
            Assert.True(glitch.x != 0f && Mathf.Abs(glitch.x) <= 0.2f && Mathf.Abs(glitch.y) <= 0.2f);
            var pulse = Animate(HoloAnimationType.PulsingGlow, out var pulseTiling);
            Assert.True(pulse.x == 0f && pulse.y == 0f && pulseTiling.x != 1f);
            Assert.Equal(0f, Animate(HoloAnimationType.StaticParallax, out _).x);

            UnityEngine.InputSystem.Pointer.current.MoveTo(new Vector2(1920f, 1080f));
            effect.SetHoverState(true);
            Run("wait 0.1");
            Assert.Equal(0.05f, Offset(holo).x, 3);

            var plain = ScriptableObject.CreateInstance<RarityProfile>();
            effect.Setup(plain);
            Assert.False(effect.gameObject.activeSelf);
            Assert.False(holo.enabled);
        }
    }
}
