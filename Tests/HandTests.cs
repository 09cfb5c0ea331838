using System;
using System.Linq;
using CraftCards.Example;
using UnityEngine;
using Xunit;

namespace CraftCards.Tests
{
    public class HandTests : SceneTest
    {
        public HandTests() : base("hand") { }

        [Fact]
        public void Draw_puts_a_rendered_card_at_the_draw_point_and_registers_it_in_the_hand()
        {
            Run("draw");

            var card = Assert.Single(Cards);
            Assert.Equal(4, Scenes.Deck.RemainingCards);
            Assert.Contains(card.GetComponent<CardRenderer>().Data, Scenes.Pool);
            Assert.Equal(160f, card.transform.position.x, 1);
            Run("wait 1");
            Assert.Equal(960f, card.transform.position.x, 1);
        }

        [Fact]
        public void The_deck_deals_each_card_once_then_warns_and_a_missing_reference_logs_an_error()
        {
            Run("draw", "draw", "draw", "draw", "draw", "draw");

            Assert.Equal(Scenes.Pool.Select(c => c.cardName).OrderBy(n => n), Cards.Select(Commands.CardName).OrderBy(n => n));
            Assert.Contains("Warning: [DeckManager] Cannot draw: The Deck is empty.", Output);

            Scenes.Deck.InitializeDeck();
            Scenes.Set(Scenes.Deck, "_handManager", null);
            Run("draw");
            Assert.Contains("Error: [DeckManager] Missing references in Inspector.", Output);
            Assert.Equal(5, Scenes.Deck.RemainingCards);
        }

        [Fact]
        public void Cards_fan_out_on_an_arc_or_stand_in_a_line()
        {
            Run("draw", "draw", "draw", "wait 1");

            var arc = Cards.Select(c => c.transform).OrderBy(t => t.position.x).ToArray();
            Assert.True(arc[0].position.y < arc[1].position.y - 50f);
            Assert.Equal(-Mathf.Sin(17.5f * Mathf.Deg2Rad), arc[0].up.x, 2);
            Assert.Equal(0f, arc[1].up.x, 2);
            Assert.Equal(Mathf.Sin(17.5f * Mathf.Deg2Rad), arc[2].up.x, 2);

            Run("layout linear", "wait 1");
            var line = Cards.Select(c => c.transform).OrderBy(t => t.position.x).ToArray();
            Assert.Equal(new[] { 660f, 960f, 1260f }, line.Select(t => MathF.Round(t.position.x)));
            Assert.All(line, t => Assert.Equal(160f, t.position.y, 0));
            Assert.All(line, t => Assert.Equal(0f, t.up.x, 2));
        }

        [Fact]
        public void Dragged_and_inactive_cards_are_left_out_of_the_layout()
        {
            Run("layout linear", "draw", "draw", "draw", "wait 1");
            var cards = Cards;

            Run("drag 1 960 800", "wait 1");
            Assert.Equal(new[] { 810f, 1110f }, cards.Skip(1).Select(c => MathF.Round(c.transform.position.x)).OrderBy(x => x));
            Assert.Equal(800f, cards[0].transform.position.y, 0);

            cards[1].gameObject.SetActive(false);
            Run("wait 1");
            Assert.Equal(960f, cards[2].transform.position.x, 0);
        }
    }
}
