using System;
using System.Collections.Generic;
using System.Linq;
using CraftCards.Example;
using UnityEngine;
using Xunit;

namespace CraftCards.Tests
{
    public class BoosterTests : SceneTest
    {
        public BoosterTests() : base("booster") { }

        private static RectTransform Top => (RectTransform)Scenes.Pack.transform.GetChild(1);
        private static RectTransform Body => (RectTransform)Scenes.Pack.transform.GetChild(0);

        [Fact]
        public void Dragging_the_pack_past_the_threshold_rips_it_and_the_controller_deals_cards_in_a_line()
        {
            Run("enter Pack");
            Assert.Equal(1.05f, Scenes.Pack.transform.localScale.x, 3);

            Run("drag Pack 960 700");
            Assert.Contains("OnPackOpened", Output);
            Assert.True(Scenes.Flash.color.a > 0.5f);

            Run("release", "wait 1.5");
            Assert.False(Scenes.Pack.gameObject.activeSelf);
            Assert.Equal(0f, Scenes.Pack.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0f, Scenes.Flash.color.a, 2);
            var cards = Cards.Select(c => c.transform.position).OrderBy(p => p.x).ToArray();
            Assert.Equal(new[] { 360f, 660f, 960f, 1260f, 1560f }, cards.Select(p => MathF.Round(p.x)));
            Assert.All(cards, p => Assert.Equal(390f, p.y, 0));
        }

        [Fact]
        public void A_short_drag_snaps_the_parts_back_and_reset_reloads_the_scene()
        {
            Run("drag Pack 960 600");
            Assert.Equal(250f, Top.anchoredPosition.y, 1);
            Run("release", "exit Pack");
            Assert.Equal(190f, Top.anchoredPosition.y, 1);
            Assert.Equal(0f, Body.anchoredPosition.x);
            Assert.Equal(1f, Scenes.Pack.transform.localScale.x);
            Assert.DoesNotContain("OnPackOpened", Output);

            Run("drag Pack 960 700", "release", "wait 1.5");
            var oldPack = Scenes.Pack;
            Run("reset");
            Assert.True(oldPack == null);
            Assert.True(Scenes.Pack.gameObject.activeSelf);
            Assert.Empty(Cards);
        }
    }

    public class UpgradeTests : SceneTest
    {
        public UpgradeTests() : base("upgrade") { }

        [Fact]
        public void Clicking_an_upgrade_greys_out_the_others_and_deals_new_options()
        {
            var offered = Cards;
            Assert.Equal(3, offered.Select(Commands.CardName).Distinct().Count());

            Run("click 2");
            Assert.Equal(0.3f, offered[0].GetCanvasGroup().alpha);
            Assert.False(offered[2].GetCanvasGroup().blocksRaycasts);
            Assert.Equal(1f, offered[1].GetCanvasGroup().alpha);

            Run("wait 0.7");
            Assert.All(offered, c => Assert.True(c == null));
            Assert.Equal(3, Cards.Length);
        }

        [Fact]
        public void Reroll_deals_new_options_and_a_small_pool_offers_what_it_has_and_an_empty_one_nothing()
        {
            var offered = Cards;
            Run("reroll", "wait 0.1");
            Assert.All(offered, c => Assert.True(c == null));
            Assert.Equal(3, Cards.Length);

            Scenes.Set(Scenes.Upgrade, "_availableUpgrades", Scenes.Pool.Take(2).ToList());
            Run("reroll", "wait 0.1");
            Assert.Equal(2, Cards.Select(Commands.CardName).Distinct().Count());

            offered = Cards;
            Scenes.Set(Scenes.Upgrade, "_availableUpgrades", new List<CardData>());
            Run("reroll", "wait 0.1");
            Assert.Equal(offered, Cards);
        }
    }
}
